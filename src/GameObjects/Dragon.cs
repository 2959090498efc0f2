/*
 * Adds to Baddie a flag, settable only by subclasses, that GameplayScreen.Draw reads to draw
 * approaching dragons behind the players and castle.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using ArrowInTheKnee.Graphics;

namespace ArrowInTheKnee.GameObjects
{
    abstract class Dragon : Baddie
    {
        public bool IsApproachingCastle { get; protected set; }

        public Dragon(GameplayScreen game, Vector2 initialPosition, float difficultyFactor)
            : base(game, initialPosition, difficultyFactor)
        {
            
        }
    }
}
