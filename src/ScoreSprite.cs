/*
 * Floating score text that the owner drives through Active. Initialize builds the label and resets
 * the clock, Update moves it up and clears Active once DisplayTime has passed, and Draw fades it
 * by the time shown. The static font must be loaded through LoadContent before any Draw.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace ArrowInTheKnee
{
    /// <summary>
    /// A score that floats up from where something was killed and fades out; knee shots say so.
    /// The ScorePool reuses these.
    /// </summary>
    sealed class ScoreSprite
    {
        static SpriteFont _font;

        static readonly TimeSpan DisplayTime = TimeSpan.FromSeconds(1);
        /// <summary>
        /// The rise is applied per Update call, not per second, so its speed follows the frame
        /// rate.
        /// </summary>
        const float RisePerFrame = 1f;

        string _text;
        Vector2 _position;
        Color _color;
        TimeSpan _timeShown;

        public bool Active;

        public static void LoadContent(ContentManager content)
        {
            _font = content.Load<SpriteFont>(@"Fonts\Gamefont");
        }

        public void Initialize(int score, Vector2 position, Color color, bool kneeShot)
        {
            // E.g. 50 with a knee shot gives "+50 Knee shot!", while -20 gives "-20", because the
            // minus comes from the number.
            _text = (0 <= score ? "+" : "") + score + (kneeShot ? " Knee shot!" : "");
            _position = position;
            _color = color;
            _timeShown = TimeSpan.Zero;
            Active = true;
        }

        public void Update(GameTime gameTime)
        {
            _timeShown += gameTime.ElapsedGameTime;
            _position.Y -= RisePerFrame;

            if (DisplayTime < _timeShown)
                Active = false;
        }

        public void Draw(SpriteBatch sb)
        {
            // Alpha falls linearly with the time shown, e.g. 250 ms of the 1000 ms gives 0.75.
            float alpha = 1f - (float)(_timeShown.TotalMilliseconds / DisplayTime.TotalMilliseconds);
            sb.DrawString(_font, _text, _position, _color * alpha);
        }
    }
}
