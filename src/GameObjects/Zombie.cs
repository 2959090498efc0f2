using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using ArrowInTheKnee.Graphics;

namespace ArrowInTheKnee.GameObjects
{
    /// <summary>
    /// A ground attacker that either rises out of the dirt over one second and then walks, or
    /// spawns already walking.
    /// </summary>
    class Zombie : GroundBaddie
    {
        //Settings for drawing and spawning.
        private const int SpawnAreaLeftEdge = 260;
        private const int SpawnAreaRightEdge = 1200;

        //Zombie Except here's where we get complicated --
        //sometimes zombies are crawling from the ground, other
        //times they're walkin' around upside down.
        private enum ZombieState
        {
            Rising,
            Walking
        }
        private ZombieState _currentZombieState = ZombieState.Rising; //for tracking...

        private ZombieState CurrentZombieState
        {
            get { return _currentZombieState; }
            // The walking sprites are loaded only on the move from Rising to Walking; setting
            // Walking again, or setting Rising, keeps the current character.
            set
            {
                //When you start walking, things look upside-down.
                //Right now that means you get new walking textures.
                //But there's probably a better way to just flip
                //everything. Probably.
                if (ZombieState.Rising == _currentZombieState &&
                    ZombieState.Walking == value)
                {
                    _animatedCharacter = new AnimatedCharacter(_headDownWalk1Name, _headDownWalk2Name,
                        _attackName, _collisionData, Position);

                }
                _currentZombieState = value;
            }
        }

        private bool _headDown = true;

        //Graphics data.
        private static string _headUpWalk1Name;
        private static string _headUpWalk2Name;
        private static string _headDownWalk1Name;
        private static string _headDownWalk2Name;
        private static string _crawlUpName;
        private static string _attackName;

        private AnimatedCharacter _animatedCharacter;

        private static CollisionData _collisionData;
        private static int _collisionBoxWidth;
        private static int _collisionBoxHeight;

        private static SoundEffectInstance _createSound;
        private static SoundEffectInstance _damageSound;
        private static SoundEffectInstance _deathSound;

        //Create and Initialize stuff
        protected override int DamagePerHit { get { return 1; } }
        protected override int InitialHealth { get { return 1; } }
        protected override float MinSpeed { get { return 0.5f; } }
        protected override float MaxSpeed { get { return 4; } }

        //For drawing the Zombie rising
        private TimeSpan _timeToRise = TimeSpan.FromSeconds(1);
        private TimeSpan _timeSpentRising = TimeSpan.Zero;

        private float PercentageAboveGround
        {
            get
            {
                if (ZombieState.Rising == CurrentZombieState)
                {
                    // Returns 0 to 100. Halfway through the one second rise, at 500 ms, this gives
                    // 50. The value can go past 100 on the last frame, before the state changes to
                    // Walking.
                    return (float)(_timeSpentRising.TotalMilliseconds * 100 / _timeToRise.TotalMilliseconds);
                }
                else
                {
                    return 100;
                }
            }
        }

        protected override bool ReadyForAttack
        {
            // A zombie still rising can never attack, whatever the base class decides.
            get { return ZombieState.Walking == CurrentZombieState && base.ReadyForAttack; }
        }

        //GameObject
        protected override GraphicsCharacter ObjectCharacter { get { return _animatedCharacter; } }

        //Static Loader
        public static void LoadContent(ContentManager content)
        {
            _headUpWalk1Name = @"Zombie";
            _headUpWalk2Name = @"Zombie2";
            _headDownWalk1Name = @"Zombie P4";
            _headDownWalk2Name = @"Zombie P5";
            _crawlUpName = @"Zombie P3";
            _attackName = @"Zombie P6";

            //Creating collision data based on the original sprite, so save this instance for now.
            Texture2D originalSprite = content.Load<Texture2D>(@"Bitmaps\Zombie P4");
            _collisionBoxWidth = originalSprite.Width;
            _collisionBoxHeight = originalSprite.Height;

            //and then do the whole "figure out which pixels in the sprite are solid" thing.
            Color[] pixelDataFromSpriteSheet = new Color[originalSprite.Width * originalSprite.Height];
            originalSprite.GetData<Color>(pixelDataFromSpriteSheet);
            _collisionData = new CollisionData(pixelDataFromSpriteSheet);


            _createSound = content.Load<SoundEffect>(@"Sounds\ZombieCreate").CreateInstance();
            _damageSound = content.Load<SoundEffect>(@"Sounds\ZombieDamage").CreateInstance();
            _deathSound = content.Load<SoundEffect>(@"Sounds\ZombieDie").CreateInstance();
        }

        protected override void PlayCreationSound()
        {
            if (GameOptions.SfxEnabled) { _createSound.Play(); }
        }

        protected override void PlayDamageSound()
        {
            if (GameOptions.SfxEnabled) { _damageSound.Play(); }
        }

        protected override void PlayDeathSound()
        {
            if (GameOptions.SfxEnabled) { _deathSound.Play(); }
        }

