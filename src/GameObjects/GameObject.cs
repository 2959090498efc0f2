#region Using Statements


using ArrowInTheKnee.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;


#endregion

namespace ArrowInTheKnee.GameObjects
{
	/// <summary>
	/// This is the base class for all objects in the game.
	/// </summary>
	internal abstract class GameObject
	{
		#region Constants

		/// <summary>
		/// Added to vertical velocity once per Update call, so fall speed grows per frame rather
		/// than per second of game time.
		/// </summary>
		private const float Gravity = 0.2f;
		/// <summary>
		/// Dead objects keep falling past the ground and are removed from the game once their Y
		/// passes this level.
		/// </summary>
		private const float HadesLevel = 1600;
		/// <summary>
		/// Launches pick a horizontal speed in [-7.5, 7.5) and an upward speed of up to 15 per
		/// frame.
		/// </summary>
		private const float MaxRandomLaunch = 15f;

		#endregion

		#region Data

		/// <summary>
		/// Y of the object's bottom edge when standing; Position is the bottom-left corner, not the
		/// top-left.
		/// </summary>
		protected float GroundLevel = 672; // The level that the ground exists at
		int _health; // The health that the object has
		int _unprocessedDamage; // damage that is waiting to be applied at the appropriate time
        protected Color _color;

		protected GameplayScreen _game;
		/// <summary>
		/// Applied as the velocity on Kill: no sideways motion and a small upward hop before
		/// gravity pulls the body down.
		/// </summary>
		private Vector2 _deathLaunchVelocity = new Vector2(0, -3); // The velocity of launch when dying

        private static string _iceSpriteName = "Ice";
        private bool _frozen;
        private TimeSpan _frozenTime = TimeSpan.Zero;

		private Vector2 _position; // The position of the object
		private float _rotation; // The rotation for the object
		private Vector2 _velocity; // the velocity of the object
		protected float _rotationalVelocity; // Velocity of rotation
		private bool _playCreationSound;
		private float _originalWalkSpeed;
	    private bool _inTar;

		#endregion

		#region Fields/Properties

	    public bool CanBeKilledByArrows;

	    /// <summary>
	    /// Setting true tints the object cyan; setting false also resets the frozen timer, so each
	    /// new freeze lasts a full ThawTime.
	    /// </summary>
	    public bool Frozen { 
            get { return _frozen; }
            set
            {
                _frozen = value;

                if (_frozen)
                    _color = Color.Cyan;
                else
                {
                    _color = Color.White;
                    _frozenTime = TimeSpan.Zero;
                }
            }
        }

        // Where the object is in the world
        public Vector2 Position {
			get { return _position; }
			// Keeps the sprite and collision rectangle in step with the position; the rectangle's
			// Y is the top, found by subtracting its height from the bottom-edge position.
			protected set {
				_position = value;
				// Null while base constructors run, because subclasses create their character only
				// after the base constructor has finished.
				if (ObjectCharacter != null) {
					ObjectCharacter.Position = value;
					CollisionRectangle.X = (int)_position.X;
					CollisionRectangle.Y = (int) (_position.Y - CollisionRectangle.Height);
				}
			}
		}

		// Whether the object is alive
		public bool IsAlive;

		// The collision rectangle this object has
		public Rectangle CollisionRectangle;

		// The rotation of the object
		public float Rotation {
			get { return _rotation; }
			protected set {
				_rotation = value;
				if (ObjectCharacter != null) {
					ObjectCharacter.Rotation = value;
				}
			}
		}

		/// <summary>
		/// The damage this object can take before it dies
		/// </summary>
		protected int Health {
			get { return _health; }
			set { _health = value; }
		}

		/// <summary>
		/// The damage this object can take before it dies
		/// </summary>
		protected virtual int InitialHealth {
			get { return 1; }
		}

