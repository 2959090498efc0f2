/*
 * Draws characters cut from one shared sprite sheet. GraphicsCharacter holds position, scale,
 * rotation and rotation origin, loads the sheet once through the static LoadContent, and rebuilds
 * a transform matrix from those values on each Update. Sprite reads its size by name from the
 * sheet and chooses its origin when it is built, so LoadContent has to run before any Sprite is
 * constructed. Drawing hands the same position, origin, rotation and scale to SpriteBatch, and can
 * cut the image to a shorter height.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ArrowInTheKnee.Graphics
{
    abstract class GraphicsCharacter
    {
        private Matrix _transform;

        public Matrix Transform { get { return _transform; } }
        public Vector2 Origin;
        public abstract CollisionData CollisionData { get; }
        public abstract int Height { get; }
        public abstract int Width { get; }
        public abstract int StandardWidth { get; }
        public bool FlipSprite { get; set; }
        public bool IsWalking { get; set; }
        public Vector2 Position { get; set; }
        public float Rotation { get; set; }
        public float Scale { get; set; }

        /// <summary>
        /// Static and shared by every character; it holds null until LoadContent runs, and every
        /// size lookup in Sprite reads from it.
        /// </summary>
        public static SpriteSheetRuntime.SpriteSheet CharacterSheet { get; private set; }

        public static void LoadContent(Microsoft.Xna.Framework.Content.ContentManager content)
        {
            CharacterSheet = content.Load<SpriteSheetRuntime.SpriteSheet>("SpriteSheet");
        }

        public virtual void Update(GameTime gameTime)
        {
            // Row vectors multiply left to right, so a point is first shifted so that Origin sits
            // at zero, then scaled and rotated about Z. It is then placed at Position plus Origin,
            // with Y raised by Height. With Origin (16,16), Position (100,200) and Height 32, the
            // origin point lands at (116,184).
            _transform = Matrix.CreateTranslation(new Vector3(new Vector2(-Origin.X, -Origin.Y), 0)) * 
                Matrix.CreateScale(Scale) *
                Matrix.CreateRotationZ(Rotation) *
                Matrix.CreateTranslation(new Vector3(new Vector2(Position.X + Origin.X, Position.Y + Origin.Y - Height), 0));
        }

        public abstract void Draw(SpriteBatch sb, Color color);

        public static void DrawSpriteSheet(SpriteBatch sb)
        {
            sb.Draw(CharacterSheet.Texture, Vector2.Zero, Color.White);
        }

        /// <summary>
        /// Characters whose image can't be swapped keep this version, which always throws; Sprite
        /// overrides it.
        /// </summary>
        public virtual void ChangeSpriteName(string name)
        {
            throw new InvalidOperationException("Can't set the sprite for this character");
        }
    }

    class Sprite : GraphicsCharacter
    {
        private string _spriteName;
        private CollisionData _collisionData;

        public override CollisionData CollisionData { get { return _collisionData; } }
        public override int Height { get { return CharacterSheet.SourceRectangle(_spriteName).Height; } }
        public override int Width { get { return CharacterSheet.SourceRectangle(_spriteName).Width; } }
        public override int StandardWidth { get { return Width; } }

        public enum SpriteRotationPoint { Center, LeftEdge, BottomEdge };

        
        public Sprite(string spriteName, CollisionData collisionData, Vector2 initialPosition) : 
            this(spriteName, collisionData, initialPosition, SpriteRotationPoint.Center)
        {}

        public Sprite(string spriteName, CollisionData collisionData, Vector2 initialPosition, SpriteRotationPoint rotationPoint)
        {
            _spriteName = spriteName;
            _collisionData = collisionData;
            Position = initialPosition;
            FlipSprite = false;
            Scale = 1f;

            switch (rotationPoint)
            {
                case SpriteRotationPoint.Center:
                    // Integer division: a 33 by 20 source rectangle gives an origin of (16,10).
                    // LeftEdge keeps X at 0 and BottomEdge keeps Y at 0.
                    Origin = new Vector2(CharacterSheet.SourceRectangle(_spriteName).Width / 2, CharacterSheet.SourceRectangle(_spriteName).Height / 2);
                    break;
                case SpriteRotationPoint.LeftEdge:
                    Origin = new Vector2(0, CharacterSheet.SourceRectangle(_spriteName).Height / 2);
                    break;
                case SpriteRotationPoint.BottomEdge:
                    Origin = new Vector2(CharacterSheet.SourceRectangle(_spriteName).Width / 2, 0);
                    break;
            }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch sb, Color color)
        {
            this.Draw(sb, null, color);
        }

        // used in some places for non-standard trimmed sprites
        public void Draw(SpriteBatch sb, int? verticalTrim, Color color)
        {
            // The rectangle keeps its top-left corner, so a trim shortens it from the bottom; a
            // trim of 10 on a 32-pixel sprite draws only its top 10 rows.
            var rect = CharacterSheet.SourceRectangle(_spriteName);
            if(verticalTrim != null)
            {
                rect.Height = (int)verticalTrim;
            }

            // SpriteBatch puts the Origin pixel of the source at the given point and rotates and
            // scales about it; with Origin (16,16) and Position (100,200) that point is (116,184).
            sb.Draw(CharacterSheet.Texture, new Vector2(Position.X + Origin.X, Position.Y - Origin.Y), rect, color, Rotation, Origin, Scale,
                        (FlipSprite == true) ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 0.0f);
        }

        public override void ChangeSpriteName(string name)
        {
            // Only the name changes, so Width and Height follow the new sprite at once, while
            // Origin keeps the value computed from the constructor's sprite.
            _spriteName = name;
        }
    }
}
