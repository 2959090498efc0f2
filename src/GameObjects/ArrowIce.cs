#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ArrowInTheKnee.Graphics;
#endregion

namespace ArrowInTheKnee.GameObjects
{
    /// <summary>
    /// Arrows are a subclass of the gameObject class.  They have momentum, and are the primary
    /// means by which the user/computer player will score points and the user will cause damage to
    /// the zombie horde.  Arrows also have an owner, initial speed, and damage of 0.
    /// </summary>
    class ArrowIce : Arrow
    {
        private static CollisionData _collisionData;
        private Sprite _objectSprite;
        /// <summary>
        /// This array is indexed by PlayerIndex, so it needs exactly four slots, from One to Four.
        /// </summary>
        private static readonly string[] _spriteName = new string[4];
        private static SoundEffect _arrowCreate;
        private static SoundEffect _arrowHit;

        /// <summary>
        /// Gets the attack strength of this arrow
        /// </summary>
        public override int DamageInflicted { get { return 0; } }

        protected override GraphicsCharacter ObjectCharacter
        {
            get { return this._objectSprite; }
        }

        /// <summary>
        /// Strictly used for preloading textures into the contentmanager
        /// </summary>
        public static void LoadContent(ContentManager content)
        {
            _spriteName[(int)PlayerIndex.One]   = "ArrowBlueIce";
            _spriteName[(int)PlayerIndex.Two]   = "ArrowRedIce";
            _spriteName[(int)PlayerIndex.Three] = "ArrowGreenIce";
            _spriteName[(int)PlayerIndex.Four]  = "ArrowYellowIce";

            // Only the blue texture is used for collision. All four colour variants share this
            // pixel mask, so they must have the same shape and size.
            Texture2D tex = content.Load<Texture2D>("Bitmaps\\ArrowBlueIce");
            Color[] data = new Color[tex.Width * tex.Height];
            tex.GetData<Color>(data);
            _collisionData = new CollisionData(data);
            _arrowCreate = content.Load<SoundEffect>("Sounds\\IceArrowShoot");
            _arrowHit = content.Load<SoundEffect>("Sounds\\IceArrowHit");
        }

        protected override void PlayCreationSound()
        {
            if (GameOptions.SfxEnabled)
            {
                _arrowCreate.Play();
            }
        }

        protected override void PlayHitSound()
        {
            if (GameOptions.SfxEnabled)
                _arrowHit.Play();

        }
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="initialPosition">The first location of this Sprite.</param>
        /// <param name="initialVelocity">The first velocity of this sprite.</param>
        /// <param name="owner">The owning player</param>
        /// <remarks>
        /// Adds the object to the proper lists.
        /// </remarks>
        public ArrowIce(GameplayScreen game, Vector2 initialPosition, Vector2 initialVelocity, Player owner)
            : base(game, initialPosition, initialVelocity, owner)
        {
            this._objectSprite = new Sprite(_spriteName[(int)owner.playerIndex], _collisionData, initialPosition);
            // The rectangle reaches upward from the position, so Position.Y is treated as the
            // bottom edge of the sprite.
            this.CollisionRectangle = new Rectangle(
                (int)this.Position.X,
                (int)this.Position.Y - this.ObjectCharacter.Height,
                this.ObjectCharacter.Width,
                this.ObjectCharacter.Height
                );
        }

        /// <summary>
        /// The base hit runs first; freezing then marks the target and removes the arrow.
        /// </summary>
        protected override void HitObject(GameObject objectHit)
        {
            base.HitObject(objectHit);
            objectHit.Frozen = true;
            this.RemoveFromGame();
            PlayHitSound();
        }

    }
}
