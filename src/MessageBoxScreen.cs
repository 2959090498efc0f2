using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ArrowInTheKnee
{
    /// <summary>
    /// A popup message box screen, used to display "are you sure?"
    /// confirmation messages.
    /// </summary>
    class MessageBoxScreen : GameScreen
    {
        #region Fields

        string _message;
        string _acceptText;
        string _cancelText;
        bool _isDialog;
        /// <summary>
        /// Only the two-argument constructor uses this delay: after the box has been shown for 2
        /// seconds, Update adds the "Continue" prompt.
        /// </summary>
        TimeSpan PromptDelayTime = TimeSpan.FromMilliseconds(2000);
        TimeSpan _displayTime = TimeSpan.Zero;
        Texture2D _messageIcon;
        string _iconDescription;
        bool _promptDelay;
        Texture2D _backgroundTexture;
        Texture2D _aButtonTexture;
        Texture2D _bButtonTexture;
        

        #endregion

        #region Events

        public event EventHandler<PlayerIndexEventArgs> Accepted;
        public event EventHandler<PlayerIndexEventArgs> Cancelled;

        #endregion
        #region Initialization

        /// <summary>
        /// The only constructor that turns on the delayed prompt. The box starts with no accept or
        /// cancel text, and Update adds "Continue" once PromptDelayTime has passed.
        /// </summary>
        public MessageBoxScreen(string message, bool isDialog)
            : this(message, isDialog, null, null)
        {
            // Set after the chained call because the full constructor never sets _promptDelay.
            _promptDelay = true;
        }


        public MessageBoxScreen(string message, bool isDialog, string acceptText)
            : this(message, isDialog, acceptText, null)
        {
        }


        public MessageBoxScreen(string message, bool isDialog, string acceptText, string cancelText) 
            : this(message, isDialog, acceptText, cancelText, null, null)            
        {           
        }

        public MessageBoxScreen(string message, bool isDialog, string acceptText, string cancelText, 
            Texture2D messageIcon, string iconDescription)
        {
            _acceptText = acceptText;
            _cancelText = cancelText;
            _message = message;
            _isDialog = isDialog;
            _messageIcon = messageIcon;
            _iconDescription = iconDescription;            
            
            
            IsPopup = true;

            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
        }

        public override void LoadContent()
        {
            var content = ScreenManager.Game.Content;
            // Dialogs get the light background and plain messages get the dark one. Both share the
            // same button textures.
            if (_isDialog)
            {
                _backgroundTexture = content.Load<Texture2D>(@"Bitmaps\PlayerInfoBackground");
            }
            else
            {
                _backgroundTexture = content.Load<Texture2D>(@"Bitmaps\PlayerInfoBackgroundDark");
            }
            _aButtonTexture = content.Load<Texture2D>(@"Bitmaps\ButtonA"); 
            _bButtonTexture = content.Load<Texture2D>(@"Bitmaps\ButtonB"); 
        }
        

        #endregion


        #region Handle Input


        /// <summary>
        /// Responds to user input, accepting or cancelling the message box.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;

            // We pass in our ControllingPlayer, which may either be null (to
            // accept input from any player) or a specific index. If we pass a null
            // controlling player, the InputState helper returns to us which player
            // actually provided the input. We pass that through to our Accepted and
            // Cancelled events, so they can tell which player triggered them.
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                // Raise the accepted event, then exit the message box.
                if (Accepted != null)
                    Accepted(this, new PlayerIndexEventArgs(playerIndex));

                ExitScreen();
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                // Raise the cancelled event, then exit the message box.
                if (Cancelled != null)
                    Cancelled(this, new PlayerIndexEventArgs(playerIndex));

                ExitScreen();
            }
        }


        #endregion
        #region Update


        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            _displayTime += gameTime.ElapsedGameTime;

            // Runs once, because _promptDelay is cleared inside. The five spaces on each side
            // widen the box, and the trailing newline adds a line of height to the measured text.
            if (_promptDelay && PromptDelayTime < _displayTime)
            {
                _acceptText = "Continue";
                _message = "     " + _message + "     \n";
                _promptDelay = false;
            }
        }


        #endregion

        
        #region Draw

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;

            // Fades to two thirds of the transition alpha, so the screens underneath stay partly
            // visible.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            // Center the message text in the viewport.
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
            Vector2 textSize = font.MeasureString(_message);
            Vector2 textPosition = (viewportSize - textSize) / 2;

            // The height of "W" is used as the height of one button row. Each non-null prompt adds
            // one row to the box.
            Vector2 markerSize = font.MeasureString("W");
            int yOffset = 0;
            // The icon's height plus a 32 px gap is reserved above the message.
            if(_messageIcon != null)
                yOffset += _messageIcon.Height + 32;
            int nextLine = 0;
            if (null != _acceptText)
            {
                nextLine += (int) markerSize.Y;
            }
            if (null != _cancelText)
            {
                nextLine += (int)markerSize.Y;
            }

            // The background includes a border somewhat larger than the text itself.
            Rectangle backgroundRectangle = new Rectangle((int)textPosition.X - 92,
                                                          (int)textPosition.Y - 32,
                                                          (int)textSize.X + 184,
                                                          (int)textSize.Y + 64 + yOffset + nextLine);

            // Fade the popup alpha during transitions.
            Color color = Color.White * TransitionAlpha;

            spriteBatch.Begin();

            // Draw the background rectangle.
            spriteBatch.Draw(_backgroundTexture, backgroundRectangle, color);
            if (_messageIcon != null)
            {
                
                // The icon sits at the unshifted text position, with its description 1.5 icon
                // widths to the right. The message is then pushed down below both.
                spriteBatch.Draw(this._messageIcon, textPosition, color);
                spriteBatch.DrawString(font, this._iconDescription, textPosition + new Vector2(_messageIcon.Width * 1.5f,0)
                    , Color.Black);
                textPosition.Y += yOffset;
            }
            // Draw the message box text.
            spriteBatch.DrawString(font, _message, textPosition, Color.Black);
            // One row above the accept row's place, so a cancel row without an accept row still
            // sits at the bottom of the box.
            Vector2 currentPosition = new Vector2(textPosition.X, backgroundRectangle.Bottom - 32 - nextLine - markerSize.Y);

            if (null != _acceptText)
            {
                // The accept row is measured up from the box bottom, 32 px in, leaving nextLine of
                // space so that a cancel row fits one line below it.
                currentPosition = new Vector2(textPosition.X, backgroundRectangle.Bottom - 32 - nextLine);
                spriteBatch.Draw(_aButtonTexture, currentPosition, color);
                // Draw the message box text.
                spriteBatch.DrawString(font, _acceptText, new Vector2(currentPosition.X + _aButtonTexture.Width * 1.5f,currentPosition.Y), Color.Black);
            }
            if (null != this._cancelText)
            {
                currentPosition.Y += markerSize.Y;
                spriteBatch.Draw(_bButtonTexture, currentPosition, color);
                // Draw the message box text.
                spriteBatch.DrawString(font, _cancelText, new Vector2(currentPosition.X + _bButtonTexture.Width * 1.5f, currentPosition.Y), Color.Black);
            }

            spriteBatch.End();
        }


        #endregion
    }
}
