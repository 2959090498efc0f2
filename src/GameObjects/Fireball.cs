/*
 * Defines the flying fireball enemies: an abstract Fireball base and the ShadowFire and
 * FireballStandard variants. The base gives Baddie its speed range, single hit point and
 * difficulty-scaled damage, and points the sprite along its velocity. On each update it damages
 * the castle and removes itself once it crosses Castle.Boundary. Each variant loads its own sprite
 * and collision data statically and decides in CollisionCheck how it treats repairmen and arrows.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using ArrowInTheKnee.Graphics;

namespace ArrowInTheKnee.GameObjects
{
    abstract class Fireball : Baddie
    {
        //for Baddie
        public override bool IsFlying { get { return true; } }
        /// <summary>
        /// The difficulty factor is truncated before scaling, so a DifficultyFactor of 1.7 becomes
        /// 1, giving 10 damage.
        /// </summary>
        protected override int DamagePerHit { get { return 10 * (int)DifficultyFactor; } }
        protected override int InitialHealth { get { return 1; } }
        protected override float MinSpeed { get { return 0.5f; } }
        protected override float MaxSpeed { get { return 4; } }

        //Constructor
        public Fireball(GameplayScreen game, Vector2 initialPosition, Vector2 initialVelocity, float difficultyFactor) :
            base(game, initialPosition, initialVelocity, difficultyFactor)
        {
            _color = Color.LightYellow;
            // Atan2(Y, X) gives the heading in radians, so a velocity of (-2, 0) yields pi and the
            // sprite faces left.
            Rotation = (float)Math.Atan2(Velocity.Y, Velocity.X);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Castle.Boundary is an X coordinate; once the fireball is left of it, it has reached
            // the castle.
            if(Castle.Boundary > Position.X)
            {
                // Damage scales with the health that remains. With Health 1 and InitialHealth 1
                // the full DamagePerHit is dealt, for example 20 at DifficultyFactor 2. The float
                // cast keeps the ratio from being truncated by integer division.
                int damage = (int)((float)DamagePerHit * Health / InitialHealth);
                _game.castle.Damage(damage);
                RemoveFromGame();
            }
        }

        public override void Kill()
        {
            base.Kill();
            // Removal follows the base kill, so a killed fireball leaves play at once.
            RemoveFromGame();
        }
    }

    class ShadowFire : Fireball
    {
        //Graphics data.
        private static string _spriteName;
        private Sprite _objectSprite;
        protected override GraphicsCharacter ObjectCharacter { get { return _objectSprite; } }

        private static CollisionData _collisionData;

        //Loaders
        public static void LoadContent(ContentManager content)
        {
            //initialize sprites and stuffs
            _spriteName = @"SDAttack";

            //Creating collision data based on the original sprite, so save this instance for now.
            Texture2D originalSprite = content.Load<Texture2D>(@"Bitmaps\SDAttack");
            Color[] pixelDataFromSpriteSheet = new Color[originalSprite.Width * originalSprite.Height];
            originalSprite.GetData<Color>(pixelDataFromSpriteSheet);
            _collisionData = new CollisionData(pixelDataFromSpriteSheet);

        }

        //Constructor
        public ShadowFire(GameplayScreen game, Vector2 initialPosition, Vector2 initialVelocity, float difficultyFactor) :
            base(game, initialPosition, initialVelocity, difficultyFactor)
        {
            _objectSprite = new Sprite(_spriteName, _collisionData, initialPosition);
            CollisionRectangle = new Rectangle((int)Position.X, (int)Position.Y - ObjectCharacter.Height,
                ObjectCharacter.Width, ObjectCharacter.Height);

            //In case the the below doesn't work...
            _color = Color.LightYellow;
            Rotation = (float)Math.Atan2(Velocity.Y, Velocity.X);

            //and awesome spinny time
            _rotationalVelocity = 0.03f;
        }

        /// <summary>
        /// A repairman it touches takes DamagePerHit. For an arrow that is not Stuck and overlaps
        /// it, a tar arrow kills the fireball, while any other arrow is removed, so ordinary arrows
        /// never destroy ShadowFire.
        /// </summary>
        public override void CollisionCheck(GameObject otherObj)
        {
            if (otherObj is Repairman && IsColliding(otherObj, true))
            {
                otherObj.Damage(this, DamagePerHit);
            }
            else if (otherObj is Arrow && !((Arrow)otherObj).Stuck && IsColliding(otherObj, true))
            {
                if (otherObj is ArrowTar)
                {
                    Kill();
                }
                else { otherObj.RemoveFromGame(); }
            }
        }

        /// <summary>
        /// Replaces the base Damage without calling it, so only a tar arrow kills a ShadowFire. It
        /// returns true only in that case, and every other source leaves it untouched.
        /// </summary>
        public override bool Damage(GameObject objectDoingDamage, int damageToInflict)
        {
            if (objectDoingDamage is ArrowTar)
            {
                Kill();
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// DragonStandard's fireball: it flies at the castle and damages repairmen on the way. It has
    /// health 1, so a standard or charged arrow destroys it, and an ice arrow stops it while it
    /// is frozen.
    /// </summary>
    class FireballStandard : Fireball
    {
        private static string _spriteName;
        private Sprite _objectSprite;
        protected override GraphicsCharacter ObjectCharacter { get { return _objectSprite; } }

        private static CollisionData _collisionData;

        public static void LoadContent(ContentManager content)
        {
            _spriteName = @"Fireball";

            Texture2D originalSprite = content.Load<Texture2D>(@"Bitmaps\Fireball");
            Color[] pixelDataFromSpriteSheet = new Color[originalSprite.Width * originalSprite.Height];
            originalSprite.GetData<Color>(pixelDataFromSpriteSheet);
            _collisionData = new CollisionData(pixelDataFromSpriteSheet);
        }

        public FireballStandard(GameplayScreen game, Vector2 initialPosition, Vector2 initialVelocity, float difficultyFactor) :
            base(game, initialPosition, initialVelocity, difficultyFactor)
        {
            _objectSprite = new Sprite(_spriteName, _collisionData, initialPosition);
            CollisionRectangle = new Rectangle((int)Position.X, (int)Position.Y - ObjectCharacter.Height,
                ObjectCharacter.Width, ObjectCharacter.Height);
            Rotation = (float)Math.Atan2(Velocity.Y, Velocity.X);
        }

        /// <summary>
        /// Only repairmen are handled here; arrows that touch this fireball get no response from
        /// this override.
        /// </summary>
        public override void CollisionCheck(GameObject otherObj)
        {
            if (otherObj is Repairman && IsColliding(otherObj, true))
            {
                otherObj.Damage(this, DamagePerHit);
            }
        }
    }
}
