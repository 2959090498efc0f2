/*
 * Defines a tar arrow that deals no damage itself but leaves a Tar object where it lands or where
 * it hits something. The static LoadContent must run before any arrow is built. It fills the
 * per-player sprite names, builds shared collision data from the blue sprite and loads both
 * sounds. Each arrow picks its sprite by its owner's player index and leaves play once it reaches
 * the ground or an object, after adding Tar at its position.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using ArrowInTheKnee.Graphics;

namespace ArrowInTheKnee.GameObjects
{
    class ArrowTar : Arrow
    {
        //Graphics data.
        private static string[] _spriteName = new string[4];

        private Sprite _objectSprite;
        protected override GraphicsCharacter ObjectCharacter { get { return _objectSprite; } }

        /// <summary>
        /// Built from the blue sprite's pixels and shared by all four colour variants, so every
        /// colour collides using the blue sprite's mask.
        /// </summary>
        private static CollisionData _collisionData;
        private static SoundEffect _arrowCreate;
        private static SoundEffect _arrowHit;

        /// <summary>
        /// Zero damage, because the arrow's effect comes from the Tar it spawns and not from the
        /// hit.
        /// </summary>
        public override int DamageInflicted { get { return 0; } }

        //Loaders
        public static void LoadContent(ContentManager content)
        {
            //initialize sprites and stuffs
            _spriteName[0] = @"ArrowBlueTar";
            _spriteName[1] = @"ArrowRedTar";
            _spriteName[2] = @"ArrowGreenTar";
            _spriteName[3] = @"ArrowYellowTar";

            //Creating collision data based on the original sprite, so save this instance for now.
            Texture2D originalSprite = content.Load<Texture2D>(@"Bitmaps\ArrowBlueTar");
            Color[] pixelDataFromSpriteSheet = new Color[originalSprite.Width * originalSprite.Height];
            originalSprite.GetData<Color>(pixelDataFromSpriteSheet);
            _collisionData = new CollisionData(pixelDataFromSpriteSheet);

            //Sound effects, all satisfied, there's no double trouble...
            _arrowCreate = content.Load<SoundEffect>(@"Sounds\TarArrowShoot");
            _arrowHit = content.Load<SoundEffect>(@"Sounds\TarArrowHit");
        }

        protected override void PlayCreationSound()
        {
            if (GameOptions.SfxEnabled) { _arrowCreate.Play(); }
        }

        protected override void PlayHitSound()
        {
            if (GameOptions.SfxEnabled) { _arrowHit.Play(); }
        }
        //Constructor
        public ArrowTar(GameplayScreen game, Vector2 initialPosition, Vector2 initialVelocity, Player owner)
            : base(game, initialPosition, initialVelocity, owner)
        {
            // The owner's playerIndex, cast to int, picks one of the four names, so it must lie in
            // 0..3.
            _objectSprite = new Sprite(_spriteName[(int)owner.playerIndex], _collisionData, initialPosition);
            // The top edge is Height above Position.Y, so Position marks the bottom-left corner of
            // the sprite.
            CollisionRectangle = new Rectangle((int)Position.X, (int)Position.Y - ObjectCharacter.Height,
                ObjectCharacter.Width, ObjectCharacter.Height);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // _justHitGround is set during the base Arrow update, so base.Update must run first;
            // the tar is dropped at the landing spot and the arrow is removed.
            if (_justHitGround)
            {
                _game.AddObject(new Tar(_game, Position));
                RemoveFromGame();
            }
        }

        protected override void HitObject(GameObject objectHit)
        {
            base.HitObject(objectHit);

            _game.AddObject(new Tar(_game, Position));
            RemoveFromGame();
            PlayHitSound();
        }

    }
}
