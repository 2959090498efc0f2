/*
 * Summary screen that loads its fonts and background through a ContentManager of its own, so that
 * UnloadContent frees just these assets when the ScreenManager removes the screen. Draw fades
 * everything by TransitionAlpha, centers the title in the title-safe area, and writes one text
 * column for each non-null player at a place fixed by that player's index. HandleInput calls
 * ExitScreen on a new select or cancel press, and the half-second off transition runs before
 * removal.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace ArrowInTheKnee.Screens
{
    /// <summary>
    /// Shown after wave 30 on top of the credits: each joined player's totals and grade, until any
    /// player presses select or cancel.
    /// </summary>
    class VictoryScreen : GameScreen
    {
        /// <summary>
        /// Created on the first LoadContent and then kept, so a later LoadContent reuses it.
        /// </summary>
        private ContentManager _content;
        private SpriteFont _storeFont;
        private SpriteFont _storeFontBig;
        private Texture2D _backgroundTexture;

        private readonly Player[] _players;

        public VictoryScreen(Player[] players)
        {
            _players = players;

            // UpdateTransition moves TransitionPosition by elapsed time over 500 ms each frame,
            // e.g. about 0.033 a frame at 60 frames a second.
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        public override void LoadContent()
        {
            if (_content == null)
                _content = new ContentManager(ScreenManager.Game.Services, "Content");

            _storeFont = _content.Load<SpriteFont>(@"Fonts\Storefont");
            _storeFontBig = _content.Load<SpriteFont>(@"Fonts\StorefontBig");
            _backgroundTexture = _content.Load<Texture2D>(@"Bitmaps\PlayerInfoBackgroundDark");
        }

        public override void UnloadContent()
        {
            _content.Unload();
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Rectangle titleSafeArea = ScreenManager.GraphicsDevice.Viewport.TitleSafeArea;
            Color color = Color.White * TransitionAlpha;

            spriteBatch.Begin();
            spriteBatch.Draw(_backgroundTexture, titleSafeArea, color);

            const string title = "Victory! The knees of the horde are no more.";
            // Half the measured title width left of the center x, so the title sits centered.
            Vector2 position = new Vector2(titleSafeArea.Center.X - _storeFontBig.MeasureString(title).X / 2, titleSafeArea.Top + 40);
            spriteBatch.DrawString(_storeFontBig, title, position, color);

            // One column a joined player, 250 px apart, as on the instruction screen.
            float left = titleSafeArea.Center.X - 500;
            // Column x is left + 250 × index, e.g. index 1 starts at center − 250. A null slot
            // leaves its column empty rather than shifting the others.
            foreach (Player player in _players)
            {
                if (player == null)
                    continue;

                string totals = player.PlayerName + "\n\n" +
                    "Waves defeated: " + player.TotalWavesDefeated + "\n" +
                    "Baddies killed: " + player.TotalBaddiesKilled + "\n" +
                    "Knees shot: " + player.TotalGruntsShotInKnee + "\n" +
                    "Villagers killed: " + player.TotalVillagersKilled + "\n" +
                    "Money earned: " + player.TotalMoneyEarned + "\n" +
                    "Deaths: " + player.TotalDeaths + "\n\n" +
                    "Grade: " + player.Grade;

                spriteBatch.DrawString(_storeFont, totals, new Vector2(left + 250 * (int)player.Index, titleSafeArea.Top + 160), player.PlayerColor * TransitionAlpha);
            }

            spriteBatch.End();
        }

        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;
            // A null controlling player lets any player's press count, and the out index is not
            // used. Cancel is checked only when select was not pressed.
            if (input.IsMenuSelect(null, out playerIndex) || input.IsMenuCancel(null, out playerIndex))
            {
                // With a nonzero off time this only marks the screen as exiting, and it keeps
                // drawing and fading until Update removes it.
                ExitScreen();
            }
        }
    }
}
