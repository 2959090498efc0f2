/*
 * Defines the basic arrow, which is coloured by its owner. It takes its sprite name from a
 * per-player table and shares one collision mask across all colours. It plays its shoot and hit
 * sounds only when sound effects are enabled. LoadContent fills the static name table, the mask
 * and the sounds, so it must run before any arrow is constructed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using ArrowInTheKnee.Graphics;

namespace ArrowInTheKnee.GameObjects
{
    class ArrowStandard : Arrow
    {
        /// <summary>
        /// Sprite names indexed by PlayerIndex value 0 to 3: blue, red, green, yellow.
        /// </summary>
        static string[] _spriteName = new string[4];
        static CollisionData _collisionData;

        Sprite _objectSprite;

        protected override GraphicsCharacter ObjectCharacter
        {
            get { return _objectSprite; }
        }

        public static void LoadContent(ContentManager content)
        {
            _spriteName[0] = "ArrowBlue";
            _spriteName[1] = "ArrowRed";
            _spriteName[2] = "ArrowGreen";
            _spriteName[3] = "ArrowYellow";

            Texture2D texture = content.Load<Texture2D>(@"Bitmaps\ArrowBlue");
            Color[] pixels = new Color[texture.Width * texture.Height];
            texture.GetData(pixels);
            // The mask comes from the blue bitmap alone, and all four colour variants collide with
            // it.
            _collisionData = new CollisionData(pixels);

            _arrowCreate = content.Load<SoundEffect>(@"Sounds\ArrowShoot");
            _arrowHit = content.Load<SoundEffect>(@"Sounds\ArrowHit");
        }

        static SoundEffect _arrowCreate;
        static SoundEffect _arrowHit;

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
            {
                _arrowHit.Play();
            }
        }

        public ArrowStandard(GameplayScreen game, Vector2 initialPosition, Vector2 initialVelocity,
            Player owner, bool playCreationSound) :
            base(game, initialPosition, initialVelocity, owner, playCreationSound)
        {
            // An arrow with no owner uses player one's blue sprite.
            int playerNumber = (int)(owner == null ? PlayerIndex.One : owner.playerIndex);
            _objectSprite = new Sprite(_spriteName[playerNumber],
                _collisionData, initialPosition);

            // The rectangle's bottom edge sits at Position.Y and rises by the sprite's height.
            CollisionRectangle = new Rectangle((int)Position.X, (int)Position.Y - ObjectCharacter.Height, ObjectCharacter.Width, ObjectCharacter.Height);
        }

        public void ChangeArrowOwner(Player owner)
        {
            // Only swaps the sprite colour to the new owner's; owner must be non-null here, unlike
            // in the constructor.
            _objectSprite.ChangeSpriteName(_spriteName[(int)owner.playerIndex]);
        }
    }
}
