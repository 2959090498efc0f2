#region Using Statements
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ArrowInTheKnee.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
#endregion

namespace ArrowInTheKnee
{
    class RepairHardpoint
    {
        public bool _isOccupied;
        public Vector2 _location;

        public RepairHardpoint(Vector2 location)
        {
            this._location = location;
        }

    }
    
    class Castle
    {
        private static string _spriteName;
        private static CollisionData _collisionData;
        private Sprite _castleSprite;
        private Sprite _rubbleSprite;
        /// <summary>
        /// Boundary is also the x position of the first repair hardpoint, and Center sits 60 to the
        /// left of it.
        /// </summary>
        public const float Boundary = 260.0f;
        private Vector2 InitialPosition = new Vector2(0, 700);
        public const int InitialHealth = 100;
        private int[] _playerHardpointIndexes;
        private int[] _hardpointPlayerId;
        private List<RepairHardpoint> _repairHardpoints;
        public bool Destroyed;
        private GameplayScreen _game;
        private int _health = InitialHealth;
        private static SoundEffectInstance _damageSound;
        private static SoundEffectInstance _repairSound;

        /// <summary>
        /// The center of the building, used for points of interest for walking enemies
        /// and arrows when they're shot from the top of the hull.  It's out of bounds.
        /// </summary>
        public Vector2 Center
        { 
            get 
            { 
                return new Vector2(Boundary - 60, 715);
            } 
        }

        /// <summary>
        /// Stores this castles health
        /// </summary>
        public int Health
        {
            get{ return this._health;}
            private set
            {
                // Health is clamped to the range 0 to InitialHealth. Any positive value clears
                // Destroyed, but reaching zero does not set it; Update does that once the sinking
                // animation ends.
                if ( 0 >= value )
                {
                    value = 0;
                }
                else
                {
                    Destroyed = false;
                }
                this._health = value > InitialHealth ? InitialHealth : value;
                // Rubble thresholds: above 90 is minimal, 71 to 90 light, 36 to 70 medium, and 35
                // or below heavy.
                if(this._health > 90)
                {
                    this._rubbleSprite.ChangeSpriteName("RubbleMinimal");
                }
                else if (this._health > 70 )
                {
                    this._rubbleSprite.ChangeSpriteName("RubbleLight");
                }
                else if(this._health > 35)
                {
                    this._rubbleSprite.ChangeSpriteName("RubbleMedium");
                }
                else
                {
                    this._rubbleSprite.ChangeSpriteName("RubbleHeavy");
                }

            }
        }

        /// <summary>
        /// The location on the y axis that the original roof of this castle sits
        /// </summary>
        public float RoofHeight
        {
            get
            {
                // The 48 px offset places the roof below the top edge of the sprite image.
                return _castleSprite.Position.Y - _castleSprite.Height + 48;
            }
        }

        /// <summary>
        /// Load the content of the graphics and sounds surrounding the castle
        /// </summary>
        /// <param name="content">The content manager performing the task</param>
        public static void LoadContent(ContentManager content)
        {
            _spriteName = "Castle";

            Texture2D tex = content.Load<Texture2D>("Bitmaps\\Castle");
            Color[] data = new Color[tex.Width * tex.Height];
            tex.GetData<Color>(data);
            _collisionData = new CollisionData(data);
            _damageSound = content.Load<SoundEffect>("Sounds\\CastleDamage").CreateInstance();
            _repairSound = content.Load<SoundEffect>("Sounds\\CastleRepair").CreateInstance();

        }

        public Castle(GameplayScreen game)
        {
            this._game = game;
            this._castleSprite = new Sprite(_spriteName, _collisionData, InitialPosition);
            this._rubbleSprite = new Sprite("RubbleMinimal", _collisionData, InitialPosition);
            this._playerHardpointIndexes = new int[4];
            this._hardpointPlayerId = new int[4];
            this.Destroyed = false;
            this.ShuffleHardpoints();
            this._repairHardpoints = new List<RepairHardpoint>();
            this._repairHardpoints.Add(new RepairHardpoint(new Vector2(Boundary, 672)));
            this._repairHardpoints.Add(new RepairHardpoint(new Vector2(240, 672)));
            this._repairHardpoints.Add(new RepairHardpoint(new Vector2(220, 672)));
            this._repairHardpoints.Add(new RepairHardpoint(new Vector2(200, 672)));
        }

        /// <summary>
        /// Update this object
        /// </summary>
        public void Update(GameTime gameTime)
        {
            // The target y is 700 + 3.3 × lost health, so at 0 health it is 1030. The sprite moves
            // 1 px per frame toward that, with a 1 px dead band to avoid jitter. For example, at
            // 50 health the target is 865.
            if (this._castleSprite.Position.Y > 701 + 3.3f * (InitialHealth - _health))
            {
                this._castleSprite.Position = new Vector2(0, this._castleSprite.Position.Y - 1);
            }

            if (this._castleSprite.Position.Y < 700 + 3.3f * (InitialHealth - this._health))
            {
                this._castleSprite.Position = new Vector2(0, this._castleSprite.Position.Y + 1);
            }
            else if (this._health <= 0)
            {
                Destroyed = true;
            }
        }

