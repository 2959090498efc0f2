/*
 * Defines a slow, heavy ground enemy with 20 health, 6 damage per hit and speed bounds of 0.75 to
 * 1.25. Frame names, collision pixels and sounds are static fields that LoadContent fills once for
 * all brutes, and the constructor builds each brute's animated graphic from them. CityGuard tests
 * for this type to play its special kill sound.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using ArrowInTheKnee.Graphics;

namespace ArrowInTheKnee.GameObjects
{
    class ZombieBrute : GroundBaddie
    {
        #region Fields

        static string _walk1Name;
        static string _walk2Name;
        static string _attackName;

        /// <summary>
        /// Shared by all brutes and taken from the first walk texture, so LoadContent must run
        /// before any brute is constructed.
        /// </summary>
        static CollisionData _collisionData;
        static int _collisionBoxWidth;
        static int _collisionBoxHeight;

        AnimatedCharacter _animatedCharacter;

        static SoundEffectInstance _createSound;
        /// <summary>
        /// Plain SoundEffect, so overlapping damage sounds each get their own playback.
        /// </summary>
        static SoundEffect _damageSound;
        static SoundEffectInstance _deathSound;

        #endregion

        #region GameCharacter Implementation

        protected override int DamagePerHit { get { return 6; } }

        protected override int InitialHealth { get { return 20; } }

        protected override float MinSpeed { get { return 0.75f; } }

        protected override float MaxSpeed { get { return 1.25f; } }

        protected override GraphicsCharacter ObjectCharacter { get { return _animatedCharacter; } }

        /// <summary>
        /// Pre-load resources like texture maps and collision data.
        /// </summary>
        public static void LoadContent(ContentManager content)
        {
            _walk1Name = "ZBruteP2";
            _walk2Name = "ZBruteP1";
            _attackName = "ZBruteP3";

            Texture2D ColTexture = content.Load<Texture2D>(@"Bitmaps\ZBruteP2");
            _collisionBoxWidth = ColTexture.Width;
            _collisionBoxHeight = ColTexture.Height;
            Color[] dataColors = new Color[ColTexture.Width * ColTexture.Height];
            ColTexture.GetData<Color>(dataColors);
            _collisionData = new CollisionData(dataColors);

            _createSound = content.Load<SoundEffect>(@"Sounds\ZombieBruteCreate").CreateInstance();
            _damageSound = content.Load<SoundEffect>(@"Sounds\ZombieBruteDamage");
            _deathSound = content.Load<SoundEffect>(@"Sounds\ZombieBruteDie").CreateInstance();
        }

        protected override void PlayCreationSound()
        {
            if (GameOptions.SfxEnabled)
            {
                _createSound.Play();
            }
        }

        protected override void PlayDamageSound()
        {
            if (GameOptions.SfxEnabled)
            {
                _damageSound.Play();
            }
        }

        protected override void PlayDeathSound()
        {
            if (GameOptions.SfxEnabled)
            {
                _deathSound.Play();
            }
        }
        #endregion

        #region Construction, update and draw

        public ZombieBrute(GameplayScreen game, Vector2 initialPosition, float difficultyFactor)
            : base(game, initialPosition, difficultyFactor)
        {
            // An attack offset of -130 shifts the drawn sprite 130 pixels toward lower X, and
            // AnimatedCharacter applies it only while the attack frame is showing.
            _animatedCharacter = new AnimatedCharacter(_walk1Name,
                _walk2Name, _attackName, _collisionData, initialPosition, -130f);

            // Sized from the frame current at construction, which is the first walk frame, with
            // its bottom edge at Position.Y.
            CollisionRectangle = new Rectangle((int)Position.X, (int)Position.Y - ObjectCharacter.Height,
                                                    ObjectCharacter.Width, ObjectCharacter.Height);
        }

        #endregion
    }
}
