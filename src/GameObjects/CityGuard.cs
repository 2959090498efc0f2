/*
 * Defines a friendly guard unit owned by one player. It walks until its X position passes a
 * randomly chosen standing spot, then stops, and it attacks any enemy it touches other than
 * fireballs, dragons and gluttons, crediting kills to its owner's points and totals. Frame names,
 * collision pixels and sounds are static fields that LoadContent fills once and every guard
 * shares, so LoadContent must run before the first guard is constructed. Each frame, Update sets
 * the walk speed and rebuilds the collision box, while CollisionCheck handles attacks, rewards and
 * milestone sounds.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using ArrowInTheKnee.Graphics;

namespace ArrowInTheKnee.GameObjects
{
    class CityGuard : GameCharacter
    {
        #region Private constants

        /// <summary>
        /// Bounds for the random X coordinate where a guard stops walking; Random.Next excludes the
        /// upper bound, so the goal lands anywhere from 400 to 649.
        /// </summary>
        private const int TargetStandingMin = 400;
        private const int TargetStandingMax = 650;

        #endregion

        #region Fields

        /// <summary>
        /// Player who recruited this guard; its playerIndex picks the sprite color and it receives
        /// the rewards for every kill.
        /// </summary>
        Player _owner;
        /// <summary>
        /// Kills by this guard alone, not by the owner as a whole; it drives the 15 and 20 kill
        /// sounds.
        /// </summary>
        int _baddiesKilled;
        int _health;
        int _targetStandingGoal;
        /// <summary>
        /// Walk speed chosen once at construction and reapplied whenever the guard is walking
        /// toward its goal.
        /// </summary>
        float _initialVelocity;

        /// <summary>
        /// Four frame names per pose, one per player slot, indexed by the owner's PlayerIndex cast
        /// to int.
        /// </summary>
        static string[] _walk1FrameName = new string[4];
        static string[] _walk2FrameName = new string[4];
        static string[] _attackFrameName = new string[4];

        /// <summary>
        /// Collision pixels and box size come from the first player's walk texture only, so all
        /// guard colors share them.
        /// </summary>
        static CollisionData _collisionData;
        static int _collisionBoxWidth;
        static int _collisionBoxHeight;

        AnimatedCharacter _animatedCharacter;

        static SoundEffectInstance _createSound;
        static SoundEffectInstance _damageSound;
        static SoundEffectInstance _deathSound;

        static SoundEffectInstance _15MonstersSound;
        static SoundEffectInstance _20MonstersSound;
        static SoundEffectInstance _bruteKillSound;

        #endregion

        #region Init/uninit

        /// <summary>
        /// Pre-load resources like texture maps and collision data.
        /// </summary>
        public static void LoadContent(ContentManager content)
        {
            _walk1FrameName[0] = "CGBP1";
            _walk1FrameName[1] = "CGRP1";
            _walk1FrameName[2] = "CGGP1";
            _walk1FrameName[3] = "CGYP1";
            _walk2FrameName[0] = "CGBP2";
            _walk2FrameName[1] = "CGRP2";
            _walk2FrameName[2] = "CGGP2";
            _walk2FrameName[3] = "CGYP2";
            _attackFrameName[0] = "CGBP3";
            _attackFrameName[1] = "CGRP3";
            _attackFrameName[2] = "CGGP3";
            _attackFrameName[3] = "CGYP3";

            Texture2D ColTexture = content.Load<Texture2D>(@"Bitmaps\CGBP1");
            _collisionBoxWidth = ColTexture.Width;
            _collisionBoxHeight = ColTexture.Height;
            // GetData fills this flat array row by row with the texture's pixels, which become the
            // per-pixel collision data.
            Color[] dataColors = new Color[ColTexture.Width * ColTexture.Height];
            ColTexture.GetData<Color>(dataColors);
            _collisionData = new CollisionData(dataColors);

            // Each sound is one shared instance for all guards, not one per guard.
            _createSound = content.Load<SoundEffect>(@"Sounds\CityGuardCreate").CreateInstance();
            _damageSound = content.Load<SoundEffect>(@"Sounds\CityGuardDamage").CreateInstance();
            _deathSound = content.Load<SoundEffect>(@"Sounds\CityGuardDie").CreateInstance();
            _15MonstersSound = content.Load<SoundEffect>(@"Sounds\CityGuard15Monsters").CreateInstance();
            _20MonstersSound = content.Load<SoundEffect>(@"Sounds\CityGuard20Monsters").CreateInstance();
            _bruteKillSound = content.Load<SoundEffect>(@"Sounds\CityGuardBruteKill").CreateInstance();
        }

        #endregion

        #region GameCharacter Implementation

        /// <summary>
        /// Combat stats supplied to the GameCharacter base: 3 damage per hit against a starting
        /// health of 12.
        /// </summary>
        protected override int DamagePerHit { get { return 3; } }

        protected override int InitialHealth { get { return 12; } }

        protected override GraphicsCharacter ObjectCharacter { get { return _animatedCharacter; } }

        protected override void PlayCreationSound()
        {
            // Each sound hook checks SfxEnabled at the moment of playing, so changing the option
            // takes effect on the next sound.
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

        /// <summary>
        /// Range for the random starting speed stored in _initialVelocity.
        /// </summary>
        private float MinSpeed = 2f;
        private float MaxSpeed = 4f;

        #endregion

        #region Construction, update and draw

        /// <summary>
        /// Construct an instance of this object.
        /// </summary>
        /// <param name="game">The game instance.</param>
        /// <param name="initialPosition">Initial position.</param>
        /// <param name="owner">The owner of this City Guard.</param>
        public CityGuard(GameplayScreen game, Vector2 initialPosition, Player owner)
            : base(game, initialPosition, new Vector2(3f, 0f), 1.0f) //Note - ctor runs AFTER LoadContent statically
        {
            _game = game;
            _owner = owner;
            // The speed computed next scales NextDouble's value in [0, 1) into [2, 4); a draw of
            // 0.5 gives 0.5 * 2 + 2 = 3.
            _health = InitialHealth;

            // determine a random speed adjustment
            _initialVelocity = (float)ArrowInTheKneeGame.random.NextDouble() * (MaxSpeed - MinSpeed) + MinSpeed;

            // Picks this owner's colored frames, so owner must be non-null and its playerIndex
            // must fall within 0 to 3.
            _animatedCharacter = new AnimatedCharacter(_walk1FrameName[(int)owner.playerIndex],
                _walk2FrameName[(int)owner.playerIndex], _attackFrameName[(int)owner.playerIndex],
                _collisionData, initialPosition);

            // Position.Y is the bottom edge of the box; at Y 600 with a 100 pixel tall texture the
            // box spans Y 500 to 600.
            CollisionRectangle = new Rectangle((int)Position.X, (int)Position.Y - _collisionBoxHeight,
                                                    _collisionBoxWidth, _collisionBoxHeight);

            // choose a spot where this guy will get tired and stop walking (so the person that bought the guy will be able to see him)
            _targetStandingGoal = ArrowInTheKneeGame.random.Next(TargetStandingMin, TargetStandingMax);
        }

        public override void Update(GameTime gameTime)
        {
            // Base update runs before the alive check; a dead guard skips the speed and collision
            // box changes below.
            base.Update(gameTime);

            if (!IsAlive)
            {
                return;
            }

            // Walks only while ReadyForAttack and still at or before the goal; with goal 500, X
            // 480 keeps walking and X 510 falls to the stop branch.
            if (ReadyForAttack && _targetStandingGoal >= Position.X)
            {
                // keep walking until the standing goal is reached
                WalkSpeed = _initialVelocity;
            }
            else if (0f != WalkSpeed)
            {
                // stop walking
                WalkSpeed = 0f;

                // show the walk1 frame
                if (_targetStandingGoal <= Position.X)
                {
                    // Resets to the first walk frame only once past the goal; a stop for any other
                    // reason leaves the current frame on screen.
                    _animatedCharacter.ShowAnimationFrame(_walk1FrameName[(int)_owner.playerIndex]);
                }
            }
            // AnimatedCharacter cycles walk frames only while IsWalking is true, so zero velocity
            // or death freezes the pose.
            _animatedCharacter.IsWalking = Vector2.Zero != Velocity && IsAlive;
            // Rebuilt every frame because the height follows the current animation frame; the
            // width stays fixed at 86.
            CollisionRectangle = new Rectangle((int)Position.X, (int)Position.Y - ObjectCharacter.Height, 86, ObjectCharacter.Height);
        }

        #endregion

        #region Collision handling

        public override void CollisionCheck(GameObject otherObj)
        {
            // Ninjas are skipped before any other check.
            if(otherObj is Ninja)
            {
                return;
            }

            if ((otherObj is Baddie) &&
                !(otherObj is Fireball) &&
                !(otherObj is Dragon) && !(otherObj is Glutton))
            {
                Baddie b = otherObj as Baddie;

                // Rewards happen only when Attack returns true: the owner's points, this guard's
                // kill count, and a floating score in the owner's color.
                if (Attack(b))
                {
                    _owner.Points += b.PointsForKilling;
                    _baddiesKilled++;

                    b.ShowDeathScore(_owner.PlayerColor);

                    // Exact equality means each milestone sound plays once, on the 15th and on the
                    // 20th kill.
                    if (15 == _baddiesKilled && GameOptions.SfxEnabled)
                    {
                        _15MonstersSound.Play();
                    }
                    else if (20 == _baddiesKilled && GameOptions.SfxEnabled)
                    {
                        _20MonstersSound.Play();
                    }

                    // play brute special sound
                    if (b is ZombieBrute && GameOptions.SfxEnabled)
                    {
                        // This check is separate from the milestone checks, so it can sound in the
                        // same hit as one of them.
                        _bruteKillSound.Play();
                    }

                    // track his total money earned and baddies killed
                    _owner.TotalMoneyEarned += b.PointsForKilling;
                    // Lifetime totals on the owner, kept apart from Points, which store purchases
                    // deduct.
                    if (null != b) _owner.TotalBaddiesKilled += 1;
                }
            }
        }
        #endregion
    }
}
