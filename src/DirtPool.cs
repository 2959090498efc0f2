/*
 * Keeps the most recent Dirt objects in a fixed ring of 25 slots and draws them; once every slot
 * is filled, each new Dirt replaces the oldest one.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ArrowInTheKnee.GameObjects;

namespace ArrowInTheKnee
{
    sealed class DirtPool
    {
        private const int SizeOfPool = 25;

        private Dirt[] _dirtCollection = new Dirt[SizeOfPool];
        private int _nextDirtIndex;

        public void AddDirt(Dirt newDirt)
        {
            _dirtCollection[_nextDirtIndex] = newDirt;

            _nextDirtIndex++;
            // After slot 24 the index goes back to 0, so the 26th Dirt added overwrites the first.
            if (SizeOfPool <= _nextDirtIndex)
            {
                _nextDirtIndex = 0;
            }
        }

        public void ClearDirt()
        {
            for (int i = 0; i < SizeOfPool; i++)
            {
                _dirtCollection[i] = null;
            }
        }

        public void Draw(SpriteBatch sb)
        {
            foreach (var dirt in _dirtCollection)
            {
                // Slots that were cleared or never filled are null and are skipped.
                if (dirt != null) { dirt.Draw(sb); }
            }
        }
    }
}
