#region Using Statements

using ArrowInTheKnee.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace ArrowInTheKnee.GameObjects
{
	/// <summary>
	/// A test dummy you can shoot for practice!
	/// </summary>
	internal class TargetDummy : GroundBaddie
	{
		#region TargetDummy content -- static so we only have to load once

		private static string _spriteName;
		private static CollisionData _collisionData;

		#endregion

		#region Instance Data

		TargetDummyType _dummyType;
		private Sprite _dummySprite;

		#endregion

		/// <summary>
		///  The amount of damage this target can do in one strike
		/// </summary>
		protected override int DamagePerHit {
			// Dummies deal no damage even when their attack runs.
			get { return 0; }
		}

		/// <summary>
		/// The damage this object can take before it dies
		/// </summary>
		protected override int InitialHealth {
			get { return 1; }
		}

		/// <summary>
		/// This target doesn't move
		/// </summary>
		protected override float MinSpeed {
			// Zero speed range keeps the dummy standing in place.
			get { return 0; }
		}

		/// <summary>
		/// This target doesn't move
		/// </summary>
		protected override float MaxSpeed {
			get { return 0; }
		}

		protected override GraphicsCharacter ObjectCharacter {
			get { return _dummySprite; }
		}

		public static void LoadContent(ContentManager content)
		{
			// Load the image and convert it to a 2d array to pass around
			_spriteName = "Target";

			// The whole target bitmap's pixels become the collision mask used for per-pixel hits.
			Texture2D targetTexture = content.Load<Texture2D>("Bitmaps\\Target");
			Color[] spritePixelArray = new Color[targetTexture.Width * targetTexture.Height];
			targetTexture.GetData(spritePixelArray);
			_collisionData = new CollisionData(spritePixelArray);
		}

		public TargetDummy(GameplayScreen game, Vector2 initialPosition, TargetDummyType type):
			base(game, initialPosition, 1)
		{
			_dummyType = type;
			_dummySprite = new Sprite(_spriteName, _collisionData, initialPosition);
			// Set here after the sprite exists, because the base constructor ran while
			// ObjectCharacter was still null.
			CollisionRectangle = new Rectangle((int)Position.X, (int)Position.Y - ObjectCharacter.Height, ObjectCharacter.Width, ObjectCharacter.Height);
		}

		public override bool Damage(GameObject objectDoingDamage, int damageToInflict)
		{
			switch (_dummyType)
			{
				// Power-shot dummies ignore every hit not made by a charged arrow, without
				// reporting a death or playing sound.
				case TargetDummyType.PowerShotOnly:
					if (!(objectDoingDamage is ArrowCharged))
						return false;
					break;
				case TargetDummyType.KneeOnly:
					// Knee-only dummies need both a charged arrow and contact with their bottom
					// quarter.
					if (!objectDoingDamage.IsCollidingWithKnee( this) || !(objectDoingDamage is ArrowCharged))
						return false;
					break;
			}
			return base.Damage(objectDoingDamage, damageToInflict);
		}
	}
}