	    public bool InTar
	    {
	        get { return _inTar; }
	        // Repeated sets of the same value are ignored, so the saved walk speed is not
	        // overwritten by an already slowed speed.
	        set
	        {
	            if (_inTar == value)
	                return;

                _inTar = value;
	            if (_inTar)
	            {
	                // The normal speed is saved so it can be restored on leaving tar; for example
	                // -3 becomes -0.5 while in tar.
	                _originalWalkSpeed = WalkSpeed;
                    WalkSpeed /= 6;
	            }
	            else
	            {
                    WalkSpeed = _originalWalkSpeed;
	            }
	        }
	    }

		// Whether the object is gone from the game
		public bool IsOutOfGame { get; protected set; }

		/// <summary>
		/// Whether the object is capable of flying
		/// </summary>
		public virtual bool IsFlying {
			get { return false; }
		}

		/// <summary>
		/// The score this object gets for killing it
		/// </summary>
		public virtual int PointsForKilling {
			// By default an object scores as many points as it has starting health.
			get { return InitialHealth; }
		}

		/// <summary>
		/// How long the ice freeze should last
		/// </summary>
		protected virtual TimeSpan ThawTime {
			get { return TimeSpan.FromSeconds(5); }
		}

		protected virtual Vector2 Velocity {
			get { return _velocity; }
			set { _velocity = value; }
		}


		/// <summary>
		/// Aliases the X component of velocity, so any horizontal velocity counts as walking speed,
		/// including launch and death motion.
		/// </summary>
		protected float WalkSpeed {
			get { return _velocity.X; }
			set { _velocity.X = value; }
		}

		#endregion

		#region Constructor

        /// <summary>
        /// Constructor for an object in the game that plays its creation sound
        /// </summary>
        /// <param name="game">The game engine running this in-game object</param>
        /// <param name="initialPosition">The initial position of the object</param>
        /// <param name="initialVelocity">The initial velocity of the object</param>
        public GameObject(GameplayScreen game, Vector2 initialPosition, 
			Vector2 initialVelocity) : 
            this(game, initialPosition, initialVelocity, true)
		{}

        /// <summary>
        /// Constructor for an object in the game
        /// </summary>
        /// <param name="game">The game engine running this in-game object</param>
        /// <param name="initialPosition">The initial position of the object</param>
        /// <param name="initialVelocity">The initial velocity of the object</param>
        /// <param name="playCreationSound">Whether or not to play the "Creation" sound effect for this object</param>
        public GameObject(GameplayScreen game, Vector2 initialPosition,
            Vector2 initialVelocity, bool playCreationSound)
        {
            _game = game;
            _color = Color.White;
            Rotation = 0;
            _rotationalVelocity = 0;

            Position = initialPosition;
            Velocity = initialVelocity;
            IsAlive = true;
            IsOutOfGame = false;
            _health = InitialHealth;
            _playCreationSound = playCreationSound;
        }

	    #endregion

		#region Update

		/// <summary>
		/// Update the objects for the new frame
		/// </summary>
		/// <param name="gameTime">The gametime in the game</param>
		public virtual void Update(GameTime gameTime)
		{
            // A frozen living object skips gravity, movement and animation until ThawTime has
            // passed; dead objects fall even while frozen.
            if (Frozen && IsAlive)
            {
                _frozenTime += gameTime.ElapsedGameTime;
                if (ThawTime < _frozenTime)
                    Frozen = false;
                else
                    return;
            }

			// Keep track of gravity
			if (!IsFlying)
				_velocity.Y += Gravity;

			// Move the object
			Position = Position + Velocity;
			Rotation += _rotationalVelocity;

			// Keep the object from falling through the ground
			if (Position.Y > GroundLevel && _velocity.Y >= 0 && IsAlive && !IsFlying)
			{
				// Writes the field directly, so the sprite and collision rectangle keep the
				// below-ground position for this frame.
				_position.Y = GroundLevel;
				_velocity.Y = 0;
				// Landing ends any spin and stands the object upright again.
				if (0 != _rotationalVelocity) {
					_rotationalVelocity = 0;
					Rotation = 0;
				}
			}

			// For dead things, remove from game when it goes to hades
			if (Position.Y > HadesLevel && !IsAlive)
				RemoveFromGame();

			// apply the velocity to the character
			Velocity = _velocity;

			// Ask the character to update
			ObjectCharacter.Update(gameTime);

			// Tar must be set again every frame by whatever detects it; here it is cleared, which
			// restores the saved walk speed.
			if (InTar)
				InTar = false;
		}
		/// <summary>
		/// The character that will represent this object graphically
		/// </summary>
		protected abstract GraphicsCharacter ObjectCharacter {
			get;
		}

