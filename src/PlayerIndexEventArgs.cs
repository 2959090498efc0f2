/*
 * Carries the PlayerIndex of the player who raised an event, such as accepting or cancelling a
 * message box.
 */
using Microsoft.Xna.Framework;

namespace ArrowInTheKnee
{
    class PlayerIndexEventArgs : System.EventArgs
    {
        PlayerIndex playerIndex;

        public PlayerIndexEventArgs(PlayerIndex playerIndex)
        {
            this.playerIndex = playerIndex;
        }

        public PlayerIndex PlayerIndex
        {
            get { return this.playerIndex; }
        }
    }
}
