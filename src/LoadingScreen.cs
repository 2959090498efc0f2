using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;


namespace ArrowInTheKnee
{
    #region Loading Screen

    /// <summary>
    /// A placeholder screen that waits for every other screen to finish transitioning off, then
    /// swaps in the screens to load.
    /// </summary>
    class LoadingScreen : GameScreen
    {
        #region Fields

        bool loadingIsSlow;
        bool otherScreensAreGone;

        GameScreen[] screensToLoad;

        ContentManager _content;
        Texture2D _backgroundTexture;
        #endregion

        #region Initialization

        LoadingScreen(ScreenManager screenManager, bool loadingIsSlow,
                                  GameScreen[] screensToLoad)
        {
            this.loadingIsSlow = loadingIsSlow;
            this.screensToLoad = screensToLoad;

            this.TransitionOnTime = TimeSpan.FromSeconds(0.5);
        }

        /// <summary>
        /// Loads the background texture.
        /// </summary>
        public override void LoadContent()
        {
            // The content manager is created only once, so reloading content reuses it.
            if (null == _content)
                _content = new ContentManager(ScreenManager.Game.Services, "Content");

            _backgroundTexture = _content.Load<Texture2D>(@"Bitmaps\Loading");
        }

        /// <summary>
        /// Removes every current screen before adding itself; the loading happens in a later
        /// Update.
        /// </summary>
        public static void Load(ScreenManager screenManager, bool loadingIsSlow,
                                   PlayerIndex? controllingPlayer,
                                   params GameScreen[] screensToLoad)
        {
            // Remove all the current screens.
            foreach (GameScreen screen in screenManager.GetScreens())
                screenManager.RemoveScreen(screen);
            LoadingScreen loadingScreen = new LoadingScreen(screenManager, loadingIsSlow, screensToLoad);
            screenManager.AddScreen(loadingScreen, controllingPlayer);
        }

        #endregion

        #region Update and Draw
        /// <summary>
        /// Normal update
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // If all the previous screens have finished transitioning off,
            // it is time to actually perform the load.
            if (otherScreensAreGone)
            {
                // The screen removes itself before adding the new ones; null entries in the list
                // are skipped.
                ScreenManager.RemoveScreen(this);

                foreach (GameScreen screen in screensToLoad)
                {
                    if (screen != null)
                        ScreenManager.AddScreen(screen, ControllingPlayer);
                }

                // Once the load has finished, we use ResetElapsedTime to tell the game's
                // timing mechanism that we have just finished a very long frame, and that
                // it should not try to catch up.
                ScreenManager.Game.ResetElapsedTime();
            }
        }


        /// <summary>
        /// Draws the load screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // If we are the only active screen, that means all the previous screens
            // must have finished transitioning off. We check for this in the Draw
            // method, rather than in Update, because it isn't enough to just test
            // whether the screen is Active. This could also happen if the user tabbed
            // away from the window during loading, in which case Update wouldn't be
            // called, but Draw will still happen.
            if (ScreenState == ScreenState.Active &&
                ScreenManager.GetScreens().Length == 1)
            {
                otherScreensAreGone = true;
            }

            // The gameplay screen takes a while to load, so we display a loading
            // background while that is going on, but the menus load very quickly, and
            // it would look silly if we flashed this up for just a fraction of a
            // second while returning from the game to the menus. This parameter
            // tells us how long the loading is going to take, so we know whether
            // to bother drawing the background.
            if (loadingIsSlow)
            {
                SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
                Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
                Rectangle fullscreen = new Rectangle(0, 0, viewport.Width, viewport.Height);

                spriteBatch.Begin();
                // Fades in with the screen's transition alpha.
                spriteBatch.Draw(_backgroundTexture, fullscreen, Color.White * TransitionAlpha);
                spriteBatch.End();
            } 
        }

        #endregion
    }

    #endregion
}
