/*
 * Runs a tougher ground enemy that can crawl up out of the ground, destroys standard arrows on
 * contact, and takes damage only from charged arrows and PatellaSmasher. LoadContent fills static
 * sprite names, collision data and sounds that every instance shares, so it has to run before any
 * Glutton is constructed. Kill does not remove the enemy at once: it starts a two-frame explosion
 * that Update times. After 500 ms FinishExploding spawns ten airborne zombies and sets a flag. The
 * next Update then calls base.Kill and removes the Glutton from the game.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;
using ArrowInTheKnee.Graphics;

namespace ArrowInTheKnee.GameObjects
{
    class Glutton : GroundBaddie
    {
        /// <summary>
        /// Rising is used only while crawling out of the ground; the default is Walking.
        /// </summary>
        private enum ZombieState { Rising, Walking }
        private ZombieState _currentZombieState = ZombieState.Walking;
        
        private bool _isExploding;
        private bool _finishedExploding;

        /// <summary>
        /// A crawling Glutton takes one second to emerge fully.
        /// </summary>
        private TimeSpan _timeToRise = TimeSpan.FromSeconds(1.0);
        private TimeSpan _timeSpentRising = TimeSpan.Zero;

        private TimeSpan _timeSinceExplodingStart = TimeSpan.Zero;
        /// <summary>
        /// The explosion shows its second frame after 250 ms and ends after 500 ms.
        /// </summary>
        private TimeSpan _timeToSwitchExplodingFrames = TimeSpan.FromMilliseconds(250);
        private TimeSpan _timeToFinishExploding = TimeSpan.FromMilliseconds(500);

        /// <summary>
        /// Random.Next excludes its upper bound, so a crawling spawn lands at an X from 600 to
        /// 1199.
        /// </summary>
        private const int SpawnAreaLeftEdge = 600;
        private const int SpawnAreaRightEdge = 1200;

        private static string _walk1Name;
        private static string _walk2Name;
        private static string _attackName;

        private static string _exploding1Name;
        private static string _exploding2Name;

        /// <summary>
        /// Built from the first walking frame and shared by every Glutton; the exploding sprite
        /// reuses it as well.
        /// </summary>
        private static CollisionData _collisionData;
        
        private AnimatedCharacter _animatedCharacter;
        private Sprite _explodingSprite;

        private static SoundEffectInstance _createSound;
        private static SoundEffect _damageSound;
        private static SoundEffectInstance _deathSound;

        protected override int DamagePerHit { get { return 1; } }
        protected override int InitialHealth { get { return 3; } }
        protected override float MinSpeed { get { return 0.5f; } }
        protected override float MaxSpeed { get { return 2.0f; } }

        /// <summary>
        /// Gives the visible share of the body, for example 25 after 250 ms of a 1000 ms rise, and
        /// 100 once walking.
        /// </summary>
        private float PercentageAboveGround
        {
            get
            {
                if (_currentZombieState == ZombieState.Rising)
                {
                    return (float)(_timeSpentRising.TotalMilliseconds * 100 / _timeToRise.TotalMilliseconds);
                }
                return 100.0f;
            }
        }

        public override int PointsForKilling { get { return 15; } }
        
        protected override bool ReadyForAttack
        {
            get
            {
                // A Glutton cannot attack while it is still rising.
                return (_currentZombieState == ZombieState.Walking) && base.ReadyForAttack;
            }
        }

        protected override GraphicsCharacter ObjectCharacter
        {
            get { return _animatedCharacter; }
        }

        public static void LoadContent(ContentManager content)
        {
            _walk1Name = "SuperZombieP1";
            _walk2Name = "SuperZombieP2";
            _attackName = "Super Zombie P6";

            _exploding1Name = "Super Zombie P4";
            _exploding2Name = "Super Zombie P5";
            // Reads the texture's pixel colours into an array of width × height entries, which
            // becomes the per-pixel collision data.
            Texture2D collisionTexture = content.Load<Texture2D>(@"Bitmaps\SuperZombieP1");
            Rectangle collisionRectangle = new Rectangle(0, 0, collisionTexture.Width, collisionTexture.Height);
            Color[] collisionInfo = new Color[collisionRectangle.Width * collisionRectangle.Height];
            collisionTexture.GetData(collisionInfo);
            _collisionData = new CollisionData(collisionInfo);

            // The create and death sounds are single instances shared by all Gluttons. The damage
            // sound is a SoundEffect played directly on each hit.
            _createSound = content.Load<SoundEffect>(@"Sounds\SuperZombieCreate").CreateInstance();
            _damageSound = content.Load<SoundEffect>(@"Sounds\SuperZombieDamage");
            _deathSound = content.Load<SoundEffect>(@"Sounds\SuperZombieDie").CreateInstance();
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

        public Glutton(GameplayScreen game, Vector2 initialPosition, float difficultyFactor, bool crawlFromUnderground) :
            base(game, initialPosition, difficultyFactor)
        {
            _animatedCharacter = new AnimatedCharacter(_walk1Name, _walk2Name, _attackName, _collisionData, initialPosition);
            // The rectangle's top is Y minus the height, so Position marks the character's feet.
            CollisionRectangle = new Rectangle((int)Position.X, (int)Position.Y - ObjectCharacter.Height,
                                        ObjectCharacter.Width, ObjectCharacter.Height);

            if (crawlFromUnderground)
            {
                // The caller's X is replaced by a random X inside the spawn area.
                initialPosition.X = ArrowInTheKneeGame.random.Next(SpawnAreaLeftEdge, SpawnAreaRightEdge);
                Position = initialPosition;
                _currentZombieState = ZombieState.Rising;
                WalkSpeed = 0;
                // Dirt is spawned 10 units below ground level at the emergence point.
                _game.DirtPoolInstance.AddDirt(new Dirt(_game, new Vector2(initialPosition.X, GroundLevel + 10), 1.8f));
            }
        }

        public override void Update(GameTime gameTime)
        {
            if (!IsAlive)
            {
                // Once dead, the Glutton is forced to Walking so the rise offset and the partial
                // drawing stop.
                _currentZombieState = ZombieState.Walking;
            }

            // The flag is set by FinishExploding in an earlier Update, so the real kill and the
            // removal happen one frame later.
            if (_finishedExploding)
            {
                base.Kill();
                RemoveFromGame();
            }

            base.Update(gameTime);

            if (_currentZombieState == ZombieState.Rising)
            {
                _timeSpentRising += gameTime.ElapsedGameTime;
                // Shifts Position down by the part of the height still underground. For example,
                // with a height of 80 at 25% this adds 60.
                Position += new Vector2(0, ObjectCharacter.Height * ((100 - PercentageAboveGround) / 100));
                if (_timeSpentRising > _timeToRise)
                {
                    _currentZombieState = ZombieState.Walking;
                }
            }

            if (_isExploding)
            {
                _timeSinceExplodingStart += gameTime.ElapsedGameTime;
                if (_timeSinceExplodingStart > _timeToSwitchExplodingFrames)
                {
                    _explodingSprite.ChangeSpriteName(_exploding2Name);
                }
                // The flag check makes sure the ten zombies are spawned only once.
                if (_timeSinceExplodingStart > _timeToFinishExploding && !_finishedExploding)
                {
                    FinishExploding();
                }
            }
        }

        public override void Draw(SpriteBatch sb)
        {
            // White means no tint, so the current daylight level is used instead.
            Color aliveColor = (Color.White == _color) ? _game.DaylightLevel : _color;
            if (!_isExploding)
            {
                // Only the visible percentage of the height is drawn, which makes the Glutton
                // appear to rise out of the ground.
                _animatedCharacter.Draw(sb, (int)(ObjectCharacter.Height * (PercentageAboveGround / 100)), aliveColor);
            }
            else
            {
                _explodingSprite.Draw(sb, aliveColor);
            }
            if (Frozen && !IsFlying)
            {
                DrawIce(sb);
            }
        }

        public override void CollisionCheck(GameObject otherObj)
        {
            // A standard arrow is destroyed on contact, and Damage below rejects it, so it deals
            // no harm.
            if ((otherObj as ArrowStandard) != null)
            {
                otherObj.Kill();
            }
            base.CollisionCheck(otherObj);
        }

        public override bool Damage(GameObject objectDoingDamage, int damageToInflict)
        {
            // Any attacker other than a charged arrow or PatellaSmasher does no damage, and the
            // method returns false.
            if (((objectDoingDamage as ArrowCharged) == null) &&
                ((objectDoingDamage as PatellaSmasher) == null))
            {
                return false;
            }
            return base.Damage(objectDoingDamage, damageToInflict);
        }

        public override void Kill()
        {
            // base.Kill is deferred until the explosion finishes. This method only starts the
            // explosion.
            if (!IsAlive)
            {
                return;
            }
            // Snaps to ground level and holds still so the explosion plays in place.
            Position = new Vector2(Position.X, GroundLevel);
            _isExploding = true;
            HoldingStill = true;
            _explodingSprite = new Sprite(_exploding1Name, _collisionData, Position);
        }

        private void FinishExploding()
        {
            // Draws ten non-crawling zombies from the pool at this position with the same
            // difficulty, launches each one upward and adds it to the game.
            for (int i = 0; i < 10; i++)
            {
                Zombie explodedZombie = _game.ZombiePoolInstance.GetNewZombie(Position, DifficultyFactor, false);
                explodedZombie.LaunchInTheAir();
                _game.AddObject(explodedZombie);
            }
            _finishedExploding = true;
        }
    }
}
