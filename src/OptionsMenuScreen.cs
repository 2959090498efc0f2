#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace ArrowInTheKnee
{
    /// <summary>
    /// The options screen is brought up over the top of the main menu
    /// screen, and gives the user a chance to configure the game
    /// in various hopefully useful ways.
    /// </summary>
    class OptionsMenuScreen : MenuScreen
    {
        #region Fields

        MenuEntry sfxVolumeMenuEntry;
        MenuEntry musicVolumeMenuEntry;
        MenuEntry controllerVibrationsMenuEntry;

        #endregion

        #region Initialization


        /// <summary>
        /// Constructor.
        /// </summary>
        public OptionsMenuScreen()
            : base("Options")
        {
            // Create our menu entries.
            sfxVolumeMenuEntry = new MenuEntry(string.Empty);
            musicVolumeMenuEntry = new MenuEntry(string.Empty);
            controllerVibrationsMenuEntry = new MenuEntry(string.Empty);

            SetMenuEntryText();

            MenuEntry back = new MenuEntry("Back");

            // Hook up menu event handlers.
            sfxVolumeMenuEntry.Selected += SfxVolumeMenuEntrySelected;
            musicVolumeMenuEntry.Selected += MusicVolumeMenuEntrySelected;
            controllerVibrationsMenuEntry.Selected += ControllerVibrationMenuEntrySelected;
            back.Selected += OnCancel;

            // Add entries to the menu.
            MenuEntries.Add(musicVolumeMenuEntry);
            MenuEntries.Add(sfxVolumeMenuEntry);
            MenuEntries.Add(controllerVibrationsMenuEntry);
            MenuEntries.Add(back);
        }


        /// <summary>
        /// Fills in the changeable text of each menu item for display
        /// </summary>
        void SetMenuEntryText()
        {
            // This is called from the constructor and again after every toggle, so the labels
            // always match the current static flags.
            musicVolumeMenuEntry.Text = "Music: " + ((GameOptions.MusicEnabled) ? "On" : "Off");
            sfxVolumeMenuEntry.Text = "Sound Effects: " + ((GameOptions.SfxEnabled) ? "On" : "Off");
            controllerVibrationsMenuEntry.Text = "Vibrating Controllers: " 
                + ((GameOptions.ControllerVibrations) ? "On" : "Off");
        }

        #endregion

        #region Handle Input

        /// <summary>
        /// Event handler for when the sound effects setting is clicked.
        /// </summary>
        void SfxVolumeMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            GameOptions.SfxEnabled = !GameOptions.SfxEnabled;
            SetMenuEntryText();
        }

        /// <summary>
        /// Event handler for when the music volume setting is clicked.
        /// </summary>
        void MusicVolumeMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Turning music on starts the intro song only when the media player is stopped, so a
            // song that is already playing or paused is left alone.
            GameOptions.MusicEnabled = !GameOptions.MusicEnabled;

            if(GameOptions.MusicEnabled)
            {
                if(MediaPlayer.State == MediaState.Stopped)
                {
                    Jukebox.PlaySong(Jukebox.introSong);
                }
            }
            else
            {
                // Turning music off stops playback right away instead of waiting for the next
                // screen to check the flag.
                Jukebox.StopSong();
            }
            SetMenuEntryText();
        }

        /// <summary>
        /// Only the stored flag changes here; the code that shakes the controllers is expected to
        /// check it.
        /// </summary>
        void ControllerVibrationMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            GameOptions.ControllerVibrations = !GameOptions.ControllerVibrations;
            SetMenuEntryText();
        }

        #endregion
    }
}
