#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
#endregion

namespace ArrowInTheKnee.Screens
{
    class LogoScreen : GameScreen
    {
      
        #region Fields

        ContentManager _content;
        Texture2D _backgroundTexture;

        TimeSpan _timeDisplayed = TimeSpan.Zero;
        /// <summary>
        /// Whichever comes first, three seconds or any select or cancel press, moves on to the main
        /// menu.
        /// </summary>
        TimeSpan MaxTimeDisplayed = TimeSpan.FromSeconds(3);
        
        #endregion

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public LogoScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(1);
            TransitionOffTime = TimeSpan.FromSeconds(1);
        }


        /// <summary>
        /// Load the content for this screen
        /// </summary>
        public override void LoadContent()
        {
            // The screen's own ContentManager, unloaded with the logo texture when the screen exits.
            _content = new ContentManager(ScreenManager.Game.Services, "Content");
            _backgroundTexture = _content.Load<Texture2D>("Bitmaps\\Logo");
        }

        public override void UnloadContent()
        {
            _content.Unload();
        }

        #endregion

        #region Update and Draw

        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            // Passing false for "covered" keeps the logo from transitioning off while other
            // screens are being added.
            base.Update(gameTime, otherScreenHasFocus, false);
            this._timeDisplayed += gameTime.ElapsedGameTime;
        }


        public override void Draw(GameTime gameTime)
        {
            // Draw the background rectangle.
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Rectangle fullscreen = new Rectangle(0, 0, viewport.Width, viewport.Height);

            spriteBatch.Begin();
            spriteBatch.Draw(this._backgroundTexture, fullscreen, Color.White * this.TransitionAlpha);
            spriteBatch.End();
        }

        #endregion

        /// <summary>
        /// Forward any input to the main menu.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;
            if ( 
                input.IsMenuSelect(null, out playerIndex) ||
                input.IsMenuCancel(null, out playerIndex) ||
                this._timeDisplayed > this.MaxTimeDisplayed
                )
            {
                // Each goes in beneath every other screen, and the background goes in last, so the
                // main menu sits above it.
                this.ScreenManager.AddScreen(new MainMenuScreen(), null, false);
                this.ScreenManager.AddScreen(new BackgroundScreen(), null, false);
                this.ExitScreen();
            }
        }
    }
}
