/*
 * Controls a boss dragon. It first drifts right across the distance, small, dark and unhittable,
 * and once past the right edge it reappears full size and runs a state machine. In FrontAttack it
 * hovers around a random point and fires fireballs at the castle. FlyingToBack and BackAttack take
 * it behind the players, EatingPlayer swoops at a random living player, and FlyingToFront returns
 * it. The AttackState setter runs each state's entry actions and sets the sprite flip, while
 * Update steers within the current state. Damage accepts only charged arrows; it sends the dragon
 * to the back and drops enemy waves at each fifth of its health.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ArrowInTheKnee.Graphics;

namespace ArrowInTheKnee.GameObjects
{
    class ShadowDragon : Dragon
    {
        /// <summary>
        /// Where the dragon is placed on arriving and on entering FrontAttack; also the point
        /// FlyingToBack flies toward.
        /// </summary>
        Vector2 _castleAttackPosition = new Vector2(1000f, 0f);
        /// <summary>
        /// Entering BackAttack places the dragon here, and FlyingToFront flies toward it, finishing
        /// once Y reaches 0.
        /// </summary>
        Vector2 _backStartPosition = new Vector2(-800f, 0f);
        /// <summary>
        /// The hover point during BackAttack; the dragon stops once both coordinates are reached or
        /// passed.
        /// </summary>
        Vector2 _backHoverPosition = new Vector2(-300f, 400f);
        Vector2 _approachingVelocity = new Vector2(2f, 0f);

        /// <summary>
        /// Offset from Position to the mouth, used both to aim at the player and to test contact.
        /// </summary>
        Vector2 MouthOffset = new Vector2(370f, -200f);
        /// <summary>
        /// Spawn offset for fireballs and for the enemies dropped at each health threshold.
        /// </summary>
        Vector2 FireballOffset = new Vector2(10f, -250f);
        /// <summary>
        /// Picked once in the constructor from _flyingArea; FrontAttack steering pulls toward it.
        /// </summary>
        Vector2 _flyingCenter;

        const float _rightEdgeOfScreen = 1280f;

        const float FireballVelocity = 6f;

        /// <summary>
        /// Time spent in BackAttack; reset on entering that state and compared against
        /// TimeBeforeDragonWillEatPlayer.
        /// </summary>
        TimeSpan _preparingToEatTime = TimeSpan.Zero;
        TimeSpan TimeBeforeDragonWillEatPlayer = TimeSpan.FromMilliseconds(2000.0);

        protected override TimeSpan AttackCooldownTime
        {
            get { return TimeSpan.FromSeconds(5.0); }
        }

        enum ShadowDragonState
        {
            FrontAttack,
            FlyingToBack,
            BackAttack,
            FlyingToFront,
            EatingPlayer,
        }
        int _numPlayersInGame;
        Player _playerToEat;
        ShadowDragonState _attackState;
        ShadowDragonState AttackState
        {
            get { return _attackState; }
            set
            {
                // Re-assigning the current state runs no entry actions; for example, setting
                // FrontAttack while already in FrontAttack does not snap the position. The
                // constructor sets the field directly, so no entry action runs at creation either.
                if (value == _attackState)
                {
                    return;
                }

                _attackState = value;

                switch (_attackState)
                {
                    case ShadowDragonState.FrontAttack:
                        // An instant teleport, not a flight.
                        Position = _castleAttackPosition;
                        break;
                    case ShadowDragonState.BackAttack:
                        Position = _backStartPosition;
                        _preparingToEatTime = TimeSpan.Zero;
						if (GameOptions.SfxEnabled)
						{
							_behindYouSound.Play();
						}
						break;
                    // Entering FlyingToFront calls Attack(), which restarts the attack cooldown, if
                    // it has run out, before the next front attack.
                    case ShadowDragonState.FlyingToFront:
                        Attack();
                        break;
                    case ShadowDragonState.EatingPlayer:
                        // May leave _playerToEat null; the EatingPlayer case in Update then
                        // switches to FlyingToFront.
                        _playerToEat = _game.GetRandomLivingPlayer();

                        // Holds the attack frame while diving; FlyingToFront and a successful eat
                        // clear FreezeFrame.
                        _animatedCharacter.ShowAnimationFrame(_attackName);
                        _animatedCharacter.FreezeFrame = true;
                        break;
                }

                // Faces the other way whenever it is behind the players or travelling there.
                ObjectCharacter.FlipSprite =
                    _attackState == ShadowDragonState.BackAttack ||
                    _attackState == ShadowDragonState.FlyingToBack ||
                    _attackState == ShadowDragonState.EatingPlayer;
            }
        }

        protected Rectangle _flyingArea = new Rectangle(500, 450, 100, 50);
        /// <summary>
        /// The fraction of the offset to the flying center added to the velocity each FrontAttack
        /// update.
        /// </summary>
        protected float MaxVelocityDelta = 5f / 1000f;
        protected override TimeSpan AttackWindupTime
        {
            get { return TimeSpan.FromMilliseconds(1000.0); }
        }
        protected override int DamagePerHit { get { return 5; } }
        int _initialHealth = 30;
        protected override int InitialHealth { get { return _initialHealth; } }

        public override bool IsFlying { get { return IsAlive; } }

        protected override float MinSpeed { get { return 0.1f; } }
        protected override float MaxSpeed
        {
            get
            {
                // The two transit states fly at 14, twice the normal cap of 7.
                return (AttackState == ShadowDragonState.FlyingToBack || AttackState == ShadowDragonState.FlyingToFront)
                    ? 2 * 7.0f
                    : 7.0f;
            }
        }
        protected override TimeSpan ThawTime
        {
            get
            {
                return TimeSpan.FromMilliseconds(500.0);
            }
        }

        static string _fly1Name;
        static string _fly2Name;
        static string _attackName;
        static string _windUpName;
        static CollisionData _collisionData;

        AnimatedCharacter _animatedCharacter;

        protected override GraphicsCharacter ObjectCharacter
        {
            get { return _animatedCharacter; }
        }

        public static void LoadContent(ContentManager content)
        {
            _fly1Name = "ShadowP1";
            _fly2Name = "ShadowP4";
            _attackName = "ShadowP2";
            _windUpName = "ShadowP3";

            Texture2D texture = content.Load<Texture2D>(@"Bitmaps\ShadowP1");
            Color[] pixels = new Color[texture.Width * texture.Height];
            texture.GetData(pixels);
            _collisionData = new CollisionData(pixels);

            _approachSound = content.Load<SoundEffect>(@"Sounds\DragonApproach").CreateInstance();
            _createSound = content.Load<SoundEffect>(@"Sounds\DragonCreate").CreateInstance();
            _damageSound = content.Load<SoundEffect>(@"Sounds\DragonDamage");
            _deathSound = content.Load<SoundEffect>(@"Sounds\DragonDie").CreateInstance();
            _destructionSound = content.Load<SoundEffect>(@"Sounds\ShadowDragonDestruction").CreateInstance();
            _laughSound = content.Load<SoundEffect>(@"Sounds\ShadowDragonLaugh").CreateInstance();
            _behindYouSound = content.Load<SoundEffect>(@"Sounds\ShadowDragonBehindYou").CreateInstance();
        }

        static SoundEffectInstance _approachSound;
        static SoundEffectInstance _createSound;
        static SoundEffect _damageSound;
        static SoundEffectInstance _deathSound;
        static SoundEffectInstance _destructionSound;
        static SoundEffectInstance _laughSound;
        static SoundEffectInstance _behindYouSound;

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

        public ShadowDragon(GameplayScreen game, Vector2 initialPosition, float difficultyFactor, int numPlayersInGame) : base(game, initialPosition, difficultyFactor)
        {
            _attackState = ShadowDragonState.FrontAttack;
            _flyingCenter = GetRandomFlyingCenter();

            // Health scales with the player count; with 2 players it is 60, giving thresholds
            // every 12 points.
            _initialHealth *= numPlayersInGame;
            _numPlayersInGame = numPlayersInGame;
            Health = _initialHealth;

            // Replaced by _approachingVelocity on the first approaching Update.
            Velocity = new Vector2(-MaxSpeed, 0f);

            // Arrows cannot kill it during the approach; this is switched on when it arrives.
            this.CanBeKilledByArrows = false;

            _animatedCharacter = new AnimatedCharacter(_fly1Name, _fly2Name, _attackName, _windUpName,
                _collisionData, initialPosition, 0.0f);

            _animatedCharacter.IsWalking = true;

            CollisionRectangle = new Rectangle((int)Position.X, (int)Position.Y - ObjectCharacter.Height, ObjectCharacter.Width, ObjectCharacter.Height);

            this.HasAttackWindUp = true;

            this.IsApproachingCastle = true;

            // The near-black tint and quarter scale make the distant look, both undone on arrival.
            _color = new Color(0.1f, 0.1f, 0.1f);
            ObjectCharacter.Scale = 0.25f;
            ObjectCharacter.FlipSprite = true;

            game.DistantDragonsToDraw = true;
        }

        public override void Update(GameTime gameTime)
        {
            // While dead or frozen, only the base update runs: no steering and no state changes.
            if (!IsAlive || Frozen)
            {
                base.Update(gameTime);
                return;
            }

            // Moves right at 2 per update; once X passes 1280 it arrives at full size and turns
            // hittable.
            if (IsApproachingCastle)
            {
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

                    Position = _castleAttackPosition;

                    ObjectCharacter.FlipSprite = false;

                    ObjectCharacter.Scale = 1f;

                    _color = Color.LightPink;
                }
            }
            else
            {
                Vector2 vecToCenter;
                switch (AttackState)
                {
                    case ShadowDragonState.FrontAttack:
                        // Spring-like steering, clamped to MaxSpeed. At 100 units to the right of
                        // the center, velocity X gains 0.5 per update.
                        vecToCenter = Velocity + ((_flyingCenter - Position) * MaxVelocityDelta);

                        if (vecToCenter.Length() > MaxSpeed)
                        {
                            vecToCenter.Normalize();
                            vecToCenter *= MaxSpeed;
                        }

                        Velocity = vecToCenter;

                        // Starts a windup when ready and fires when the windup finishes; it stops
                        // firing once the castle is destroyed.
                        if (ReadyForAttack)
                        {
                            if (!_game.castle.Destroyed)
                            {
                                if (!WindingUpForAttack)
                                {
                                    WindingUpForAttack = true;
                                }

                                if (FinishedWindingUpForAttack)
                                {
                                    WindingUpForAttack = false;

                                    Attack();

                                    // Aims from the fireball spawn point at the castle center,
                                    // normalised to speed 6.
                                    var fireballVelocity = _game.castle.Center - (Position + FireballOffset);

                                    fireballVelocity.Normalize();
                                    fireballVelocity *= FireballVelocity;

                                    _game.AddObject(new ShadowFire(_game, Position + FireballOffset, fireballVelocity, DifficultyFactor));
									if (GameOptions.SfxEnabled)
									{
										_destructionSound.Play();
									}
								}
                            }
                        }

                        break;
                    case ShadowDragonState.FlyingToBack:
                        // Flies toward (1000, 0) until Y is 0 or less; the BackAttack entry then
                        // teleports it to (-800, 0).
                        vecToCenter = _castleAttackPosition - Position;

                        vecToCenter.Normalize();
                        vecToCenter *= MaxSpeed;

                        Velocity = vecToCenter;

                        if (Position.Y <= 0)
                        {
                            AttackState = ShadowDragonState.BackAttack;
                        }

                        break;
                    case ShadowDragonState.BackAttack:
                        // After more than 2 seconds, and once an attack is ready, it goes for a
                        // player; until then it moves to the hover point and stops there.
                        _preparingToEatTime += gameTime.ElapsedGameTime;

                        if (_preparingToEatTime > TimeBeforeDragonWillEatPlayer && ReadyForAttack)
                        {
                            AttackState = ShadowDragonState.EatingPlayer;
                        }
                        else if (Position.X >= _backHoverPosition.X && Position.Y >= _backHoverPosition.Y)
                        {
                            Velocity = Vector2.Zero;
                        }
                        else
                        {
                            vecToCenter = _backHoverPosition - Position;

                            if (vecToCenter.Length() > MaxSpeed)
                            {
                                vecToCenter.Normalize();
                                vecToCenter *= MaxSpeed;
                            }

                            Velocity = vecToCenter;
                        }

                        break;
                    case ShadowDragonState.FlyingToFront:
                        // Flies toward (-800, 0) and finishes when Y is at most 0; the FrontAttack
                        // entry then teleports it to (1000, 0).
                        vecToCenter = _backStartPosition - Position;

                        vecToCenter.Normalize();
                        vecToCenter *= MaxSpeed;

                        // Clears a frozen attack frame left over when a hit interrupted
                        // EatingPlayer.
                        _animatedCharacter.FreezeFrame = false;

                        Velocity = vecToCenter;

                        if (Position.Y <= _backStartPosition.Y)
                        {
                            AttackState = ShadowDragonState.FrontAttack;
                        }

                        break;
                    case ShadowDragonState.EatingPlayer:
                        if (_playerToEat == null)
                        {
                            AttackState = ShadowDragonState.FlyingToFront;
                        }
                        else
                        {
                            // Steers so that the mouth, not the Position origin, heads at the
                            // player.
                            vecToCenter = _playerToEat.Position - (Position + MouthOffset);

                            vecToCenter.Normalize();
                            vecToCenter *= MaxSpeed;

                            Velocity = vecToCenter;

                            // when dragon's mouth reaches player, then "eat" player
                            if (Position.Y + MouthOffset.Y >= _playerToEat.Position.Y)
                            {
                                // The chosen player dies, the frame unfreezes, and the dragon
                                // heads back to the front.
                                _playerToEat.KillOffScreen();
                                _animatedCharacter.FreezeFrame = false;
                                AttackState = ShadowDragonState.FlyingToFront;
                            }
                        }

                        break;
                    default:
                        break;
                }

                base.Update(gameTime);
            }
        }

        public override void CollisionCheck(GameObject otherObj)
        {
            // While approaching it ignores all collisions, so arrows pass through it.
            if (IsApproachingCastle)
            {
                return;
            }

            // Standard arrows are destroyed on contact; Damage below still ignores them.
            if (otherObj is ArrowStandard)
            {
                otherObj.Kill();
            }

            base.CollisionCheck(otherObj);
        }

        public override bool Damage(GameObject objectDoingDamage, int damageToInflict)
        {
            // A PatellaSmasher only triggers a laugh; the check below then rejects it.
            if (objectDoingDamage is PatellaSmasher)
            {
				if (GameOptions.SfxEnabled)
				{
					_laughSound.Play();
				}
            }

            if (!(objectDoingDamage is ArrowCharged))
            {
                return false;
            }

            // A charged-arrow hit while behind or diving cancels the attack and returns the dragon
            // to the front, and the damage still applies via base.
            if (ShadowDragonState.BackAttack == AttackState || ShadowDragonState.EatingPlayer == AttackState)
            {
                AttackState = ShadowDragonState.FlyingToFront;
            }
            else if (ShadowDragonState.FrontAttack == AttackState)
            {
                // A phase change happens only when health lands exactly on a multiple of a fifth.
                // With one player, 30 health and thresholds of 6: dropping to 24 sends it back
                // with wave 5 - 24/6 = 1 (4 zombies), and dropping to 0 gives wave 5 (10 zombies).
                int healthAfterDamage = Health - damageToInflict;

                if (healthAfterDamage % (InitialHealth / 5) == 0)
                {
                    AttackState = ShadowDragonState.FlyingToBack;

                    // With 3 or more players each wave is doubled.
                    int numItemMultiplier = _numPlayersInGame > 2 ? 2 : 1;

                    switch (5 - (healthAfterDamage / (InitialHealth / 5)))
                    {
                        case 1:
                            for (int i = 0; i < 4 * numItemMultiplier; ++i)
                            {
                                Zombie z = _game.ZombiePoolInstance.GetNewZombie(Position + FireballOffset, DifficultyFactor, false);
                                z.LaunchDownwards();
                                _game.AddObject(z);
                            }
                            break;
                        case 2:
                            for (int i = 0; i < 3 * numItemMultiplier; ++i)
                            {
                                Brute brute = new Brute(_game, Position + FireballOffset, DifficultyFactor);
                                brute.LaunchDownwards();
                                _game.AddObject(brute);
                            }

                            break;
                        case 3:
                            for (int i = 0; i < 2 * numItemMultiplier; ++i)
                            {
                                ZombieBrute zombieBrute = new ZombieBrute(_game, Position + FireballOffset, DifficultyFactor);
                                zombieBrute.LaunchDownwards();
                                _game.AddObject(zombieBrute);
                            }

                            break;
                        case 4:
                            for (int i = 0; i < 1 * numItemMultiplier; ++i)
                            {
                                Glutton glutton = new Glutton(_game, Position + FireballOffset, DifficultyFactor, false);
                                glutton.LaunchDownwards();
                                _game.AddObject(glutton);
                            }

                            break;
                        case 5:
                            for (int i = 0; i < 10 * numItemMultiplier; ++i)
                            {
                                Zombie z = _game.ZombiePoolInstance.GetNewZombie(Position + FireballOffset, DifficultyFactor, false);
                                z.LaunchDownwards();
                                _game.AddObject(z);
                            }

                            break;
                    }
                }
            }

            return base.Damage(objectDoingDamage, damageToInflict);
        }

        private Vector2 GetRandomFlyingCenter()
        {
            // Random.Next excludes the upper bound, so x falls in 500 to 599 and y in 450 to 499.
            int x = ArrowInTheKneeGame.random.Next(_flyingArea.Left, _flyingArea.Right);
            int y = ArrowInTheKneeGame.random.Next(_flyingArea.Top, _flyingArea.Bottom);

            return new Vector2(x, y);
        }
    }
}
