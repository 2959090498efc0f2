/*
 * Runs one play session. It loads all content and seats the joined players on a shared castle.
 * Each active frame it drains a queue of new objects into friendly and enemy lists, updates them,
 * checks collisions across the two lists, applies damage and prunes objects that have left the
 * game. New objects enter through AddObject, which queues them until the next active frame; a cap
 * of 100 live objects holds non-vital newcomers back in that queue. A three-step state machine
 * takes each finished wave through a completion message, then the store (or victory after wave
 * 30), then the next wave. When every joined player is out, a game-over dialog offers a retry of
 * the same wave or a return to the main menu.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using ArrowInTheKnee.Graphics;
using ArrowInTheKnee.GameObjects;
using ArrowInTheKnee.Store;
using ArrowInTheKnee.Screens;

namespace ArrowInTheKnee
{
	/// <summary>
    /// This screen implements the actual game logic.
    /// </summary>
    class GameplayScreen : GameScreen
	{
        /// <summary>
        /// Stages of the end-of-wave sequence in Update. Each stage opens one overlay screen and
        /// returns, so moving from one stage to the next takes separate active frames.
        /// </summary>
        private enum WaveStatus
        {
            InProgress,
            WaveComplete,
            StoreComplete
        }

        const int MaxObjectsInGame = 100; //the _objectsToAdd.Count was hitting 300-400, 
        //which dropped the frame rate, so now we drop incoming GameObjects
        //when a certain threshold is hit!
        const int MaxCityGuardsInGame = 40;
        /// <summary>
        /// Enforced through SpaceForMoreRepairmen in AddObject. A repairman beyond the cap is
        /// dropped rather than queued, and the same happens to city guards beyond their cap.
        /// </summary>
        const int MaxRepairmenInGame = 4;

        #region Fields

        private ContentManager _content;    
        private SpriteFont _gameFont;
        
        /// <summary>
        /// Queue filled by AddObject and drained at the start of each active game frame. Objects
        /// the cap held back are put back here, so it can hold both fresh and waiting objects.
        /// </summary>
        private List<GameObject> _objectsToAdd = new List<GameObject>();
        /// <summary>
        /// Holds only the objects held back by the cap during the current frame. It is rebuilt each
        /// active frame and read afterwards by Draw and AdvanceToNextWave.
        /// </summary>
        private List<GameObject> _objectsNotAdded = new List<GameObject>();
        /// <summary>
        /// Filled during the update passes and emptied only afterwards, because removing from a
        /// List while a foreach walks it throws an InvalidOperationException.
        /// </summary>
        private List<GameObject> _objectsToRemove = new List<GameObject>();
        /// <summary>
        /// Objects that arrows cannot kill and that are not Baddies, such as players; each live one
        /// is tested against the enemy list for collisions.
        /// </summary>
        private List<GameObject> _friendliesInGame = new List<GameObject>();
        /// <summary>
        /// Objects arrows can kill, plus every Baddie regardless of that flag.
        /// </summary>
        private List<GameObject> _enemiesInGame = new List<GameObject>();

        private Rectangle _titleSafeArea;

        private Backdrop _backdrop = new Backdrop();

        private float _pauseAlpha;

        // Graphics
        private PrimitiveBatch _primitiveBatch; //for drawing basic shapes and lines

        /// <summary>
        /// Counted when AddObject accepts the object, so queued and held-back guards or repairmen
        /// count too. Decremented in Update once the object is out of the game.
        /// </summary>
        public int NumCityGuardsInGame;
        public int NumRepairmenInGame;

        // For objects with heavily repetitive creation
        public ArrowPool ArrowPoolInstance;
        public DirtPool DirtPoolInstance;
        public ScorePool ScorePoolInstance;
        public ZombiePool ZombiePoolInstance;

        //the active viewport's respective player-related objects
        public static int numPlayers;
        /// <summary>
        /// Four slots indexed by PlayerIndex. A slot stays null until that controller joins, and
        /// the loops over it skip nulls.
        /// </summary>
        private Player[] _players;
        /// <summary>
        /// This is the caller's array, not a copy, so marking a slot connected also changes the
        /// array passed to the constructor.
        /// </summary>
        private bool[] _playerConnected;
        /// <summary>
        /// LoadContent fills all four slots: active displays for joined players and inactive ones
        /// for the rest, which AddNewPlayer replaces on a join.
        /// </summary>
        PlayerInfoDisplay[] _playerInfoDisplays;
        private string _waveTitle = string.Empty;
        private ProgressBar _progressBar;

        public Castle castle;

        /// <summary>
        /// Stays 0 until the first wave starts; Update treats 0 as "the first wave still has to be
        /// started".
        /// </summary>
        private int _currentWave;
        private WaveManager _waveManager;
        private WaveStatus _currentWaveStatus;
        /// <summary>
        /// Set by the retry handler. It forces Update into the end-of-wave block and keeps the
        /// wave-0 start from firing when wave 1 is retried.
        /// </summary>
        private bool _restartingWave;

        private TutorialManager _tutorialManager;

        #endregion


        #region Properties

        public Backdrop BackdropInstance
        {
            get { return _backdrop; }
        }

        public int CurrentWaveNumber
        {
            get 
            {
                return _currentWave;
            }
        }

        public Color DaylightLevel
        {
            get { return _backdrop.DaylightLevel; }
        }

        public bool DistantDragonsToDraw
        {
            get;
            set;
        }

        public bool NinjasOnCastle
        {
            get;
            set;
        }

        public int NumLivingPlayers
        {
            get
            {
                int numLivingPlayers = 0;

                foreach (Player player in _players)
                {
                    if (player != null && player.IsAlive)
                        numLivingPlayers++;
                }

                return numLivingPlayers;
            }
        }

        public bool SpaceForMoreCityGuards
        {
            get 
            {
                return NumCityGuardsInGame < MaxCityGuardsInGame; 
            }
        }

        public bool SpaceForMoreRepairmen
        {
            get
            {
                if (NumRepairmenInGame < MaxRepairmenInGame)
                    return true;

                // At the cap, repairmen that are dead but still listed count in
                // NumRepairmenInGame; subtracting them lets a replacement in early. Example: a
                // count of 4 with one dead repairman still listed gives 3 < 4, so the result is
                // true.
                int numDeadRepairmen = 0;

                foreach (GameObject gameObject in _friendliesInGame)
                {
                    if (gameObject is Repairman && !gameObject.IsAlive)
                        numDeadRepairmen++;
                }

                return NumRepairmenInGame - numDeadRepairmen < MaxRepairmenInGame;
            }
        }

        public bool TutorialActive
        {
            // False when no tutorial was created, so games without one never wait on it.
            get { return _tutorialManager != null && !_tutorialManager.TutorialFinished; }
        }

        #endregion


        #region Initialization

        public GameplayScreen(bool[] playerConnected)
        {
            // The player count is static and shared, so it is reset here; LoadContent and
            // AddNewPlayer add one per seated player.
            numPlayers = 0;

            // Always four slots, one per PlayerIndex, whether or not those controllers are
            // connected.
            _players = new Player[4];

            _playerConnected = playerConnected;
            _playerInfoDisplays = new PlayerInfoDisplay[4];
            
            TransitionOnTime = TimeSpan.FromSeconds(1.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        public override void LoadContent()
        {
            // The content manager is created only once, so a repeated LoadContent keeps using the
            // same one.
            if (_content == null)
            {
                _content = new ContentManager(ScreenManager.Game.Services, "Content");
            }

            _primitiveBatch = new PrimitiveBatch(ScreenManager.GraphicsDevice);
            
            // Read once here; the info displays, the progress bar and the wave title are all
            // placed from this rectangle.
            _titleSafeArea = ScreenManager.GraphicsDevice.Viewport.TitleSafeArea;

            _gameFont = _content.Load<SpriteFont>(@"Fonts\Gamefont");
            
            Jukebox.LoadAllSongs(_content);

            // Each type's static content is loaded before the castle, pools and players are
            // constructed further down.
            Arrow.LoadContent();
            ArrowCharged.LoadContent(_content);
            ArrowIce.LoadContent(_content);
            ArrowTar.LoadContent(_content);
            PatellaSmasher.LoadContent(_content);
            ArrowStandard.LoadContent(_content);
            Backdrop.LoadContent(_content);
            Brute.LoadContent(_content);
            Bush.LoadContent(_content);
            Castle.LoadContent(_content);
            CityGuard.LoadContent(_content);
            Dirt.LoadContent(_content);
            DragonStandard.LoadContent(_content);
            ExpandQuiverListing.LoadContent(_content);
            FasterReloadListing.LoadContent(_content);
            FireballStandard.LoadContent(_content);
            GameCharacter.LoadContent(_content);
			GraphicsCharacter.LoadContent(_content);
            Grunt.LoadContent(_content);
            IceArrowListing.LoadContent(_content);
            Ninja.LoadContent(_content);
            PatellaSmasherListing.LoadContent(_content);
            Player.LoadContent(_content);
            PlayerInfoDisplay.LoadContent(ScreenManager.GraphicsDevice, _content);
            PowerPotionListing.LoadContent(_content);
            ProgressBar.LoadContent(ScreenManager.GraphicsDevice, _content);
            RecruitGuardListing.LoadContent(_content);
            RepairCastleListing.LoadContent(_content);
            Repairman.LoadContent(_content);
            ResurrectPlayerListing.LoadContent(_content);
            ScoreSprite.LoadContent(_content);
            ShadowDragon.LoadContent(_content);
            ShadowFire.LoadContent(_content);
            StoreInventoryListing.LoadContent(_content);
            StoreInventoryScroll.LoadContent(ScreenManager.GraphicsDevice, _content);
            Glutton.LoadContent(_content);
            Tar.LoadContent(_content);
            TarArrowListing.LoadContent(_content);
            TargetDummy.LoadContent(_content);
            Villager.LoadContent(_content);
            Zombie.LoadContent(_content);
            ZombieBrute.LoadContent(_content);

            // ControllingPlayer must be set, because reading Value on an empty nullable throws.
            PlayerIndex pi = ControllingPlayer.Value;
            int piAsInt = (int)pi;

            // The castle is built first because each Player is constructed with it.
            castle = new Castle(this);

            ArrowPoolInstance = new ArrowPool(this);
            DirtPoolInstance = new DirtPool();
            ScorePoolInstance = new ScorePool();
            ZombiePoolInstance = new ZombiePool(this);
            
            this._playerConnected[piAsInt] = true; //only used if we're caling LoadContent from MainMenuScreen

            // Seats each connected controller: it counts the player, gives it an active display
            // that shares the _players array, creates the player and queues it through AddObject.
            // Players therefore enter the lists only on the first active Update.
            for (int i = 0; i < 4; i++)
            {
                if (this._playerConnected[i])
                {
                    numPlayers++;

                    this._playerInfoDisplays[i] = new PlayerInfoDisplay(_players, (PlayerIndex)i, true, _titleSafeArea, _backdrop.SkyTextColor);
                    this._players[i] = new Player(this, (PlayerIndex)i, this._playerInfoDisplays[i], castle);

                    AddObject(this._players[i]);
                }
            }

            // Empty slots get inactive displays, so Update and Draw can walk all four displays
            // without null checks.
            for (int i = 0; i < 4; i++)
            {
                if (_playerInfoDisplays[i] == null)
                {
                    this._playerInfoDisplays[i] = new PlayerInfoDisplay(_players, (PlayerIndex)i, false, _titleSafeArea, _backdrop.SkyTextColor);
                }
            }

            _progressBar = new ProgressBar(_titleSafeArea);

            if (GameOptions.TutorialMode)
            {
                this._tutorialManager = new TutorialManager(this);
                this._tutorialManager.LoadContent(_content);

                if (GameOptions.MusicEnabled)
                {
                    Jukebox.PlaySong(Jukebox.tutorialSong);
                }

                // The tutorial runs against a wave 1 manager while _currentWave stays 0. Update
                // starts the real first wave, with a new manager, only after the tutorial
                // finishes.
                this._waveManager = new WaveManager(this, 1);
            }

            // Keeps the time spent loading from being counted as elapsed game time on the next
            // frame.
            ScreenManager.Game.ResetElapsedTime();
        }

        public override void UnloadContent()
        {
            _content.Unload();
        }

        #endregion


        #region Update and Draw

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, false);

            // Moves toward the pause overlay by 1/32 per update while covered and back out while
            // uncovered, so a full fade takes 32 updates; Draw reads this value.
            if (coveredByOtherScreen)
                _pauseAlpha = Math.Min(_pauseAlpha + 1f / 32, 1);
            else
                _pauseAlpha = Math.Max(_pauseAlpha - 1f / 32, 0);

            
            // The backdrop keeps animating even when the screen is not active.
            _backdrop.Update(gameTime);

            if (IsActive)
            {   
                if (GameOptions.TutorialMode)
                {
                    // _tutorialManager exists only when TutorialMode was on during LoadContent.
                    _tutorialManager.Update(gameTime);
                }

                // Starts the first wave once, after any tutorial. The retry flag stops this from
                // firing when retrying wave 1 drops the counter back to 0.
                if (_currentWave == 0 && !_restartingWave && !TutorialActive)
                {
                    AdvanceToNextWave();
                }
                
                // A wave ends only when the spawner is done and no Baddie or Villager is live,
                // queued or held back by the cap. A retry forces entry regardless.
                if ((_waveManager.WaveComplete && CountEnemyObjects(typeof(Baddie)) == 0 && CountEnemyObjects(typeof(Villager)) == 0 && CountObjectsNotAdded(typeof(Baddie)) == 0 && CountObjectsNotAdded(typeof(Villager)) == 0) || _restartingWave)
                {
                    ShakeAllPlayerControllers(0.0f);

                    // Each case does one step and returns, except StoreComplete, which starts the
                    // next wave and lets the frame continue. Example: after wave 5 ends, one frame
                    // shows Wave Complete, a later one opens the store, and the next starts wave
                    // 6.
                    switch (_currentWaveStatus)
                    {
                        case WaveStatus.InProgress:
                            MessageBoxScreen waveCompleteScreen = new MessageBoxScreen("Wave Complete!", true);
                            ScreenManager.AddScreen(waveCompleteScreen);

                            _currentWaveStatus = WaveStatus.WaveComplete;

                            // Every joined player is credited, alive or not.
                            foreach (Player player in _players)
                            {
                                if (player != null)
                                {
                                    player.TotalWavesDefeated++;
                                }
                            }
                            // Returning skips the rest of this frame's simulation while the
                            // message box goes up.
                            return;

                        // A retry also enters here, so a retried wave is preceded by the store as
                        // well.
                        case WaveStatus.WaveComplete:
                            // Wave 30 is the last one: instead of the store, the screen stack is
                            // replaced with the victory sequence.
                            if (30 == _currentWave)
                            {
                                LoadingScreen.Load(ScreenManager, false, null, new GameScreen[] { new BackgroundScreen(), new MainMenuScreen(), new CreditsScreen(), new VictoryScreen(_players) });
                            }
                            else
                            {
                                StoreScreen storeScreen = new StoreScreen(this, this._players, _waveManager.NextWaveInfoBoxText);
                                ScreenManager.AddScreen(storeScreen);

                                _currentWaveStatus = WaveStatus.StoreComplete;
                            }
                            return;

                        case WaveStatus.StoreComplete:
                            AdvanceToNextWave();
                            break;
                    }
                }


                //game is over when no player is still in the game
                bool isGameOver = true;
                // The game is over only when every joined player is out of the game; with no
                // joined players at all it also counts as over.
                foreach (Player player in _players)
                {
                    if (player != null && player.IsOutOfGame == false)
                        isGameOver = false;
                }
                
                if (isGameOver)
                {
                    // On a game-over frame the dialog is requested and the rest of the simulation
                    // is skipped.
                    ShowGameOverDialog();
                }
                else
                {
                    castle.Update(gameTime);

                    //only start adding enemies if we haven't hit the threshold of objects and if we're not currently in the tutorial
                    if (!TutorialActive && MaxObjectsInGame > this._friendliesInGame.Count + this._enemiesInGame.Count)
                    {
                        _waveManager.Update(gameTime);
                    }

                    // The bar follows the wave manager's completion percentage even while spawning
                    // is paused by the cap.
                    _progressBar.Update(gameTime, _waveManager.PercentageOfWaveComplete);

                    // Cleared first, so it holds only what this frame holds back.
                    _objectsNotAdded.Clear();
                    
                    // The cap check runs against counts that grow as objects are added in this
                    // loop. Example: with 98 objects in the lists and five queued non-vital
                    // objects, two are added and three are held; a queued arrow would still be
                    // added.
                    foreach (GameObject gameObject in _objectsToAdd)
                    {
                        //only actually add the GameObject to the game if 1) the GameObject is vital (in which case we always add it) or 2) we haven't hit the threshold yet
                        if (gameObject is Arrow || gameObject is PatellaSmasher || gameObject is Fireball || gameObject is Bush || MaxObjectsInGame > this._friendliesInGame.Count + this._enemiesInGame.Count)
                        {
                            // Anything arrows can kill, and any Baddie, goes to the enemy list;
                            // everything else is friendly.
                            if (gameObject.CanBeKilledByArrows || gameObject is Baddie)
                                _enemiesInGame.Add(gameObject);
                            else
                                _friendliesInGame.Add(gameObject);

                            // AddedToGame is called only after the object is in a list.
                            gameObject.AddedToGame();
                        }
                        else
                        {
                            _objectsNotAdded.Add(gameObject);
                        }
                    }
                    
                    // Held objects go back into the queue for the next frame. They stay in
                    // _objectsNotAdded until then, for Draw and AdvanceToNextWave.
                    _objectsToAdd.Clear();

                    foreach (GameObject gameObject in _objectsNotAdded)
                    {
                        _objectsToAdd.Add(gameObject);
                    }

                    #region Friendlies handling

                    // Friendlies update and test themselves against enemies first; enemies are
                    // updated only after all friendlies.
                    foreach (GameObject gameObject in _friendliesInGame)
                    {
                        gameObject.Update(gameTime);
                        
                        //Check collision with enemies if object is alive
                        if (gameObject.IsAlive)
                        {
                            foreach (GameObject enemyGameObject in _enemiesInGame)
                            {
                                // Most friendlies only collide with enemies that arrows can kill;
                                // Tar is checked against every living enemy.
                                if (enemyGameObject.IsAlive && ((enemyGameObject.CanBeKilledByArrows) || gameObject is Tar))
                                {
                                    if (gameObject.CollisionRectangle.Intersects(enemyGameObject.CollisionRectangle))
                                    {
                                        gameObject.CollisionCheck(enemyGameObject);
                                    }
                                }
                            }
                        }
                        
                        // Players are never pruned, so they keep their slot and can be resurrected
                        // by a retry. The guard and repairman counters drop here to free cap
                        // space.
                        if (gameObject.IsOutOfGame && !(gameObject is Player))
                        {
                            if (gameObject is CityGuard)
                                NumCityGuardsInGame--;
                            else if (gameObject is Repairman)
                                NumRepairmenInGame--;

                            _objectsToRemove.Add(gameObject);
                        }
                    }

                    #endregion

                    #region Enemies handling

                    foreach (GameObject gameObject in this._enemiesInGame)
                    {
                        gameObject.Update(gameTime);
                        
                        //Check collision with friendlies if object is alive
                        if (gameObject.IsAlive)
                        {
                            // Each overlapping pair can get two CollisionCheck calls per frame,
                            // one from each side, and each call decides its own side's effect.
                            foreach (GameObject friendlyGameObject in _friendliesInGame)
                            {
                                if (friendlyGameObject.IsAlive)
                                {
                                    if (gameObject.CollisionRectangle.Intersects(friendlyGameObject.CollisionRectangle))
                                    {
                                        gameObject.CollisionCheck(friendlyGameObject);
                                    }
                                }
                            }
                        }

                        if (gameObject.IsOutOfGame)
                            _objectsToRemove.Add(gameObject);
                    }

                    #endregion
                    
                    // Damage is processed only after every update and collision check of the
                    // frame.
                    foreach (GameObject gameObject in _friendliesInGame)
                    {
                        gameObject.ProcessDamage();
                    }

                    foreach (GameObject gameObject in _enemiesInGame)
                    {
                        gameObject.ProcessDamage();
                    }

                    // Removal happens here, after every list walk has ended. An object not found
                    // among the friendlies is removed from the enemies.
                    foreach (GameObject gameObject in _objectsToRemove)
                    {
                        if (_friendliesInGame.Contains(gameObject))
                            _friendliesInGame.Remove(gameObject);
                        else
                            _enemiesInGame.Remove(gameObject);
                    }
                    
                    _objectsToRemove.Clear();

                    foreach (PlayerInfoDisplay playerInfoDisplay in _playerInfoDisplays)
                    {
                        // Displays update every game frame, including the inactive ones for empty
                        // slots.
                        playerInfoDisplay.Update(gameTime, ScreenManager.GraphicsDevice);
                    }

                    ScorePoolInstance.Update(gameTime);
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // Everything is drawn in one sprite batch, so the call order sets the layering:
            // backdrop, distant dragons, players, roof ninjas, castle, living objects, dirt,
            // rubble, dead objects and arrows, then the HUD.
            ScreenManager.GraphicsDevice.Clear(ClearOptions.Target, Color.CornflowerBlue, 0, 0);

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            spriteBatch.Begin();

            _backdrop.Draw(spriteBatch);

            if (TutorialActive)
            {
                _tutorialManager.Draw(spriteBatch, _gameFont);
            }

            // Approaching dragons are drawn before the players and the castle, so they appear
            // behind them.
            if (DistantDragonsToDraw)
            {
                int numApproachingDragonsStillToDraw = 0;
                foreach (GameObject gameObject in _enemiesInGame)
                {
                    if (gameObject is Dragon && ((Dragon)gameObject).IsApproachingCastle)
                    {
                        gameObject.Draw(spriteBatch);
                        numApproachingDragonsStillToDraw++;
                    }
                }

                // The flag is cleared only when no approaching dragon is in play, queued or held
                // back, so a dragon still waiting to enter keeps the behind-the-castle layering.
                if (numApproachingDragonsStillToDraw == 0)
                {
                    foreach (GameObject gameObject in _objectsToAdd)
                    {
                        if (gameObject is Dragon && ((Dragon)gameObject).IsApproachingCastle)
                            numApproachingDragonsStillToDraw++;
                    }

                    foreach (GameObject gameObject in _objectsNotAdded)
                    {
                        if (gameObject is Dragon && ((Dragon)gameObject).IsApproachingCastle)
                            numApproachingDragonsStillToDraw++;
                    }

                    if (numApproachingDragonsStillToDraw == 0)
                        DistantDragonsToDraw = false;
                }
            }

            //draw alive players at appropriate hardpoints throughout the castle
            for (int hardpoint = 3; hardpoint >= 0; hardpoint--)
            {
                // Hardpoints are drawn from 3 down to 0, from the top of the tower downward; the
                // castle maps each hardpoint to an index into _players.
                int currentPlayerId = castle.GetPlayerIdAtHardpoint(hardpoint);

                if (_players[currentPlayerId] != null && _players[currentPlayerId].IsAlive)
                    _players[currentPlayerId].Draw(spriteBatch); //draw players from top of castle tower on down
            }
            

            // Roof ninjas sit between the players and the castle in draw order. The flag clears
            // once none is alive on the roof.
            if (NinjasOnCastle)
            {
                int numNinjasOnCastleStillToDraw = 0;
                
                foreach (GameObject gameObject in _enemiesInGame)
                {
                    if (gameObject is Ninja && gameObject.IsAlive && ((Ninja)gameObject).IsOnRoof)
                    {
                        gameObject.Draw(spriteBatch);
                        numNinjasOnCastleStillToDraw++;
                    }
                }

                if (numNinjasOnCastleStillToDraw == 0)
                    NinjasOnCastle = false;
            }

            castle.Draw(spriteBatch);

            foreach (GameObject gameObject in _enemiesInGame)
            {
                // Roof ninjas and approaching dragons are skipped only while their flags are set,
                // since those were already drawn behind the castle.
                if (gameObject.IsAlive && (!NinjasOnCastle || !(gameObject is Ninja) || !((Ninja)gameObject).IsOnRoof) && (!DistantDragonsToDraw || !(gameObject is Dragon) || !((Dragon)gameObject).IsApproachingCastle))
                    gameObject.Draw(spriteBatch);
            }
            foreach (GameObject gameObject in _friendliesInGame)
            {
                // Players were already drawn at their hardpoints, and arrows are drawn later, on
                // top.
                if (gameObject.IsAlive && !(gameObject is Player) && !(gameObject is Arrow))
                    gameObject.Draw(spriteBatch);
            }

            DirtPoolInstance.Draw(spriteBatch);

            castle.DrawRubble(spriteBatch);

            // Dead objects and arrows come after the rubble so they are not covered by it.
            foreach (GameObject gameObject in _enemiesInGame)
            {
                if (!gameObject.IsAlive)
                    gameObject.Draw(spriteBatch);
            }
            foreach (GameObject gameObject in _friendliesInGame)
            {
                if(!gameObject.IsAlive || gameObject is Arrow)
                    gameObject.Draw(spriteBatch);
            }

            ScorePoolInstance.Draw(spriteBatch);

            foreach (PlayerInfoDisplay playerInfoDisplay in _playerInfoDisplays)
            {
                playerInfoDisplay.Draw(spriteBatch, _gameFont);
            }

            _progressBar.Draw(spriteBatch);

            // The wave title sits 500 pixels left of the safe area's centre and 30 below its top,
            // in the sky text color.
            spriteBatch.DrawString(_gameFont, _waveTitle, new Vector2(_titleSafeArea.Center.X - 500, _titleSafeArea.Top + 30), _backdrop.SkyTextColor);

            spriteBatch.End();


            // If the game is transitioning on or off, fade it out to black.
            if (TransitionPosition > 0 || _pauseAlpha > 0)
            {
                // Pausing darkens the screen at most halfway. With 1 - TransitionAlpha at 0, a
                // _pauseAlpha of 1 gives a Lerp factor of 0.5 and so an alpha of 0.5.
                float alpha = MathHelper.Lerp(1f - TransitionAlpha, 1f, _pauseAlpha / 2);

                ScreenManager.FadeBackBufferToBlack(alpha);
            }
        }

        #endregion


        #region Methods

        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("Gameplay screen was given null input");

            // Every slot is handled each frame. Joined players get their input and a disconnect
            // check; empty slots watch for A or Start so a player can join mid-game.
            for (PlayerIndex index = PlayerIndex.One; index <= PlayerIndex.Four; index++)
            {
                int indexAsInt = (int)index;
                
                if (_players[indexAsInt] != null)
                {                   
                    _players[indexAsInt].HandleInput(input);

                    //check for disconnected controllers
                    if (input.CurrentGamePadStates[indexAsInt].IsConnected == false && input.GamePadWasConnected[indexAsInt])
                    {
                        // A disconnect is reported on the frame the pad goes from connected to
                        // not, and the message box is tied to that player's index.
                        ShakeAllPlayerControllers(0.0f);

                        string message = _players[indexAsInt].PlayerName + " disconnected their controller\n";

                        ScreenManager.AddScreen(new MessageBoxScreen(message, false, "Ok, it's reconnected"), index);
                    }
                }
                else if (input.IsNewButtonPress(Buttons.A, index) || input.IsNewButtonPress(Buttons.Start, index)) //check for player join 
                {
                    AddNewPlayer(index);
                }
            }

            int playerIndex = (int)ControllingPlayer.Value;

            GamePadState gamePadState = input.CurrentGamePadStates[playerIndex];
            KeyboardState keyboardState = input.CurrentKeyboardStates[playerIndex];

            if (input.IsPauseGame(null))
            {
                ShakeAllPlayerControllers(0.0f);

                ScreenManager.AddScreen(new PauseMenuScreen(), null);
            }
        }

        /// <summary>
        /// Seats a player mid-game and replaces that slot's inactive display. The slot must be
        /// empty; HandleInput only calls this for null slots.
        /// </summary>
        public Player AddNewPlayer(PlayerIndex pi)
        {
            int piAsInt = (int)pi;

            _playerConnected[piAsInt] = true;

            _playerInfoDisplays[piAsInt] = new PlayerInfoDisplay(_players, pi, true, _titleSafeArea, _backdrop.SkyTextColor);
            _players[piAsInt] = new Player(this, pi, _playerInfoDisplays[piAsInt], castle);
            // The player is queued, so it joins the lists on the next active Update.
            AddObject(_players[piAsInt]);
            numPlayers++;

            return _players[piAsInt];
        }

        public void AddObject(GameObject newObject)
        {
            // City guards and repairmen over their caps are dropped silently. Accepted ones are
            // counted at once, before they reach the game lists.
            if (newObject is CityGuard)
            {
                if (SpaceForMoreCityGuards)
                    NumCityGuardsInGame++;
                else
                    return;
            }

            if (newObject is Repairman)
            {
                if (SpaceForMoreRepairmen)
                    NumRepairmenInGame++;
                else
                    return;
            }

            // The dragon sound plays at queueing time whenever at least one repairman is counted,
            // queued ones included.
            if (newObject is Dragon && 0 < NumRepairmenInGame)
            {
                Repairman.PlayDragonSound();
            }

            _objectsToAdd.Add(newObject);
        }

        public int CountEnemyObjects(Type typeOfObjectsToCount)
        {
            int objectCounter = 0;

            foreach (GameObject gameObject in _enemiesInGame)
            {
                // IsAssignableFrom counts subclasses too, so typeof(Baddie) counts every kind of
                // Baddie.
                if (typeOfObjectsToCount.IsAssignableFrom(gameObject.GetType()))
                    objectCounter++;
            }

            return objectCounter;
        }

        public int CountObjectsNotAdded(Type typeOfObjectsToCount)
        {
            int objectCounter = 0;

            // Objects held back by the cap are back in _objectsToAdd, beside those queued since
            // the last frame's add loop.
            foreach (GameObject gameObject in _objectsToAdd)
            {
                if (typeOfObjectsToCount.IsAssignableFrom(gameObject.GetType()))
                    objectCounter++;
            }

            return objectCounter;
        }

        public Player GetRandomLivingPlayer()
        {
            List<Player> livingPlayers = new List<Player>();

            foreach (Player player in _players)
            {
                if (player != null && player.IsAlive)
                    livingPlayers.Add(player);
            }

            // Returns null when no player is alive, so callers must handle that case.
            if (livingPlayers.Count == 0)
                return null;

            return livingPlayers[ArrowInTheKneeGame.random.Next(livingPlayers.Count)]; //return a random living player
        }

        /// <summary>
        /// Every joined player gets the adjustment, dead or alive, and it is added both to Points
        /// and to TotalMoneyEarned.
        /// </summary>
        public void GiveScoreToAllPlayers(int scoreAdjustment)
        {
            foreach (Player player in _players)
            {
                if (player != null)
                {
                    player.Points += scoreAdjustment;

                    player.ShowDeathScore(player.PlayerColor, scoreAdjustment, false);

                    player.TotalMoneyEarned += scoreAdjustment;
                }
            }
        }

        /// <summary>
        /// Only living players are vibrated. The screen calls this with zero strength before each
        /// overlay it opens.
        /// </summary>
        public void ShakeAllPlayerControllers(float strength)
        {
            foreach (Player player in _players)
            {
                if (player != null && player.IsAlive)
                    player.VibrateController(strength);
            }
        }

        private void AdvanceToNextWave()
        {
            // The wave title and the wave manager follow the new number; the manager also supplies
            // the song and the time of day.
            _currentWave++;
            _waveTitle = "Wave " + _currentWave;

            _waveManager = new WaveManager(this, _currentWave);

            if (GameOptions.MusicEnabled)
            {
                Jukebox.PlaySong(_waveManager.WaveSong);
            }

            _backdrop.CurrentTimeOfDay = _waveManager.CurrentTimeOfDay;

            foreach (PlayerInfoDisplay playerInfoDisplay in _playerInfoDisplays) //must be done after _backdrop.CurrentTimeOfDay has been set
            {
                playerInfoDisplay.TextColor = _backdrop.SkyTextColor;
            }

            MessageBoxScreen waveScreen = new MessageBoxScreen("Wave " + _currentWave, true);
            ScreenManager.AddScreen(waveScreen);

            _currentWaveStatus = WaveStatus.InProgress;
            _restartingWave = false;

            // With one player the castle uses fixed single-player hardpoints; otherwise the
            // hardpoints are shuffled each wave.
            if (numPlayers > 1)
                this.castle.ShuffleHardpoints();
            else
                this.castle.SetSinglePlayerHardpoints();

            // Clears what is left from the last wave: dirt and score sprites, plus RemoveFromGame
            // on projectiles and tar among the friendlies, on every enemy, and on held-back
            // objects other than players and guards.
            DirtPoolInstance.ClearDirt();
            ScorePoolInstance.ClearScores();

            foreach (GameObject gameObject in _friendliesInGame) 
            {
                if (gameObject is Arrow || gameObject is PatellaSmasher || gameObject is Tar)
                    gameObject.RemoveFromGame();
            }

            foreach (GameObject gameObject in _enemiesInGame)
            {
                gameObject.RemoveFromGame();
            }

            foreach (GameObject gameObject in _objectsNotAdded) // remove all pending objects from previous wave except players and guards
            {
                if (!(gameObject is Player) && !(gameObject is CityGuard))
                    gameObject.RemoveFromGame();
            }

            _progressBar.Reset();

            // Each player starts the wave fully reloaded.
            foreach (Player player in _players)
            {
                if (player != null)
                    player.InstantReload();
            }

            // In trial mode, every wave from 7 on opens the buy screen and removes all city
            // guards, both in play and queued.
            if (7 <= _currentWave && ArrowInTheKneeGame.IsTrialMode)
            {
                ShakeAllPlayerControllers(0.0f);

                string message = "You're out arrows! What terrible timing - right as a horde of \n" + 
                                 "zombies is about to attack your castle. They look really easy\n" +
                                 "to kill, too.\n";

                BuyGameScreen gameOverScreen = new BuyGameScreen(message, "Buy some more arrows and continue your quest for survival", "Watch your precious castle get savaged by the undead");
                ScreenManager.AddScreen(gameOverScreen);

                foreach (GameObject gameObject in _friendliesInGame) 
                {
                    if (gameObject is CityGuard)
                        gameObject.RemoveFromGame();
                }

                foreach (GameObject gameObject in _objectsToAdd)
                {
                    if (gameObject is CityGuard)
                        gameObject.RemoveFromGame();
                }
            }
        }

        private void ShowGameOverDialog()
        {
            MessageBoxScreen gameOverScreen = new MessageBoxScreen("             Game Over!           \n", true, "Retry wave", "Give up, it's too hard");
            // Accepting retries the wave; cancelling goes back to the main menu.
            gameOverScreen.Accepted += GameOverDialogReplay;
            gameOverScreen.Cancelled += GameOverDialogDismissed;

            ShakeAllPlayerControllers(0.0f);

            ScreenManager.AddScreen(gameOverScreen);
        }

        /// <summary>
        /// Replays the same wave by stepping back one and going through the end-of-wave stages
        /// again. Example: dying in wave 5 sets the counter to 4 and the status to WaveComplete.
        /// The next active Update, forced by _restartingWave, opens the store, and the one after
        /// that starts wave 5 again and clears the flag.
        /// </summary>
        void GameOverDialogReplay(object sender, PlayerIndexEventArgs e)
        {
            foreach (Player player in _players)
            {
                if (player != null)
                    player.Resurrect();
            }

            _currentWave--;
            _waveManager = new WaveManager(this, _currentWave);
            _currentWaveStatus = WaveStatus.WaveComplete;
            _restartingWave = true;
        }

        void GameOverDialogDismissed(object sender, PlayerIndexEventArgs e)
        {
            // Returns to the main menu behind a loading screen, ending this session.
            LoadingScreen.Load(ScreenManager, false, null, new BackgroundScreen(), new MainMenuScreen());
        }	
        #endregion
    } //end class
} //end namespace
