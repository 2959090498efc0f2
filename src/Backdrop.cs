/*
 * Draws the game's backdrop as two layers: a sky strip cut from a tall sky texture, with the land
 * layer drawn over it. The land is tinted by the time of day. Setting CurrentTimeOfDay picks a
 * target row in the sky texture, and each Update call moves the sky's source rectangle one pixel
 * toward that row, so a change of time scrolls in gradually rather than jumping. The textures are
 * static and shared by every instance, so LoadContent must run before any Draw. DaylightLevel and
 * SkyTextColor are both derived from the same stored time-of-day value.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace ArrowInTheKnee
{
    class Backdrop
    {
        /// <summary>
        /// Static, so every Backdrop shares these textures; they stay unset until LoadContent is
        /// called.
        /// </summary>
        static Texture2D _landTexture;
        static Texture2D _skyTexture;

        /// <summary>
        /// The Y row that the sky rectangle moves toward; only the CurrentTimeOfDay setter changes
        /// it.
        /// </summary>
        int _targetSkyPosition;
        /// <summary>
        /// A 1280x600 source region within the sky texture; Update only ever changes its Y.
        /// </summary>
        Rectangle _skyRectangle;

        TimeOfDay _currentTimeOfDay;
        public TimeOfDay CurrentTimeOfDay
        {
            get { return _currentTimeOfDay; }
            set
            {
                _currentTimeOfDay = value;

                // Maps each time of day to a row in the sky texture; any other value leaves the
                // previous target in place.
                switch (_currentTimeOfDay)
                {
                    case TimeOfDay.Night:
                        _targetSkyPosition = 30;
                        break;
                    case TimeOfDay.Dusk:
                        _targetSkyPosition = 500;
                        break;
                    case TimeOfDay.Evening:
                        _targetSkyPosition = 1180;
                        break;
                    case TimeOfDay.Day:
                        _targetSkyPosition = 1600;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Land tint: grey for Night (180) and Dusk (200), and white for every other value.
        /// </summary>
        public Color DaylightLevel
        {
            get
            {
                switch (_currentTimeOfDay)
                {
                    case TimeOfDay.Night:
                        return new Color(180, 180, 180);
                    case TimeOfDay.Dusk:
                        return new Color(200, 200, 200);
                    case TimeOfDay.Evening:
                        return Color.White;
                    case TimeOfDay.Day:
                        return Color.White;
                    default:
                        return Color.White;
                }
            }
        }

        /// <summary>
        /// Text colour chosen to contrast with the sky: white on the darker Night and Dusk skies,
        /// black on Evening and Day, and white for any other value.
        /// </summary>
        public Color SkyTextColor
        {
            get
            {
                switch (_currentTimeOfDay)
                {
                    case TimeOfDay.Night:
                        return Color.White;
                    case TimeOfDay.Dusk:
                        return Color.White;
                    case TimeOfDay.Evening:
                        return Color.Black;
                    case TimeOfDay.Day:
                        return Color.Black;
                    default:
                        return Color.White;
                }
            }
        }

        public static void LoadContent(ContentManager content)
        {
            _landTexture = content.Load<Texture2D>(@"Bitmaps\BackdropMountains");
            _skyTexture = content.Load<Texture2D>(@"Bitmaps\BackdropSky");
        }

        public Backdrop()
        {
            // Y starts at 1600, the Day target, so a new backdrop shows the day sky without
            // scrolling.
            _skyRectangle = new Rectangle(0, 1600, 1280, 600);
            // Assigned through the property, not the field, so that the target row is set as well.
            CurrentTimeOfDay = TimeOfDay.Day;
        }

        /// <summary>
        /// Moves one pixel per call whatever the elapsed time, so the scroll speed follows the
        /// update rate; going from Day to Night moves 1600 to 30, which takes 1570 calls.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            if (_skyRectangle.Y < _targetSkyPosition)
            {
                _skyRectangle.Y++;
            }
            else if (_skyRectangle.Y > _targetSkyPosition)
            {
                _skyRectangle.Y--;
            }
        }

        public void Draw(SpriteBatch sb)
        {
            // The sky region is drawn first, untinted, at the screen origin.
            sb.Draw(_skyTexture, Vector2.Zero, _skyRectangle, Color.White);
            // The land is drawn second so that it covers the sky, and is darkened by
            // DaylightLevel.
            sb.Draw(_landTexture, Vector2.Zero, DaylightLevel);
        }
    }
}
