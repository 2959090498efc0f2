/*
 * Keeps a castle-repair unit at a repair hardpoint taken from the castle. It alternates between
 * two sprite frames on a half-second timer and repairs the castle on every switch to the second
 * frame. When castle health reaches its initial value it stops repairing, flips its sprite and
 * attacks most baddies that collide with it, crediting the owning player. LoadContent must run
 * before any instance is built, because the sprites, collision data and sounds are static and
 * shared by all repairmen. Kill frees the hardpoint for later use.
 */
namespace ArrowInTheKnee.GameObjects
{
    using System;
    using Graphics;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;

    /// <summary>
    ///  Repairs castle.
    /// </summary>
    internal class Repairman : GameCharacter
    {
        /// <summary>
        /// Player who is credited with points, money and a kill when this repairman's attack
        /// succeeds.
        /// </summary>
        private Player _owner;
        /// <summary>
        /// Set in Damage and cleared in Update once that baddie is dead, so the player who slew it
        /// can be thanked.
        /// </summary>
        private Baddie _lastBaddieToDamage = null;
        /// <summary>
        /// Adds up elapsed game time until it passes _timeUntilFrameSwitch, then resets to zero.
        /// </summary>
        private TimeSpan _timeInCurrentFrame = TimeSpan.Zero;
        private TimeSpan _timeUntilFrameSwitch = TimeSpan.FromMilliseconds(500.0);
        private int _health;
        /// <summary>
        /// Repair is applied only on the switch to the second frame, so at 500 ms per frame the
        /// castle gains about one point per second.
        /// </summary>
        private int DamageToRepair = 1;
        private RepairHardpoint _hardpoint;
        /// <summary>
        /// True while the castle is at full health; in this state the repairman fights instead of
        /// repairing.
        /// </summary>
        private bool doneRepairing = false;
        private string _currentFrame;
        private static string _sprite1Name;
        private static string _sprite2Name;
        private static CollisionData _collisionData;
        /// <summary>
        /// Static, so the ten-second limit on taunts applies across all repairmen, not to each one.
        /// </summary>
        private static DateTime _timeOfLastTaunt = DateTime.Now;
        private static TimeSpan _minTimeBetweenTaunts = TimeSpan.FromSeconds(10.0);
        private AnimatedCharacter _objectCharacter;
        private static SoundEffectInstance _createSound;
        private static SoundEffectInstance _deathSound;
        private static SoundEffectInstance _dragonSound;
        private static SoundEffectInstance _finishSound;
        private static SoundEffect[] _killSound = new SoundEffect[2];
        /// <summary>
        /// Indexed by PlayerIndex cast to int, so the four entries match players One to Four.
        /// </summary>
        private static SoundEffect[] _thankYouSound = new SoundEffect[4];

        protected override int DamagePerHit
        {
            get { return 2; }
        }

        protected override int InitialHealth
        {
            get { return 2; }
        }

        protected override GraphicsCharacter ObjectCharacter
        {
            get { return this._objectCharacter; }
        }

