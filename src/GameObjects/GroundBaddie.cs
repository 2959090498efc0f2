/*
 * Runs a ground-walking enemy each frame. After base movement and gravity, it walks left at a
 * speed picked once at construction, halts while cooling down, winding up or holding still, and
 * attacks the castle past its boundary. On collision it attacks guards, repairmen, and players
 * once the castle is destroyed. When wind-up is enabled, it must finish before any attack lands.
 */
namespace ArrowInTheKnee.GameObjects
{
	using Microsoft.Xna.Framework;

	internal abstract class GroundBaddie : Baddie
	{
		float _initialVelocity;
		protected bool HoldingStill;

		public GroundBaddie(GameplayScreen game, Vector2 initialPosition, float difficultyFactor) : 
			base(game, initialPosition, difficultyFactor)
		{
			InitializeRandomVelocity(difficultyFactor);
			WalkSpeed = _initialVelocity;
		}

		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);

			// Dead or frozen baddies still get base physics but skip walking and attacking.
			if (!IsAlive || Frozen) return;

			if (Position.Y >= GroundLevel)
			{
				if (ReadyForAttack && !WindingUpForAttack && !HoldingStill)
				{
					// If there is no target nearby, walk forward again
					WalkSpeed = _initialVelocity;
				}
				else
				{
					WalkSpeed = 0;
				}
			}

			// Stop and attack the castle once it has been reached
			if (Castle.Boundary > Position.X && !_game.castle.Destroyed)
			{
				WalkSpeed = 0;
			    if (ReadyForAttack)
			    {
			        if (HasAttackWindUp)
			        {
			            if (!WindingUpForAttack)
			                WindingUpForAttack = true;

			            if (!FinishedWindingUpForAttack)
			                return;
			        }

			        Attack();
			        // Attack() only restarts the cooldown here; the castle takes the damage
			        // directly.
			        _game.castle.Damage(DamagePerHit);
			    }
			}

			// Kill the baddie if they've gotten off screen
			if (-200 > Position.X)
				RemoveFromGame();
		}

		public override void CollisionCheck(GameObject otherObj)
		{
			if (Frozen) return;

			// Attack CityGuards
		    if (!((otherObj is CityGuard || otherObj is Repairman) ||
		          (otherObj is Player && _game.castle.Destroyed))) 
                return;

		    if (!ReadyForAttack) 
                return;

		    if (HasAttackWindUp)
		    {
		        if (!WindingUpForAttack)
		            WindingUpForAttack = true;

		        if (!FinishedWindingUpForAttack)
		            return;
		    }

		    Attack(otherObj);
		}

		protected void InitializeRandomVelocity(float difficultyFactor) {
			// The result is negated so the baddie walks left. For example, a random 0.5,
			// difficulty 1, MinSpeed 1 and MaxSpeed 3 give -(0.5*1*2+1) = -2.
			_initialVelocity = -((float)ArrowInTheKneeGame.random.NextDouble() * difficultyFactor * (MaxSpeed - MinSpeed) + MinSpeed);
		}
	}
}
