/*
 * Runs the shop screen, where four player slots buy items side by side. The constructor stores the
 * game and players and starts the store music; LoadContent then creates one inventory scroll per
 * slot, and Update, Draw and HandleInput pass each frame on to those scrolls. The screen draws the
 * game's backdrop, a day or night storefront, an optional info box and a fixed help legend. It
 * exits once every scroll is dismissed or belongs to a dead player.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace ArrowInTheKnee
{
    class StoreScreen : GameScreen
    {
        #region Fields

        /// <summary>
        /// Created on the first LoadContent and reused if LoadContent runs again.
        /// </summary>
        ContentManager _content;

        public GameplayScreen Game { get; private set; }
        /// <summary>
        /// Must hold at least four players, because LoadContent reads entries 0 to 3.
        /// </summary>
        public Player[] Players { get; private set; }

        SpriteFont _storeFont;
        SpriteFont _storeFontBig;
        Texture2D _storeDayTexture;
        Texture2D _storeNightTexture;
        Store.StoreInventoryScroll[] _inventoryScrolls;

        /// <summary>
        /// Replaced by the constructor's argument; a null or empty value hides the info box in
        /// Draw.
        /// </summary>
        string _infoBoxText = "Press A to purchase an item\nPress B when finished";
        /// <summary>
        /// Fixed pixel layout for the info box and the help legend.
        /// </summary>
        Rectangle _infoBoxRect = new Rectangle(300, 605, 620, 120);
        Rectangle _helpBoxRect = new Rectangle(130, 605, 159, 100);
        Texture2D _infoBoxTexture;
        Vector2 _infoBoxTextPosition = new Vector2(315, 610);
        /// <summary>
        /// Limits the tutorial message box to one showing per store screen.
        /// </summary>
        bool _shownInfoMessage = false;

        Texture2D _aButtonTexture;
        Texture2D _bButtonTexture;
        Texture2D _xButtonTexture;

        Graphics.PrimitiveBatch _primitiveBatch;

        #endregion

        #region Initialization

        /// <summary>
        /// Constructs a new store screen.
        /// </summary>
        public StoreScreen(GameplayScreen game, Player[] players, string infoBoxText)
        {
            // put some state away for later
            Game = game;
            Players = players;
            // Four slots, one per player, filled only in LoadContent; Update, Draw and HandleInput
            // all assume it has run.
            _inventoryScrolls = new Store.StoreInventoryScroll[4];

            // maybe override our default info box text
            _infoBoxText = infoBoxText;

            // set our semitransparent transition in/out speed
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            // Half-second fades drive TransitionAlpha, which scales most of what Draw renders.
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            // start the store music
            if (GameOptions.MusicEnabled)
            {
                // Music starts at construction, and only when MusicEnabled is set.
                Jukebox.PlaySong(Jukebox.storeSong);
            }
        }

        /// <summary>
        /// Load graphics content for the screen.
        /// </summary>
        public override void LoadContent()
        {
            if (_content == null)
            {
                _content = new ContentManager(ScreenManager.Game.Services, "Content");
            }

            _primitiveBatch = new Graphics.PrimitiveBatch(ScreenManager.GraphicsDevice);
            _storeFont = _content.Load<SpriteFont>(@"Fonts\Storefont");
            _storeFontBig = _content.Load<SpriteFont>(@"Fonts\StorefontBig");
            _storeDayTexture = _content.Load<Texture2D>(@"Bitmaps\Store");
            _storeNightTexture = _content.Load<Texture2D>(@"Bitmaps\StoreNight");
            _infoBoxTexture = _content.Load<Texture2D>(@"Bitmaps\Blank");
            _aButtonTexture = _content.Load<Texture2D>(@"Bitmaps\ButtonA");
            _bButtonTexture = _content.Load<Texture2D>(@"Bitmaps\ButtonB");
            _xButtonTexture = _content.Load<Texture2D>(@"Bitmaps\ButtonX");


            for (int i = 0; i < _inventoryScrolls.Length; i++)
            {
                // Scroll i serves Players[i] under PlayerIndex i and is given the title-safe area
                // to lay itself out in.
                _inventoryScrolls[i] = new Store.StoreInventoryScroll(this, Players[i], (PlayerIndex)i, ScreenManager.GraphicsDevice.Viewport.TitleSafeArea, _storeFont, _storeFontBig);
            }
        }

        #endregion

        #region Updating

        /// <summary>
        /// Updates the store.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // show the info message
            if (!_shownInfoMessage && GameOptions.TutorialMode)
            {
                // Set before the box is added, so the message is queued only once while Update
                // keeps running every frame.
                _shownInfoMessage = true;

                ScreenManager.AddScreen(new MessageBoxScreen(_infoBoxText + "\n",
                                                                false,
                                                                "Continue"), null);
            }

            // Passes false for coveredByOtherScreen so the tutorial box on top does not count as
            // covering the store.
            base.Update(gameTime, otherScreenHasFocus, false);

            for (int i = 0; i < _inventoryScrolls.Length; i++)
            {
                _inventoryScrolls[i].Update(gameTime);
            }
        }

        #endregion

        #region Drawing

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Rectangle viewportRect = new Rectangle(0, 0, viewport.Width, viewport.Height);

            spriteBatch.Begin();

            // draw the backdrop in night or day time
            Game.BackdropInstance.Draw(spriteBatch);

            // Day and Evening use the daytime storefront; every other time of day uses the night
            // one.
            if (TimeOfDay.Day == Game.BackdropInstance.CurrentTimeOfDay || TimeOfDay.Evening == Game.BackdropInstance.CurrentTimeOfDay)
            {
                spriteBatch.Draw(_storeDayTexture, viewportRect, Color.White * TransitionAlpha);
            }
            else
            {
                spriteBatch.Draw(_storeNightTexture, viewportRect, Color.White * TransitionAlpha);
            }

            // draw the information box
            if (!string.IsNullOrEmpty(_infoBoxText))
            {
                // The box tint has a fixed 0.3 alpha, while the text fades with TransitionAlpha.
                spriteBatch.Draw(_infoBoxTexture, _infoBoxRect, new Color(0f, 0f, 0f, 0.3f));
                spriteBatch.DrawString(_storeFontBig, _infoBoxText, _infoBoxTextPosition, Color.Black * TransitionAlpha);
            }

            // draw the inventory scroll boxes
            for (int i = 3; i >= 0; i--)
            {
                // Drawn from slot 3 down to 0, so where scrolls overlap the lower slot ends up on
                // top.
                _inventoryScrolls[i].Draw(spriteBatch, TransitionAlpha);
            }

            // draw the help box
            float yOffset = _storeFontBig.MeasureString("W").Y;
            // Help rows step down by the height of one line of the big font, measured from the
            // letter W.
            spriteBatch.Draw(_infoBoxTexture, _helpBoxRect, new Color(0f, 0f, 0f, 0.3f));
            Vector2 helpTextPosition = new Vector2(_helpBoxRect.X + 5, _helpBoxRect.Y + 7);
            spriteBatch.Draw(_aButtonTexture, helpTextPosition, Color.White * TransitionAlpha);
            // Button icons fade with the transition, but their labels stay fully white.
            spriteBatch.DrawString(_storeFontBig, "Purchase", new Vector2(helpTextPosition.X + _aButtonTexture.Width * 1.1f, helpTextPosition.Y), Color.White);
            helpTextPosition.Y += yOffset;
            spriteBatch.Draw(_xButtonTexture, helpTextPosition, Color.White * TransitionAlpha);
            spriteBatch.DrawString(_storeFontBig, "Help", new Vector2(helpTextPosition.X + _xButtonTexture.Width * 1.1f, helpTextPosition.Y), Color.White);
            helpTextPosition.Y += yOffset;
            spriteBatch.Draw(_bButtonTexture, helpTextPosition, Color.White * TransitionAlpha);
            spriteBatch.DrawString(_storeFontBig, "Finish", new Vector2(helpTextPosition.X + _bButtonTexture.Width * 1.1f, helpTextPosition.Y), Color.White);

            spriteBatch.End();
        }

        #endregion

        #region Handling Input

        /// <summary>
        /// Handles user input.  The store exits when the player says they are done
        /// in their respective shop boxes.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // Starts true and is ANDed with each scroll's state, so a single open scroll keeps the
            // store open.
            bool allScrollsDismissed = true;

            for (int i = 0; i < _inventoryScrolls.Length; i++)
            {
                // Every scroll gets input each frame, dismissed ones included.
                _inventoryScrolls[i].HandleInput(input);
                // A scroll whose owner is dead counts as finished, so dead players never hold the
                // store open.
                allScrollsDismissed &= (_inventoryScrolls[i].IsDismissed || !_inventoryScrolls[i].Owner.IsAlive);
            }

            // clear out the store if everyone finished
            if (allScrollsDismissed)
            {
                ExitScreen();
            }
        }

        /// <summary>
        /// Alerts the user that they do not have enough points to get what they want.
        /// </summary>
        public void ShowNotEnoughMoneyDialog()
        {
            // One message covers both cases: a price the player can't pay and an item already at
            // its maximum.
            ScreenManager.AddScreen(new MessageBoxScreen("You either can't afford this item, or\nyou have the maximum already.\n",
                                                            false,
                                                            "OK"), null);
        }

        #endregion
    }
}
