/*
 * Defines the weakest ground enemy: 3 health, 1 damage per hit, and speed bounds of 0.5 to 7.
 * Frame names, collision pixels and sounds are static fields that LoadContent fills once for every
 * grunt. A grunt can be tagged with a player through PlayerToServeOnDeath, and when it is later
 * removed from the game that player is given a city guard through AddCityGuard.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using ArrowInTheKnee.Graphics;

namespace ArrowInTheKnee.GameObjects
{
    class Grunt : GroundBaddie
    {
        #region Fields

        /// <summary>
        /// Player credited with a new guard when this grunt is removed; null means no one is
        /// credited.
        /// </summary>
        Player _playerToServiceOnDeath;

        static string _walk1Name;
        static string _walk2Name;
        static string _attackName;

        static CollisionData _collisionData;
        
        AnimatedCharacter _animatedCharacter;

        static SoundEffectInstance _gruntCreate;
        /// <summary>
        /// Damage uses a plain SoundEffect, so each Play starts a separate fire-and-forget sound
        /// that can overlap earlier ones, unlike the single shared instances.
        /// </summary>
        static SoundEffect _gruntDamage;
        static SoundEffectInstance _gruntDeath;
        static SoundEffectInstance _gruntKnee;

        #endregion

        #region GameCharacter Implementation

        protected override int DamagePerHit { get { return 1; } }

        protected override int InitialHealth { get { return 3; } }

        /// <summary>
        /// Speed bounds handed to GroundBaddie; grunts vary widely, from 0.5 to 7.
        /// </summary>
        protected override float MinSpeed { get { return 0.5f; } }

        protected override float MaxSpeed { get { return 7.0f; } }

        public Player PlayerToServeOnDeath
        {
            get { return _playerToServiceOnDeath; }
            set { 
                _playerToServiceOnDeath = value;
                // Assigning any non-null player plays the knee sound, even if a player was already
                // set; assigning null is silent, which keeps the constructor quiet.
                if (null != _playerToServiceOnDeath && GameOptions.SfxEnabled) _gruntKnee.Play();
            }
        }
        protected override GraphicsCharacter ObjectCharacter { get { return _animatedCharacter; } }

        /// <summary>
        /// Pre-load resources like texture maps and collision data.
        /// </summary>
        public static void LoadContent(ContentManager content)
        {
            _walk1Name = "AdvP1";
            _walk2Name = "AdvP2";
            _attackName = "GruntAttack";

            // Collision pixels come from the first walk texture only.
            Texture2D ColTexture = content.Load<Texture2D>(@"Bitmaps\AdvP1");
            Color[] dataColors = new Color[ColTexture.Width * ColTexture.Height];
            ColTexture.GetData<Color>(dataColors);
            _collisionData = new CollisionData(dataColors);

            _gruntCreate = content.Load<SoundEffect>(@"Sounds\GruntCreate").CreateInstance();
            _gruntDamage = content.Load<SoundEffect>(@"Sounds\GruntDamage");
            _gruntDeath = content.Load<SoundEffect>(@"Sounds\GruntDie").CreateInstance();
            _gruntKnee = content.Load<SoundEffect>(@"Sounds\GruntKnee").CreateInstance();
        }

        protected override void PlayCreationSound()
        {
            if (GameOptions.SfxEnabled)
            {
                _gruntCreate.Play();
            }
        }

        protected override void PlayDamageSound()
        {
            if (GameOptions.SfxEnabled)
            {
                _gruntDamage.Play();
            }
        }

        protected override void PlayDeathSound()
        {
            if (GameOptions.SfxEnabled)
            {
                _gruntDeath.Play();
            }
        }
        #endregion

        #region Construction, update and draw

        /// <summary>
        /// Construct an instance of this object.
        /// </summary>
        public Grunt(GameplayScreen game, Vector2 initialPosition, float difficultyFactor)
            : base(game, initialPosition, difficultyFactor)
        {
            // create the graphics
            _animatedCharacter = new AnimatedCharacter(_walk1Name, _walk2Name, _attackName, _collisionData, initialPosition, -23.0f);

            // construct the collision rectangle that we'll use for hit detection
            CollisionRectangle = new Rectangle((int)Position.X, (int)Position.Y - ObjectCharacter.Height,
                                                    ObjectCharacter.Width, ObjectCharacter.Height);

            // start off w/o the player assigned
            PlayerToServeOnDeath = null;
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Base removal runs first; then the tagged player, if any, receives a guard.
        /// </summary>
        public override void RemoveFromGame()
        {
            base.RemoveFromGame();

            if (null != PlayerToServeOnDeath)
            {
                // AddCityGuard is the same call the store's recruit listing makes, so a tagged
                // grunt yields a guard without the listing's price.
                PlayerToServeOnDeath.AddCityGuard();
            }
        }

        #endregion
    }
}
