/*
 * Creates 110 zombies up front and hands them out round-robin, reinitialising each one on request.
 * There is no check for whether a zombie is still in play, so the 111th request resets the first
 * zombie, and any earlier reference to it sees that reset.
 */
using ArrowInTheKnee.GameObjects;
using Microsoft.Xna.Framework;

namespace ArrowInTheKnee
{
    sealed class ZombiePool
    {
        Zombie[] _zombiePool;
        int _nextZombieAvailable;

        const int SizeOfPool = 110;

        public ZombiePool(GameplayScreen game)
        {
            _zombiePool = new Zombie[SizeOfPool];

            for (int i = 0; i < SizeOfPool; i++)
            {
                this._zombiePool[i] = new Zombie(game, Vector2.Zero, 1, false);
            }
        }

        public Zombie GetNewZombie(Vector2 initialPosition, float difficultyFactor, bool crawlFromUnderground)
        {
            int zombieIndex = _nextZombieAvailable;
            _zombiePool[zombieIndex].Initialize(initialPosition, difficultyFactor, crawlFromUnderground);

            ++this._nextZombieAvailable;

            // Example: after index 109 is handed out, the counter reaches 110 and wraps to 0.
            if (SizeOfPool <= _nextZombieAvailable)
            {
                _nextZombieAvailable = 0;
            }

            return _zombiePool[zombieIndex];
        }
    }
}
