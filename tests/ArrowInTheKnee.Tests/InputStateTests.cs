/*
 * Checks the frame-to-frame input queries of ScriptedInput. Each test sets its GamePads array and
 * Keyboard, then calls Update, so every query compares the state set last with the state set
 * before it. The tests cover presses and releases that count only on the frame they change, a null
 * player that matches any pad and reports which one, menu moves from keys, D-pad and thumbstick,
 * and a pad remembered as connected after it is gone.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace ArrowInTheKnee.Tests
{
    public class InputStateTests
    {
        /// <summary>
        /// Builds a pad state with only the given buttons down and the sticks, triggers and D-pad
        /// at rest, so Pad(0) means nothing is pressed.
        /// </summary>
        static GamePadState Pad(Buttons buttons)
        {
            return new GamePadState(new GamePadThumbSticks(), new GamePadTriggers(), new GamePadButtons(buttons), new GamePadDPad());
        }

        [Fact]
        public void PressesAndReleasesCountOnlyOnTheFrameTheyChange()
        {
            var input = new ScriptedInput();

            // Index 1 is PlayerIndex.Two, so only the second pad presses A, while the key H is
            // expected to count for player Two as well.
            input.GamePads[1] = Pad(Buttons.A);
            input.Keyboard = new KeyboardState(Keys.H);
            input.Update();
            Assert.True(input.IsNewButtonPress(Buttons.A, PlayerIndex.Two));
            Assert.False(input.IsNewButtonPress(Buttons.A, PlayerIndex.One));
            Assert.True(input.IsNewKeyPress(Keys.H, PlayerIndex.Two));

            // Nothing changes before this second Update, so A and H are still held and count as
            // neither a new press nor a release.
            input.Update();
            Assert.False(input.IsNewButtonPress(Buttons.A, PlayerIndex.Two));
            Assert.False(input.IsNewKeyPress(Keys.H, PlayerIndex.Two));
            Assert.False(input.IsNewButtonRelease(Buttons.A, PlayerIndex.Two));

            input.GamePads[1] = Pad(0);
            // default(KeyboardState) has no keys down, so H goes from held to up on this Update,
            // just as A does on the pad.
            input.Keyboard = default(KeyboardState);
            input.Update();
            Assert.True(input.IsNewButtonRelease(Buttons.A, PlayerIndex.Two));
            Assert.True(input.IsNewKeyRelease(Keys.H, PlayerIndex.Two));
            Assert.False(input.IsNewButtonPress(Buttons.A, PlayerIndex.Two));
        }

        [Fact]
        public void NullControllingPlayerMeansAnyPlayerAndTellsWhichOne()
        {
            var input = new ScriptedInput();
            PlayerIndex who;

            // Index 2 is PlayerIndex.Three, so B on that pad is the cancel that the null query
            // finds and reports.
            input.GamePads[2] = Pad(Buttons.B);
            input.Update();
            Assert.True(input.IsMenuCancel(null, out who));
            Assert.Equal(PlayerIndex.Three, who);
            Assert.True(input.IsMenuCancel(PlayerIndex.Three));
            Assert.False(input.IsMenuCancel(PlayerIndex.One, out who));
            Assert.False(input.IsMenuSelect(null, out who));

            // The keyboard is every player's, so from any player it answers as player one.
            input.GamePads[2] = Pad(0);
            input.Keyboard = new KeyboardState(Keys.Enter);
            input.Update();
            Assert.True(input.IsMenuSelect(null, out who));
            Assert.Equal(PlayerIndex.One, who);
            // Asked about a given player, the keyboard answers as that player.
            Assert.True(input.IsMenuSelect(PlayerIndex.Four, out who));
            Assert.Equal(PlayerIndex.Four, who);
        }

        [Fact]
        public void MenuMovesComeFromKeysDpadAndStick()
        {
            var input = new ScriptedInput();

            input.Keyboard = new KeyboardState(Keys.Down);
            input.Update();
            Assert.True(input.IsMenuDown(null));
            Assert.False(input.IsMenuUp(null));

            input.Keyboard = default(KeyboardState);
            // A left stick pushed fully up (Y = 1) on pad One counts as a menu move up.
            input.GamePads[0] = new GamePadState(new GamePadThumbSticks(new Vector2(0, 1), Vector2.Zero), new GamePadTriggers(), new GamePadButtons(0), new GamePadDPad());
            input.Update();
            Assert.True(input.IsMenuUp(PlayerIndex.One));

            input.GamePads[0] = Pad(0);
            // The second DPad argument is Down, pressed on pad Four (index 3), so player One's
            // query must not see it.
            input.GamePads[3] = new GamePadState(new GamePadThumbSticks(), new GamePadTriggers(), new GamePadButtons(0),
                new GamePadDPad(ButtonState.Released, ButtonState.Pressed, ButtonState.Released, ButtonState.Released));
            input.Update();
            Assert.True(input.IsMenuDown(PlayerIndex.Four));
            Assert.False(input.IsMenuDown(PlayerIndex.One));
        }

        [Fact]
        public void PadThatWasConnectedIsRememberedAfterItGoes()
        {
            var input = new ScriptedInput();
            Assert.False(input.GamePadWasConnected[1]);

            // Pad(0) is a connected state with no buttons, while default(GamePadState) is
            // disconnected, so the second Update takes the pad away.
            input.GamePads[1] = Pad(0);
            input.Update();
            input.GamePads[1] = default(GamePadState);
            input.Update();

            Assert.False(input.CurrentGamePadStates[1].IsConnected);
            Assert.True(input.GamePadWasConnected[1]);
        }
    }
}