        /// <summary>
        /// Draw the castle
        /// </summary>
        /// <param name="sb">The Spritebatch</param>
        public void Draw(SpriteBatch sb)
        {
            // The 1030 − y value is 330 when the castle is intact and 0 when it has fully sunk,
            // matching the sinking range.
            this._castleSprite.Draw(sb, 1030 - (int)this._castleSprite.Position.Y, this._game.DaylightLevel);
        }

        /// <summary>
        /// Draw the rubble at the base of the building
        /// </summary>
        /// <param name="sb">The spritebatch</param>
        public void DrawRubble(SpriteBatch sb)
        {
            // Rubble is drawn only once the castle has taken damage; at full health it is hidden.
            if(InitialHealth != this._health)
            {
                this._rubbleSprite.Draw(sb, this._game.DaylightLevel);
            }
        }

        /// <summary>
        /// Method for damaging the building
        /// </summary>
        /// <param name="damageToInflict">Amount to reduce this castles health</param>
        public void Damage(int damageToInflict)
        {
            this.Health -= damageToInflict;
            // Vibration strength is damage ÷ 5, capped at 1, so 5 or more damage gives a full
            // shake.
            float vibration = damageToInflict / 5.0f;
            if (vibration > 1.0f){ vibration = 1.0f; }
            this._game.ShakeAllPlayerControllers(vibration);
            if(GameOptions.SfxEnabled)
            {
                // These sound instances are static, so every castle shares them. Playing one again
                // while it is already sounding does not layer a second copy.
                _damageSound.Play();
            }
        }

        /// <summary>
        /// Method for repairing the building
        /// </summary>
        /// <param name="damageToRepair">The amount to raise this castles health by.</param>
        public void Repair(int damageToRepair)
        {
            this.Health += damageToRepair;
            if (GameOptions.SfxEnabled)
            {
                _repairSound.Play();
            }
        }

        public int GetPlayerIdAtHardpoint(int hardpointId)
        {
            return this._hardpointPlayerId[hardpointId];
        }

        /// <summary>
        /// Get this player's current hardpoint on this building
        /// </summary>
        /// <param name="playerId">The player we're lookin at</param>
        /// <returns>Their standing point</returns>
        public Vector2 GetStandingHardpoint(int playerId)
        {
            // Players stand on the roof, but never lower than y 672, even while the castle sinks.
            // Slots are 50 px apart from x 100, so slot 3 is at x 250.
            float yStartMax = 672;
            float yCastleRoof = this.RoofHeight;
            if (yCastleRoof > yStartMax) { yCastleRoof = yStartMax; }
            return new Vector2(this._playerHardpointIndexes[playerId] * 50 + 100, yCastleRoof);
        }

        public void ShuffleHardpoints()
        {
            // The two arrays must remain inverse permutations of 0 to 3. Any change to one must
            // also update the other.
            for( int t = 0 ; t < 4 ; t++ )
            {
                this._playerHardpointIndexes[t] = -1;
            }

            int currentValue = 0;
            while(currentValue < 4)
            {
                // This is rejection sampling until a free slot is found. It ends because each pass
                // fills exactly one slot.
                int vacantIndex = ArrowInTheKneeGame.random.Next(4);
                while(this._playerHardpointIndexes[vacantIndex] != -1)
                {
                    vacantIndex = ArrowInTheKneeGame.random.Next(4);
                }
                this._playerHardpointIndexes[vacantIndex] = currentValue;
                this._hardpointPlayerId[currentValue] = vacantIndex;
                currentValue++;
            }
        }

        public void SetSinglePlayerHardpoints()
        {
            // Player Four takes slot 0, so players One to Three get slots 1 to 3.
            this._playerHardpointIndexes[(int)PlayerIndex.One] = 1;
            this._hardpointPlayerId[1] = (int)PlayerIndex.One;

            this._playerHardpointIndexes[(int)PlayerIndex.Two] = 2;
            this._hardpointPlayerId[2] = (int)PlayerIndex.Two;

            this._playerHardpointIndexes[(int)PlayerIndex.Three] = 3;
            this._hardpointPlayerId[3] = (int)PlayerIndex.Three;

            this._playerHardpointIndexes[(int)PlayerIndex.Four] = 0;
            this._hardpointPlayerId[0] = (int)PlayerIndex.Four;
        }

        /// <summary>
        /// Iterate through the list of hardpoints and return the first unoccupied one.
        /// Set its status to occupied.
        /// </summary>
        public RepairHardpoint GetAvailableRepairHardpoint()
        {
            // The first free hardpoint is marked occupied right here, and only a caller can
            // release it.
            foreach(RepairHardpoint hardpoint in this._repairHardpoints)
            {
                if(false == hardpoint._isOccupied)
                {
                    hardpoint._isOccupied = true;
                    return hardpoint;
                }
            }

            // When all four are taken, the first hardpoint is shared and stays occupied.
            return this._repairHardpoints[0];
        }
    }
}
