using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ArrowInTheKnee.Graphics
{
    /// <summary>
    /// Holds information about a simple 2D character graphic, as well as collision information
    /// for that graphic.
    /// </summary>
    class AnimatedCharacter : GraphicsCharacter
    {
        string _currentAnimationFrame;
        string _walkAnimationFrame1;
        string _walkAnimationFrame2;
        string _attackAnimationFrame;
        string _windUpAnimationFrame;

        float _attackOffset;

        bool _windingUpForAttack = false;
        bool _currentlyAttacking = false;

        CollisionData _collisionData;

        /// <summary>
        /// Accumulates every update, even while winding up or frozen, so the first frame after
        /// either ends can switch at once.
        /// </summary>
        TimeSpan _timeInCurrentFrame = TimeSpan.Zero;
        readonly TimeSpan WalkFrameDisplayTime = TimeSpan.FromMilliseconds(400);
        readonly TimeSpan AttackFrameDisplayTime = TimeSpan.FromMilliseconds(300);

        public override CollisionData CollisionData { get { return _collisionData; } }

        public bool CurrentlyAttacking { get { return _currentlyAttacking; } }

        public bool FreezeFrame { get; set; }

        /// <summary>
        /// Gets the height of the currently-displayed graphic.
        /// </summary>
        public override int Height { get { return CharacterSheet.SourceRectangle(_currentAnimationFrame).Height; } }
        /// <summary>
        /// Gets the width of the currently-displayed graphic.
        /// </summary>
        public override int Width { get { return CharacterSheet.SourceRectangle(_currentAnimationFrame).Width; } }
        public override int StandardWidth { get { return CharacterSheet.SourceRectangle(_walkAnimationFrame1).Width; } }

        /// <summary>
        /// Constructs a new character graphic
        /// </summary>
        /// <param name="walk1">The walk frame 1 texture name.</param>
        /// <param name="walk2">The walk frame 2 texture name.</param>
        /// <param name="attack">The attack frame texture name.</param>
        /// <param name="collisionData">The collision data for the graphic.</param>
        /// <param name="initialPosition">The initial position of the graphic.</param>
        public AnimatedCharacter(string walk1, string walk2, string attack, CollisionData collisionData, Vector2 initialPosition)
            : this(walk1, walk2, attack, collisionData, initialPosition, 0f)
        {
        }

        /// <summary>
        /// Constructs a new character graphic
        /// </summary>
        /// <param name="walk1">The walk frame 1 texture name.</param>
        /// <param name="walk2">The walk frame 2 texture name.</param>
        /// <param name="attack">The attack frame texture name.</param>
        /// <param name="collisionData">The collision data for the graphic.</param>
        /// <param name="initialPosition">The initial position of the graphic.</param>
        public AnimatedCharacter(string walk1, string walk2, string attack, CollisionData collisionData,
            Vector2 initialPosition, TimeSpan attackFrameDisplayTime)
            : this(walk1, walk2, attack, collisionData, initialPosition, 0f)
        {
            // Assigning a readonly field is allowed in a constructor; this overload sets no attack
            // offset, so it stays 0.
            AttackFrameDisplayTime = attackFrameDisplayTime;
            FreezeFrame = false;
        }

        /// <summary>
        /// Constructs a new character graphic
        /// </summary>
        /// <param name="walk1">The walk frame 1 texture name.</param>
        /// <param name="walk2">The walk frame 2 texture name.</param>
        /// <param name="attack">The attack frame texture name.</param>
        /// <param name="collisionData">The collision data for the graphic.</param>
        /// <param name="initialPosition">The initial position of the graphic.</param>
        public AnimatedCharacter(string walk1, string walk2, string attack, CollisionData collisionData,
            Vector2 initialPosition, float attackOffset)
            : this(walk1, walk2, attack, null, collisionData, initialPosition, attackOffset)
        {
        }

        /// <summary>
        /// Constructs a new character graphic
        /// </summary>
        /// <param name="walk1">The walk frame 1 texture name.</param>
        /// <param name="walk2">The walk frame 2 texture name.</param>
        /// <param name="attack">The attack frame texture name.</param>
        public AnimatedCharacter(string walk1, string walk2, string attack, string windUp, CollisionData collisionData,
            Vector2 initialPosition, float attackOffset)
        {
            // graphics
            _currentAnimationFrame = walk1;
            _walkAnimationFrame1 = walk1;
            _walkAnimationFrame2 = walk2;
            _attackAnimationFrame = attack;
            _windUpAnimationFrame = windUp;

            // collisions
            _collisionData = collisionData;

            Position = initialPosition;
            _attackOffset = attackOffset;
            FlipSprite = false;
            Scale = 1.0f;
            // The origin comes from walk frame 1, since that is the current frame at this point.
            Origin = new Vector2((float)Width / 2, (float)Height / 2);
        }

        /// <summary>
        /// Update the character's animation.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            _timeInCurrentFrame += gameTime.ElapsedGameTime;

            // While winding up or frozen the frame never changes until StartAttack or unfreeze.
            if(_windingUpForAttack || FreezeFrame) return;

            // see if we need to end an attack
            if (_currentlyAttacking && _attackAnimationFrame == _currentAnimationFrame)
            {
                // if we've been displaying this guy for a while, show the walking frame
                if (_timeInCurrentFrame > AttackFrameDisplayTime)
                {
                    _currentAnimationFrame = _walkAnimationFrame1;
                    _timeInCurrentFrame = TimeSpan.Zero;
                    _currentlyAttacking = false;
                }

                return;
            }
            else if (IsWalking && _timeInCurrentFrame > WalkFrameDisplayTime)
            {
                // show a different walking frame
                if (_walkAnimationFrame1 == _currentAnimationFrame)
                {
                    _currentAnimationFrame = _walkAnimationFrame2;
                }
                else 
                {
                    _currentAnimationFrame = _walkAnimationFrame1;
                }

                _timeInCurrentFrame = TimeSpan.Zero;
                return;
            }
        }

        /// <summary>
        /// Draws this character.
        /// </summary>
        public override void Draw(SpriteBatch sb, Color color)
        {
            Draw(sb, null, color);
        }

        public void Draw(SpriteBatch sb, int? verticalTrim, Color color)
        {
            Rectangle sourceRect = CharacterSheet.SourceRectangle(_currentAnimationFrame);
            Rectangle usedSourceRect = sourceRect;
            if (verticalTrim != null)
            {
                // Only the drawn source is trimmed; position and origin still use the full frame
                // height, so trimming cuts from the bottom while the top stays in place.
                usedSourceRect.Height = verticalTrim.Value;
            }

            float attackOffset = 0f;

            // add in the extra display offset when attacking
            if (_currentlyAttacking)
            {
                // Negative offsets such as Grunt's -23 shift the attack frame left while
                // attacking.
                attackOffset = _attackOffset;
            }

            sb.Draw(CharacterSheet.Texture,
                    new Vector2(Position.X + attackOffset + (sourceRect.Width / 2), Position.Y - (sourceRect.Height / 2)),
                    usedSourceRect,
                    color,
                    Rotation,
                    new Vector2(sourceRect.Width / 2, sourceRect.Height / 2),
                    Scale,
                    (FlipSprite ? SpriteEffects.FlipHorizontally : SpriteEffects.None),
                    0.0f);
        }

        /// <summary>
        /// Switch to the attack frame.
        /// </summary>
        public void StartAttack()
        {
            _windingUpForAttack = false;
            _currentlyAttacking = true;
            _currentAnimationFrame = _attackAnimationFrame;
            _timeInCurrentFrame = TimeSpan.Zero;
        }

        public void StartWindUp()
        {
            _windingUpForAttack = true;
            _currentAnimationFrame = _windUpAnimationFrame;
        }

        public void ShowAnimationFrame(string name)
        {
            _currentAnimationFrame = name;
        }
    }
}
