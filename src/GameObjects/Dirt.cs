/*
 * Defines a dirt object that is drawn at a chosen scale and starts with zero velocity. Its
 * collision data comes from the Blank bitmap rather than from its own sprite. It also reports
 * itself as flying.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using ArrowInTheKnee.Graphics;

namespace ArrowInTheKnee.GameObjects
{
    class Dirt : GameObject
    {
        private static string _spriteName;
        private Sprite _objectSprite;

        public override bool IsFlying { get { return true; } }
        protected override GraphicsCharacter ObjectCharacter { get { return _objectSprite; } }
        private static CollisionData _collisionData;

        public static void LoadContent(ContentManager content)
        {
            _spriteName = @"Dirt";

            Texture2D originalSprite = content.Load<Texture2D>(@"Bitmaps\Blank");
            Color[] pixelDataFromSpriteSheet = new Color[originalSprite.Width * originalSprite.Height];
            originalSprite.GetData<Color>(pixelDataFromSpriteSheet);
            _collisionData = new CollisionData(pixelDataFromSpriteSheet);
        }

        /// <summary>
        /// size becomes the sprite's Scale; the zombie spawn code passes 1.
        /// </summary>
        public Dirt(GameplayScreen game, Vector2 initialPosition, float size)
            : base(game, initialPosition, Vector2.Zero)
        {
            _objectSprite = new Sprite(_spriteName, _collisionData, initialPosition);
            _objectSprite.Scale = size;
        }
    }
}
