/*
 * Shows the credits image across the whole viewport, faded by the transition alpha. It exits when
 * any player presses select or cancel. It owns a ContentManager that LoadContent creates lazily
 * and UnloadContent unloads, so its assets are released along with the screen rather than with the
 * game.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace ArrowInTheKnee
{
    class CreditsScreen : GameScreen
    {
        private ContentManager _content;
        private SpriteFont _storeFont;
        private SpriteFont _storeFontBig;
        private Texture2D _backgroundTexture;

        public CreditsScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        public override void LoadContent()
        {
            // The manager is created only once, so calling LoadContent again reuses it instead of
            // making a second one.
            if (_content == null)
                _content = new ContentManager(ScreenManager.Game.Services, "Content");

            _storeFont = _content.Load<SpriteFont>(@"Fonts\Storefont");
            _storeFontBig = _content.Load<SpriteFont>(@"Fonts\StorefontBig");

            _backgroundTexture = _content.Load<Texture2D>(@"Bitmaps\Credits");
        }

        public override void UnloadContent()
        {
            _content.Unload();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // The caller's coveredByOtherScreen flag is ignored, and false is always passed to the
            // base update.
            base.Update(gameTime, otherScreenHasFocus, false);
        }

        public override void Draw(GameTime gameTime)
        {
            var spriteBatch = ScreenManager.SpriteBatch;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Rectangle viewportRectangle = new Rectangle(0, 0, viewport.Width, viewport.Height);
            spriteBatch.Begin();
            spriteBatch.Draw(_backgroundTexture, viewportRectangle, Color.White * TransitionAlpha);
            spriteBatch.End();
        }

        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;
            // Passing null for the player accepts input from every pad.
            if (input.IsMenuSelect(null, out playerIndex) || input.IsMenuCancel(null, out playerIndex))
            {
                ExitScreen();
            }
        }
    }
}
