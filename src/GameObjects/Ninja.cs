/*
 * Drives a ninja that starts on foot carrying a bush and cannot be hit by arrows. When it first
 * walks left of x 310 it throws a Bush into the game, becomes killable, stops walking and holds a
 * toss pose. Once that attack finishes it leaps forward with a climbing animation, and the
 * inherited climbing logic carries it up to the roof. On the roof it switches to an attack
 * animation, marks the game as having ninjas on the castle, and keeps hopping back and forth
 * around x 210 with spin. The static LoadContent must run before any ninja is built.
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
    class Ninja : ClimbingBaddie
    {
        private const float BushTossRange = 50f;

        #region Audio Loading        
        private static SoundEffectInstance _createSound;
        private static SoundEffect _damageSound;
        private static SoundEffectInstance _deathSound;
        #endregion

        #region Texture Loading
        private static string _walk1Name;
        private static string _walk2Name;
        private static string _climbing1Name;
        private static string _climbing2Name;
        private static string _attack1Name;
        private static string _attack2Name;
        private static string _tossName;

        private static CollisionData _collisionData;
        /// <summary>
        /// The collision box is sized from the first climbing frame's texture rather than from the
        /// character shown, so it stays the same size through every pose.
        /// </summary>
        private static int _collisionBoxWidth;
        private static int _collisionBoxHeight;

        public static void LoadContent(ContentManager content)
        {
            _walk1Name = "NinjaP2";
            _walk2Name = "NinjaP3";
            _climbing1Name = "NinjaClimb1";
            _climbing2Name = "NinjaClimb2";
            _attack1Name = "NinjaAttack1";
            _attack2Name = "NinjaAttack2";
            _tossName = "NinjaToss";

            Texture2D tempTexture = content.Load<Texture2D>(@"Bitmaps\NinjaClimb1");
            _collisionBoxWidth = tempTexture.Width;
            _collisionBoxHeight = tempTexture.Height;
            Color[] textureData = new Color[tempTexture.Width * tempTexture.Height];
            tempTexture.GetData<Color>(textureData);
            _collisionData = new CollisionData(textureData);

            _createSound = content.Load<SoundEffect>(@"Sounds\NinjaCreate").
                CreateInstance();
            
            _damageSound = content.Load<SoundEffect>(@"Sounds\NinjaDamage");
            _deathSound = content.Load<SoundEffect>(@"Sounds\NinjaDie").
                CreateInstance();
        }

        #endregion

        #region Properties
        /// <summary>
        /// Handed to the new Bush as its starting velocity: rightward and upward, since screen Y
        /// grows downward.
        /// </summary>
        private Vector2 _bushThrow = new Vector2(5f, -5f);
        private bool _carryingBush = true;
        /// <summary>
        /// Forward leaps go left and up; backward leaps go right and up.
        /// </summary>
        private Vector2 _forwardLeap = new Vector2(-5, -5);
        private Vector2 _backwardLeap = new Vector2(5, -5);
        private AnimatedCharacter _animatedCharacter;
        private readonly TimeSpan NinjaAttackDisplayTime = TimeSpan.FromMilliseconds(750);

        protected override int DamagePerHit { get { return 1; } }
        protected override int InitialHealth { get { return 1; } }
        protected override float MinSpeed { get { return 1; } }
        protected override float MaxSpeed { get { return 6; } }

        protected override bool IsClimbing
        {
            get { return base.IsClimbing; }
            set { base.IsClimbing = value; }
        }
        public override bool IsOnRoof
        {
            get { return base.IsOnRoof; }
            protected set 
            {
                // Only the change from off the roof to on it rebuilds the animation and sets
                // NinjasOnCastle, so repeated writes of true do nothing. The base constructor
                // writes false through this virtual setter before the Ninja constructor body runs;
                // because the value then already matches, no Ninja field is touched that early.
                if (base.IsOnRoof != value)
                {
                    if (value == true)
                    {
                        _animatedCharacter = new AnimatedCharacter(_attack1Name,
                            _attack1Name, _attack2Name, _collisionData, Position, NinjaAttackDisplayTime);
                        _game.NinjasOnCastle = true;
                    }
                }
                base.IsOnRoof = value; 
            }
        }

        protected override GraphicsCharacter ObjectCharacter { get { return _animatedCharacter; } }
        #endregion

        public Ninja(GameplayScreen game, Vector2 initialPosition, float difficultyFactor)
            : base(game, initialPosition, difficultyFactor)
        {
            _animatedCharacter = new AnimatedCharacter(_walk1Name,
                _walk2Name, _tossName, _collisionData, initialPosition);
            CollisionRectangle = new Rectangle((int) Position.X, (int)Position.Y -
                _collisionBoxHeight, _collisionBoxWidth, _collisionBoxHeight);
            // Ninjas should not be killable by player arrows.
            CanBeKilledByArrows = false;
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

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (!IsAlive)
            {
                return;
            }

            // The throw-or-leap step runs only while the ninja is still on the ground and left of
            // x 310.
            if (310f > Position.X && !IsClimbing && !IsOnRoof)
            {
                if (_carryingBush)
                {
                    _carryingBush = false;
                    CanBeKilledByArrows = true;
                    // add a bush to the game!
                    _game.AddObject(new Bush(this._game, Position, _bushThrow));
                    // Update pose
                    _animatedCharacter = new AnimatedCharacter(_tossName, _tossName, _tossName,
                        _collisionData, Position);
                    // Attack!
                    Attack();
                    // Zeroing WalkSpeed halts the ninja where it threw the bush, until the leap
                    // below gives it a velocity.
                    WalkSpeed = 0f;
                }
                else
                {
                    // Leap the screen wall.
                    if (!_animatedCharacter.CurrentlyAttacking)
                    {
                        // Waiting for the attack to finish lets the toss pose show before the leap
                        // replaces the animation.
                        Velocity = _forwardLeap;
                        _animatedCharacter = new AnimatedCharacter(_climbing1Name,
                        _climbing2Name, _attack1Name, _collisionData, Position);
                    }
                }
            }

            if (IsOnRoof)
            {
                // While the ninja is above both the roof and ground level it is mid-hop, so its
                // velocity is left alone; a new leap starts only once it is back at or below the
                // roof.
                if (Position.Y < _game.castle.RoofHeight
                    && Position.Y < GroundLevel)
                {
                    return;
                }

                // Left of x 210 it hops right with positive spin, otherwise left with negative
                // spin, so it keeps bouncing across that line.
                if (210f > Position.X)
                {
                    Velocity = _backwardLeap;
                    _rotationalVelocity = 0.15f;
                    return;
                }

                Velocity = _forwardLeap;
                _rotationalVelocity = -0.15f;
            }
        }
    }
}
