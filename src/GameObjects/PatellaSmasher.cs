/*
 * Implements a charged beam owned by a player. It is created charging, tinted in the owner's
 * colour and playing a start-charge sound. UpdateAim can be called any number of times to move and
 * aim it, and after 1.4 seconds of charging the start sound gives way to a looping hold sound.
 * Fire ends the charge and builds a ray from the current position along the aim. For the single
 * frame after that, CollisionCheck tests every object's rectangle against the ray, damages each
 * one hit and credits the owner with points, money and kill counts. The fired beam then flickers,
 * fades from 250 ms, and removes itself after 1000 ms, stopping and disposing its sound instances.
 */
#region Using Statements
using System;
using System.Linq;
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
    class PatellaSmasher : GameObject
    {
        #region Attributes
        protected Player _owner;
        /// <summary>
        /// True from construction until Fire; while it is set, CollisionCheck returns at once and
        /// Update only tracks charge time.
        /// </summary>
        private bool _charging;
        /// <summary>
        /// Set by Fire and cleared by the next Update; that Update is what opens the one-frame hit
        /// window.
        /// </summary>
        private bool _justFired;
        /// <summary>
        /// Stored with Y pointing up the screen; Rotation and the ray both negate Y to turn it into
        /// screen coordinates.
        /// </summary>
        private Vector2 _aim;
        private Ray _collisionRay;

        private SoundEffectInstance _startChargeInstance;
        private SoundEffectInstance _holdChargeInstance;

        private static string _spriteName1;
        private static string _spriteName2;
        private static string _spriteNameFade;
        private static string _chargingSpriteName;
        private static CollisionData _collisionData;

        private static TimeSpan _timeBeforeSpriteChange = TimeSpan.FromMilliseconds(75.0);
        private static TimeSpan _timeBeforeFade = TimeSpan.FromMilliseconds(250.0);
        /// <summary>
        /// These intervals are measured from Fire, not from construction, because
        /// _timeSinceCreation only grows after charging ends.
        /// </summary>
        private static TimeSpan _timeBeforeDisappear = TimeSpan.FromMilliseconds(1000.0);

        private Sprite _objectSprite;
        #endregion

        #region Texture and Sound Loading
        /// <summary>
        /// Held only so LoadContent can read the first frame's pixels for the collision data.
        /// </summary>
        private static Texture2D _tempTexture;

        // Sounds
        private static SoundEffect _smasherCreate;
        private static SoundEffect _startCharge;
        private static SoundEffect _holdCharge;

        //LoadContent
        public static void LoadContent(ContentManager content)
        {
            _spriteName1 = "Patella Smasher P1";
            _spriteName2 = "Patella Smasher P2";
            _spriteNameFade = "Patella Smasher P3 Fade";
            _chargingSpriteName = "Patella Smasher P4 Charging";
            _tempTexture = content.Load<Texture2D>(@"Bitmaps\Patella Smasher P1");
            Color[] textureData = new Color[_tempTexture.Width * _tempTexture.Height];
            _tempTexture.GetData<Color>(textureData);
            _collisionData = new CollisionData(textureData);

            _smasherCreate = content.Load<SoundEffect>(@"Sounds\PatellaSmasherShoot");
            _startCharge = content.Load<SoundEffect>(@"Sounds\PatellaSmasherCharge");
            _holdCharge = content.Load<SoundEffect>(@"Sounds\PatellaSmasherHold");
        }
        #endregion

        #region Properties
        public int DamageInflicted { get { return 200; } }
        public override bool IsFlying { get { return true; } }
        public Player Owner { get { return _owner; } }
        protected override GraphicsCharacter ObjectCharacter
        {
            get { return _objectSprite; }
        }
        #endregion

        private TimeSpan _timeCharging = TimeSpan.Zero;

        private bool _showingInitialFrame = true;
        private TimeSpan _timeSinceCreation = TimeSpan.Zero;
        private TimeSpan _timeSinceLastSpriteChange = TimeSpan.Zero;

        public PatellaSmasher(GameplayScreen game, Vector2 initialPosition, Vector2 initialVelocity,
            Player owner, Vector2 direction)
            : base(game, initialPosition, initialVelocity)
        {
            _owner = owner;
            _charging = true;
            _justFired = false;
            _objectSprite = new Sprite(_chargingSpriteName, _collisionData, initialPosition, Sprite.SpriteRotationPoint.LeftEdge);
            _color = owner.PlayerColor;

            _startChargeInstance = _startCharge.CreateInstance();
            _holdChargeInstance = _holdCharge.CreateInstance();
            // Looping is set before the instance is first played, since XNA only accepts a change
            // to IsLooped before the first Play.
            _holdChargeInstance.IsLooped = true;

            if (GameOptions.SfxEnabled)
            {
                _startChargeInstance.Play();
            }

            // Called last because, with a zero direction, it falls back to the owner's rotation
            // and so needs _owner already set.
            UpdateAim(initialPosition, direction);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (!IsAlive)
            {
                return;
            }

            if (_charging)
            {
                _timeCharging += gameTime.ElapsedGameTime;

                // Because the hold instance loops, its state stays Playing after the first swap,
                // so the swap happens once per charge.
                if (GameOptions.SfxEnabled && _timeCharging > TimeSpan.FromMilliseconds(1400d)
                    && _holdChargeInstance.State == SoundState.Stopped)
                {
                    _startChargeInstance.Stop();
                    _holdChargeInstance.Play();
                }
            }

            else
            {
                // Just fired last frame, update collision rect and reset flag.
                if (_justFired)
                {
                    // For the one frame after firing, the rectangle covers the screen so that the
                    // rectangle pre-check lets every object reach CollisionCheck; the actual hit
                    // test is done against the ray.
                    CollisionRectangle = new Rectangle(0, 0, 1300, 900);
                    _justFired = false;
                }
                else
                {
                    // From the second frame after firing, an empty rectangle far off screen keeps
                    // the beam from reaching any more objects.
                    CollisionRectangle = new Rectangle(-1000, -1000, 0, 0);
                }

                _timeSinceCreation += gameTime.ElapsedGameTime;
                _timeSinceLastSpriteChange += gameTime.ElapsedGameTime;

                // Every 75 ms the sprite alternates between the two fired frames.
                if (_timeSinceLastSpriteChange > _timeBeforeSpriteChange)
                {
                    if (_showingInitialFrame)
                    {
                        _objectSprite.ChangeSpriteName(_spriteName2);
                    }
                    else
                    {
                        _objectSprite.ChangeSpriteName(_spriteName1);
                    }

                    _showingInitialFrame = !_showingInitialFrame;
                    _timeSinceLastSpriteChange = TimeSpan.Zero;
                }

                if (_timeSinceCreation > _timeBeforeFade)
                {
                    // Checked after the flicker, so once fading starts the fade frame overrides
                    // whatever the flicker just set.
                    _objectSprite.ChangeSpriteName(_spriteNameFade);
                    // For t milliseconds since firing, alpha is (950 − t) / 750: about 0.93 at 250
                    // ms, 0.6 at 500 ms and 0 at 950 ms. All four channels are scaled together, as
                    // premultiplied blending needs.
                    float alpha = (float)(_timeBeforeDisappear.TotalMilliseconds - _timeSinceCreation.TotalMilliseconds - 50) / (float) (_timeBeforeDisappear.TotalMilliseconds - _timeBeforeFade.TotalMilliseconds);
                    _color = new Color(alpha, alpha, alpha, alpha);
                }

                if (_timeSinceCreation > _timeBeforeDisappear)
                {
                    RemoveFromGame();
                }
            }
        }

        public override void CollisionCheck(GameObject otherObj)
        {
            if (_charging)
            {
                return;
            }

            // The && short-circuits, so Damage is called only on objects the ray crosses, and the
            // owner is credited only when Damage returns true.
            if (Intersects(otherObj.CollisionRectangle, _collisionRay)
                && otherObj.Damage(this, DamageInflicted))
            {               
                _owner.Points += otherObj.PointsForKilling;
                otherObj.ShowDeathScore(_owner.PlayerColor);
                // Money earned grows by the same amount as the points.
                _owner.TotalMoneyEarned += otherObj.PointsForKilling;

                if (otherObj is Baddie)
                {
                    _owner.TotalBaddiesKilled += 1;
                }

                if (otherObj is Villager)
                {
                    _owner.TotalVillagersKilled += 1;
                }
            }
        }

        // Fires dah lazers!
        public void Fire()
        {
            _justFired = true;
            _charging = false;
            // Drops the owner's charging tint so the fired beam draws untinted.
            _color = Color.White;
            _objectSprite.ChangeSpriteName(_spriteName1);

            if (GameOptions.SfxEnabled)
            {
                _startChargeInstance.Stop();
                _holdChargeInstance.Stop();
                _smasherCreate.Play();
            }

            // Create collision ray.
            _collisionRay = new Ray(new Vector3(Position, 0), new Vector3(_aim.X, -_aim.Y, 0));
        }

        public override void RemoveFromGame()
        {
            base.RemoveFromGame();
            
            // The charge sounds are stopped and released even when sound effects are off. This
            // keeps a looping hold instance from outliving the beam.
            _startChargeInstance.Stop();
            _holdChargeInstance.Stop();
            _startChargeInstance.Dispose();
            _holdChargeInstance.Dispose();
        }

        /// <summary>
        /// Moves the beam and sets its aim, and Fire uses whatever was set last. A zero aim falls
        /// back to the owner's rotation: a rotation of 0 gives aim (1, 0), Rotation 0 and a
        /// rightward ray, while an aim of (0, 1) gives Rotation −π/2 and a ray pointing up the
        /// screen.
        /// </summary>
        public void UpdateAim(Vector2 position, Vector2 aim)
        {
            Position = position;
            _aim = aim;

            if (Vector2.Zero == _aim)
            {
                _aim = new Vector2((float)Math.Cos(_owner.Rotation), (float)-Math.Sin(_owner.Rotation));
            }
            Rotation = (float)Math.Atan2(-_aim.Y, _aim.X);
        }

        //looks for slab method
        private static bool Intersects(Rectangle rectangle, Ray ray)
        {
            // Uses the slab method: t1 and t2 bound the range of ray parameters that lies inside
            // the rectangle. t1 starts at 0 so hits behind the ray's origin are ignored, and t2
            // starts unbounded.
            float t1 = 0;
            float t2 = float.MaxValue;

            // Line is parallel to x-axis.
            // Check ray against horizontal slab using t1 and t2.
            if (Math.Abs(ray.Direction.X) < 0.000001f)
            {
                // A ray with no X motion can only hit if its origin already lies between the left
                // and right edges.
                if (ray.Position.X < rectangle.Left || ray.Position.X > rectangle.Right)
                {
                    return false;
                }
            }
            else
            {
                float inverseDirectionX = 1 / ray.Direction.X;
                float tempT1 = (rectangle.Left - ray.Position.X) * inverseDirectionX;
                float tempT2 = (rectangle.Right - ray.Position.X) * inverseDirectionX;
                // A negative direction makes the far edge come first, so the pair is swapped to
                // keep tempT1 as the entry point.
                if (tempT1 > tempT2)
                {
                    float tempA = tempT1;
                    tempT1 = tempT2;
                    tempT2 = tempA;
                }

                t1 = MathHelper.Max(tempT1, t1);
                t2 = MathHelper.Min(tempT2, t2);
                // Example: origin (0, 50) heading (1, 0) against a box from x 100 to 200 gives t1
                // 100 and t2 200 and passes; a box from x −200 to −100 gives t1 0 and t2 −100 and
                // fails.
                if (t1 > t2)
                {
                    return false;
                }
            }

            // Line is parallel to y-axis.
            // Check ray against vertical slab using t1 and t2.
            if (Math.Abs(ray.Direction.Y) < 0.000001f)
            {
                if (ray.Position.Y < rectangle.Top || ray.Position.Y > rectangle.Bottom)
                {
                    return false;
                }
            }
            else
            {
                // The Y slab narrows the same interval, so the ray hits only if the two slabs'
                // ranges overlap.
                float inverseDirectionY = 1 / ray.Direction.Y;
                float tempT1 = (rectangle.Top - ray.Position.Y) * inverseDirectionY;
                float tempT2 = (rectangle.Bottom - ray.Position.Y) * inverseDirectionY;
                if (tempT1 > tempT2)
                {
                    float tempA = tempT1;
                    tempT1 = tempT2;
                    tempT2 = tempA;
                }

                t1 = MathHelper.Max(tempT1, t1);
                t2 = MathHelper.Min(tempT2, t2);

                if (t1 > t2)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