		/// <summary>
		/// Draw the collision rectangle
		/// </summary>
		/// <param name="pb">The primitive to draw with</param>
		public virtual void Draw(PrimitiveBatch pb)
		{
			Vector2 topLeft = new Vector2(Position.X, Position.Y - ObjectCharacter.Height);
			Vector2 topRight = new Vector2(Position.X + ObjectCharacter.Width, Position.Y - ObjectCharacter.Height);
			Vector2 bottomLeft = new Vector2(Position.X, Position.Y);
			Vector2 bottomRight = new Vector2(Position.X + ObjectCharacter.Width, Position.Y);

			pb.Begin(PrimitiveType.LineList);

			// draw the collision bounding box in white
			pb.AddVertex(Vector2.Transform(topLeft, ObjectCharacter.Transform), Color.White);
			pb.AddVertex(Vector2.Transform(topRight, ObjectCharacter.Transform), Color.White);

			pb.AddVertex(Vector2.Transform(topRight, ObjectCharacter.Transform), Color.White);
			pb.AddVertex(Vector2.Transform(bottomRight, ObjectCharacter.Transform), Color.White);

			pb.AddVertex(Vector2.Transform(bottomRight, ObjectCharacter.Transform), Color.White);
			pb.AddVertex(Vector2.Transform(bottomLeft, ObjectCharacter.Transform), Color.White);

			pb.AddVertex(Vector2.Transform(bottomLeft, ObjectCharacter.Transform), Color.White);
			pb.AddVertex(Vector2.Transform(topLeft, ObjectCharacter.Transform), Color.White);

			pb.End();
		}

		/// <summary>
		/// Draw the character for the object
		/// </summary>
		/// <param name="sb">Spritebat to draw it with</param>
		public virtual void Draw(SpriteBatch sb)
		{
		    // Untinted objects take the current daylight colour; a tint such as the frozen cyan is
		    // drawn at full strength.
		    Color colorToUse = Color.White == _color ? _game.DaylightLevel : _color;
			ObjectCharacter.Draw(sb, colorToUse);

            // Flying objects are tinted but get no ice block drawn on them.
            if (Frozen && !IsFlying)
                DrawIce(sb);
		}

        protected void DrawIce(SpriteBatch sb)
        {
            Rectangle iceRectangle = GraphicsCharacter.CharacterSheet.SourceRectangle(_iceSpriteName);
            Vector2 drawLocation =
                new Vector2(Position.X + ObjectCharacter.StandardWidth/2, Position.Y);
            // The ice is anchored at its bottom centre under the middle of the character, and
            // scaled so a character 100 pixels wide draws it at its natural size.
            sb.Draw(GraphicsCharacter.CharacterSheet.Texture, drawLocation, iceRectangle,
                _game.DaylightLevel, 0, new Vector2(iceRectangle.Width / 2, iceRectangle.Height), ObjectCharacter.StandardWidth / 100f, SpriteEffects.None, 0);
        }

		#endregion

		#region Collisions

		/// <summary>
		/// Check to see if the objects are colliding
		/// </summary>
		/// <param name="otherObj">The other object to check</param>
		/// <param name="perPixelCollision">Whether to 
		/// check per-pixel collision</param>
		/// <returns>True if pixels of objects are
		/// colliding</returns>
		protected bool IsColliding(GameObject otherObj, bool perPixelCollision)
		{
			// With per-pixel checking off, callers are expected to have already found the
			// rectangles overlapping, so this returns true at once.
			if (!perPixelCollision) return true;

			if (IntersectPixels(
				ObjectCharacter.Transform,
				CollisionRectangle.Width, CollisionRectangle.Height,
				ObjectCharacter.CollisionData.Data,
				otherObj.ObjectCharacter.Transform,
				otherObj.CollisionRectangle.Width, otherObj.CollisionRectangle.Height,
				otherObj.ObjectCharacter.CollisionData.Data))
				return true;

			return false;
		}

