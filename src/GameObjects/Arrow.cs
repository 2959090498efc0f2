/*
 * Holds the flight, sticking and scoring logic shared by arrows. Update moves the arrow through
 * the base object until a vertical speed of zero marks a landing, and the arrow then sits in the
 * ground for 3 seconds. CollisionCheck tests other objects pixel by pixel, damages them, credits
 * the owner through KillObject on a kill, and lets HitObject pin the arrow to its target for up to
 * 6 seconds. Initialize resets all of this so one object can be fired again. LoadContent must run
 * before any arrow lands or hits, because the sprite names are read then.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SpriteSheetRuntime;
using System.Diagnostics;

using ArrowInTheKnee.Graphics;

namespace ArrowInTheKnee.GameObjects
{
    abstract class Arrow : GameObject
    {
         private static string[] _spriteBloodName = new string[4];
         private static string[] _spriteDirtName = new string[4];
        /// <summary>
        /// Caps the number of missed per-pixel tests per frame. The counter is reset only in Update
        /// while the arrow is still flying, so after three misses any further objects are skipped
        /// until the next flying update.
        /// </summary>
        private const int MaxPerPixelChecksPerFrame = 3;

        private Stopwatch _stuckTimer = new Stopwatch();
        private const int MaxStuckInGroundMilliseconds = 3000;
        private const int MaxStuckInObjectMilliseconds = 6000;

        protected Player _owner;

        private GameObject _stuckInObject;
        private Vector2 _stuckInObjectOffset;

        private int _numPerPixelChecksThisFrame;
        private bool _stuckInGround;

        /// <summary>
        /// Stays true for exactly one update cycle after landing. Update sets it on the landing
        /// frame and clears it at the start of the next Update, so CollisionCheck can still hit
        /// something on the landing frame.
        /// </summary>
        protected bool _justHitGround;

        protected abstract void PlayHitSound();

        public virtual int DamageInflicted { get { return 1; } }

        public Player Owner { get { return _owner; } }

        public bool Stuck { get { return _stuckInGround || _stuckInObject != null; } }

        public GameObject StuckInObject { get { return _stuckInObject; } }

        public static void LoadContent()
        {
            _spriteBloodName[0] = "ArrowBlueBlood";
            _spriteBloodName[1] = "ArrowRedBlood";
            _spriteBloodName[2] = "ArrowGreenBlood";
            _spriteBloodName[3] = "ArrowYellowBlood";

            _spriteDirtName[0] = "ArrowBlueDirt";
            _spriteDirtName[1] = "ArrowRedDirt";
            _spriteDirtName[2] = "ArrowGreenDirt";
            _spriteDirtName[3] = "ArrowYellowDirt";
        }

        public Arrow(GameplayScreen game, Vector2 initialPosition, Vector2 initialVelocity, Player owner) :
            this(game, initialPosition, initialVelocity, owner, true)
        {

        }

        public Arrow(GameplayScreen game, Vector2 initialPosition, Vector2 initialVelocity, Player owner, bool playCreationSound) :
            base(game, initialPosition, initialVelocity, playCreationSound)
        {
            _owner = owner;
            _stuckInObject = null;
            Rotation = (float)Math.Atan2(Velocity.Y, Velocity.X);
            _stuckInGround = false;
            GroundLevel = 690;
        }

        /// <summary>
        /// Reuses this object for a new shot by clearing the stuck and landing state and zeroing
        /// the stuck timer. Reset also stops the stopwatch, so a reused arrow starts counting again
        /// only when it next lands or hits something.
        /// </summary>
        public void Initialize(Vector2 initialPosition, Vector2 initialVelocity, Player owner)
        {
            Position = initialPosition;
            Velocity = initialVelocity;
            _owner = owner;
            _stuckInObject = null;
            _stuckInGround = false;
            _justHitGround = false;
            _stuckTimer.Reset();
            Rotation = (float)Math.Atan2(Velocity.Y, Velocity.X);
            IsAlive = true;
            IsOutOfGame = false;
            _stuckInGround = false;
            PlayCreationSound();
        }

        public override void Update(GameTime gameTime)
        {
            // While pinned, the arrow rides along at its saved offset from the object and skips
            // physics. It is removed once that object leaves the game or 6000 ms have passed.
            if (_stuckInObject != null)
            {
                if (!_stuckInObject.IsOutOfGame &&
                    _stuckTimer.ElapsedMilliseconds < MaxStuckInObjectMilliseconds)
                {
                    Position = _stuckInObject.Position + _stuckInObjectOffset;
                    Velocity = Vector2.Zero;
                }
                else
                {
                    RemoveFromGame();
                }
                return;
            }

            if (_justHitGround)
            {
                _justHitGround = false;
            }

            base.Update(gameTime);

            // A vertical speed of exactly zero after base.Update counts as touching the ground.
            // The arrow then stops, switches to its owner's dirt sprite and starts its 3000 ms
            // ground timer.
            if ( ! _stuckInGround &&
                  0.0f == Velocity.Y)
            {
                Velocity = Vector2.Zero;
                _stuckInGround = true;
                _justHitGround = true;
                _stuckTimer.Start();
                PlayHitSound();
                ObjectCharacter.ChangeSpriteName(_spriteDirtName[(int)_owner.playerIndex]);
            }

            if (_stuckInGround && _stuckTimer.ElapsedMilliseconds > MaxStuckInGroundMilliseconds)
            {
                RemoveFromGame();
            }

            if (! _stuckInGround &&
                 Vector2.Zero != Velocity)
            {
                Rotation = (float)Math.Atan2(Velocity.Y, Velocity.X);
                _numPerPixelChecksThisFrame = 0;
            }
        }

        public override void CollisionCheck(GameObject otherObj)
        {
            // Grounded arrows stop colliding except on their landing frame, and pinned arrows
            // never collide again.
            if ( ( _stuckInGround && ! _justHitGround ) ||
                _stuckInObject != null )
            {
                return;
            }

            if (MaxPerPixelChecksPerFrame > _numPerPixelChecksThisFrame)
            {
                if (IsColliding(otherObj, true))
                {
                    // Damage is applied before sticking. When the damage reports a kill, the owner
                    // is credited first and the arrow is pinned afterwards.
                    if (otherObj.Damage(this, DamageInflicted))
                    {
                        KillObject(otherObj);
                    }
                    HitObject(otherObj);
                }
                else
                {
                    _numPerPixelChecksThisFrame++;
                }
            }
        }

        protected virtual void HitObject(GameObject objectHit)
        {
            // A Fireball never holds an arrow, and a Glutton or ShadowDragon holds only charged
            // arrows. In these cases the arrow is not pinned and keeps its velocity.
            if (objectHit is Fireball ||
                ((objectHit is Glutton) && !(this is ArrowCharged)) ||
                ((objectHit is ShadowDragon) && !(this is ArrowCharged)))
            {
                return;
            }

            _stuckInObject = objectHit;
            _stuckInObjectOffset = Position - objectHit.Position;
            Velocity = Vector2.Zero;
            // Start does not zero a stopwatch that is already running. An arrow that lands and is
            // pinned in the same frame therefore keeps the time already counted since landing.
            _stuckTimer.Start();
            ObjectCharacter.ChangeSpriteName(_spriteBloodName[(int)_owner.playerIndex]);
        }

        protected virtual void KillObject(GameObject objectKilled)
        {
            _owner.Points += objectKilled.PointsForKilling;
            objectKilled.ShowDeathScore(_owner.PlayerColor);
            _owner.TotalMoneyEarned += objectKilled.PointsForKilling;

            if (objectKilled is Baddie)
            {
                _owner.TotalBaddiesKilled++;
            }

            if (objectKilled is Villager)
            {
                _owner.TotalVillagersKilled++;
            }
        }
    }
}
