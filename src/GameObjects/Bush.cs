using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using ArrowInTheKnee.Graphics;

namespace ArrowInTheKnee.GameObjects
{
    /// <summary>
    /// A bush made dead at once, so it moves as debris and does not act as a live object.
    /// </summary>
    class Bush : GameObject
    {
        //Graphics data.
        private static string _spriteName;
        private Sprite _objectSprite;
        protected override GraphicsCharacter ObjectCharacter { get { return _objectSprite; } }

        private static CollisionData _collisionData;

        //Loaders
        public static void LoadContent(ContentManager content)
        {
            //initialize sprites and stuffs
            _spriteName = @"Bush";

            //Creating collision data based on the original sprite, so save this instance for now.
            Texture2D originalSprite = content.Load<Texture2D>(@"Bitmaps\Bush");
            Color[] pixelDataFromSpriteSheet = new Color[originalSprite.Width * originalSprite.Height];
            originalSprite.GetData<Color>(pixelDataFromSpriteSheet);
            _collisionData = new CollisionData(pixelDataFromSpriteSheet);
        }
        //Constructor
        public Bush(GameplayScreen game, Vector2 initialPosition, Vector2 initialVelocity)
            : base(game, initialPosition, initialVelocity)
        {
            _objectSprite = new Sprite(_spriteName, _collisionData, initialPosition);
            // Kill resets Velocity, so the given velocity must be set again after it.
            Kill();

            //This needs to be after Kill.
            Velocity = initialVelocity;
        }
    }
}
