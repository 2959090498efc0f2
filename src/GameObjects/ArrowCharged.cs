/*
 * Defines a stronger arrow that deals 3 damage, uses a per-player sprite and plays its own sounds.
 * A knee shot on a ground or climbing baddie pays triple points, and a grunt killed this way is
 * assigned to serve the shooter. All other kills fall back to the base scoring.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SpriteSheetRuntime;

using Microsoft.Xna.Framework.Audio;

using ArrowInTheKnee.Graphics;

namespace ArrowInTheKnee.GameObjects
{
    class ArrowCharged : Arrow
    {
        private static string[] _spriteName = new string[4];
        private static CollisionData _collisionData;
        private Sprite _objectSprite;

        private static SoundEffect _arrowCreate;
        private static SoundEffect _arrowHit;

        public override int DamageInflicted { get { return 3; } }

        protected override GraphicsCharacter ObjectCharacter { get { return _objectSprite; } }

        public static void LoadContent(Microsoft.Xna.Framework.Content.ContentManager content)
        {
            _spriteName[0] = "CBArrow";
            _spriteName[1] = "CRArrow";
            _spriteName[2] = "CGArrow";
            _spriteName[3] = "CYArrow";

            // All four colour variants share the collision mask taken from the blue texture, so
            // hit tests for every colour use the blue arrow's pixels.
            Texture2D arrowBaseTexture = content.Load<Texture2D>("Bitmaps\\CBArrow");

            Color[] abData = new Color[arrowBaseTexture.Width * arrowBaseTexture.Height];
            arrowBaseTexture.GetData(abData);

            _collisionData = new CollisionData(abData);

            _arrowCreate = content.Load<SoundEffect>("Sounds\\ChargedArrowShoot");
            _arrowHit = content.Load<SoundEffect>("Sounds\\ArrowHit");
        }

        protected override void PlayCreationSound()
        {
            if (GameOptions.SfxEnabled)
            {
                _arrowCreate.Play();
            }
        }

        protected override void PlayHitSound()
        {
            if (GameOptions.SfxEnabled)
            {
                _arrowHit.Play();
            }
        }

        public ArrowCharged(GameplayScreen game, Vector2 initialPosition, Vector2 initialVelocity, Player owner) :
            base(game, initialPosition, initialVelocity, owner)
        {
            _objectSprite = new Sprite(_spriteName[(int)owner.playerIndex], _collisionData, initialPosition);

            // The box spans upward from Position, which is treated as its bottom-left corner, so Y
            // runs from Position.Y - Height to Position.Y.
            CollisionRectangle = new Rectangle((int)Position.X,
                                                (int)Position.Y - ObjectCharacter.Height,
                                                ObjectCharacter.Width,
                                                ObjectCharacter.Height);
            _color = Color.LightYellow;
        }

        protected override void KillObject(GameObject objectKilled)
        {
            // The knee bonus needs both a ground or climbing baddie and a hit on its knee area.
            // Anything else, including a body shot on the same baddie, is scored by
            // Arrow.KillObject.
            if ((objectKilled is GroundBaddie ||
                 objectKilled is ClimbingBaddie) &&
                IsCollidingWithKnee(objectKilled))
            {
                // For example, a baddie worth 10 pays 30, which is added once to points and once
                // to money. The base method is not also called, so the kill is not scored twice.
                int pointsAwarded = objectKilled.PointsForKilling * 3;
                
                _owner.Points += pointsAwarded;
                objectKilled.ShowDeathScore(_owner.PlayerColor, pointsAwarded, true);

                if (objectKilled is Grunt)
                {
                    ((Grunt)objectKilled).PlayerToServeOnDeath = this._owner;
                    _owner.TotalGruntsShotInKnee++;
                }

                _owner.TotalMoneyEarned += pointsAwarded;

                if (objectKilled is Baddie)
                {
                    _owner.TotalBaddiesKilled++;
                }

                if (objectKilled is Villager)
                {
                    _owner.TotalVillagersKilled++;
                }
            }
            else
            {
                base.KillObject(objectKilled);
            }
        }
    }
}
