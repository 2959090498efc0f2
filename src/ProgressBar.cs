/*
 * Draws a bar whose fill creeps toward a target percentage one texture pixel at a time. Both
 * textures are static and loaded by LoadContent, which must come before the constructor because
 * the constructor reads their widths to place the bar and to set the pixels per percent. Update
 * receives the current percentage each frame, and Draw shows the filled width under the outline.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace ArrowInTheKnee
{
    internal class ProgressBar
    {
        static string progressBarTexturePath = "Bitmaps\\ProgressBar";
        static string progressBarFillTexturePath = "Bitmaps\\ProgressBarFull";

        Vector2 _screenLocation;
        Vector2 _fillLocation;

        // progress bar measured in pixels
        int _currentFillLevel;
        int _targetFillLevel;
        /// <summary>
        /// Fill texture pixels per percent: a 500-pixel-wide fill texture gives 5, so a target of
        /// 40 percent means 200 pixels.
        /// </summary>
        float _percentToFillWidthRatio;

        readonly Vector2 _fillOffset = new Vector2(11f, 11.55f); // adjust the locations of the various progress bar elements

        TimeSpan _timeSinceLastFillChange = TimeSpan.Zero;
        readonly TimeSpan _timeBetweenChanges = TimeSpan.FromMilliseconds(50.0);

        static Texture2D progressBarTexture;
        static Texture2D progressBarFillTexture;

        public static void LoadContent(GraphicsDevice gd, ContentManager content)
        {
            progressBarTexture = content.Load<Texture2D>(progressBarTexturePath);
            progressBarFillTexture = content.Load<Texture2D>(progressBarFillTexturePath);
        }

        public ProgressBar(Rectangle titleSafeArea)
        {
            // Horizontally the bar starts 410 pixels plus 0.55 of the outline width left of the
            // safe area's centre, which matches the 0.55 scale Draw uses.
            _screenLocation = new Vector2(titleSafeArea.Center.X - 410 - progressBarTexture.Width*0.55f, titleSafeArea.Top + 50);
            _fillLocation = _screenLocation + _fillOffset;
            _percentToFillWidthRatio = progressBarFillTexture.Width / 100f;
        }

        public void Update(GameTime gameTime, int progress)
        {
            _targetFillLevel = progress;
            _timeSinceLastFillChange += gameTime.ElapsedGameTime;

            // A target of zero empties the bar at once; apart from this and Reset, the fill only
            // grows.
            if (_targetFillLevel == 0)
            {
                _currentFillLevel = 0;
            }

            // The timer resets only when a step is taken. At 60 updates a second, a step therefore
            // lands about every fourth update, and after the bar has sat full the next raised
            // target steps on the very next update.
            if (_timeSinceLastFillChange > _timeBetweenChanges)
            {
                if(_currentFillLevel < _targetFillLevel * _percentToFillWidthRatio)
                {
                    _currentFillLevel++; // just increment the fill level for smoothness
                    _timeSinceLastFillChange = TimeSpan.Zero;
                }
            }
        }

        public void Draw(SpriteBatch sb)
        {
            // draw the fill
            Rectangle r = new Rectangle(0, 0, _currentFillLevel, progressBarFillTexture.Height);
            // The source rectangle is _currentFillLevel pixels wide at full size and is drawn at
            // 0.55 scale, so 200 pixels show as 110 on screen; the fill goes first so the outline
            // is drawn over it.
            sb.Draw(progressBarFillTexture, _fillLocation, r, Color.White, 0f, Vector2.Zero, 0.55f, SpriteEffects.None, 0.1f);

            // draw the outline texture
            sb.Draw(progressBarTexture, _screenLocation, null, Color.White, 0f, Vector2.Zero, 0.55f, SpriteEffects.None, 0.1f); // draw outline
        }

        public void Reset()
        {
            _currentFillLevel = 0;
            _targetFillLevel = 0;
        }
    }
}
