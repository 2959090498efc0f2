/*
 * Drives the dragon through two phases in Update. While approaching, its velocity is forced
 * rightward every frame and arrows cannot kill it. Once it passes x = 1280, it jumps to (1000, 0)
 * at full size and colour and becomes killable. From then on it is pulled toward a random centre
 * at a capped speed, and it launches a fireball aimed at the castle centre whenever the inherited
 * cooldown allows and the castle still stands. LoadContent fills the shared names, collision mask
 * and sounds used by the constructor and the sound methods, so it must run first.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SpriteSheetRuntime;

using ArrowInTheKnee.Graphics;

namespace ArrowInTheKnee.GameObjects
{
    /// <summary>
    /// A dragon that first crosses the screen small, dark and mirrored as a distant flyer that
    /// arrows cannot kill, then reappears at the castle at full size and circles a random point,
    /// throwing fireballs on its own attack cooldown.
    /// </summary>
    class DragonStandard : Dragon
    {
        /// <summary>
        /// Base health for a single player. The constructor multiplies it by the player count, so
        /// two players face 60.
        /// </summary>
        private int _initialHealth = 30;

        private Vector2 _flyingCenter;
        private Vector2 _castleAttackPosition = new Vector2(1000, 0);

        private Vector2 _approachingVelocity = new Vector2(2,0);

        /// <summary>
        /// Area the circling centre is drawn from. Random.Next excludes its upper bound, so x falls
        /// in 400–1099 and y in 400–549.
        /// </summary>
        protected Rectangle _flyingArea = new Rectangle(400, 400, 700, 150);

        /// <summary>
        /// Fraction of the offset to the centre that is added to the velocity on each update; a
        /// dragon 500 px away gains 1 per update.
        /// </summary>
        protected float MaxVelocityDelta = 0.002f;

        /// <summary>
        /// Spawn point of fireballs relative to Position: 10 px right and 250 px up.
        /// </summary>
        private Vector2 FireballOffset = new Vector2(10, -250);

        private static string flyName1;
        private static string flyName2;
        private static string attackName;

        private static CollisionData _collisionData;
        private static int _collisionBoxWidth;
        private static int _collisionBoxHeight;

        private AnimatedCharacter _animatedCharacter;

        private static Microsoft.Xna.Framework.Audio.SoundEffectInstance _approachSound;
        private static Microsoft.Xna.Framework.Audio.SoundEffectInstance _createSound;
        private static Microsoft.Xna.Framework.Audio.SoundEffect _damageSound;
        private static Microsoft.Xna.Framework.Audio.SoundEffectInstance _deathSound;

        protected override TimeSpan AttackCooldownTime { get { return TimeSpan.FromSeconds(5); } }
        protected override int DamagePerHit { get { return 5; } }
        protected override int InitialHealth { get { return _initialHealth; } }

        public override bool IsFlying { get { return base.IsAlive; } }
        protected override float MinSpeed { get { return 0.1f; } }
        protected override float MaxSpeed { get { return 7.0f; } }

        const float _rightEdgeOfScreen = 1280;

        protected override TimeSpan ThawTime { get { return TimeSpan.FromMilliseconds(500); } }

        protected override GraphicsCharacter ObjectCharacter { get { return _animatedCharacter; } }

        const float FireballVelocity = 6.0f;

        public static void LoadContent(Microsoft.Xna.Framework.Content.ContentManager content)
        {
            flyName1 = "DragonP1";
            flyName2 = "DragonP2";
            attackName = "DragonAttack";

            Texture2D floatingDragonBaseTexture = content.Load<Texture2D>("Bitmaps\\DragonP1");
            _collisionBoxWidth = floatingDragonBaseTexture.Width;
            _collisionBoxHeight = floatingDragonBaseTexture.Height;

            Color[] fdbData = new Color[floatingDragonBaseTexture.Width * floatingDragonBaseTexture.Height];
            floatingDragonBaseTexture.GetData(fdbData);

            _collisionData = new CollisionData(fdbData);

            // These three are single shared instances, so a second dragon's Play is ignored while
            // the sound is still playing rather than layering it; the damage sound is a plain
            // SoundEffect and can overlap.
            _approachSound = content.Load<Microsoft.Xna.Framework.Audio.SoundEffect>("Sounds\\DragonApproach").CreateInstance();
            _createSound = content.Load<Microsoft.Xna.Framework.Audio.SoundEffect>("Sounds\\DragonCreate").CreateInstance();
            _damageSound = content.Load<Microsoft.Xna.Framework.Audio.SoundEffect>("Sounds\\DragonDamage");
            _deathSound = content.Load<Microsoft.Xna.Framework.Audio.SoundEffect>("Sounds\\DragonDie").CreateInstance();
        }

        public DragonStandard(GameplayScreen game, Vector2 initialPosition, float difficultyFactor, int numPlayersInGame)
            : base(game, initialPosition, difficultyFactor)
        {
            _animatedCharacter = new AnimatedCharacter(flyName1, flyName2, attackName, _collisionData, initialPosition);
            _animatedCharacter.IsWalking = true;

            _flyingCenter = GetRandomFlyingCenter();

            // Scaled before Health is set, because InitialHealth reads this field.
            _initialHealth *= numPlayersInGame;

            Health = InitialHealth;
            // This leftward start is replaced by the approach velocity on the first update in
            // which the dragon is neither dead nor frozen.
            Velocity = new Vector2(-MaxSpeed, 0);

            base.CanBeKilledByArrows = false;

            base.CollisionRectangle = new Rectangle(
                (int)Position.X,
                (int)Position.Y - _collisionBoxHeight,
                _collisionBoxWidth,
                _collisionBoxHeight);

            base.IsApproachingCastle = true;

            _color = new Color(0.1f, 0.1f, 0.1f);
            ObjectCharacter.Scale = 0.25f;
            ObjectCharacter.FlipSprite = true;

            game.DistantDragonsToDraw = true;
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
            if (!IsAlive || Frozen)
            {
                base.Update(gameTime);
                return;
            }

            if (IsApproachingCastle)
            {
                // Set every frame, so whatever the base update does to velocity, the crossing
                // stays at this fixed rightward velocity.
                Velocity = _approachingVelocity;

                base.Update(gameTime);

                if (Position.X > _rightEdgeOfScreen)
                {
                    Attack();
                    if (GameOptions.SfxEnabled)
                    {
                        _approachSound.Play();
                    }
                    IsApproachingCastle = false;
                    CanBeKilledByArrows = true;
                    // Leaving the right edge ends the distant pass. The dragon reappears at (1000,
                    // 0), unmirrored, at full scale and normal colour, and arrows can now kill it.
                    Position = _castleAttackPosition;
                    ObjectCharacter.FlipSprite = false;
                    ObjectCharacter.Scale = 1.0f;
                    _color = Color.White;
                }
            }
            else
            {
                Vector2 velToFlyingCenter = _flyingCenter - Position;
                // Adds a pull proportional to the distance from the centre, with no damping, so
                // the dragon overshoots and swings around the point instead of settling on it.
                Vector2 newVelocity = Velocity + (velToFlyingCenter * MaxVelocityDelta);

                // Caps the speed at 7 while keeping the direction; for example, (9, 12) has length
                // 15 and becomes (4.2, 5.6).
                if (newVelocity.Length() > MaxSpeed)
                {
                    newVelocity.Normalize();
                    newVelocity *= MaxSpeed;
                }

                Velocity = newVelocity;

                base.Update(gameTime);

                if (ReadyForAttack && !_game.castle.Destroyed)
                {
                    Attack();
                    // Aims from the fireball's spawn point rather than from Position, and scales
                    // the result to a speed of 6 regardless of distance.
                    Vector2 fireballVelocity = _game.castle.Center - (Position + FireballOffset);
                    fireballVelocity.Normalize();
                    fireballVelocity *= FireballVelocity;
                    _game.AddObject(new FireballStandard(_game, Position + FireballOffset, fireballVelocity, DifficultyFactor));
                }
            }
        }

        private Vector2 GetRandomFlyingCenter()
        {
            int x = ArrowInTheKneeGame.random.Next(_flyingArea.Left, _flyingArea.Right);
            int y = ArrowInTheKneeGame.random.Next(_flyingArea.Top, _flyingArea.Bottom);
            return new Vector2(x, y);
        }
    }
}
