/*
 * Runs the real game inside GameHarness, which steps it frame by frame and feeds it key and pad
 * presses, and checks the screen flows from the logo through the main menu, options, credits,
 * buying, exiting, joining players, pausing and message boxes. Each test asserts on the screen
 * stack through Top and Screens, and on static state such as GameOptions, Jukebox, Guide and
 * MediaPlayer. Private fields are read by name through GameHarness.Private, so renaming one of
 * those fields breaks the test that reads it. Timed steps such as 0.3 s or 0.6 s give a screen
 * time to fade on or off before the next assertion.
 */
using System;
using System.IO;
using System.Linq;
using ArrowInTheKnee.Screens;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace ArrowInTheKnee.Tests
{
    /// <summary>
    /// The menu and screen jobs, each through the real game stepped frame by frame.
    /// </summary>
    public class MenuTests
    {
        [Fact]
        public void StartShowsTheLogoThenTheMainMenuAboveTheBackgroundWithTheIntroSong()
        {
            using (var game = new GameHarness())
            {
                // The harness starts with a 1280 by 720 viewport and in trial mode, and the later
                // menu texts depend on trial mode.
                Assert.Equal(1280, game.Game.GraphicsDevice.Viewport.Width);
                Assert.Equal(720, game.Game.GraphicsDevice.Viewport.Height);
                Assert.True(ArrowInTheKneeGame.IsTrialMode);
                Assert.IsType<LogoScreen>(game.Top<GameScreen>());

                // Just before the 3 s mark the logo must still be on top.
                game.StepSeconds(2.9);
                Assert.IsType<LogoScreen>(game.Top<GameScreen>());

                // After 3 s the logo gives way by itself and fades off over 1 s.
                game.StepSeconds(1.5);
                // After 2.9 + 1.5 = 4.4 s the hold and the fade are both over, and the stack holds
                // exactly these two screens, so the logo has been removed and not just covered.
                Assert.Equal(new[] { typeof(BackgroundScreen), typeof(MainMenuScreen) }, game.Screens.Select(s => s.GetType()));
                // The intro song starts along with the main menu, and both Jukebox and MediaPlayer
                // report it as playing.
                Assert.True(Jukebox.PlayingSong);
                Assert.Equal(MediaState.Playing, MediaPlayer.State);
            }
        }

        [Fact]
        public void MainMenuOffersBuyInTrialAndTutorialOnceFullAndWraps()
        {
            using (var game = new GameHarness())
            {
                MainMenuScreen menu = game.StartToMainMenu();
                // In trial mode the second entry sells the full version.
                Assert.Equal(new[] { "Play Game", "Buy Full Version", "Options", "Credits", "Exit" }, GameHarness.MenuTexts(menu));

                // Clearing the trial flag changes the second entry of the same menu object after
                // one step, without reopening the menu.
                Guide.IsTrialMode = false;
                game.Step();
                Assert.Equal(new[] { "Play Game", "Tutorial", "Options", "Credits", "Exit" }, GameHarness.MenuTexts(menu));

                // Up from the first entry wraps to Exit, and down from there back to Play Game.
                game.Press(Keys.Up);
                // Enter on Exit opens the confirm box. Escape cancels it, and the half second lets
                // it fade off so the menu is on top again.
                game.Press(Keys.Enter);
                Assert.IsType<MessageBoxScreen>(game.Top<GameScreen>());
                game.Press(Keys.Escape);
                game.StepSeconds(0.5);
                Assert.Same(menu, game.Top<GameScreen>());
                // From Exit, Down wraps to Play Game, and Enter there opens the instruction
                // screen.
                game.Press(Keys.Down);
                game.Press(Keys.Enter);
                Assert.IsType<InstructionScreen>(game.Top<GameScreen>());
            }
        }

        [Fact]
        public void OptionsToggleTheirLabelsAndMusicStopsAndStartsAtOnce()
        {
            using (var game = new GameHarness())
            {
                game.StartToMainMenu();
                // Two Downs from Play Game land on Options, the third entry.
                game.Press(Keys.Down);
                game.Press(Keys.Down);
                game.Press(Keys.Enter);
                var options = game.Top<OptionsMenuScreen>();
                Assert.Equal(new[] { "Music: On", "Sound Effects: On", "Vibrating Controllers: On", "Back" }, GameHarness.MenuTexts(options));

                // Enter on Music toggles it off. The song stops at once and does not wait for a
                // screen change, and a second Enter starts it again.
                game.Press(Keys.Enter);
                Assert.False(GameOptions.MusicEnabled);
                Assert.False(Jukebox.PlayingSong);
                Assert.Equal(MediaState.Stopped, MediaPlayer.State);

                game.Press(Keys.Enter);
                Assert.True(Jukebox.PlayingSong);
                Assert.Equal(MediaState.Playing, MediaPlayer.State);

                // The first Down and Enter turns sound effects off, and the second pair turns
                // vibration off. Each label changes in place on the same screen.
                game.Press(Keys.Down);
                game.Press(Keys.Enter);
                game.Press(Keys.Down);
                game.Press(Keys.Enter);
                Assert.Equal(new[] { "Music: On", "Sound Effects: Off", "Vibrating Controllers: Off", "Back" }, GameHarness.MenuTexts(options));
                Assert.False(GameOptions.SfxEnabled);
                Assert.False(GameOptions.ControllerVibrations);

                // Back, and cancel, return to the main menu.
                game.Press(Keys.Down);
                // Back is the fourth entry. The 0.6 s covers the fade of the options screen.
                game.Press(Keys.Enter);
                game.StepSeconds(0.6);
                Assert.IsType<MainMenuScreen>(game.Top<GameScreen>());
            }
        }

        [Fact]
        public void CreditsOpenFromTheMenuAndCloseOnSelect()
        {
            using (var game = new GameHarness())
            {
                game.StartToMainMenu();
                // Two Ups from Play Game wrap through Exit to Credits.
                game.Press(Keys.Up);
                game.Press(Keys.Up);
                game.Press(Keys.Enter);
                Assert.IsType<CreditsScreen>(game.Top<GameScreen>());

                // The first wait lets the credits finish coming on before Space closes them, and
                // the second lets them fade off.
                game.StepSeconds(0.6);
                game.Press(Keys.Space);
                game.StepSeconds(0.6);
                Assert.IsType<MainMenuScreen>(game.Top<GameScreen>());
            }
        }

        [Fact]
        public void BuyingNeedsASignedInGamerWithPurchaseRights()
        {
            using (var game = new GameHarness())
            {
                game.StartToMainMenu();
                game.Press(Keys.Down);
                // One Down reaches Buy Full Version. With no one signed in, a box asks the player
                // to sign in and nothing is bought.
                game.Press(Keys.Enter);
                var box = game.Top<MessageBoxScreen>();
                Assert.Contains("Please sign in", GameHarness.Private<string>(box, "_message"));
                game.Press(Keys.Enter);
                game.StepSeconds(0.3);

                // A gamer on player One who is signed in to Live and may purchase content lets the
                // next Enter go on to the marketplace.
                var gamer = new SignedInGamer { Gamertag = "Archer", IsSignedInToLive = true };
                gamer.Privileges.AllowPurchaseContent = true;
                Gamer.SignedInGamers[PlayerIndex.One] = gamer;

                // Console output is captured to catch the marketplace request, and the finally
                // block puts the old writer back even if the press throws.
                var console = new StringWriter();
                TextWriter original = Console.Out;
                Console.SetOut(console);
                try
                {
                    game.Press(Keys.Enter);
                }
                finally
                {
                    Console.SetOut(original);
                }
                Assert.Contains("Marketplace asked for by One", console.ToString());
                // After the marketplace request the main menu is still on top.
                Assert.IsType<MainMenuScreen>(game.Top<GameScreen>());

                // The purchase popup closes itself once the game is no longer a trial.
                var buy = new BuyGameScreen("Buy?", "Yes", "No");
                // The 0.6 s lets the popup come on before the trial flag changes, so its later
                // removal follows the flag and not a timeout.
                game.Manager.AddScreen(buy, null);
                game.StepSeconds(0.6);
                Assert.Same(buy, game.Top<GameScreen>());
                Guide.IsTrialMode = false;
                game.StepSeconds(0.6);
                Assert.DoesNotContain(buy, game.Screens);
            }
        }

        [Fact]
        public void ExitAsksFirstThenEndsTheGame()
        {
            using (var game = new GameHarness())
            {
                bool exited = false;
                // The Exiting event is the only sign that the game has ended, so a flag records
                // it.
                game.Game.Exiting += (sender, e) => exited = true;
                MainMenuScreen menu = game.StartToMainMenu();

                // Escape on the main menu asks before exiting. A second Escape cancels the
                // question and leaves the menu on top.
                game.Press(Keys.Escape);
                Assert.IsType<MessageBoxScreen>(game.Top<GameScreen>());
                game.Press(Keys.Escape);
                game.StepSeconds(0.3);
                Assert.Same(menu, game.Top<GameScreen>());

                // Up from Play Game wraps to Exit. The first Enter opens the question, the second
                // confirms it, and one more frame lets the game raise Exiting.
                game.Press(Keys.Up);
                game.Press(Keys.Enter);
                game.Press(Keys.Enter);
                game.Game.RunOneFrame();
                Assert.True(exited);
            }
        }

        [Fact]
        public void PlayGameJoinsPlayersAndLoadsGameplayInTutorialModeWhenTrial()
        {
            using (var game = new GameHarness())
            {
                game.StartToMainMenu();
                // In trial mode Play Game turns on tutorial mode and opens the instruction screen.
                // Only player One has joined, through the keyboard's Enter.
                game.Press(Keys.Enter);
                var instructions = game.Top<InstructionScreen>();
                Assert.True(GameOptions.TutorialMode);
                // The array is the screen's own field, so the later assertion sees it change in
                // place.
                bool[] joined = GameHarness.Private<bool[]>(instructions, "_playerJoined");
                Assert.Equal(new[] { true, false, false, false }, joined);

                // After the screen has come on, the first A on pad Three joins that player, and
                // the second A starts loading.
                game.StepSeconds(0.6);
                game.Press(PlayerIndex.Three, Buttons.A);
                Assert.Equal(new[] { true, false, true, false }, joined);

                game.Press(PlayerIndex.Three, Buttons.A);
                Assert.IsType<LoadingScreen>(game.Top<GameScreen>());
                game.StepUntil(() => game.Top<GameplayScreen>() != null, 2);

                GameplayScreen gameplay = game.Top<GameplayScreen>();
                // Loading leaves gameplay alone on the stack. It is controlled by the player who
                // started it and has players only in the joined slots.
                Assert.Single(game.Screens);
                Assert.Equal(PlayerIndex.Three, gameplay.ControllingPlayer);
                Player[] players = GameHarness.Private<Player[]>(gameplay, "_players");
                Assert.Equal(new[] { true, false, true, false }, players.Select(p => p != null));
                Assert.True(gameplay.TutorialActive);
            }
        }

        [Fact]
        public void PauseResumesOrQuitsBackToTheMainMenu()
        {
            using (var game = new GameHarness())
            {
                // Trial mode with no pads joining, so player One plays alone.
                GameplayScreen gameplay = game.PlayGame(false, 1);

                // The trial starts with the tutorial, whose box comes first.
                game.StepUntil(() => game.Top<MessageBoxScreen>() != null, 2);
                game.Press(Keys.Enter);
                game.StepSeconds(0.3);

                // Escape pauses, and the pause menu takes the focus, so gameplay is no longer
                // active. Enter on the first entry and the fade bring gameplay back.
                game.Press(Keys.Escape);
                Assert.IsType<PauseMenuScreen>(game.Top<GameScreen>());
                Assert.False(gameplay.IsActive);
                game.Press(Keys.Enter);
                game.StepSeconds(0.6);
                Assert.Same(gameplay, game.Top<GameScreen>());
                Assert.True(gameplay.IsActive);

                // Start on pad One pauses as well. The second entry asks to quit, and confirming
                // goes through a loading screen back to the background and the main menu.
                game.Press(PlayerIndex.One, Buttons.Start);
                game.Press(Keys.Down);
                game.Press(Keys.Enter);
                Assert.IsType<MessageBoxScreen>(game.Top<GameScreen>());
                game.Press(Keys.Enter);
                Assert.IsType<LoadingScreen>(game.Top<GameScreen>());
                game.StepUntil(() => game.Top<MainMenuScreen>() != null, 2);
                Assert.Equal(new[] { typeof(BackgroundScreen), typeof(MainMenuScreen) }, game.Screens.Select(s => s.GetType()));
            }
        }

        [Fact]
        public void MessageBoxRaisesItsEventsAndTheTwoArgumentFormOffersContinueAfterTwoSeconds()
        {
            using (var game = new GameHarness())
            {
                game.StartToMainMenu();
                int accepted = 0, cancelled = 0;

                // This form shows no accept text until 2 s have passed: at 1.9 s the text is still
                // null, and at 2.1 s it is "Continue".
                var box = new MessageBoxScreen("Wave Complete!", true);
                box.Accepted += (sender, e) => accepted++;
                game.Manager.AddScreen(box, null);
                game.StepSeconds(1.9);
                Assert.Null(GameHarness.Private<string>(box, "_acceptText"));
                game.StepSeconds(0.2);
                Assert.Equal("Continue", GameHarness.Private<string>(box, "_acceptText"));
                // The A of pad Two is enough to accept, and after 0.3 s the box is gone.
                game.Press(PlayerIndex.Two, Buttons.A);
                Assert.Equal(1, accepted);
                game.StepSeconds(0.3);
                Assert.DoesNotContain(box, game.Screens);

                // With four arguments, Escape raises only Cancelled, so the accepted count stays
                // at the earlier 1.
                var question = new MessageBoxScreen("Sure?", false, "Yes", "No");
                question.Accepted += (sender, e) => accepted++;
                question.Cancelled += (sender, e) => cancelled++;
                game.Manager.AddScreen(question, null);
                game.Press(Keys.Escape);
                Assert.Equal(1, accepted);
                Assert.Equal(1, cancelled);
                game.StepSeconds(0.3);
                Assert.DoesNotContain(question, game.Screens);
            }
        }
    }
}
