/*
 * Defines the Brute ground enemy. The static LoadContent sets its texture names, pixel collision
 * data and sounds once, and every instance then reads them. LoadContent must therefore run before
 * the first Brute is constructed, because the constructor passes those static fields into its
 * AnimatedCharacter. The overridden properties replace the base class's wind-up time, damage,
 * health and speed values. The three sound hooks play the shared sounds only while
 * GameOptions.SfxEnabled is set.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using ArrowInTheKnee.Graphics;
#endregion

namespace ArrowInTheKnee.GameObjects
{
    // A type of baddie that generally walks forward into the player because he is a bit slow.
    class Brute : GroundBaddie
    {
        #region Audio Loading        
        /// <summary>
        /// These sounds are static, so every brute shares them. Play on an instance that is
        /// already playing does not start it again; the damage sound can overlap.
        /// </summary>
        private static SoundEffectInstance _createSound;
        private static SoundEffect _damageSound;
        private static SoundEffectInstance _deathSound;
        #endregion

        #region Texture Loading
        private static string _walk1Name;
        private static string _walk2Name;
        private static string _attackName;
        private static string _windUpName;
        
        /// <summary>
        /// Built from the BruteP1 pixels alone, so every animation frame of every brute is tested
        /// against that one frame's shape.
        /// </summary>
        private static CollisionData _collisionData;

        public static void LoadContent(ContentManager content)
        {
            _walk1Name = "BruteP2";
            _walk2Name = "BruteP1";
            _attackName = "BruteP4";
            _windUpName = "BruteP3";

            Texture2D tempTexture = content.Load<Texture2D>(@"Bitmaps\BruteP1");
            // Holds one Color per pixel; GetData fills the array row by row, so its length must be
            // exactly Width times Height.
            Color[] textureData = new Color[tempTexture.Width * tempTexture.Height];
            tempTexture.GetData<Color>(textureData);
            _collisionData = new CollisionData(textureData);

            _createSound = content.Load<SoundEffect>(@"Sounds\BruteCreate").
                CreateInstance();

            _damageSound = content.Load<SoundEffect>(@"Sounds\BruteDamage");
            _deathSound = content.Load<SoundEffect>(@"Sounds\BruteDie").
                CreateInstance();
        }

        #endregion

        #region Properties
        protected override TimeSpan AttackWindupTime { get { return TimeSpan.FromMilliseconds(100.0); } }
        protected override int DamagePerHit { get { return 3; } }
        protected override int InitialHealth { get { return 10; } }
        protected override float MinSpeed { get { return 0.5f; } }
        protected override float MaxSpeed { get { return 4; } }

        private AnimatedCharacter _animatedCharacter;
        protected override GraphicsCharacter ObjectCharacter { get { return _animatedCharacter; } }
        #endregion

        public Brute(GameplayScreen game, Vector2 initialPosition, float difficultyFactor)
            : base(game, initialPosition, difficultyFactor)
        {
            // Set before the character is built, which is also given a wind-up frame name.
            HasAttackWindUp = true;
            // _animatedCharacter must be assigned before the next statement, because
            // ObjectCharacter returns this field and reading its Width and Height while it is null
            // would throw.
            _animatedCharacter = new AnimatedCharacter(_walk1Name,
                _walk2Name, _attackName, _windUpName, _collisionData, initialPosition, -162f);
            // The rectangle's top is Position.Y minus the character height, so Position marks the
            // bottom-left corner: a brute at (800, 500) whose character is 100 pixels tall gets a
            // box spanning y 400 to 500.
            CollisionRectangle = new Rectangle((int)Position.X, (int)Position.Y -
                ObjectCharacter.Height, ObjectCharacter.Width, ObjectCharacter.Height);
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
    }
}
