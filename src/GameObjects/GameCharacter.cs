#region Using Statements

using ArrowInTheKnee.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using System;

#endregion

namespace ArrowInTheKnee.GameObjects
{
	/// <summary>
	/// An object in the game which will attack and kill
	/// things
	/// </summary>
	internal abstract class GameCharacter : GameObject
	{
		#region Data

		private TimeSpan _timeSinceLastAttack;
		/// <summary>
		/// The longest a wind-up can run before the attack fires regardless of the character's own
		/// wind-up time.
		/// </summary>
		private TimeSpan _maxWindUpTime = TimeSpan.FromSeconds(1);
		private TimeSpan _timeWindingUp;
		protected bool HasAttackWindUp;
		private bool _windingUpForAttack;

		/// <summary>
		/// Shared by all characters; a single instance means a new attack sound is skipped while
		/// the last one still plays, rather than overlapping it.
		/// </summary>
		private static SoundEffectInstance _attackSound;

		#endregion

		#region Fields and Properties

		/// <summary>
		/// The base amount of damage this character can do in one strike
		/// </summary>
		protected abstract int DamagePerHit { get; }

		/// <summary>
		/// The amount of time after attacking until able to attack again
		/// </summary>
		protected virtual TimeSpan AttackCooldownTime {
			get { return TimeSpan.FromSeconds(1); }
		}
		/// <summary>
		/// The time before starting up an attack
		/// </summary>
		protected virtual TimeSpan AttackWindupTime
		{
			get { return TimeSpan.Zero; }
		}
		/// <summary>
		/// Returns whether the object is ready to attack yet
		/// </summary>
		protected virtual bool ReadyForAttack {
			// Strictly greater, so with the default 1-second cooldown an attack is allowed only
			// once more than a second has passed.
			get { return _timeSinceLastAttack > AttackCooldownTime; }
		}

		protected bool WindingUpForAttack
		{
			get { return _windingUpForAttack; }
			set { 
				_windingUpForAttack = value;
				if (_windingUpForAttack)
				{
					// Only animated characters have a wind-up animation; others just reset the
					// wind-up timer.
					if (ObjectCharacter is AnimatedCharacter)
						(ObjectCharacter as AnimatedCharacter).StartWindUp();
					_timeWindingUp = TimeSpan.Zero;
				}
			}
		}

		protected bool FinishedWindingUpForAttack
		{
			get { return _timeWindingUp > AttackWindupTime; }
		}

		protected float DifficultyFactor { get; private set; }

		#endregion

		#region LoadContent

		public static void LoadContent(ContentManager content)
		{
			_attackSound = content.Load<SoundEffect>("Sounds\\Attack").CreateInstance();
		}
		#endregion

		#region Constructor

		/// <summary>
		/// A character in the game that can attack
		/// </summary>
		/// <param name="game">The game engine this is a part of</param>
		/// <param name="initialPosition">The initial position of the object</param>
		/// <param name="initialVelocity">The speed of the character</param>
		/// <param name="difficultyFactor">The initial difficulty factor</param>
		public GameCharacter(GameplayScreen game,
			Vector2 initialPosition, Vector2 initialVelocity, float difficultyFactor) :
				base(game, initialPosition, initialVelocity)
		{
			DifficultyFactor = difficultyFactor;
			// Starts far beyond any cooldown so a new character can attack at once.
			_timeSinceLastAttack = TimeSpan.FromDays(1); // when created, assume we can attack
			_timeWindingUp = TimeSpan.Zero;
			WindingUpForAttack = false;
			HasAttackWindUp = false;
		}

		#endregion

		#region Update

		/// <summary>
		/// Update the game character
		/// </summary>
		/// <param name="gameTime">The current in-game time</param>
		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);

			if (!IsAlive) return;

			// update that cooldown timer
			_timeSinceLastAttack += gameTime.ElapsedGameTime;

			if (WindingUpForAttack)
			{
				// Checked before the timer advances, so the forced attack happens on the frame
				// after the limit is crossed.
				if (_timeWindingUp > _maxWindUpTime)
				{
					WindingUpForAttack = false;
					Attack();
				}

				_timeWindingUp += gameTime.ElapsedGameTime;
			}
		}

		/// <summary>
		/// Attack something or other.
		/// </summary>
		protected virtual void Attack()
		{
			// Also runs before each targeted attack; resetting the cooldown here blocks repeat
			// hits until AttackCooldownTime passes again.
			if (!ReadyForAttack)
				return;

			if (ObjectCharacter is AnimatedCharacter)
				(ObjectCharacter as AnimatedCharacter).StartAttack();

			// reset amount of time since last attack
			_timeSinceLastAttack = TimeSpan.Zero;
			WindingUpForAttack = false;
		}

		/// <summary>
		/// Attack a specific object
		/// </summary>
		/// <param name="objectToAttack">The object to attack</param>
		/// <returns>whether the person died</returns>
		protected virtual bool Attack(GameObject objectToAttack)
		{
			if (!ReadyForAttack)
				return false;

			Attack();

			if (GameOptions.SfxEnabled)
				_attackSound.Play();

			// The cooldown was reset by Attack() above, so this damage is applied once per
			// cooldown.
			return objectToAttack.Damage(this, DamagePerHit);
		}

		#endregion
	}
}
