/*
 * Gives enemies a walk-then-climb path. Each one starts moving left at a random speed; once its X
 * is past Castle.Boundary it rises straight up at ClimbingSpeed until it reaches the castle's roof
 * height. It is then flagged as on the roof and held at that height, and only from there can it
 * attack, and only the player.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace ArrowInTheKnee.GameObjects
{
    // A type of baddie that floats up to the edge of a castle, and then proceeds to
    // walk across its roof.
    abstract class ClimbingBaddie : Baddie
    {
        #region Properties
        protected override TimeSpan AttackCooldownTime { get { return TimeSpan.FromSeconds(2); } }
        protected virtual float ClimbingSpeed { get { return 2f; } }

        protected virtual bool IsClimbing { get; set; }
        public virtual bool IsOnRoof { get; protected set; }
        #endregion

        private float _initialVelocity;

        public ClimbingBaddie(GameplayScreen game, Vector2 initialPosition, float difficultyFactor)
            : base(game, initialPosition, difficultyFactor)
        {
            IsClimbing = false;
            IsOnRoof = false;

            // Give it a random velocity
            _initialVelocity = -((float)ArrowInTheKneeGame.random.NextDouble() *
                difficultyFactor * (MaxSpeed - MinSpeed) + MinSpeed);

            WalkSpeed = _initialVelocity;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            
            // Dead or frozen baddies skip the climb logic but have still run base.Update above.
            if (!IsAlive || Frozen)
            {
                return;
            }

            if (Castle.Boundary > Position.X && IsAlive)
            {
                if (!IsOnRoof)
                {
                    // Screen Y grows downward, so a Y greater than RoofHeight means the baddie is
                    // still below the roof; the upward velocity is reapplied every frame until
                    // that stops being true.
                    if (Position.Y > this._game.castle.RoofHeight)
                    {
                        Velocity = new Vector2(0f, -ClimbingSpeed);
                        IsClimbing = true;
                    }
                    else
                    {
                        IsClimbing = false;
                        // Setting IsOnRoof here lets the block below clamp the position in the
                        // same frame.
                        IsOnRoof = true;
                    }
                }
                if (IsOnRoof)
                {
                    if (Position.Y > this._game.castle.RoofHeight)
                    {
                        Position = new Vector2(Position.X, this._game.castle.RoofHeight);
                        return;
                    }
                    // A second clamp keeps a roof-bound baddie from sinking below GroundLevel.
                    if (Position.Y > GroundLevel)
                    {
                        Position = new Vector2(Position.X, GroundLevel);
                        return;
                    }
                }
            }
        }

        public override void CollisionCheck(GameObject otherObj)
        {
            if (Frozen)
                return;

            if (otherObj is Player && IsOnRoof && IsColliding(otherObj, false))
            {
                Attack(otherObj);
            }
        }
    }
}
