/*
 * Runs the tutorial as a chain of three target dummies. Setting CurrentState spawns the dummy for
 * that stage and sets the on-screen message. Update advances the stage when the current dummy
 * leaves the game, has the narrator speak the matching line, and replays a help line after 7
 * seconds without narration. The narrator is created in the constructor, so LoadContent must be
 * called after the constructor and before any line is spoken.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Content;

using ArrowInTheKnee.GameObjects;

namespace ArrowInTheKnee
{
    class TutorialManager
    {
        enum TutorialState
        {
            BasicDummy,
            PowerShotDummy,
            KneeDummy,
            Finished
        }

        TutorialNarrator _narrator;

        /// <summary>
        /// The setter does more than store the value. Each tutorial stage spawns a fresh dummy and
        /// replaces the message, while Finished only stores the state and leaves the last dummy and
        /// message in place.
        /// </summary>
        private TutorialState CurrentState
        {
            get { return _currentState; }
            set 
            {
                _currentState = value;
                switch (_currentState)
                {
                    case TutorialState.BasicDummy:
                        _currentDummy = new TargetDummy(_game, _initialDummyPosition, TargetDummyType.Regular);
                        _game.AddObject(_currentDummy);
                        _message = "Welcome to Arrow in the Knee!\n" +
                                            "Use the left thumbstick to aim\n" +
                                            "and press the A button to fire an\n" +
                                            "arrow at the target dummy.";
                        break;

                    case TutorialState.PowerShotDummy:
                        _currentDummy = new TargetDummy(_game, _initialDummyPosition, TargetDummyType.PowerShotOnly);
                        _game.AddObject(_currentDummy);
                        _message = "Great shot! Now hold down the A\n" +
                                   "button to until you see yellow\n" +
                                   "sparks, then release A to hit\n" +
                                   "the dummy with a POWER SHOT.";
                        break;

                    case TutorialState.KneeDummy:
                        _currentDummy = new TargetDummy(_game, _initialDummyPosition, TargetDummyType.KneeOnly);
                        _game.AddObject(_currentDummy);
                        _message = "Finally, let's learn how to build your\n" +
                                    "army. Hit the dummy in its knee with a\n" +
                                    "POWER SHOT. If you can do this to\n" +
                                    "adventurers attacking your castle,\n" +
                                    "they'll join your guard.";
                        break;

                    default:
                        break;

                }
            }
        }

        public bool TutorialFinished
        {
            get { return (TutorialState.Finished == _currentState); }
        }

        private bool _shownIntroDialog;
        private GameplayScreen _game;
        private TargetDummy _currentDummy;
        private Vector2 _initialDummyPosition = new Vector2(800, 0);
        private string _message;
        private TutorialState _currentState;

        /// <summary>
        /// Counts time only while the narrator is silent, and is zeroed after each stage change and
        /// each help line.
        /// </summary>
        private TimeSpan _timeSinceNarratorFinish = TimeSpan.Zero;
        private TimeSpan _timeBeforeExtraHelp = TimeSpan.FromSeconds(7);

        private Texture2D _messageBackground;

        public void LoadContent(ContentManager content)
        {
            _messageBackground = content.Load<Texture2D>("Bitmaps\\PlayerInfoBackgroundDark");
            _narrator.LoadContent(content);
        }

        public TutorialManager(GameplayScreen game)
        {
            _game = game;
            // Setting the state here adds the first dummy at once. The narrator is created only
            // afterwards, which works because the setter never uses it.
            CurrentState = TutorialState.BasicDummy;
            _narrator = new TutorialNarrator();
        }

        public void Update(GameTime gameTime)
        {
            if (!_narrator.CurrentlySpeaking)
            {
                _timeSinceNarratorFinish += gameTime.ElapsedGameTime;
            }

            // The intro dialog and the welcome line happen on the first Update only.
            if (!_shownIntroDialog)
            {
                MessageBoxScreen introDialog = new MessageBoxScreen("Tutorial", true);
                _game.ScreenManager.AddScreen(introDialog, null);
                _shownIntroDialog = true;

                if (ArrowInTheKneeGame.IsTrialMode)
                {
                    _narrator.SpeakLine(_narrator.welcomeDemo);
                }
                else
                {
                    _narrator.SpeakLine(_narrator.welcomeFullGame);
                }
            }

            // After Finished, the last dummy stays out of the game. This branch then runs every
            // frame without changing the state and keeps zeroing the timer, so no further help
            // lines play.
            if (_currentDummy != null && _currentDummy.IsOutOfGame)
            {
                switch (CurrentState)
                {
                    case TutorialState.BasicDummy:
                        _narrator.SpeakLine(_narrator.powerShotNeeded);
                        CurrentState = TutorialState.PowerShotDummy;
                        break;

                    case TutorialState.PowerShotDummy:
                        _narrator.SpeakLine(_narrator.kneeShotNeeded);
                        CurrentState = TutorialState.KneeDummy;
                        break;

                    case TutorialState.KneeDummy:
                        _narrator.SpeakLine(_narrator.tutorialFinished);
                        CurrentState = TutorialState.Finished;
                        break;
                }

                _timeSinceNarratorFinish = TimeSpan.Zero;
            }

            // Help repeats after every 7 seconds of silence while a stage is unsolved. With sound
            // off, the narrator never reports speaking, so the time keeps adding up on every
            // frame.
            if (null != _currentDummy && _timeSinceNarratorFinish > _timeBeforeExtraHelp)
            {
                switch (CurrentState)
                {
                    case TutorialState.BasicDummy:
                        _narrator.SpeakLine(_narrator.howToAim);
                        break;

                    case TutorialState.PowerShotDummy:
                        _narrator.SpeakLine(_narrator.howToPowerShot);
                        break;

                    case TutorialState.KneeDummy:
                        _narrator.SpeakLine(_narrator.howToKneeShot);
                        break;
                }

                _timeSinceNarratorFinish = TimeSpan.Zero;
            }
        }

        public void Draw(SpriteBatch sb, SpriteFont font)
        {
            // The constructor already sets a message, so the box is drawn from the first Draw
            // onward and keeps the knee-stage text after Finished.
            if (null != _message)
            {
                Viewport viewport = _game.ScreenManager.GraphicsDevice.Viewport;

                Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
                Vector2 textSize = font.MeasureString(_message);
                // Centres the text. For example, a 1280x720 viewport with 400x120 text gives (440,
                // 300), and padding the background by 92 px on each side and 32 px above and below
                // gives a 584x184 rectangle at (348, 268).
                Vector2 textPosition = (viewportSize - textSize) / 2.0f;

                Rectangle backgroundRect = new Rectangle(
                    (int)textPosition.X - 92,
                    (int)textPosition.Y - 32,
                    (int)textSize.X + 92 + 92,
                    (int)textSize.Y + 32 + 32);

                sb.Draw(_messageBackground, backgroundRect, Color.White);

                sb.DrawString(font, _message, textPosition, Color.Black);
            }
        }
    }
}
