/*
 * Two ground-level game objects: a walking Villager and a Tar patch. Each class's static
 * LoadContent must run before any instance is built, because the constructors read the sprite
 * names and collision data it stores. A Villager walks left at a random speed and bounces whenever
 * it reaches the ground. It stops animating once dead. If it walks off the left edge, every player
 * is rewarded and the villager removes itself. A Tar patch sits just above ground level, flags
 * each object it is checked against as in tar, and removes itself after ten seconds.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using ArrowInTheKnee.Graphics;

namespace ArrowInTheKnee.GameObjects
{
    class Villager : GameObject
    {
        /// <summary>
        /// Subtracted from the Y velocity on each update where the villager is at or below ground
        /// level; screen Y grows downward, so this pushes it up.
        /// </summary>
        private const float BouncePower = 3f;

        /// <summary>
        /// Static and shared by every villager; assigned only in LoadContent.
        /// </summary>
        private static String _runFrame1;
        private static String _runFrame2;
        private static CollisionData _collisionData;
        private AnimatedCharacter _villagerCharacter;

        protected override int InitialHealth
        {
            get { return 1; }
        }

        public override int PointsForKilling
        {
            // Negative, so killing a villager costs 10 points; a rescue awards the absolute value
            // instead.
            get { return -10; }
        }

        protected override GraphicsCharacter ObjectCharacter
        {
            get { return _villagerCharacter; }
        }

        public static void LoadContent(ContentManager content)
        {
            _runFrame1 = "WomanNPCP1";
            _runFrame2 = "WomanNPCP2";
            // Only the first run frame's pixels feed the collision data, which the constructor
            // hands to the animated character for all frames.
            Texture2D everything = content.Load<Texture2D>("Bitmaps\\WomanNPCP1");
            // Sized width times height so GetData can fill one entry per pixel.
            Color[] allPixels = new Color[everything.Width * everything.Height];
            everything.GetData<Color>(allPixels);
            _collisionData = new CollisionData(allPixels);
            _createSound = content.Load<SoundEffect>("Sounds\\VillagerCreate").CreateInstance();
            _rescueSound = content.Load<SoundEffect>("Sounds\\VillagerSaved").CreateInstance();
            _deathSound = content.Load<SoundEffect>("Sounds\\VillagerDie").CreateInstance();
        }

        /// <summary>
        /// One sound instance is shared by all villagers.
        /// </summary>
        private static SoundEffectInstance _createSound;
        protected override void PlayCreationSound()
        {
            if (GameOptions.SfxEnabled)
            {
                _createSound.Play();
            }
        }

        private static SoundEffectInstance _deathSound;
        protected override void PlayDeathSound()
        {
            if (GameOptions.SfxEnabled)
            {
                _deathSound.Play();
            }
        }

        private static SoundEffectInstance _rescueSound;

        // SPEED CHANGES
        private float MinSpeed = 2f;
        /// <summary>
        /// Bounds for the random walking speed picked in the constructor.
        /// </summary>
        private float MaxSpeed = 4f;

        /// <summary>
        /// The -2.5 X velocity handed to the base is replaced below by a random walking speed,
        /// since WalkSpeed is the X velocity.
        /// </summary>
        public Villager(GameplayScreen game, Vector2 initialPosition)
            : base(game, initialPosition, new Vector2(-2.5F, 0))
        {
            _game = game;
            _villagerCharacter = new AnimatedCharacter(_runFrame1, _runFrame2, _runFrame1, _collisionData, initialPosition);
            _villagerCharacter.IsWalking = true;
            CanBeKilledByArrows = true;
            CollisionRectangle = new Rectangle((int)Position.X, (int)Position.Y - ObjectCharacter.Height, ObjectCharacter.Width, ObjectCharacter.Height);
            
            // NextDouble is in [0, 1), so the speed falls in (-4, -2]; for example 0.5 gives 0.5 *
            // 2 + 2 = 3, negated to -3, which moves the villager left.
            WalkSpeed = -(float)(ArrowInTheKneeGame.random.NextDouble() * (MaxSpeed - MinSpeed) + MinSpeed);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            // A dead villager stops its walk animation and skips both the bounce and the rescue
            // check.
            if (!IsAlive)
            {
                ObjectCharacter.IsWalking = false;
                return;
            }

            // Are the bouncing upwards
            if (GroundLevel <= Position.Y)
            {
                Velocity = new Vector2(Velocity.X, Velocity.Y - BouncePower);
            }

            //is he without off the left side of the screen?
            if (Position.X + _villagerCharacter.Width < 0)
            {
                if (GameOptions.SfxEnabled)
                {
                    _rescueSound.Play();
                }
                // Gives Math.Abs(-10) = 10 points to each player.
                _game.GiveScoreToAllPlayers( Math.Abs(PointsForKilling) );
                RemoveFromGame();
            }
        }
    }

    class Tar : GameObject
    {
        private static String _spriteName;
        private static CollisionData _collisionData;
        private Sprite _objectSprite;
        /// <summary>
        /// Time the tar has existed, accumulated from each frame's elapsed time.
        /// </summary>
        private TimeSpan _duration = TimeSpan.Zero;
        private TimeSpan _maxDuration = TimeSpan.FromSeconds(10);

        public override bool IsFlying
        {
            get
            {
                return true;
            }
        }

        protected override GraphicsCharacter ObjectCharacter
        {
            get { return _objectSprite; }
        }

        public static void LoadContent(ContentManager content)
        {
            _spriteName = "Tar";
            Texture2D everything = content.Load<Texture2D>("Bitmaps\\Tar");
            Color[] allPixels = new Color[everything.Width * everything.Height];
            everything.GetData<Color>(allPixels);
            _collisionData = new CollisionData(allPixels);
        }

        public Tar(GameplayScreen game, Vector2 initialPosition)
            : base(game, initialPosition, Vector2.Zero)
        {
            // Placed one pixel above ground level, whatever Y was passed in.
            Position = new Vector2(initialPosition.X, GroundLevel - 1);
            // The sprite is drawn 20 pixels below the object's position.
            _objectSprite = new Sprite(_spriteName, _collisionData, Position + new Vector2(0, 20));
            _objectSprite.Scale = 2;
            CollisionRectangle = new Rectangle((int)Position.X, (int)Position.Y - ObjectCharacter.Height,
                                               ObjectCharacter.Width, ObjectCharacter.Height);
        }

        public override void Update(GameTime gameTime)
        {
            // Unlike Villager, base.Update is not called here.
            _duration += gameTime.ElapsedGameTime;

            // Strictly greater, so the tar lasts just over ten seconds.
            if (_duration > _maxDuration)
            {
                RemoveFromGame();
            }
        }

        public override void CollisionCheck(GameObject otherObj)
        {
            // Sets the flag on whatever object is passed in; nothing here clears it.
            otherObj.InTar = true;
        }
    }
}
