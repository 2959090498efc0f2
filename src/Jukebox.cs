/*
 * Keeps one music track playing through MediaPlayer. LoadIntro loads the intro and sets repeat and
 * volume, and LoadAllSongs loads the rest. PlaySong remembers the last song requested, so asking
 * for it again does not restart it.
 */
#region Using Statements
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Content;
#endregion

namespace ArrowInTheKnee
{
    class Jukebox
    {
        private static Song _currentlyPlayingSong = null;

        /// <summary>
        /// Reports what Jukebox last asked for, not MediaPlayer's own state.
        /// </summary>
        public static bool PlayingSong { get { return _currentlyPlayingSong != null; } }

        public static Song introSong;
        public static Song storeSong;
        public static Song tutorialSong;
        public static Song gruntThemeSong;
        public static Song bruteThemeSong;
        public static Song ninjaThemeSong;
        public static Song dragonThemeSong;
        public static Song zombieThemeSong;
        
        public static void LoadIntro(ContentManager content)
        {         
            introSong = content.Load<Song>(@"Music\Arrow In The Knee Intro");
            // IsRepeating and Volume are global to MediaPlayer, so every song played later also
            // loops at this volume.
            MediaPlayer.IsRepeating = true;
            MediaPlayer.Volume = 0.19f;
        }

        public static void LoadAllSongs(ContentManager content)
        {
            storeSong = content.Load<Song>(@"Music\AITK Store Beat");
            tutorialSong = content.Load<Song>(@"Music\AITK Tutorial Beat");
            gruntThemeSong = content.Load<Song>(@"Music\AITK Grunt Theme");
            bruteThemeSong = content.Load<Song>(@"Music\AITK Brute Theme");
            ninjaThemeSong = content.Load<Song>(@"Music\AITK Ninja Theme");
            dragonThemeSong = content.Load<Song>(@"Music\AITK Dragon Theme");
            zombieThemeSong = content.Load<Song>(@"Music\AITK Zombie Theme");
        }

        public static void PlaySong(Song song)
        {
            // Because a repeat request is ignored, callers can ask for the same song every frame
            // without restarting it.
            if (song != _currentlyPlayingSong)
            {
                MediaPlayer.Play(song);
                _currentlyPlayingSong = song;
            }
        }

        public static void StopSong()
        {
            // Clearing the record lets a later PlaySong of the same song start it again.
            _currentlyPlayingSong = null;
            MediaPlayer.Stop();
        }
    }
}
