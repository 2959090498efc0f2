using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace ArrowInTheKnee
{
    /// <summary>
    /// Reads the keyboard and the four gamepads once a frame and answers whether a key or button
    /// was newly pressed or released. The one keyboard is shared by every player (each has a shoot
    /// key of their own). A null controlling player means any player, and the out parameter says
    /// which one it was.
    /// </summary>
    class InputState
    {
        public const int MaxInputs = 4;

        public readonly KeyboardState[] CurrentKeyboardStates = new KeyboardState[MaxInputs];
        public readonly GamePadState[] CurrentGamePadStates = new GamePadState[MaxInputs];

        public readonly KeyboardState[] LastKeyboardStates = new KeyboardState[MaxInputs];
        public readonly GamePadState[] LastGamePadStates = new GamePadState[MaxInputs];

        /// <summary>
        /// Set once a pad has been seen connected, so a later disconnection can be told apart from
        /// a pad that was never there.
        /// </summary>
        public readonly bool[] GamePadWasConnected = new bool[MaxInputs];

        /// <summary>
        /// Keeps the previous states and reads the devices.
        /// </summary>
        public void Update()
        {
            KeyboardState keyboardState = ReadKeyboard();

            for (int i = 0; i < MaxInputs; i++)
            {
                LastKeyboardStates[i] = CurrentKeyboardStates[i];
                LastGamePadStates[i] = CurrentGamePadStates[i];

                CurrentKeyboardStates[i] = keyboardState;
                CurrentGamePadStates[i] = ReadGamePad((PlayerIndex)i);

                if (CurrentGamePadStates[i].IsConnected)
                    GamePadWasConnected[i] = true;
            }
        }

        protected virtual KeyboardState ReadKeyboard()
        {
            return Keyboard.GetState();
        }

        protected virtual GamePadState ReadGamePad(PlayerIndex playerIndex)
        {
            return GamePad.GetState(playerIndex);
        }

        public bool IsNewKeyPress(Keys key, PlayerIndex playerIndex)
        {
            int i = (int)playerIndex;
            return CurrentKeyboardStates[i].IsKeyDown(key) && LastKeyboardStates[i].IsKeyUp(key);
        }

        public bool IsNewKeyRelease(Keys key, PlayerIndex playerIndex)
        {
            int i = (int)playerIndex;
            return CurrentKeyboardStates[i].IsKeyUp(key) && LastKeyboardStates[i].IsKeyDown(key);
        }

        public bool IsNewButtonPress(Buttons button, PlayerIndex playerIndex)
        {
            int i = (int)playerIndex;
            return CurrentGamePadStates[i].IsButtonDown(button) && LastGamePadStates[i].IsButtonUp(button);
        }

        public bool IsNewButtonRelease(Buttons button, PlayerIndex playerIndex)
        {
            int i = (int)playerIndex;
            return CurrentGamePadStates[i].IsButtonUp(button) && LastGamePadStates[i].IsButtonDown(button);
        }

        /// <summary>
        /// Whether the controlling player (any player when null) newly pressed one of the keys or
        /// buttons; playerIndex says who did.
        /// </summary>
        bool IsNewPress(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex, Keys[] keys, Buttons[] buttons)
        {
            for (int i = 0; i < MaxInputs; i++)
            {
                playerIndex = (PlayerIndex)i;

                if (controllingPlayer.HasValue && controllingPlayer.Value != playerIndex)
                    continue;

                foreach (Keys key in keys)
                {
                    if (IsNewKeyPress(key, playerIndex))
                        return true;
                }

                foreach (Buttons button in buttons)
                {
                    if (IsNewButtonPress(button, playerIndex))
                        return true;
                }
            }

            playerIndex = controllingPlayer ?? PlayerIndex.One;
            return false;
        }

        static readonly Keys[] SelectKeys = { Keys.Space, Keys.Enter };
        static readonly Buttons[] SelectButtons = { Buttons.A, Buttons.Start };
        static readonly Keys[] CancelKeys = { Keys.Escape };
        static readonly Buttons[] CancelButtons = { Buttons.B, Buttons.Back };
        static readonly Keys[] UpKeys = { Keys.Up };
        static readonly Buttons[] UpButtons = { Buttons.DPadUp, Buttons.LeftThumbstickUp };
        static readonly Keys[] DownKeys = { Keys.Down };
        static readonly Buttons[] DownButtons = { Buttons.DPadDown, Buttons.LeftThumbstickDown };
        static readonly Buttons[] PauseButtons = { Buttons.Back, Buttons.Start };

        public bool IsMenuSelect(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsNewPress(controllingPlayer, out playerIndex, SelectKeys, SelectButtons);
        }

        public bool IsMenuSelect(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;
            return IsMenuSelect(controllingPlayer, out playerIndex);
        }

        public bool IsMenuCancel(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsNewPress(controllingPlayer, out playerIndex, CancelKeys, CancelButtons);
        }

        public bool IsMenuCancel(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;
            return IsMenuCancel(controllingPlayer, out playerIndex);
        }

        public bool IsMenuUp(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;
            return IsNewPress(controllingPlayer, out playerIndex, UpKeys, UpButtons);
        }

        public bool IsMenuDown(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;
            return IsNewPress(controllingPlayer, out playerIndex, DownKeys, DownButtons);
        }

        public bool IsPauseGame(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;
            return IsNewPress(controllingPlayer, out playerIndex, CancelKeys, PauseButtons);
        }
    }
}