	    public bool IsCollidingWithKnee(GameObject otherObj)
	    {
	        Rectangle otherRectangle = otherObj.CollisionRectangle;
            // The knee zone is the bottom quarter of the other object's rectangle; a height of 80
            // gives a 20-pixel strip.
            int kneeHeight = otherRectangle.Height / 4;

            Rectangle kneeRectangle = new Rectangle(otherRectangle.Left, otherRectangle.Bottom - kneeHeight, otherRectangle.Width, kneeHeight);

	        return CollisionRectangle.Intersects(kneeRectangle);
	    }

        /// <summary>
        /// Called when a character has collided with an object
        /// </summary>
        /// <param name="otherObj">Object being collided with</param>
		public virtual void CollisionCheck(GameObject otherObj) { }

		/// <summary>
		/// Determines if there is overlap of the non-transparent pixels
		/// between two sprites.
		/// </summary>
		/// <param name="rectangleA">Bounding rectangle of the first sprite</param>
		/// <param name="dataA">Pixel data of the first sprite</param>
		/// <param name="rectangleB">Bouding rectangle of the second sprite</param>
		/// <param name="dataB">Pixel data of the second sprite</param>
		/// <returns>True if non-transparent pixels overlap; false otherwise</returns>
		private static bool IntersectPixels(
			Rectangle rectangleA, Color[] dataA,
			Rectangle rectangleB, Color[] dataB)
		{
			// Find the bounds of the rectangle intersection
			int top = Math.Max(rectangleA.Top, rectangleB.Top);
			int bottom = Math.Min(rectangleA.Bottom, rectangleB.Bottom);
			int left = Math.Max(rectangleA.Left, rectangleB.Left);
			int right = Math.Min(rectangleA.Right, rectangleB.Right);

			// Check every point within the intersection bounds
			for (int y = top; y < bottom; y++)
			{
				for (int x = left; x < right; x++)
				{
					// Get the color of both pixels at this point
					Color colorA = dataA[(x - rectangleA.Left) +
										 (y - rectangleA.Top) * rectangleA.Width];
					// Both arrays are row-major and the same size as their rectangle, so the
					// offset is column plus row times width.
					Color colorB = dataB[(x - rectangleB.Left) +
										 (y - rectangleB.Top) * rectangleB.Width];

					// If both pixels are not completely transparent,
					if (colorA.A != 0 && colorB.A != 0)
					{
						// then an intersection has been found
						return true;
					}
				}
			}

			// No intersection found
			return false;
		}

