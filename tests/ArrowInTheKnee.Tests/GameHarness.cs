using System;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ArrowInTheKnee.Tests
{
    /// <summary>
    /// Input put in by the test instead of read from the devices: the keyboard and pads it holds
    /// become the current states on the next frame.
    /// </summary>
    class ScriptedInput : InputState
    {
        public KeyboardState Keyboard;
        public readonly GamePadState[] GamePads = new GamePadState[MaxInputs];

        protected override KeyboardState ReadKeyboard()
        {
            return Keyboard;
        }

        protected override GamePadState ReadGamePad(PlayerIndex playerIndex)
        {
            return GamePads[(int)playerIndex];
        }
    }

    /// <summary>
    /// The real ArrowInTheKneeGame, started once to make its window, device and content, then
    /// stepped frame by frame through its ScreenManager at 60 frames a second of game time.
    /// </summary>
    sealed class GameHarness : IDisposable
    {
        public static readonly TimeSpan Frame = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60);

        public readonly ArrowInTheKneeGame Game;
        public readonly ScreenManager Manager;
        public readonly ScriptedInput Input = new ScriptedInput();
        TimeSpan _total;

        public GameHarness()
        {
            // Every run starts as the stand-in answers: trial, nobody signed in, all options on.
            Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode = true;
            for (PlayerIndex player = PlayerIndex.One; player <= PlayerIndex.Four; player++)
                Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers[player] = null;
            GameOptions.MusicEnabled = GameOptions.SfxEnabled = GameOptions.ControllerVibrations = true;

            Game = new ArrowInTheKneeGame();
            Game.RunOneFrame();
            Jukebox.StopSong();
            Manager = Game.Components.OfType<ScreenManager>().Single();
            typeof(ScreenManager).GetField("_input", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Manager, Input);
        }

        public void Step(int frames = 1, bool draw = true)
        {
            for (int i = 0; i < frames; i++)
            {
                _total += Frame;
                GameTime gameTime = new GameTime(_total, Frame);
                Manager.Update(gameTime);
                if (draw)
                    Manager.Draw(gameTime);
            }
        }

        public void StepSeconds(double seconds, bool draw = true)
        {
            Step((int)Math.Ceiling(seconds * 60), draw);
        }

        /// <summary>
        /// Holds the key down for one frame, then lets it go for one.
        /// </summary>
        public void Press(Keys key)
        {
            Input.Keyboard = new KeyboardState(key);
            Step();
            Input.Keyboard = default(KeyboardState);
            Step();
        }

        public void Press(PlayerIndex player, Buttons button)
        {
            Hold(player, button);
            Step();
            Hold(player);
            Step();
        }

        /// <summary>
        /// Sets the pad's state from the next frame on: connected, with these buttons down and the
        /// left stick where given.
        /// </summary>
        public void Hold(PlayerIndex player, Buttons buttons = 0, Vector2 leftStick = default(Vector2))
        {
            Input.GamePads[(int)player] = new GamePadState(new GamePadThumbSticks(leftStick, Vector2.Zero),
                new GamePadTriggers(), new GamePadButtons(buttons), new GamePadDPad());
        }

        /// <summary>
        /// Skips the logo with a select press and waits until the main menu has come on.
        /// </summary>
        public MainMenuScreen StartToMainMenu()
        {
            Press(Keys.Enter);
            StepUntil(() => Screens.Length == 2 && Top<MainMenuScreen>() != null && Top<MainMenuScreen>().ScreenState == ScreenState.Active, 3);
            return Top<MainMenuScreen>();
        }

        /// <summary>
        /// Play Game from the main menu, the given pads joining on the instruction screen, then
        /// select, as the README start command goes; returns the gameplay once it has loaded.
        /// Full mode sets both trial flags false first, which also skips the tutorial.
        /// </summary>
        public GameplayScreen PlayGame(bool full, int seed, params PlayerIndex[] joining)
        {
            if (full)
                Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode = ArrowInTheKneeGame.IsTrialMode = false;
            ArrowInTheKneeGame.random = new Random(seed);
            StartToMainMenu();
            Press(Keys.Enter);
            foreach (PlayerIndex player in joining)
                Press(player, Buttons.A);
            Press(Keys.Enter);
            StepUntil(() => Top<GameplayScreen>() != null, 2);
            return Top<GameplayScreen>();
        }

        public GameScreen[] Screens { get { return Manager.GetScreens(); } }

        public T Top<T>() where T : GameScreen
        {
            return Screens.Last() as T;
        }

        /// <summary>
        /// Steps until the condition holds, failing after the given seconds of game time.
        /// </summary>
        public void StepUntil(Func<bool> condition, double seconds, bool draw = true)
        {
            int frames = (int)(seconds * 60);
            for (int i = 0; i < frames && !condition(); i++)
                Step(1, draw);
            Assert.True(condition(), "condition not met within " + seconds + " s of game time");
        }

        /// <summary>
        /// Reads a field or property the class keeps to itself, looking through its base classes.
        /// </summary>
        public static T Private<T>(object owner, string name)
        {
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly;
                FieldInfo field = type.GetField(name, flags);
                if (field != null)
                    return (T)field.GetValue(owner);
                PropertyInfo property = type.GetProperty(name, flags);
                if (property != null)
                    return (T)property.GetValue(owner);
            }
            throw new MissingMemberException(owner.GetType().Name, name);
        }

        /// <summary>
        /// The texts of a menu screen's entries, top to bottom.
        /// </summary>
        public static string[] MenuTexts(MenuScreen menu)
        {
            return Private<System.Collections.Generic.IList<MenuEntry>>(menu, "MenuEntries").Select(entry => entry.Text).ToArray();
        }

        /// <summary>
        /// Stops the music but leaves the game and its window alive: closing a window (SDL_Quit,
        /// then XCloseDisplay) now and then deadlocks inside Mesa's software renderer under Xvfb,
        /// and a game left to the garbage collector crashes in its finalizers. The games go when
        /// the test process ends.
        /// </summary>
        public void Dispose()
        {
            Jukebox.StopSong();
            OpenGames.Add(Game);
        }

        static readonly System.Collections.Generic.List<ArrowInTheKneeGame> OpenGames = new System.Collections.Generic.List<ArrowInTheKneeGame>();
    }
}
