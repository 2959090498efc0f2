/*
 * Handles the trial-mode purchase popup. Pressing select opens the marketplace for the pressing
 * player if PlayerIndexExtensions.CanBuyGame allows it; otherwise it pushes a sign-in
 * MessageBoxScreen. Pressing cancel exits. Update checks Guide.IsTrialMode every frame, so the
 * popup also closes once a purchase ends trial mode. Draw works out all positions from the
 * viewport and TransitionPosition on each frame, and it uses the textures that LoadContent loads,
 * so LoadContent must run before the first Draw.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;

namespace ArrowInTheKnee
{
    /// <summary>
    /// Trial-mode purchase popup: an advertisement slides in from above and the dialog from
    /// below. The popup closes itself once the game is no longer in trial mode.
    /// </summary>
    class BuyGameScreen : GameScreen
    {
        string _message;
        string _acceptText;
        string _cancelText;
        Texture2D advertisementTexture;
        Texture2D dialogTexture;
        Texture2D _aButtonTexture;
        Texture2D _bButtonTexture;

        /// <summary>
        /// Any of the three texts may be null. A null accept or cancel text leaves out that button
        /// row in Draw.
        /// </summary>
        public BuyGameScreen(string message, string acceptText, string cancelText)
        {
            this._message = message;
            this._acceptText = acceptText;
            this._cancelText = cancelText;
            
            IsPopup = true;

            // Both transitions last half a second. Their progress, TransitionPosition, drives the
            // slide offsets in Draw.
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        public override void LoadContent()
        {
            var content = ScreenManager.Game.Content;
            // These come from the game-wide ContentManager, and this screen has no UnloadContent,
            // so they stay loaded after it exits.
            advertisementTexture = content.Load<Texture2D>(@"Bitmaps\BuyGameSplash");
            dialogTexture = content.Load<Texture2D>(@"Bitmaps\PlayerInfoBackgroundDark");
            _aButtonTexture = content.Load<Texture2D>(@"Bitmaps\ButtonA");
            _bButtonTexture = content.Load<Texture2D>(@"Bitmaps\ButtonB");
        }
        
        /// <summary>
        /// Responds to user input, opening the marketplace or closing the screen.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;

            // ControllingPlayer limits which pad is heard, and playerIndex receives the pad that
            // actually pressed the button.
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                if (PlayerIndexExtensions.CanBuyGame(playerIndex))
                {
                    // The popup stays open while the marketplace is shown. Update closes it once
                    // trial mode ends.
                    Guide.ShowMarketplace(playerIndex);
                }
                else
                {
                    string message = 
                        "\nPlease sign in with an XBox Live account to buy\n" +
                        "Arrow In The Knee.\n";
                    // Passing false picks the dark background. The three-argument constructor
                    // gives a "Go back" accept row and no cancel row.
                    MessageBoxScreen messageBoxScreen = new MessageBoxScreen(message, false, "Go back");
                    ScreenManager.AddScreen(messageBoxScreen, null);
                }
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                this.ExitScreen();                
            }
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // The base update runs first, so the exit check below acts on the transition state for
            // this frame.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            if (!Guide.IsTrialMode)
            {
                this.ExitScreen();
            }
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;

            // Dims what lies behind to at most two thirds black, scaled by how far the popup has
            // transitioned in.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            // Center the message text in the viewport.
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);

            // The advertisement is centred horizontally, with its centre 130 px above the viewport
            // centre.
            Vector2 advertisementPosition = new Vector2(viewportSize.X / 2, (viewportSize.Y / 2) - 130);
            Vector2 textSize = font.MeasureString(_message);
            Vector2 textPosition = (viewportSize - textSize) / 2;

            // The height of "W" is one text row, so nextLine reserves two rows for the A and B
            // button lines.
            Vector2 markerSize = font.MeasureString("W");
            int nextLine = (int)(markerSize.Y * 2);

            // Animate
            textPosition.Y += 200;
            // The offset grows with the square of TransitionPosition and is zero at 0. Example:
            // 0.5 gives 0.25, which is 64 px when transitioning on and 128 px otherwise. The
            // advertisement is offset up and the dialog down.
            var changeValue = (float)Math.Pow(TransitionPosition, 2);
            // A screen leaving the display slides twice as far as one arriving. Example: at
            // TransitionPosition 1 the dialog sits 256 px lower when transitioning on, but 512 px
            // lower otherwise.
            if (ScreenState == ScreenState.TransitionOn)
            {
                textPosition.Y += changeValue * 256;
                advertisementPosition.Y -= changeValue * 256;
            }
            else
            {
                textPosition.Y += changeValue * 512;
                advertisementPosition.Y -= changeValue * 512;
            }

            // The background includes a border somewhat larger than the text itself.
            Rectangle advertisementRectangle = new Rectangle(
                (int)(advertisementPosition.X - (advertisementTexture.Width / 2f)), 
                (int)(advertisementPosition.Y - (advertisementTexture.Height / 2f)),
                advertisementTexture.Width,
                advertisementTexture.Height);

            // The box adds 92 px on each side, 32 px above and below, and nextLine for the button
            // rows. Example: a 400×60 message with 30 px rows gives a box 584 wide and
            // 60+64+60=184 high.
            Rectangle backgroundRectangle = new Rectangle((int)textPosition.X - 92,
                                                          (int)textPosition.Y - 32,
                                                          (int)textSize.X + 184,
                                                          (int)textSize.Y + 64 + nextLine);

            // Fade the popup alpha during transitions.
            Color color = Color.White * TransitionAlpha;

            spriteBatch.Begin();

            // Draw the background rectangle.
            spriteBatch.Draw(advertisementTexture, advertisementRectangle, color);
            // The advertisement is drawn before the dialog, so the dialog covers it wherever they
            // overlap.
            spriteBatch.Draw(dialogTexture, backgroundRectangle, color);

            // Draw the message box text.
            spriteBatch.DrawString(font, _message, textPosition, Color.Black);
            Vector2 currentPosition = Vector2.Zero;

            // The accept row sits nextLine plus 32 px above the box bottom, and its label starts
            // 1.5 button widths right of the A icon.
            if (null != _acceptText)
            {
                currentPosition = new Vector2(textPosition.X, backgroundRectangle.Bottom - 32 - nextLine);
                spriteBatch.Draw(_aButtonTexture, currentPosition, color);
                // Draw the message box text.
                spriteBatch.DrawString(font, this._acceptText, new Vector2(currentPosition.X + _aButtonTexture.Width * 1.5f, currentPosition.Y), Color.Black);
            }
            if (null != this._cancelText)
            {
                // The cancel row is drawn one text row below the accept row.
                currentPosition.Y += markerSize.Y;
                spriteBatch.Draw(_bButtonTexture, currentPosition, color);
                // Draw the message box text.
                spriteBatch.DrawString(font, _cancelText, new Vector2(currentPosition.X + _bButtonTexture.Width * 1.5f, currentPosition.Y), Color.Black);
            }

            spriteBatch.End();
        }
    }
}