		/// <summary>
		/// Determines if there is overlap of the non-transparent pixels
		/// between two sprites.
		/// </summary>
		/// <param name="transformA">World transform of the first sprite.</param>
		/// <param name="widthA">Width of the first sprite's texture.</param>
		/// <param name="heightA">Height of the first sprite's texture.</param>
		/// <param name="dataA">Pixel color data of the first sprite.</param>
		/// <param name="transformB">World transform of the second sprite.</param>
		/// <param name="widthB">Width of the second sprite's texture.</param>
		/// <param name="heightB">Height of the second sprite's texture.</param>
		/// <param name="dataB">Pixel color data of the second sprite.</param>
		/// <returns>True if non-transparent pixels overlap; false otherwise</returns>
		private static bool IntersectPixels(
			Matrix transformA, int widthA, int heightA, Color[] dataA,
			Matrix transformB, int widthB, int heightB, Color[] dataB)
		{
			// Calculate a matrix which transforms from A's local space into
			// world space and then into B's local space
			Matrix transformAToB = transformA * Matrix.Invert(transformB);

			// When a point moves in A's local space, it moves in B's local space with a
			// fixed direction and distance proportional to the movement in A.
			// This algorithm steps through A one pixel at a time along A's X and Y axes
			// Calculate the analogous steps in B:
			Vector2 stepX = Vector2.TransformNormal(Vector2.UnitX, transformAToB);
			// TransformNormal ignores translation, so these are the per-pixel steps in B that
			// match one pixel along A's axes.
			Vector2 stepY = Vector2.TransformNormal(Vector2.UnitY, transformAToB);

			// Calculate the top left corner of A in B's local space
			// This variable will be reused to keep track of the start of each row
			Vector2 yPosInB = Vector2.Transform(Vector2.Zero, transformAToB);

			// For each row of pixels in A
			for (int yA = 0; yA < heightA; yA++)
			{
				// Start at the beginning of the row
				Vector2 posInB = yPosInB;

				// For each pixel in this row
				for (int xA = 0; xA < widthA; xA++)
				{
					// Round to the nearest pixel
					int xB = (int)Math.Round(posInB.X);
					// Rounding picks the nearest pixel of B; pixels of A that fall outside B are
					// skipped, not treated as a hit.
					int yB = (int)Math.Round(posInB.Y);

					// If the pixel lies within the bounds of B
					if (0 <= xB && xB < widthB &&
						0 <= yB && yB < heightB)
					{
						// Get the colors of the overlapping pixels
						Color colorA = dataA[xA + yA * widthA];
						Color colorB = dataB[xB + yB * widthB];

						// If both pixels are not completely transparent,
						if (colorA.A != 0 && colorB.A != 0)
						{
							// then an intersection has been found
							return true;
						}
					}

					// Move to the next pixel in the row
					posInB += stepX;
				}

				// Move to the next row
				yPosInB += stepY;
			}

			// No intersection found
			return false;
		}

		/// <summary>
		/// Calculate the bounding rectangle of this object in world space
		/// </summary>
		/// <returns>Bounding rectangle of this object in world space</returns>
		private static Rectangle CalculateBoundingRectangle(
			Rectangle rectangle, Matrix transform)
		{
			// Get the four corners of the rectangle
			Vector2 leftTop = new Vector2(rectangle.Left, rectangle.Top);
			Vector2 rightTop = new Vector2(rectangle.Right, rectangle.Top);
			Vector2 leftBottom = new Vector2(rectangle.Left, rectangle.Bottom);
			Vector2 rightBottom = new Vector2(rectangle.Right, rectangle.Bottom);

			// Transform all of the corners into the new rectangle
			Vector2.Transform(ref leftTop, ref transform, out leftTop);
			Vector2.Transform(ref rightTop, ref transform, out rightTop);
			Vector2.Transform(ref leftBottom, ref transform, out leftBottom);
			Vector2.Transform(ref rightBottom, ref transform, out rightBottom);

			// Find the maximum and minimum components of the points
			Vector2 min = Vector2.Min(
				Vector2.Min(leftTop, rightTop),
				Vector2.Min(leftBottom, rightBottom));
			Vector2 max = Vector2.Max(
				Vector2.Max(leftTop, rightTop),
				Vector2.Max(leftBottom, rightBottom));

			// Return that as a rectangle
			return new Rectangle((int)min.X,
								 (int)min.Y,
								 (int)(max.X - min.X),
								 (int)(max.Y - min.Y));
		}

		#endregion

		#region Damage

		/// <summary>
		/// Call to damage this object with the specified amount of damage
		/// </summary>
		/// <param name="objectDoingDamage">The object doing damage to this
		/// object</param>
		/// <param name="damageToInflict">The amount of damage to inflict on
		/// this object</param>
		/// <returns>Whether this object will die from the attack</returns>
		public virtual bool Damage(GameObject objectDoingDamage, int damageToInflict)
		{
			// Keep track of damage inflicted
			_unprocessedDamage += damageToInflict;

			// calculate whether object has died
			bool death =
				_health - (_unprocessedDamage - damageToInflict) > 0 &&
				!(_health - _unprocessedDamage > 0);
			if (!death) PlayDamageSound();

			// return whether object will die from the damage
			return death;
		}