        /// <summary>
        /// Collision data is built only from the first sprite's pixels and is used for both frames.
        /// </summary>
        public static void LoadContent(ContentManager content)
        {
            _sprite1Name = "RepairManP1";
            _sprite2Name = "RepairManP2";
            Texture2D collisionTexture = content.Load<Texture2D>(@"Bitmaps\" + _sprite1Name);
            // The buffer holds one Color per texel, which GetData fills from the texture.
            Color[] colorOfPixels = new Color[collisionTexture.Width * collisionTexture.Height];
            collisionTexture.GetData<Color>(colorOfPixels);
            _collisionData = new CollisionData(colorOfPixels);

            // Each of these four is a single SoundEffectInstance shared by every repairman, while
            // the kill and thank-you sounds are played straight from the SoundEffect.
            _createSound = content.Load<SoundEffect>(@"Sounds\RepairmanCreate").CreateInstance();
            _deathSound = content.Load<SoundEffect>(@"Sounds\RepairmanDie").CreateInstance();
            _dragonSound = content.Load<SoundEffect>(@"Sounds\RepairmanDragon").CreateInstance();
            _finishSound = content.Load<SoundEffect>(@"Sounds\RepairmanFinish").CreateInstance();

            _killSound[0] = content.Load<SoundEffect>(@"Sounds\RepairmanHateZombies");
            _killSound[1] = content.Load<SoundEffect>(@"Sounds\RepairmanHammer");

            _thankYouSound[0] = content.Load<SoundEffect>(@"Sounds\RepairmanThanksBlue");
            _thankYouSound[1] = content.Load<SoundEffect>(@"Sounds\RepairmanThanksRed");
            _thankYouSound[2] = content.Load<SoundEffect>(@"Sounds\RepairmanThanksGreen");
            _thankYouSound[3] = content.Load<SoundEffect>(@"Sounds\RepairmanThanksYellow");
        }

        protected override void PlayCreationSound()
        {
            // The arrival sound is skipped when the castle is already at full health.
            if (GameOptions.SfxEnabled == true && _game.castle.Health < Castle.InitialHealth)
            {
                _createSound.Play();
            }
        }

        protected override void PlayDeathSound()
        {
            if (GameOptions.SfxEnabled == true)
            {
                _deathSound.Play();
            }
        }

        public static void PlayDragonSound()
        {
            if (GameOptions.SfxEnabled == true)
            {
                _dragonSound.Play();
            }
        }

        public Repairman(GameplayScreen game, Player owner)
            : base(game, Vector2.Zero, new Vector2(3f, 0f), 1.0f)
        {
            // When the game reports no room for more repairmen, the constructor returns before it
            // claims a hardpoint.
            if (game.SpaceForMoreRepairmen == false)
            {
                return;
            }

            _game = game;
            _owner = owner;
            _health = InitialHealth;
            this.WalkSpeed = 0.0f;
            _currentFrame = _sprite1Name;

            // The hardpoint is claimed here, and Kill releases it by clearing _isOccupied.
            _hardpoint = _game.castle.GetAvailableRepairHardpoint();
            this.Position = _hardpoint._location;

            _objectCharacter = new AnimatedCharacter(_sprite1Name, _sprite2Name, _sprite2Name, _collisionData, this.Position);
            _objectCharacter.IsWalking = false;
            // The rectangle's top is Position.Y minus the sprite height, so Position marks the
            // bottom-left corner of the sprite.
            this.CollisionRectangle = new Rectangle((int)this.Position.X, (int)this.Position.Y - this.ObjectCharacter.Height, this.ObjectCharacter.Width, this.ObjectCharacter.Height);
            // A random start of 0 to 399 ms keeps repairmen created at the same moment from
            // animating in step.
            _timeInCurrentFrame = TimeSpan.FromMilliseconds(ArrowInTheKneeGame.random.Next(0, 400));
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // The castle has taken damage again, so repairing resumes and the sprite turns back.
            if (doneRepairing && _game.castle.Health < Castle.InitialHealth)
            {
                this.doneRepairing = false;
                this.ObjectCharacter.FlipSprite = false;
            }

            if (!this.IsAlive || this.doneRepairing)
            {
                return;
            }

            // Done repairing
            if (_game.castle.Health == Castle.InitialHealth)
            {
                this.doneRepairing = true;
                this.ObjectCharacter.FlipSprite = true;
                if (GameOptions.SfxEnabled)
                {
                    _finishSound.Play();
                }
                if (this._currentFrame == _sprite2Name)
                {
                    this._currentFrame = _sprite1Name;
                    this._objectCharacter.ShowAnimationFrame(this._currentFrame);
                    this._timeInCurrentFrame = TimeSpan.Zero;
                }
                return;
            }

            _timeInCurrentFrame += gameTime.ElapsedGameTime;
            // For example, at 16 ms per update the timer passes 500 ms on the 32nd update, at 512
            // ms.
            if (_timeInCurrentFrame > _timeUntilFrameSwitch)
            {
                if (this._currentFrame == _sprite1Name)
                {
                    this._currentFrame = _sprite2Name;
                    _game.castle.Repair(DamageToRepair);
                }
                else
                {
                    this._currentFrame = _sprite1Name;
                }
                this._objectCharacter.ShowAnimationFrame(this._currentFrame);
                this._timeInCurrentFrame = TimeSpan.Zero;
            }

            // This check runs only while the repairman is repairing, because Update returns
            // earlier when it is dead or done.
            if (_lastBaddieToDamage != null)
            {
                if (_lastBaddieToDamage.IsAlive == false)
                {
                    if (_lastBaddieToDamage.Slayer != null)
                    {
                        PlayerIndex playerIndex = _lastBaddieToDamage.Slayer.Index;
                        if (GameOptions.SfxEnabled)
                        {
                            // The thank-you is picked by the slayer's index.
                            _thankYouSound[(int)playerIndex].Play();
                        }
                    }
                    _lastBaddieToDamage = null;
                }
            }
        }

        public override void CollisionCheck(GameObject otherObj)
        {
            // The repairman hits back only while done repairing, and never against a Ninja,
            // Fireball, Dragon or Glutton.
            if (this.doneRepairing && otherObj is Baddie && !(otherObj is Ninja) && !(otherObj is Fireball) && !(otherObj is Dragon) && !(otherObj is Glutton))
            {

                // Score, money and kill count change only when Attack returns true.
                if (Attack(otherObj))
                {
                    _owner.Points += otherObj.PointsForKilling;
                    otherObj.ShowDeathScore(_owner.PlayerColor);
                    _owner.TotalMoneyEarned += otherObj.PointsForKilling;

                    if (otherObj is Baddie)
                        _owner.TotalBaddiesKilled++;

                    // Taunts are timed by wall-clock DateTime.Now, not game time, so pausing does
                    // not hold back the ten-second limit.
                    if (DateTime.Now - _timeOfLastTaunt > _minTimeBetweenTaunts && GameOptions.SfxEnabled)
                    {
                        _timeOfLastTaunt = DateTime.Now;
                        if (otherObj is Zombie)
                        {
                            _killSound[0].Play();
                        }
                        else
                        {
                            _killSound[1].Play();
                        }
                    }
                }
            }
        }

        public override bool Damage(GameObject objectDoingDamage, int damageToInflict)
        {
            if (objectDoingDamage is Baddie)
            {
                // The attacker is recorded before base.Damage runs, so it is remembered even if
                // this hit kills the repairman.
                this._lastBaddieToDamage = (Baddie)objectDoingDamage;
            }
            return base.Damage(objectDoingDamage, damageToInflict);
        }

        public override void Kill()
        {
            base.Kill();

            // Freeing the hardpoint lets GetAvailableRepairHardpoint hand it to a new repairman.
            this._hardpoint._isOccupied = false;
        }
    }
}
