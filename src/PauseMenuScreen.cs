using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace ArrowInTheKnee
{
    /// <summary>
    /// Pause menu shown over gameplay; its two entries either close it or ask for confirmation
    /// before leaving the game.
    /// </summary>
    class PauseMenuScreen : MenuScreen
    {

        #region Initialization

        /// <summary>
        /// Constructor fills in the menu contents.
        /// </summary>
        public PauseMenuScreen()
            : base("Paused")
        {
            // Create our menu entries.
            MenuEntry resume = new MenuEntry("Resume Game");
            MenuEntry quit = new MenuEntry("Quit Game");

            // Hook up menu event handlers.
            resume.Selected += OnCancel;
            quit.Selected += QuitGameMenuEntrySelected;

            // Add entries to the menu.
            MenuEntries.Add(resume);
            MenuEntries.Add(quit);
        }


        #endregion

        #region Handle Input


        /// <summary>
        /// Event handler for when the Quit Game menu entry is selected.
        /// </summary>
        void QuitGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            const string message = "Are you sure you want to quit this game?\n";

            // The confirm box is pushed on top of this pause screen, so declining it returns here
            // rather than to gameplay.
            MessageBoxScreen confirmQuitMessageBox = new MessageBoxScreen(message, false, "Flee like the coward that you are", "Stay and fight like a true knight");

            confirmQuitMessageBox.Accepted += ConfirmQuitMessageBoxAccepted;

            ScreenManager.AddScreen(confirmQuitMessageBox, ControllingPlayer);
        }


        /// <summary>
        /// Event handler for when the user selects ok on the "are you sure
        /// you want to quit" message box. This uses the loading screen to
        /// transition from the game back to the main menu screen.
        /// </summary>
        void ConfirmQuitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            // Only the background and main menu screens are passed to the loader, so the gameplay
            // screen does not survive the quit.
            LoadingScreen.Load(ScreenManager, false, null, new BackgroundScreen(), new MainMenuScreen());
        }


        #endregion
    }
}
