/*
 * Builds and runs the main menu, whose entries depend on whether the game is running as a trial.
 * The constructor calls BuildMenuEntries, which hooks each entry's Selected event to a handler
 * here. Update rebuilds the list once a trial becomes the full game, and keeps asking the jukebox
 * for the intro song while music is on. The handlers push further screens onto the screen manager.
 * Exit and cancel both open a confirmation box, and its Accepted event ends the game.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
#endregion

namespace ArrowInTheKnee
{
    class MainMenuScreen : MenuScreen
    {
        #region Initialization

        /// <summary>
        /// True when the last build showed the trial entries, so Update can tell that the game has
        /// since been bought and rebuild the menu.
        /// </summary>
        bool launchedInDemoMode = false;
        /// <summary>
        /// Constructor fills in the menu contents.
        /// </summary>
        public MainMenuScreen()
            : base("")
        {
            BuildMenuEntries();
        }


        /// <summary>
        /// Build the menu depending on whether the game is a trial version or not
        /// </summary>
        private void BuildMenuEntries()
        {
            // Update can call this again on a live screen, so the old entries are cleared first;
            // without this the rebuilt entries would be added after the old ones.
            this.MenuEntries.Clear();

            // Tutorial mode is switched off whenever the menu is built; the Play Game and Tutorial
            // handlers set it again before starting.
            GameOptions.TutorialMode = false;

            // Create our menu entries.
            MenuEntry playGameMenuEntry = new MenuEntry("Play Game");
            MenuEntry tutorialMenuEntry = new MenuEntry("Tutorial");
            MenuEntry buyFullVersionMenuEntry = new MenuEntry("Buy Full Version");
            MenuEntry optionsMenuEntry = new MenuEntry("Options");
            MenuEntry creditsMenuEntry = new MenuEntry("Credits");
            MenuEntry exitMenuEntry = new MenuEntry("Exit");

            // Hook up menu event handlers.
            playGameMenuEntry.Selected += PlayGameMenuEntrySelected;
            tutorialMenuEntry.Selected += TutorialMenuEntrySelected;
            buyFullVersionMenuEntry.Selected += BuyFullVersionMenuEntrySelected;
            optionsMenuEntry.Selected += OptionsMenuEntrySelected;
            creditsMenuEntry.Selected += CreditsMenuEntrySelected;
            // Exit goes through the same path as cancel, so both ask for confirmation before
            // quitting.
            exitMenuEntry.Selected += OnCancel;

            // Add entries to the menu.
            MenuEntries.Add(playGameMenuEntry);
            // A trial gets the buy entry in second place and a full game gets the tutorial entry
            // there; the other entry is created and hooked up but not added.
            if (Guide.IsTrialMode)
            {
                MenuEntries.Add(buyFullVersionMenuEntry);
                launchedInDemoMode = true;
            }
            else
            {
                MenuEntries.Add(tutorialMenuEntry);
                launchedInDemoMode = false;
            }
            MenuEntries.Add(optionsMenuEntry);
            MenuEntries.Add(creditsMenuEntry);
            MenuEntries.Add(exitMenuEntry);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // This only catches the change from trial to full. After the rebuild
            // launchedInDemoMode is false, so the rebuild happens once.
            if (true == launchedInDemoMode && !Guide.IsTrialMode)
            {
                this.BuildMenuEntries();
            }

            // The song is requested on every update while music is enabled, not just once when the
            // screen opens.
            if (GameOptions.MusicEnabled)
            {
                Jukebox.PlaySong(Jukebox.introSong);
            }

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        #endregion

        #region Handle Input

        /// <summary>
        /// Event handler for when the Play Game menu entry is selected.
        /// </summary>
        void PlayGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // In a trial, Play Game starts with tutorial mode on; the full game starts with it
            // off.
            GameOptions.TutorialMode = Guide.IsTrialMode;
            ScreenManager.AddScreen(new InstructionScreen(), e.PlayerIndex);
        }


        void TutorialMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            GameOptions.TutorialMode = true;
            ScreenManager.AddScreen(new InstructionScreen(), e.PlayerIndex);
        }

        void BuyFullVersionMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Buying needs a signed-in Live profile that is allowed to purchase. Otherwise a
            // message box explains this instead of opening the marketplace.
            if(e.PlayerIndex.CanBuyGame())
            {
                Guide.ShowMarketplace(e.PlayerIndex);
            }
            else
            {
                string message = "\n" +
                    "Please sign in with an XBox Live account to buy\n" +
                    "Arrow In The Knee.\n";

                MessageBoxScreen cantBuy = new MessageBoxScreen(message, false, "Go back");
                ScreenManager.AddScreen(cantBuy, null);
            }
        }

        void OptionsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new OptionsMenuScreen(), e.PlayerIndex);
        }


        void CreditsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new CreditsScreen(), e.PlayerIndex);
        }


        /// <summary>
        /// When the user cancels the main menu, ask if they want to exit the game.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            const string message = "Are you sure you want to exit the game?\n";

            MessageBoxScreen confirmExitMessageBox = new MessageBoxScreen(message, false, 
                "Go back to the unfulfilling real world", 
                "Continue puncturing knees with vigor");

            // Only Accepted is hooked up, so choosing the other button just returns to the menu.
            confirmExitMessageBox.Accepted += ConfirmExitMessageBoxAccepted;

            ScreenManager.AddScreen(confirmExitMessageBox, playerIndex);
        }


        /// <summary>
        /// Event handler for when the user selects ok on the "are you sure
        /// you want to exit" message box.
        /// </summary>
        void ConfirmExitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.Game.Exit();
        }

        #endregion
    }
}
