/*
 * Shows a menu of dead players so that one can be brought back. The constructor adds an entry
 * named after each non-null player who is not alive, then a Cancel entry. Choosing a name
 * resurrects the player whose PlayerName matches the entry's text, then closes the screen.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
#endregion

namespace ArrowInTheKnee
{
    /// <summary>
    /// The resurrect menu lists the dead players, giving the user
    /// the option to bring one of them back or cancel.
    /// </summary>
    class ResurrectPlayerMenuScreen : MenuScreen
    {
        private Player[] _players;

        /// <summary>
        /// Constructor.
        /// </summary>
        public ResurrectPlayerMenuScreen(Player[] players)
            : base("Resurrect Player")
        {
            _players = players;

            // Create our menu entries.
            MenuEntry tempEntry;
            
            // Null slots in the array are skipped, both here and in the selection handler.
            foreach ( Player player in players )
            {
                if ( null != player )
                {
                    if (false == player.IsAlive)
                    {
                        tempEntry = new MenuEntry(player.PlayerName);
                        tempEntry.Selected += ResurrectPlayerMenuEntrySelected;
                        MenuEntries.Add(tempEntry);
                    }
                }
            }

            MenuEntry cancelEntry = new MenuEntry("Cancel");


            cancelEntry.Selected += OnCancel;
            MenuEntries.Add(cancelEntry);
        }


        void ResurrectPlayerMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            foreach ( Player player in _players )
            {
                if ( null != player )
                {
                    // The match is by name alone and IsAlive is not checked again, so every player
                    // whose name equals the entry text has Resurrect called.
                    if (String.Equals(player.PlayerName, ((MenuEntry)sender).Text))
                    {
                        player.Resurrect();
                    }
                }
            }

            // The screen closes after any name is picked, whether or not a player matched.
            ExitScreen();
        }


        void ConfirmQuitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            LoadingScreen.Load(ScreenManager, false, null, new BackgroundScreen(), new MainMenuScreen());
        }
    }
}
