#region Using Statements

using ArrowInTheKnee.Graphics;
using Microsoft.Xna.Framework;

#endregion

namespace ArrowInTheKnee.GameObjects
{
	/// <summary>
	/// An enemy object in the game. It has a health and will either fly or
	/// walk along the ground. Also tracks the player who killed it
	/// </summary>
	internal abstract class Baddie : GameCharacter
	{
		protected abstract float MinSpeed { get; }
		protected abstract float MaxSpeed { get; }

		/// <summary>
		/// The player who killed this Baddie
		/// </summary>
		public Player Slayer { get; private set; }
		
		/// <summary>
		/// Constructor for a Baddie that starts standing still
		/// </summary>
		/// <param name="game">The game running this object</param>
		/// <param name="initialPosition">Where to start</param>
		/// <param name="difficultyFactor">The initial difficulty factor</param>
		public Baddie(GameplayScreen game, Vector2 initialPosition, float difficultyFactor) : 
			this(game, initialPosition, Vector2.Zero, difficultyFactor)
		{}

		public Baddie(GameplayScreen game, Vector2 initialPosition, Vector2 initialVelocity, float difficultyFactor) :
			base(game, initialPosition, initialVelocity, difficultyFactor)
		{
			_game = game;
			CanBeKilledByArrows = true;
		}

		/// <summary>
		/// Update the baddie
		/// </summary>
		/// <param name="gameTime">The current in-game time</param>
		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);

			// Flying baddies always animate as walking; ground baddies only while they have a
			// velocity.
			ObjectCharacter.IsWalking = (IsFlying || Vector2.Zero != Velocity) && IsAlive;
		}

		/// <summary>
		/// Damage the baddie and remember who killed it
		/// </summary>
		/// <param name="damageToInflict">How much damage to inflict</param>
		/// <param name="objectDoingDamage">The object cause the damage</param>
		/// <returns>Whether the object died</returns>
		public override bool Damage(GameObject objectDoingDamage, int damageToInflict)
		{
			bool hasDied = base.Damage(objectDoingDamage, damageToInflict);

			if (hasDied)
			{
				// Only arrows and patella smashers record the player who shot them; other killers
				// leave Slayer unchanged.
				if (objectDoingDamage is Arrow)
					Slayer = (objectDoingDamage as Arrow).Owner;

				if (objectDoingDamage is PatellaSmasher)
					Slayer = (objectDoingDamage as PatellaSmasher).Owner;

			    ObjectCharacter.IsWalking = false;
			}

			return hasDied;
		}
	}
}
