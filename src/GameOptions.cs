/*
 * Holds the game's on/off settings as static fields that every screen shares. The options menu
 * flips them, and other code reads them before playing sound or music.
 */
#region Using Statements
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework;
#endregion //Using Statements

namespace ArrowInTheKnee
{
    /// <summary>
    /// The options in the game to toggle on/off
    /// </summary>
    class GameOptions
    {
        public static bool ControllerVibrations = true;
        public static bool SfxEnabled = true;
        /// <summary>
        /// The main menu sets this every time it builds its entries, and again when Play Game or
        /// Tutorial is chosen.
        /// </summary>
        public static bool TutorialMode = true;
        public static bool MusicEnabled = true;

        public GameOptions()
        {
        }
    }
}
