/*
 * Hands out arrows from a fixed ring of 200 ArrowStandard objects that are all built up front, so
 * firing reuses an existing object instead of allocating a new one. GetNewArrow reinitializes the
 * next slot in turn and then wraps back to the start. The 201st request therefore reuses the first
 * arrow, whether or not that arrow is still in play.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SpriteSheetRuntime;

using ArrowInTheKnee.GameObjects;

namespace ArrowInTheKnee
{
    sealed class ArrowPool
    {
        private const int SizeOfPool = 200;
        private ArrowStandard[] _arrowPool = new ArrowStandard[SizeOfPool];
        private int _nextArrowAvailable;

        public ArrowPool(GameplayScreen game)
        {
            for (int i = 0; i < SizeOfPool; i++)
            {
                _arrowPool[i] = new ArrowStandard(game, Vector2.Zero, Vector2.Zero, null, false);
            }
        }

        public ArrowStandard GetNewArrow(Vector2 initialPosition, Vector2 initialVelocity, Player owner)
        {
            int arrowIndex = _nextArrowAvailable;

            _arrowPool[arrowIndex].Initialize(initialPosition, initialVelocity, owner);
            _arrowPool[arrowIndex].ChangeArrowOwner(owner);

            ++_nextArrowAvailable;

            if (SizeOfPool <= _nextArrowAvailable)
            {
                _nextArrowAvailable = 0;
            }

            return _arrowPool[arrowIndex];
        }
    }
}
