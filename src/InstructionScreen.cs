/*
 * Shows the instructions background with a join panel for four players. Pads join by pressing
 * select. A player who has already joined presses select again to start gameplay through
 * LoadingScreen. Cancel exits. The _playerJoined array is shared by HandleInput, Draw and the new
 * GameplayScreen. Arrays are passed by reference, so the gameplay screen receives this same array
 * of join flags.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Content;
using ArrowInTheKnee.Graphics;
using SpriteSheetRuntime;

namespace ArrowInTheKnee
{
    class InstructionScreen : GameScreen
    {
        private ContentManager _content;
        private SpriteFont _storeFont;
        private SpriteFont _storeFontBig;
        private Texture2D _backgroundTexture;
        private float _textTopEdge;
        private float _textLeftEdge;

        /// <summary>
        /// One flag per pad, indexed by PlayerIndex cast to int, so One through Four map to 0
        /// through 3.
        /// </summary>
        bool[] _playerJoined = new bool[4];

        public InstructionScreen()
        {            
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        public override void LoadContent()
        {
            // The player who opened this screen counts as joined from the start.
            if (ControllingPlayer != null)
            {
                _playerJoined[(int)ControllingPlayer.Value] = true;
            }

            Rectangle titleSafeArea = ScreenManager.GraphicsDevice.Viewport.TitleSafeArea;
            // The prompts sit 60 px above the bottom of the title-safe area. Columns start 500 px
            // left of its centre and are 250 px apart. Example: with the centre at 640, the
            // columns are at 140, 390, 640 and 890.
            _textTopEdge = titleSafeArea.Bottom - 60;
            _textLeftEdge = titleSafeArea.Center.X - 500;

            if (_content == null)
                _content = new ContentManager(ScreenManager.Game.Services, "Content");
            _storeFont = _content.Load<SpriteFont>(@"Fonts\Storefont");
            _storeFontBig = _content.Load<SpriteFont>(@"Fonts\StorefontBig");
            _backgroundTexture = _content.Load<Texture2D>(@"Bitmaps\Instructions");
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, false);
        }

        public override void Draw(GameTime gameTime)
        {
            var spriteBatch = ScreenManager.SpriteBatch;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Rectangle viewportRectangle = new Rectangle(0, 0, viewport.Width, viewport.Height);
            spriteBatch.Begin();

            // Draw background
            spriteBatch.Draw(_backgroundTexture, viewportRectangle, Color.White * TransitionAlpha);

            // Draw player select
            Color playerColor = Color.White;
            Vector2 playerPosition = Vector2.Zero;
            // The upper bound uses <= so that PlayerIndex.Four is included, giving four passes.
            for (int i = 0; i <= (int)Microsoft.Xna.Framework.PlayerIndex.Four; ++i)
            {
                string playerName;
                switch ((PlayerIndex)i)
                {
                    case PlayerIndex.One:
                        playerColor = new Color(.3f, .3f, 1f);
                        playerPosition = new Vector2(_textLeftEdge, _textTopEdge);
                        break;
                    case PlayerIndex.Two:
                        playerColor = new Color(1f, .3f, .3f);
                        playerPosition = new Vector2(_textLeftEdge + 250, _textTopEdge);
                        break;
                    case PlayerIndex.Three:
                        playerColor = new Color(.3f, 1f, .3f);
                        playerPosition = new Vector2(_textLeftEdge + 500, _textTopEdge);
                        break;
                    case PlayerIndex.Four:
                        playerColor = new Color(1f, 1f, .3f);
                        playerPosition = new Vector2(_textLeftEdge + 750, _textTopEdge);
                        break;
                }
                if (_playerJoined[i])
                {
                    // A signed-in pad shows its gamertag. Any other joined pad shows "Player n",
                    // where n is the index plus one.
                    if (Gamer.SignedInGamers[(Microsoft.Xna.Framework.PlayerIndex)i] != null)
                    {
                        playerName = Gamer.SignedInGamers[(Microsoft.Xna.Framework.PlayerIndex)i].Gamertag;
                    }
                    else
                    {
                        playerName = string.Format("Player {0}", i + 1);
                    }

                    spriteBatch.DrawString(_storeFontBig, playerName + "\nPress A to start",
                        playerPosition, playerColor);
                }
                else
                {
                    // The leading newline puts the join prompt on the same row as the second line
                    // of a joined player's text.
                    spriteBatch.DrawString(_storeFontBig, "\nPress A to join",
                        playerPosition, Color.Gray);
                }
            }

            // End
            spriteBatch.End();
        }
        

        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;

            if (input.IsMenuSelect(null, out playerIndex))
            {
                // The first press from a pad only marks it joined. A press from a pad that has
                // already joined starts the game with all current join flags.
                if (_playerJoined[(int)playerIndex])
                {
                    LoadingScreen.Load(ScreenManager, true, playerIndex,
                            new GameplayScreen(_playerJoined));
                }
                else
                {
                    _playerJoined[(int)playerIndex] = true;
                }
            }
            
            // This is a separate if, not an else, so cancel is still checked in a frame where
            // select was handled.
            if (input.IsMenuCancel(null, out playerIndex))
            {
                ExitScreen();
            }
        }

    }
}
