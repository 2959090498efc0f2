/*
 * Draws one player's heads-up panel: a tinted background, name, score, ammo, a coin icon and, when
 * an item is held, that item's icon and count, or a join prompt if the player has not joined.
 * Textures are static and shared by every panel, so the static LoadContent must run before any
 * panel draws or takes an item. Owners push new values in through the Update*String methods and
 * CurrentItem, which cache formatted text so Draw only reads fields. The name and out-of-game
 * state are read live from the shared players array at this panel's index.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace ArrowInTheKnee
{
	class PlayerInfoDisplay
	{
		#region Fields
		const string JoinString = "Press A to join";

		/// <summary>
		/// Coin icon position relative to the panel's top-left corner, just left of the score text
		/// drawn at (30, 40).
		/// </summary>
		Vector2 _coinOffset = new Vector2(18f, 42f);

		string _scoreString;
		string _ammoString;
		string _itemString;

		ItemType _currentItem;
		Texture2D _itemImage;

		private static string _backgroundTexturePath = "Bitmaps\\PlayerInfoBackground";
		static Texture2D _backgroundTexture;

		private static string _coinTexturePath = "Bitmaps\\Coin";
		static Texture2D _coinTexture;

		static Texture2D _iceArrowIcon;
		static Texture2D _tarArrowIcon;
		static Texture2D _powerPotionIcon;
		static Texture2D _patellaSmasherIcon;

		Player[] _players;
		bool _isPlayerJoined;
		PlayerIndex _playerIndex;

		Vector2 _screenLocation;
		Color _color;
		#endregion Fields

		#region Properties
		public ItemType CurrentItem
		{
			get { return _currentItem; }
			// Switching the item also swaps the cached icon and rebuilds the ammo text, because
			// its label depends on whether an item is held; the ammo value is read from the player
			// at this panel's index.
			set 
			{ 
				_currentItem = value;

				// Update the incoming image
				switch(_currentItem)
				{
					case ItemType.None:
						_itemImage = null;
						break;
					case ItemType.IceArrow:
						_itemImage = _iceArrowIcon;
						break;
					case ItemType.TarArrow:
						_itemImage = _tarArrowIcon;
						break;
					case ItemType.PowerPotion:
						_itemImage = _powerPotionIcon;
						break;
					case ItemType.PatellaSmasher:
						_itemImage = _patellaSmasherIcon;
						break;
				}
				UpdateAmmoString(_players[(int)_playerIndex].Ammo);
			}
		}

		public Color TextColor
		{
			get;
			set;
		}

		#endregion Properties

		#region Initialization
		public PlayerInfoDisplay(Player[] players, PlayerIndex pi, bool isPlayerJoined, Rectangle titleSafeArea, Color textColor)
		{
			_players = players;
			_playerIndex = pi;
			_isPlayerJoined = isPlayerJoined;
			TextColor = textColor;

			UpdateScoreString(0);
			UpdateAmmoString(0);
			UpdateItemString(0);

			_currentItem = ItemType.None;
			_itemImage = null;

			// 5 below the top of the safe area.
			float panelTop = titleSafeArea.Top + 5f;
			const float initialX = 400;
			// Panels sit 200 apart, starting 400 left of the safe area's centre. With a centre X
			// of 640, players one to four land at 240, 440, 640 and 840.
			float firstPanelX = titleSafeArea.Center.X - initialX;
			const float infoPanelSpacing = 200;

			switch (_playerIndex)
			{
				case PlayerIndex.One:
					_color = new Color(0.3f, 0.3f, 1.0f);
					_screenLocation = new Vector2(firstPanelX, panelTop);
					break;
				case PlayerIndex.Two:
					_color = new Color(1.0f, 0.3f, 0.3f);
					_screenLocation = new Vector2(firstPanelX + infoPanelSpacing, panelTop);
					break;
				case PlayerIndex.Three:
					_color = new Color(0.3f, 1.0f, 0.3f);
					_screenLocation = new Vector2(firstPanelX + (infoPanelSpacing*2), panelTop);
					break;
				case PlayerIndex.Four:
					_color = new Color(1.0f, 1.0f, 0.3f);
					_screenLocation = new Vector2(firstPanelX + (infoPanelSpacing*3), panelTop);
					break;
			}

		}

		public static void LoadContent(GraphicsDevice gd, ContentManager content)
		{
			_backgroundTexture = content.Load<Texture2D>(_backgroundTexturePath);
			_coinTexture = content.Load<Texture2D>(_coinTexturePath);

			_iceArrowIcon = content.Load<Texture2D>("Bitmaps\\IceArrowIcon");
			_tarArrowIcon = content.Load<Texture2D>("Bitmaps\\TarArrowIcon");
			_powerPotionIcon = content.Load<Texture2D>("Bitmaps\\PowerPotionIcon");
			_patellaSmasherIcon = content.Load<Texture2D>("Bitmaps\\PatellaSmasherIcon");
		}
		#endregion Initialization

		#region Updating
		public void Update(GameTime gameTime, GraphicsDevice gd)
		{
		}
		#endregion Updating

		#region Drawing
		public void Draw(SpriteBatch sb,SpriteFont gameFont)
		{
			if (_isPlayerJoined)
			{
				Color bgColor = _color;
				Color coinColor = Color.White;
				// A player who is out of the game keeps a panel, but it is drawn gray, coin
				// included.
				if (_players[(int)_playerIndex].IsOutOfGame)
				{
					bgColor = Color.Gray;
					coinColor = Color.Gray;
				}

				sb.Draw(_backgroundTexture, _screenLocation, null, bgColor, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.1f);

				// The icon and count appear only for a held item, since ItemType.None clears the
				// image.
				if (null != _itemImage)
				{
					sb.Draw(_itemImage, _screenLocation + new Vector2(100.0f, 50.0f), Color.White);
					sb.DrawString(gameFont, _itemString, _screenLocation + new Vector2(132.0f, 60.0f), TextColor);
				}
				
				sb.DrawString(gameFont, _players[(int)_playerIndex].PlayerName, _screenLocation + new Vector2(30f, 20f), TextColor);
				sb.DrawString(gameFont, _scoreString, _screenLocation + new Vector2(30f, 40f), TextColor);
				sb.DrawString(gameFont, _ammoString, _screenLocation + new Vector2(30f, 60f), TextColor);
				sb.Draw(_coinTexture, _screenLocation+_coinOffset, null, coinColor, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.1f);
			}
			else
			{
				// An unjoined slot shows only the prompt, in the player's colour.
				sb.DrawString(gameFont, JoinString, _screenLocation + new Vector2(20f, 35f), _color);
			}
		}
		#endregion Drawing

		public void UpdateScoreString(int score)
		{
			_scoreString = "$: " + score;
		}

		public void UpdateAmmoString(int ammo)
		{
			// Uses the short label while an item is held, because the item icon and count are then
			// drawn on the same row to the right.
			if ( _currentItem == ItemType.None )
				_ammoString = "Ammo: " + ammo;
			else
				_ammoString = "A: " + ammo;
		}

		public void UpdateItemString(int itemCount)
		{
			_itemString = ": " + itemCount;
		}
	}
}
