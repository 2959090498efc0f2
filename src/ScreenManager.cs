using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ArrowInTheKnee
{
    /// <summary>
    /// Keeps the stack of screens: reads the input once a frame and hands it to the top screen
    /// that has focus, updates every screen from the top down, and draws the visible ones from the
    /// bottom up.
    /// </summary>
    class ScreenManager : DrawableGameComponent
    {
        List<GameScreen> _screens = new List<GameScreen>();
        List<GameScreen> _screensToUpdate = new List<GameScreen>();

        InputState _input = new InputState();

        SpriteBatch _spriteBatch;
        SpriteFont _font;
        Texture2D _blankTexture;

        bool _isInitialized;

        public SpriteBatch SpriteBatch { get { return _spriteBatch; } }
        public SpriteFont Font { get { return _font; } }
        public Texture2D BlankTexture { get { return _blankTexture; } }

        public ScreenManager(Game game)
            : base(game)
        {
        }

        public override void Initialize()
        {
            base.Initialize();
            _isInitialized = true;
        }

        protected override void LoadContent()
        {
            _spriteBatch = new SpriteBatch(GraphicsDevice);
            _font = Game.Content.Load<SpriteFont>(@"Fonts\Menufont");
            _blankTexture = Game.Content.Load<Texture2D>(@"Bitmaps\Blank");

            foreach (GameScreen screen in _screens)
                screen.LoadContent();
        }

        protected override void UnloadContent()
        {
            foreach (GameScreen screen in _screens)
                screen.UnloadContent();
        }

        public override void Update(GameTime gameTime)
        {
            PerformanceCounter.UpdateTimer.Start();
            PerformanceCounter.Update(gameTime);

            _input.Update();

            // Screens may add or remove screens while updating, so a copy is walked.
            _screensToUpdate.Clear();
            _screensToUpdate.AddRange(_screens);

            bool otherScreenHasFocus = false;
            bool coveredByOtherScreen = false;

            while (_screensToUpdate.Count > 0)
            {
                GameScreen screen = _screensToUpdate[_screensToUpdate.Count - 1];
                _screensToUpdate.RemoveAt(_screensToUpdate.Count - 1);

                screen.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

                if (screen.ScreenState == ScreenState.TransitionOn ||
                    screen.ScreenState == ScreenState.Active)
                {
                    // The first screen on or coming on takes the input.
                    if (!otherScreenHasFocus)
                    {
                        screen.HandleInput(_input);
                        otherScreenHasFocus = true;
                    }

                    // A popup leaves the screens beneath it uncovered.
                    if (!screen.IsPopup)
                        coveredByOtherScreen = true;
                }
            }

            PerformanceCounter.UpdateTimer.Stop();
        }

        public override void Draw(GameTime gameTime)
        {
            PerformanceCounter.DrawTimer.Start();

            foreach (GameScreen screen in _screens.ToArray())
            {
                if (screen.ScreenState == ScreenState.Hidden)
                    continue;

                screen.Draw(gameTime);
            }

            PerformanceCounter.DrawTimer.Stop();
            PerformanceCounter.FinishDrawingFrame();
        }

        public void AddScreen(GameScreen screen)
        {
            AddScreen(screen, null);
        }

        public void AddScreen(GameScreen screen, PlayerIndex? controllingPlayer)
        {
            AddScreen(screen, controllingPlayer, true);
        }

        /// <summary>
        /// Adds a screen on top of the stack, or beneath every other screen when addOnTop is
        /// false.
        /// </summary>
        public void AddScreen(GameScreen screen, PlayerIndex? controllingPlayer, bool addOnTop)
        {
            screen.ControllingPlayer = controllingPlayer;
            screen.ScreenManager = this;
            screen.IsExiting = false;

            // Before initialization the graphics device is not ready; LoadContent loads them then.
            if (_isInitialized)
                screen.LoadContent();

            if (addOnTop)
                _screens.Add(screen);
            else
                _screens.Insert(0, screen);
        }

        /// <summary>
        /// Removes a screen at once, without a transition; ExitScreen is the gradual way.
        /// </summary>
        public void RemoveScreen(GameScreen screen)
        {
            if (_isInitialized)
                screen.UnloadContent();

            _screens.Remove(screen);
            _screensToUpdate.Remove(screen);
        }

        public GameScreen[] GetScreens()
        {
            return _screens.ToArray();
        }

        /// <summary>
        /// Draws a black rectangle over the whole screen with the given alpha, to fade out what is
        /// beneath a popup or a transition.
        /// </summary>
        public void FadeBackBufferToBlack(float alpha)
        {
            Viewport viewport = GraphicsDevice.Viewport;

            _spriteBatch.Begin();
            _spriteBatch.Draw(_blankTexture, new Rectangle(0, 0, viewport.Width, viewport.Height), Color.Black * alpha);
            _spriteBatch.End();
        }
    }
}