		/// <summary>
		/// Apply any damage waiting to be applied
		/// </summary>
		public void ProcessDamage()
		{
			// Does nothing if there is no damage
			if (_unprocessedDamage == 0) return;

			// Applies the damage
			_health -= _unprocessedDamage;

			// If health is 0 (or less) kill this object
			if (0 >= _health)
				Kill();

			// reset damage
			_unprocessedDamage = 0;
		}

		#endregion

		#region Control Functions

		/// <summary>
		/// Kill the ogject
		/// </summary>
		public virtual void Kill() {
			// Death effects and sound happen only once, even if Kill is called again.
			if (!IsAlive) return;

			IsAlive = false;
			Velocity = _deathLaunchVelocity;

			PlayDeathSound();
		}

		/// <summary>
		/// Resurrect the object
		/// </summary>
		public virtual void Resurrect()
		{
			if (IsAlive) return;
			IsAlive = true;
			IsOutOfGame = false;
		}

		/// <summary>
		/// Remove this object from the game engine.
		/// </summary>
		public virtual void RemoveFromGame() {
			// Removal also marks the object dead, so it never counts as alive after leaving the
			// game.
			IsAlive = false;
			IsOutOfGame = true;
		}

		/// <summary>
		/// Show the death score
		/// </summary>
		/// <param name="colorOfScore">The color the score should be</param>
		public void ShowDeathScore(Color colorOfScore)
		{
			ShowDeathScore(colorOfScore, PointsForKilling, false);
		}

	    public void ShowDeathScore(Color colorOfScore, int score, bool kneeShot)
	    {
            // The popup appears a quarter of the sprite's width from its left edge, at the top of
            // the sprite.
            _game.ScorePoolInstance.AddScore(score,
				Position + new Vector2(ObjectCharacter.Width / 4, -ObjectCharacter.Height),
				colorOfScore,
	            kneeShot);
	    }

		/// <summary>
		/// Adjust speed to launch the object into the air
		/// </summary>
		public void LaunchInTheAir()
		{
			// NextDouble is in [0, 1), so horizontal speed is centred on zero and vertical speed
			// is always upward or zero.
			_velocity.X = (float)ArrowInTheKneeGame.random.NextDouble() * MaxRandomLaunch - MaxRandomLaunch / 2;
			_velocity.Y = (float)ArrowInTheKneeGame.random.NextDouble() * -MaxRandomLaunch;
			_rotationalVelocity = (float)(ArrowInTheKneeGame.random.NextDouble() - 0.5) / 2;
		}

		/// <summary>
		/// Adjust speed to launch the object to the ground with some randomness
		/// </summary>
		public void LaunchDownwards() 
		{
			_velocity.X = (float)ArrowInTheKneeGame.random.NextDouble() * MaxRandomLaunch - MaxRandomLaunch / 2;
			_velocity.Y = 0;
			// Spin is half as strong as in LaunchInTheAir: within ±0.125 per frame instead of
			// ±0.25.
			_rotationalVelocity = (float)(ArrowInTheKneeGame.random.NextDouble() - 0.5) / 4;
		}

		#endregion

		#region Sound

		/// <summary>
		/// Called when this enemy is added to the game. 
		/// We'll use this as a chance to play the sound effects once the
		/// enemy is on the game level.
		/// </summary>
		public void AddedToGame()
		{
			// Called once the object is on the level rather than in the constructor, so the sound
			// plays only for objects that are actually added.
			if (_playCreationSound)
				PlayCreationSound();
		}

		/// <summary>
		/// Gets called when the object is added to the game
		/// </summary>
		protected virtual void PlayCreationSound() {}

		/// <summary>
		/// Gets called when the object is damaged
		/// </summary>
		protected virtual void PlayDamageSound() {}

		/// <summary>
		/// Gets called when the object is killed
		/// </summary>
		protected virtual void PlayDeathSound() {}

		#endregion
	}
}
