/*
 * Models one archer who stands on a castle hardpoint chosen by player index. The static
 * LoadContent must run before any Player is built, because it fills the sprite-name tables,
 * collision data and sounds that the constructor uses. HandleInput reads this player's keyboard
 * and gamepad to aim, knock and release arrows, reload, and use or cycle inventory items. Update
 * advances the reload, charge, potion and vibration timers and places the layered sprites. Draw
 * renders them as glow, pants, torso and quiver. The CurrentPlayerState setter swaps the torso
 * sprite, and the Ammo setter keeps the quiver sprite and info display in step, switching to
 * reloading when ammo reaches zero.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using ArrowInTheKnee.GameObjects;
using ArrowInTheKnee.Graphics;


namespace ArrowInTheKnee
{
    class Player : GameObject
    {
        /// <summary>
        /// Scales the thumbstick vector, where each axis is at most 1 in size, into arrow velocity.
        /// Full tilt right gives (19, 0). Y is negated where this is used because stick-up is
        /// positive while screen Y grows downward.
        /// </summary>
        private const float MaxArrowPower = 19f;
        /// <summary>
        /// Shifts the torso left when it is mirrored. Together with the origin change in Update,
        /// this keeps the flipped torso lined up with the unflipped pants.
        /// </summary>
        private const float TorsoFlippedOffset = -35f;

        /// <summary>
        /// If fire is held longer than this while not reloading, Update moves the state from
        /// Knocked to PowerKnocked, and the release then fires an ArrowCharged.
        /// </summary>
        private TimeSpan _chargedShotTime = TimeSpan.FromMilliseconds(500);
        private TimeSpan _timeOnPowerPotion = TimeSpan.Zero;
        private TimeSpan _powerPotionDuration = TimeSpan.FromSeconds(10);
        private TimeSpan _vibratingTime = TimeSpan.Zero;
        /// <summary>
        /// Length of a rumble started by VibrateController before Update turns the motors off.
        /// </summary>
        private TimeSpan ControllerVibrateTime = TimeSpan.FromMilliseconds(200);
        private Vector2 ReloadingBubbleOffset = new Vector2(-90, -140);

        /// <summary>
        /// These per-player tables are indexed by (int)PlayerIndex, 0 to 3, and filled by
        /// LoadContent, one entry per player colour.
        /// </summary>
        private static string[] _powerShotSpriteName = new string[4];
        private static string[] _reloadingSpriteName = new string[4];
        private static string[] _shootSpriteName     = new string[4];
        private static string[] _slackSpriteName     = new string[4];
        private static string[] _quiverSpriteName    = new string[4];
        private static string   _pantsSpriteName;
        private static string   _emptyQuiverSpriteName;
        private static string   _powerGlowSpriteName;
        private static string   _powerGlowPantsSpriteName;
        private static string   _reloadingBubbleSpriteName;

        public readonly PlayerIndex playerIndex;
        public readonly Castle castleStandingOn;

        private PlayerState _currentPlayerState;
        /// <summary>
        /// Wall-clock time from DateTime.Now, not game time. Until the first reload it keeps its
        /// default minimum value, so the reload-time checks against it pass.
        /// </summary>
        private DateTime _reloadStart;
        private bool _arrowKnocked = false;
        /// <summary>
        /// Game time that fire has been held, reset on each new press and by InstantReload.
        /// </summary>
        private TimeSpan _arrowKnockedTime;
        private bool _onPowerPotion = false;
        /// <summary>
        /// Derived by the PlayerColor setter and used only to tint the power potion glow.
        /// </summary>
        private Color _playerGlowColor;
        /// <summary>
        /// Non-null only while a smasher is held out. It is created on item press and cleared when
        /// it fires, when the item selection changes, or when the player is killed.
        /// </summary>
        private PatellaSmasher _patellaSmasher;
        private bool _controllerVibrating = false;
        private PlayerInfoDisplay _playerInfoDisplay;

        /// <summary>
        /// Written only through Ammo, so that the quiver sprite, info display and reload state stay
        /// in step.
        /// </summary>
        private int _ammo;

        private Keys _shootArrowKey;

        private Color _playerColor;


        // non-static for individual player animations
        private Sprite _objectSprite;
        private Sprite _pantsSprite;
        private Sprite _quiverSprite;

        /// <summary>
        /// A single mask built from player one's shoot bitmap, shared by every sprite of every
        /// player.
        /// </summary>
        private static CollisionData _collisionData;
        private Sprite _powerGlowSprite;
        private Sprite _powerGlowPantsSprite;
        private Sprite _reloadingBubbleSprite;

        private static SoundEffectInstance _deathSound;
        private static SoundEffectInstance _potionDrinkSound;


        public ItemType CurrentItem
        {
            get { return Inventory.CurrentItemType; }
            set { Inventory.CurrentItemType = value; }
        }

        private PlayerState CurrentPlayerState
        {
            get { return _currentPlayerState; }
            set
            {
                // The torso sprite is renamed only on an actual change of state, so setting the
                // same state again does nothing visible.
                if (_currentPlayerState != value)
                {
                    if (PlayerState.Ready == value)
                        _objectSprite.ChangeSpriteName(_slackSpriteName[(int)playerIndex]);
                    else if (PlayerState.Knocked == value)
                        _objectSprite.ChangeSpriteName(_shootSpriteName[(int)playerIndex]);
                    else if (PlayerState.PowerKnocked == value)
                        _objectSprite.ChangeSpriteName(_powerShotSpriteName[(int)playerIndex]);
                    else if (PlayerState.Reloading == value)
                        _objectSprite.ChangeSpriteName(_reloadingSpriteName[(int)playerIndex]);
                }
                
                _currentPlayerState = value;
            }
        }

        public int Ammo
        {
            get
            {
                return _ammo;
            }
            private set
            {
                _ammo = value;
                _playerInfoDisplay.UpdateAmmoString(_ammo);

                if (0 == _ammo)
                    _quiverSprite.ChangeSpriteName(_emptyQuiverSpriteName);
                else
                    _quiverSprite.ChangeSpriteName(_quiverSpriteName[(int)playerIndex]);

                // The guard stops the reload clock from restarting while already reloading. Update
                // refills ammo before returning to Ready, so finishing a reload never re-enters
                // this branch.
                if (0 == _ammo && PlayerState.Reloading != CurrentPlayerState)
                {
                    CurrentPlayerState = PlayerState.Reloading;
                    _reloadStart = DateTime.Now;
                }
            }
        }

        private Vector2 FiringOffset
        {
            // Rotates the hand offset by the aim angle, mirrored to the left side when flipped,
            // then adds a fixed offset from Position. At rotation 0, unflipped, this gives (15 +
            // 22, -65 - 23) = (37, -88).
            get
            {
                Vector3 offset;
                if (ObjectCharacter.FlipSprite)
                    offset = Vector3.Transform(new Vector3(-24f, -23f, 0f), Matrix.CreateRotationZ(Rotation));
                else
                    offset = Vector3.Transform(new Vector3(22f, -23f, 0f), Matrix.CreateRotationZ(Rotation));
                return new Vector2(15f, -65f) + new Vector2(offset.X, offset.Y);
            }
        }

        public GameplayScreen Game { get { return _game; } }
        public PlayerInventory Inventory { get; private set; }
        public Color PlayerColor 
        {
            get { return _playerColor; }
            private set 
            { 
                // Any zero channel is raised to 127. Blue (0,0,255) glows as (127,127,255) and Red
                // (255,0,0) as (255,127,127).
                _playerColor = value;
                _playerGlowColor = value;
                if (_playerGlowColor.R == 0)
                    _playerGlowColor.R = 127;
                if (_playerGlowColor.G == 0)
                    _playerGlowColor.G = 127;
                if (_playerGlowColor.B == 0)
                    _playerGlowColor.B = 127;
            }
        }
        public string PlayerName { get; private set; }
        public PlayerIndex Index { get { return playerIndex; } }
        

        /// <summary>
        /// Delegates to Inventory.Points. Do not allow this to go below 0.
        /// </summary>
        public int Points 
        { 
            get
            {
                return Inventory.Points;
            }
            set
            {
                // Writes first and then clamps, so adding -50 to 30 points leaves 0.
                Inventory.Points = value;
                if (Inventory.Points < 0)
                    Inventory.Points = 0;
            }
        }

        /// <summary>
        /// Computed from other stats.
        /// </summary>
        public string Grade 
        {
            get
            {
                // Lower scores are better, and integer division counts every three villagers as
                // one point. For example, 2 deaths, 6 villagers and 25 waves give 2 + 2 + 5 = 9.
                // With no penalty from the thresholds below, 9 falls in the under-10 band, "B+".
                int score = TotalDeaths + TotalVillagersKilled / 3 + (30 - TotalWavesDefeated);

                if (TotalMoneyEarned < 200)
                    score += 15;
                if (TotalBaddiesKilled < 20)
                    score += 10;
                if (TotalGruntsShotInKnee < 10)
                    score += 5;

                if (0 == score)
                    return "A++";
                else if (score < 3)
                    return "A+";
                else if (score < 5)
                    return "A";
                else if (score < 10)
                    return "B+";
                else if (score < 15)
                    return "B";
                else if (score < 22)
                    return "C+";
                else if (score < 30)
                    return "C";
                else if (score < 40)
                    return "D+";
                else
                    return "D";
            }
        }
        public int TotalDeaths { get; set; }
        public int TotalMoneyEarned { get; set; }
        public int TotalBaddiesKilled { get; set; }
        public int TotalVillagersKilled { get; set; }
        public int TotalGruntsShotInKnee { get; set; }
        public int TotalWavesDefeated { get; set; }

        protected override GraphicsCharacter ObjectCharacter 
        { 
            get { return _objectSprite; } 
        }


        /// <summary>
        /// Must run once before any Player is built, since the constructor reads these names and
        /// the collision data.
        /// </summary>
        public static void LoadContent(ContentManager content)
        {
            _pantsSpriteName = "PPants";

            _powerShotSpriteName[0] = "PBPShot";
            _powerShotSpriteName[1] = "PRPShot";
            _powerShotSpriteName[2] = "PGPShot";
            _powerShotSpriteName[3] = "PYPShot";

            _reloadingSpriteName[0] = "PBRld";
            _reloadingSpriteName[1] = "PRRld";
            _reloadingSpriteName[2] = "PGRld";
            _reloadingSpriteName[3] = "PYRld";

            _shootSpriteName[0] = "PBShoot";
            _shootSpriteName[1] = "PRShoot";
            _shootSpriteName[2] = "PGShoot";
            _shootSpriteName[3] = "PYShoot";

            _slackSpriteName[0] = "PBSlack";
            _slackSpriteName[1] = "PRSlack";
            _slackSpriteName[2] = "PGSlack";
            _slackSpriteName[3] = "PYSlack";

            _quiverSpriteName[0]   = "PBQuiver";
            _quiverSpriteName[1]   = "PRQuiver";
            _quiverSpriteName[2]   = "PGQuiver";
            _quiverSpriteName[3]   = "PYQuiver";
            _emptyQuiverSpriteName = "QuiverEmpty";

            _powerGlowSpriteName       = "PowerPotionGlow";
            _powerGlowPantsSpriteName  = "PowerPotionGlowPants";
            _reloadingBubbleSpriteName = "ReloadingBubble";

            // Only the pixels of player one's shoot bitmap are read. That mask then serves every
            // sprite created in the constructor.
            Texture2D playerBlue = content.Load<Texture2D>(@"Bitmaps\" + _shootSpriteName[0]);
            Color[] pixels = new Color[playerBlue.Width * playerBlue.Height];
            playerBlue.GetData(pixels);
            _collisionData = new CollisionData(pixels);

            // One sound instance of each kind is shared by all players.
            _deathSound = content.Load<SoundEffect>(@"Sounds\PlayerDie").CreateInstance();
            _potionDrinkSound = content.Load<SoundEffect>(@"Sounds\PowerPotionDrink").CreateInstance();
        }


        protected override void PlayDeathSound()
        {
            if (GameOptions.SfxEnabled)
                _deathSound.Play();
        }


        public Player(GameplayScreen game, PlayerIndex pi, PlayerInfoDisplay pid, Castle castleStandingOn)
            :base(game, castleStandingOn.GetStandingHardpoint((int)pi), Vector2.Zero)
        {
            _objectSprite = new Sprite(_shootSpriteName[(int)pi], _collisionData, Position);
            // The rectangle's bottom edge sits at Position.Y and extends one sprite height above
            // it.
            CollisionRectangle = new Rectangle((int)Position.X, (int)Position.Y - ObjectCharacter.Height, ObjectCharacter.Width, ObjectCharacter.Height);
            _objectSprite.Origin = new Vector2(40f, 90f);

            _pantsSprite = new Sprite(_pantsSpriteName, _collisionData, Position);
            _quiverSprite = new Sprite(_quiverSpriteName[(int)pi], _collisionData, Position);
            _powerGlowSprite = new Sprite(_powerGlowSpriteName, _collisionData, Position);
            _powerGlowPantsSprite = new Sprite(_powerGlowPantsSpriteName, _collisionData, Position);
            _reloadingBubbleSprite = new Sprite(_reloadingBubbleSpriteName, _collisionData, Position + ReloadingBubbleOffset);

            playerIndex = pi;
            this.castleStandingOn = castleStandingOn;
            _game = game;
            _playerInfoDisplay = pid;
            // Inventory has to exist before Points and Ammo are assigned, because both setters
            // read it. The Ammo setter also needs the display and quiver sprite already set above.
            // Reassigning Points runs the clamp on the starting value.
            Inventory = new PlayerInventory(pid);
            Points = Inventory.Points;
            Ammo = Inventory.QuiverCapacity;
            // The state field starts at Knocked, the enum's zero value, so this counts as a change
            // and switches the torso to the slack sprite.
            CurrentPlayerState = PlayerState.Ready;

            TotalDeaths = 0;
            TotalMoneyEarned = 0;
            TotalBaddiesKilled = 0;
            TotalVillagersKilled = 0;
            TotalGruntsShotInKnee = 0;
            TotalWavesDefeated = 0;

            // Maps each index to a colour and keyboard fire key. Other index values leave both at
            // their defaults.
            switch (playerIndex)
            {
                case PlayerIndex.One:
                    PlayerColor = Color.Blue;
                    _shootArrowKey = Keys.Space;
                    break;
                case PlayerIndex.Two:
                    PlayerColor = Color.Red;
                    _shootArrowKey = Keys.V;
                    break;
                case PlayerIndex.Three:
                    PlayerColor = Color.LightGreen;
                    _shootArrowKey = Keys.B;
                    break;
                case PlayerIndex.Four:
                    PlayerColor = Color.Yellow;
                    _shootArrowKey = Keys.N;
                    break;
                default:
                    break;
            }

            // A signed-in gamer's tag is cut to 11 characters. Otherwise the name is "Player" plus
            // the 1-based index, so index One gives "Player 1".
            SignedInGamer signedInGamer = Gamer.SignedInGamers[playerIndex];
            if (null != signedInGamer)
            {
                PlayerName = signedInGamer.Gamertag;

                if (PlayerName.Length > 11)
                    PlayerName = PlayerName.Substring(0, 11);
                
                signedInGamer.Presence.PresenceMode = GamerPresenceMode.PlayingMinigame;
            }
            else
                PlayerName = "Player " + ((int)playerIndex + 1);
        }


        /// <summary>
        /// Knocked comes first, so it is the value of an unset state field.
        /// </summary>
        enum PlayerState
        {
            Knocked,
            PowerKnocked,
            Ready,
            Reloading
        };


        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            // The reload ends once the inventory's reload time has passed in wall-clock time since
            // _reloadStart. The quiver refills before the state returns to Ready.
            if (PlayerState.Reloading == CurrentPlayerState && DateTime.Now - _reloadStart > Inventory.ReloadTime)
            {
                Ammo = Inventory.QuiverCapacity;
                CurrentPlayerState = PlayerState.Ready;
            }

            // Charge time builds up only while not reloading, so holding fire during a reload
            // never produces a power shot.
            if (_arrowKnocked && PlayerState.Reloading != CurrentPlayerState)
            {
                _arrowKnockedTime += gameTime.ElapsedGameTime;
                if (_chargedShotTime < _arrowKnockedTime)
                    CurrentPlayerState = PlayerState.PowerKnocked;
            }
            
            // position taken from the castle on which the guy is standing
            if (null != castleStandingOn && IsAlive)
                this.Position = castleStandingOn.GetStandingHardpoint((int)playerIndex);

            // The torso follows the aim angle set in HandleInput, while pants and quiver stay
            // unrotated.
            ObjectCharacter.Rotation = Rotation;

            _pantsSprite.Position   = Position;
            _quiverSprite.Position  = Position;

            // A flipped torso is shifted by TorsoFlippedOffset and pivots at x 66 rather than 40,
            // so that it turns around the same shoulder point.
            if (ObjectCharacter.FlipSprite)
            {
                ObjectCharacter.Position = new Vector2(Position.X + TorsoFlippedOffset, Position.Y);
                _objectSprite.Origin = new Vector2(66f, 90f);
            }
            else
            {
                ObjectCharacter.Position = Position;
                _objectSprite.Origin = new Vector2(40f, 90f);
            }

            // The glow copies the torso's rotation, origin, flip and offset. The potion lasts 10 s
            // of game time and is counted only here.
            if (_onPowerPotion)
            {
                _powerGlowPantsSprite.Position = Position;
                _powerGlowSprite.Position = Position;
                _powerGlowSprite.Rotation = Rotation;
                _powerGlowSprite.Origin = _objectSprite.Origin;
                _powerGlowSprite.FlipSprite = ObjectCharacter.FlipSprite;

                if (_powerGlowSprite.FlipSprite)
                    _powerGlowSprite.Position = new Vector2(_powerGlowSprite.Position.X + TorsoFlippedOffset, _powerGlowSprite.Position.Y);

                _timeOnPowerPotion += gameTime.ElapsedGameTime;
                if (_powerPotionDuration < _timeOnPowerPotion)
                    _onPowerPotion = false;
            }

            // The bubble is moved only in tutorial mode, which is also the only mode in which Draw
            // shows it.
            if (GameOptions.TutorialMode)
                _reloadingBubbleSprite.Position = Position + ReloadingBubbleOffset;

            // Stops the rumble once ControllerVibrateTime has passed, since VibrateController only
            // turns it on.
            if (_controllerVibrating)
            {
                _vibratingTime += gameTime.ElapsedGameTime;
                if (ControllerVibrateTime < _vibratingTime)
                {
                    _controllerVibrating = false;
                    GamePad.SetVibration(playerIndex, 0f, 0f);
                }
            }
        }


        public override void Draw(SpriteBatch sb)
        {
            // The glow is drawn first so it sits behind the body. The time check skips the frame
            // after drinking until Update has positioned the glow.
            if (_onPowerPotion && _timeOnPowerPotion > TimeSpan.Zero)
            {
                _powerGlowSprite.Draw(sb, _playerGlowColor);
                _powerGlowPantsSprite.Draw(sb, _playerGlowColor);
            }

            // An untinted white colour is replaced by the scene's daylight level. Any other colour
            // is used as it is for both pants and quiver.
            Color color = (Color.White == _color ? _game.DaylightLevel : _color);
            _pantsSprite.Draw(sb, color); 
            base.Draw(sb);
            _quiverSprite.Draw(sb, color);

            if (GameOptions.TutorialMode && Ammo == 0)
                _reloadingBubbleSprite.Draw(sb, Color.White);
        }


        public void HandleInput(InputState input)
        {
            if (!IsAlive)
                return;

            KeyboardState keyboardState = input.CurrentKeyboardStates[(int)playerIndex];
            GamePadState gamePadState = input.CurrentGamePadStates[(int)playerIndex];
            GamePadState lastGamepadState = input.LastGamePadStates[(int)playerIndex];

            // The flip is cleared on every call and set again only when aiming left, so a centred
            // stick always faces right.
            _objectSprite.FlipSprite = false;

            // rotate player sprite based on aim
            if (PlayerState.Reloading != CurrentPlayerState)
            {
                Vector2 aimDirection = gamePadState.ThumbSticks.Left;

                // When aiming left, the stick vector is mirrored so that Atan2 returns an angle
                // for the flipped sprite. For example, (-1, 0) flips the sprite and gives rotation
                // 0, and (0.7, 0.7) gives -π/4, which tilts the torso upward on screen.
                if (Vector2.Zero == aimDirection)
                    Rotation = 0.0f;
                else
                {
                    if (aimDirection.X < 0.0f)
                    {
                        _objectSprite.FlipSprite = true;
                        aimDirection = -aimDirection;
                    }
                    Rotation = (float)Math.Atan2(-aimDirection.Y, aimDirection.X);
                }
            }
            else
                Rotation = 0;

            // tilt aim on down or up arrow keys
            if (keyboardState.IsKeyDown(Keys.Down))
                Rotation = 0.65f;
            // Checked after Down, so Up wins when both keys are held. Either key overrides the
            // thumbstick angle.
            if (keyboardState.IsKeyDown(Keys.Up))
                Rotation = -0.65f;

            // can't shoot in "trial mode" past wave 7
            if (7 <= _game.CurrentWaveNumber && ArrowInTheKneeGame.IsTrialMode)
                return;

            // knock arrow
            if (input.IsNewButtonPress(Buttons.A, playerIndex) || input.IsNewKeyPress(_shootArrowKey, playerIndex))
            {
                // A press while reloading still sets the flag, so the later release is consumed
                // without firing and without changing state.
                _arrowKnocked = true;
                _arrowKnockedTime = TimeSpan.Zero;

                if (PlayerState.Reloading != CurrentPlayerState)
                    CurrentPlayerState = PlayerState.Knocked;
            }

            // fire arrow
            if ((input.IsNewButtonRelease(Buttons.A, playerIndex) || input.IsNewKeyRelease(_shootArrowKey, playerIndex)) && _arrowKnocked)
            {
                _arrowKnocked = false;

                if (PlayerState.Reloading != CurrentPlayerState)
                {
                    // A centred stick still fires a weak flat arrow: (0.1, 0) × 19 gives a
                    // velocity of (1.9, 0).
                    Vector2 aim = gamePadState.ThumbSticks.Left;
                    if (Vector2.Zero == aim)
                        aim = new Vector2(0.1f, 0f);

                    // A potion makes every shot charged. Otherwise a shot is charged only if
                    // Update reached PowerKnocked by holding past _chargedShotTime.
                    if (_onPowerPotion || PlayerState.PowerKnocked == CurrentPlayerState)
                        _game.AddObject(new ArrowCharged(_game, Position + FiringOffset, new Vector2(aim.X * MaxArrowPower, -aim.Y * MaxArrowPower), this));
                    else
                        _game.AddObject(_game.ArrowPoolInstance.GetNewArrow(Position + FiringOffset, new Vector2(aim.X * MaxArrowPower, -aim.Y * MaxArrowPower), this));

                    CurrentPlayerState = PlayerState.Ready;
                    // Firing the last arrow makes the Ammo setter start a reload.
                    Ammo--;
                }


            }

            // "X" button lets you reload instantly. admittedly a strange choice but it was unused at the time
            if (input.IsNewButtonPress(Buttons.X, playerIndex) && 0 < Ammo)
                Ammo = 0;


            // update patellaSmasher aim
            if (null != _patellaSmasher)
                _patellaSmasher.UpdateAim(Position + FiringOffset + new Vector2(25f, -15f), gamePadState.ThumbSticks.Left);
            

            // activate item
            if (input.IsNewKeyPress(Keys.H, playerIndex) || input.IsNewButtonPress(Buttons.Y, playerIndex) && ItemType.None != Inventory.CurrentItemType)
            {
                // Shows the drawing pose while an item is held. The smasher is created on press so
                // that it can be aimed until release.
                CurrentPlayerState = PlayerState.Knocked;
                // handle patellaSmasher as a special case
                if (ItemType.PatellaSmasher == Inventory.CurrentItemType)
                {
                    _patellaSmasher = new PatellaSmasher(_game, Position + FiringOffset + new Vector2(25f, -15f), Vector2.Zero, this, gamePadState.ThumbSticks.Left);
                    _game.AddObject(_patellaSmasher);
                }
            }

            // inactivate item
            if (input.IsNewKeyRelease(Keys.H, playerIndex) || input.IsNewButtonRelease(Buttons.Y, playerIndex))
            {
                // On release the player returns to Ready only with arrows left and the reload time
                // passed since _reloadStart, otherwise to Reloading. Before any reload,
                // _reloadStart's default value lets the time check pass.
                if (0 < Ammo && DateTime.Now - _reloadStart > Inventory.ReloadTime)
                    CurrentPlayerState = PlayerState.Ready;
                else
                    CurrentPlayerState = PlayerState.Reloading;

                // Ice and tar arrows use the raw stick vector with no default, so a centred stick
                // launches them with zero velocity. Each use lowers the item's count here.
                switch (Inventory.CurrentItemType)
                {
                    case ItemType.IceArrow:
                        _game.AddObject(new ArrowIce(_game, Position + FiringOffset, new Vector2(gamePadState.ThumbSticks.Left.X * MaxArrowPower, -gamePadState.ThumbSticks.Left.Y * MaxArrowPower), this));
                        Inventory.IceArrowCount--;
                        break;
                    case ItemType.TarArrow:
                        _game.AddObject(new ArrowTar(_game, Position + FiringOffset, new Vector2(gamePadState.ThumbSticks.Left.X * MaxArrowPower, -gamePadState.ThumbSticks.Left.Y * MaxArrowPower), this));
                        Inventory.TarArrowCount--;
                        break;
                    case ItemType.PowerPotion:
                        _onPowerPotion = true;
                        _timeOnPowerPotion = TimeSpan.Zero;
                        Inventory.PowerPotionCount--;
                        if (GameOptions.SfxEnabled)
                            _potionDrinkSound.Play(); 
                        break;
                    case ItemType.PatellaSmasher:
                        if (null != _patellaSmasher)
                        {
                            // Fires only if a smasher was created by the press, then drops the
                            // reference so it is not fired or removed again.
                            _patellaSmasher.Fire();
                            _patellaSmasher = null;
                            Inventory.PatellaSmasherCount--;
                        }
                        break;
                    default:
                        break;
                }
            }

            // cycle inventory backward
            if (input.IsNewKeyPress(Keys.J, playerIndex) || input.IsNewButtonPress(Buttons.LeftShoulder, playerIndex))
            {
                Inventory.SelectPreviousItemType();
                // Switching to a different item takes away any smasher still held out.
                if (ItemType.PatellaSmasher != Inventory.CurrentItemType && null != _patellaSmasher)
                {
                    _patellaSmasher.RemoveFromGame();
                    _patellaSmasher = null;
                }
            }

            // cycle inventory forward
            if (input.IsNewKeyPress(Keys.K, playerIndex) || input.IsNewButtonPress(Buttons.RightShoulder, playerIndex))
            {
                Inventory.SelectNextItemType();
                if (ItemType.PatellaSmasher != Inventory.CurrentItemType && null != _patellaSmasher)
                {
                    _patellaSmasher.RemoveFromGame();
                    _patellaSmasher = null;
                }
            }
        }


        public void AddCityGuard()
        {
            // Guards always enter at the fixed point (-100, 680) and are tied to this player.
            _game.AddObject(new CityGuard(_game, new Vector2(-100, 680), this));
        }

        public bool CanAddCityGuard()
        {
            return _game.SpaceForMoreCityGuards;
        }

        public override void Kill()
        {
            // Deaths are counted only when the player goes from alive to dead, so repeated Kill
            // calls do not add more.
            if (IsAlive)
                TotalDeaths++;
            base.Kill();
            if (null != _patellaSmasher)
            {
                _patellaSmasher.RemoveFromGame();
                _patellaSmasher = null;
            }
        }

        public void KillOffScreen()
        {
            // Moves the body far outside the view before killing it.
            this.Position = new Vector2(-400f, 1400f);
            Kill();
        }

        /// <summary>
        /// Also clears the charge time, so a shot held during the refill starts charging from zero.
        /// </summary>
        public void InstantReload()
        {
            Ammo = Inventory.QuiverCapacity;
            CurrentPlayerState = PlayerState.Ready;
            _arrowKnockedTime = TimeSpan.Zero;
        }

        public void VibrateController(float strength)
        {
            if (GameOptions.ControllerVibrations)
            {
                // Drives only the left motor. Update turns both off after ControllerVibrateTime.
                GamePad.SetVibration(playerIndex, strength, 0f);
                _controllerVibrating = true;
                _vibratingTime = TimeSpan.Zero;
            }
        }

    }
}