        //Constructor
        public Zombie(GameplayScreen game, Vector2 initialPosition, float difficultyFactor, bool crawlFromUnderground) :
            base(game, initialPosition, difficultyFactor)
        {
            //if the zombie should come crawling up out of the dirt, these settings:
            if (crawlFromUnderground)
            {
                //Truncate the initialPosition.X to a reasonable spot.
                initialPosition.X = ArrowInTheKneeGame.random.Next(SpawnAreaLeftEdge, SpawnAreaRightEdge);
                Position = initialPosition;

                _currentZombieState = ZombieState.Rising;
                _animatedCharacter = new AnimatedCharacter(_crawlUpName, _crawlUpName,
                    _crawlUpName, _collisionData, initialPosition);
                CollisionRectangle = new Rectangle((int)Position.X,
                    (int)Position.Y - _collisionBoxHeight, _collisionBoxWidth,
                    _collisionBoxHeight);

                // Dirt is drawn 10 pixels below ground level at the spawn point; the pool keeps
                // only the newest 25 pieces.
                _game.DirtPoolInstance.AddDirt(new Dirt(_game, new Vector2(initialPosition.X,
                    GroundLevel + 10), 1));

                // Stands still while rising; GroundBaddie.Update sets the walking speed again once
                // the zombie is on the ground and ready.
                WalkSpeed = 0;
            }
            else //otherwise walk straight up to the castle and get busy smashing...
            {
                _currentZombieState = ZombieState.Walking;

                _animatedCharacter = new AnimatedCharacter(_headDownWalk1Name, _headDownWalk2Name,
                    _attackName, _collisionData, initialPosition);

                CollisionRectangle = new Rectangle((int)Position.X,
                    (int)Position.Y - _animatedCharacter.Height,
                    _animatedCharacter.Width, _animatedCharacter.Height);
            }
        }

        /// <summary>
        /// Resets a zombie so it can be used again. It must redo everything the constructor does,
        /// apart from the collision rectangle.
        /// </summary>
        public void Initialize(Vector2 initialPosition, float difficultyFactor, bool crawlFromUnderground)
        {
            IsAlive = true;
            IsOutOfGame = false;
            Health = InitialHealth;
            _timeSpentRising = TimeSpan.Zero;
            _headDown = true;

            Position = initialPosition;
            InitializeRandomVelocity(difficultyFactor);

            //if the zombie should come crawling up out of the dirt, these settings:
            if (crawlFromUnderground)
            {
                //Truncate the initialPosition.X to a reasonable spot.
                initialPosition.X = ArrowInTheKneeGame.random.Next(SpawnAreaLeftEdge, SpawnAreaRightEdge);
                Position = initialPosition;

                _currentZombieState = ZombieState.Rising;
                _animatedCharacter = new AnimatedCharacter(_crawlUpName, _crawlUpName,
                    _crawlUpName, _collisionData, initialPosition);

                _game.DirtPoolInstance.AddDirt(new Dirt(_game, new Vector2(initialPosition.X,
                    GroundLevel + 10), 1));

                WalkSpeed = 0;
            }
            else //otherwise walk straight up to the castle and get busy smashing...
            {
                _currentZombieState = ZombieState.Walking;

                _animatedCharacter = new AnimatedCharacter(_headDownWalk1Name, _headDownWalk2Name,
                    _attackName, _collisionData, initialPosition);
            }
        }

        public override void Update(GameTime gameTime)
        {
            //If some hooligan killed the Zombie while he was just chillin' in the dirt,
            //well we need to set things back to the "walking" state so he doesn't get
            //all confused.
            if (false == IsAlive)
            {
                CurrentZombieState = ZombieState.Walking;
            }

            //Then we're back to the standard update protocol
            base.Update(gameTime);

            if (ZombieState.Rising == CurrentZombieState)
            {
                _timeSpentRising += gameTime.ElapsedGameTime;

                // Pushes the sprite down by the part still underground. At 25% above ground and a
                // height of 80, Y grows by 60.
                Vector2 temp = Position;
                temp.Y += ObjectCharacter.Height *
                    ((100 - PercentageAboveGround) / 100);
                Position = temp;

                //check to see if the Zombie is done crawlin' out of the ground:
                if (_timeSpentRising > _timeToRise)
                {
                    CurrentZombieState = ZombieState.Walking;
                }
            }
            else if (_headDown &&
                410 > Position.X)
            {
                _animatedCharacter = new AnimatedCharacter(_headUpWalk1Name, _headUpWalk2Name,
                    _attackName, _collisionData, Position);

                _headDown = false;
            }
        }

        public override void Draw(SpriteBatch sb)
        {
            //For drawing, use the preexisting color if the Zombie is walking,
            //or the level brightness color if the Zombie is crawling out of the ground.
            Color color = 
                (Color.White == _color) ? _game.DaylightLevel : _color;

            _animatedCharacter.Draw(sb,
                (int)(ObjectCharacter.Height * (PercentageAboveGround / 100)), color);

            if (this.Frozen && !this.IsFlying) { DrawIce(sb); }
        }
    }
}
