/*
 * Keeps a fixed ring of 20 ScoreSprite objects, created once and reused round-robin. AddScore
 * reinitialises the next slot whether or not it is still active, so the 21st score overwrites the
 * oldest. Update and Draw touch only active sprites. ClearScores deactivates all of them but
 * leaves the ring position unchanged.
 */
using ArrowInTheKnee.Graphics;
using Microsoft.Xna.Framework;
using SpriteSheetRuntime;
using Microsoft.Xna.Framework.Graphics;

namespace ArrowInTheKnee
{
    sealed class ScorePool
    {
        ScoreSprite[] _scoreCollection;
        int _nextScoreIndex;

        const int SizeOfPool = 20;

        public ScorePool()
        {
            this._scoreCollection = new ScoreSprite[SizeOfPool];

            for (int i = 0; i < SizeOfPool; i++)
            {
                this._scoreCollection[i] = new ScoreSprite();
            }
        }

        public void AddScore(int score, Vector2 initialPosition, Color color, bool kneeShot)
        {
            _scoreCollection[_nextScoreIndex]
                .Initialize(score, initialPosition, color, kneeShot);

            ++_nextScoreIndex;
            // Example: after filling slot 19, the index reaches 20 and wraps to 0.
            if (SizeOfPool <= _nextScoreIndex)
            {
                _nextScoreIndex = 0;
            }
        }

        public void ClearScores()
        {
            for (int i = 0; i < SizeOfPool; i++)
            {
                this._scoreCollection[i].Active = false;
            }
        }

        public void Update(GameTime gameTime)
        {
            foreach (var score in this._scoreCollection)
            {
                if (score.Active)
                    score.Update(gameTime);
            }
        }

        public void Draw(SpriteBatch sb)
        {
            foreach (var score in this._scoreCollection)
            {
                if (score.Active)
                    score.Draw(sb);
            }
        }
    }
}
