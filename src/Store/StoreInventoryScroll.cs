/*
 * Runs one player's shop panel between waves. It lets an unjoined slot join, lists nine upgrade
 * and item listings, moves a wrapping selection through them, buys the selected one and toggles
 * the player's ready state. The static LoadContent must run before any scroll is built, because
 * the constructor reads the scroll texture's size for layout and centring. Update marks
 * unaffordable listings disabled before each listing's own Update can disable it further.
 * HandleInput relies on that flag to choose between purchasing and showing the not-enough-money
 * dialog.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;

namespace ArrowInTheKnee.Store
{
	internal class StoreInventoryScroll
	{
		#region Fields
		StoreScreen _storeScreen;
		private static string _scrollTexturePath = "Bitmaps\\ShopScroll";
		static Texture2D _scrollTexture;

		private static string _coinTexturePath = "Bitmaps\\Coin";
		static Texture2D _coinTexture;

		/// <summary>
		/// Set by the cancel button; together with a missing or dead owner, it makes up
		/// IsDismissed.
		/// </summary>
		bool _manuallyDismissed;

		const string GameOverString = "Game Over";
		const string JoinString = "Press A\nto join";
		const string ReadyString = "Ready for\nnext wave";

		public string _nameString;
		PlayerIndex _playerIndex;

		Vector2 _screenLocation;
		float _height;
		float _width;

		SpriteFont _scrollFont;
		SpriteFont _scrollFontBig;

		Color _color;
		Vector2 _playerNameOffset = new Vector2(25, 10);
		Vector2 _playerPointsOffset = new Vector2(185, 10);
		Vector2 _coinOffset = new Vector2(175, 10);

		List<StoreInventoryListing> _scrollListings = new List<StoreInventoryListing>();
		/// <summary>
		/// Index into _scrollListings. Change it through SelectedListing so the Selected flags stay
		/// in step and the value wraps.
		/// </summary>
		int _selectedListing;

		Vector2 _listingOffset = new Vector2(45f, 40.0f);

		static SoundEffect _purchaseSound;
		#endregion Fields

		#region Initialization
		public StoreInventoryScroll(StoreScreen storeScreen, Player scrollOwner, PlayerIndex pi, Rectangle titleSafeArea, 
			SpriteFont scrollFont, SpriteFont scrollFontBig)
		{
			_storeScreen = storeScreen;
			Owner = scrollOwner;
			_manuallyDismissed = false;
			_playerIndex = pi;
			_nameString = ((Owner != null) ? Owner.PlayerName : "");

			// Grab resources from the Bitmaps directory
			_height = _scrollTexture.Height;
			_width = _scrollTexture.Width;

			// Listing fonts
			_scrollFont = scrollFont;
			_scrollFontBig = scrollFontBig;
			
			// Define the screen location of this scroll
			float titleAreaOffset = 55;
			float sideOffset = 5; // to give the panels a little space before the title start.
			const float tweakConstant = 30;
			int playerNumber = (int)_playerIndex;

			// Panels are laid out around the safe area's centre, one texture width plus 10 apart,
			// with player three starting 5 right of centre; the switch then pulls them inward.
			// With a width of 300 and a centre X of 640, players one to four end at 70, 350, 630
			// and 910.
			_screenLocation = new Vector2(titleSafeArea.Center.X + sideOffset + (_width + sideOffset * 2) * (playerNumber - 2), titleAreaOffset);

			switch (_playerIndex)
			{
				case PlayerIndex.One:
					_color = new Color(0.3f, 0.3f, 0.8f);
					_screenLocation.X += tweakConstant * 1.5f;
					break;
				case PlayerIndex.Two:
					_color = new Color(0.8f, 0.3f, 0.3f);
					_screenLocation.X += tweakConstant * 0.5f;
					break;
				case PlayerIndex.Three:
					_color = new Color(0.3f, 0.8f, 0.3f);
					_screenLocation.X -= tweakConstant * 0.5f;
					break;
				case PlayerIndex.Four:
					_color = new Color(0.8f, 0.8f, 0.3f);
					_screenLocation.X -= tweakConstant * 1.5f;
					break;
			}

			// Add all listings that can be in each player's store
			_scrollListings.Add(new ExpandQuiverListing(_storeScreen, this, _screenLocation+_listingOffset, 0, _scrollFont));
			_scrollListings.Add(new FasterReloadListing(_storeScreen, this, _screenLocation + _listingOffset, 1, _scrollFont));
			_scrollListings.Add(new IceArrowListing(_storeScreen, this, _screenLocation+_listingOffset, 2, _scrollFont));
			_scrollListings.Add(new TarArrowListing(_storeScreen, this, _screenLocation + _listingOffset, 3, _scrollFont));
			_scrollListings.Add(new PowerPotionListing(_storeScreen, this, _screenLocation + _listingOffset, 4, _scrollFont));
			_scrollListings.Add(new PatellaSmasherListing(_storeScreen, this, _screenLocation + _listingOffset, 5, _scrollFont));
			_scrollListings.Add(new RepairCastleListing(_storeScreen, this, _screenLocation + _listingOffset, 6, _scrollFont));
			_scrollListings.Add(new RecruitGuardListing(_storeScreen, this, _screenLocation + _listingOffset, 7, _scrollFont));
			_scrollListings.Add(new ResurrectPlayerListing(_storeScreen, this, _screenLocation + _listingOffset, 8, _scrollFont));

			// Must run after the list is filled, since the setter indexes it. The first call
			// clears Selected on index 0 before setting it again.
			SelectedListing = 0; // Select the first item in the list!
		}
		#endregion Initialization

		#region Properties
		public static void LoadContent(GraphicsDevice gd, Microsoft.Xna.Framework.Content.ContentManager content)
		{
			_scrollTexture = content.Load<Texture2D>(_scrollTexturePath);
			_coinTexture = content.Load<Texture2D>(_coinTexturePath);
			_purchaseSound = content.Load<SoundEffect>("Sounds\\StorePurchase");
		}

		public bool IsDismissed
		{
			// True when the player cancelled out, has not joined, or is dead.
			get { return (_manuallyDismissed || Owner == null || !Owner.IsAlive);}
		}

		public Player Owner
		{
			get;
			private set;
		}

		int SelectedListing
		{
			get { return _selectedListing; }
			set 
			{ 
				// Clears the old entry first, then wraps out-of-range values: -1 becomes the last
				// index (8) and 9 becomes 0.
				_scrollListings[_selectedListing].Selected = false;
				_selectedListing = value;
				if (_selectedListing < 0)
				{
					_selectedListing = _scrollListings.Count-1;
				}
				else if (_selectedListing >= _scrollListings.Count)
				{
					_selectedListing = 0;
				}

				_scrollListings[_selectedListing].Selected = true;
			}
		}

		public StoreScreen Store
		{
			get { return _storeScreen; }
		}
		#endregion Properties

		#region Updating
		public void Update(GameTime gameTime)
		{
			if (Owner == null || !Owner.IsAlive)
				return;

			// Update all the items for this scroll
			foreach (StoreInventoryListing listing in _scrollListings)
			{
				// Affordability uses Owner.Inventory.Points and is reassigned every frame, so a
				// listing re-enables as soon as the player has enough.
				if (Owner.Inventory.Points < listing.ListingPrice)
				{
					listing.Disabled = true;
				}
				else
				{
					listing.Disabled = false;
				}

				listing.Update(gameTime); // after the disable is appropriately assigned
			}
		}
		#endregion Updating

		#region Drawing
		public void Draw(SpriteBatch sb,float transitionAlpha)
		{
			// The checks run in this order so a missing owner shows the join prompt and a dead one
			// shows game over. The ready text therefore only covers a manual dismissal.
			if (Owner == null)
			{
				DrawCenteredString(sb, transitionAlpha, JoinString);
			}
			else if (!Owner.IsAlive)
			{
				DrawCenteredString(sb, transitionAlpha, GameOverString);
			}
			else if (IsDismissed)
			{
				DrawCenteredString(sb, transitionAlpha, ReadyString);
			}
			else
			{
				// Draw the backing of the scroll
				sb.Draw(_scrollTexture, _screenLocation, null, _color*transitionAlpha, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.1f);

				// Draw the name of the player
				sb.DrawString(_scrollFont, _nameString, _screenLocation + _playerNameOffset, Color.White);

				// Draw the player's current amount of money
				sb.DrawString(_scrollFont, "$ = " + Owner.Inventory.Points, _screenLocation + _playerPointsOffset, Color.White);

				foreach (StoreInventoryListing listing in _scrollListings)
				{
					listing.Draw(sb,transitionAlpha);
				}

				sb.Draw(_coinTexture, _screenLocation+_coinOffset, null, Color.White*transitionAlpha, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.1f);
			}
		}
		#endregion Drawing

		#region Input Handling
		public void HandleInput(InputState input)
		{
			// Read for joining
			if (Owner == null)
			{
				// Joining creates the player through the game and returns at once, so the same
				// press is not also read as a purchase.
				if (input.IsNewButtonPress(Buttons.A, _playerIndex) || input.IsNewButtonPress(Buttons.Start,_playerIndex))
				{
					Owner = _storeScreen.Game.AddNewPlayer(_playerIndex);
					_nameString =  Owner.PlayerName;
				}
				return;
			}

			if (!Owner.IsAlive)
				return; // ignore us if we're dead!

			// Select a listing
			if (input.IsMenuDown(_playerIndex))
				this.SelectedListing++;
			if (input.IsMenuUp(_playerIndex))
				this.SelectedListing--;

			// Purchases go through even while the scroll is dismissed; only the dialog for a
			// disabled listing is held back then.
			if (input.IsMenuSelect(_playerIndex))
			{
				if (!_scrollListings[_selectedListing].Disabled)
				{
					_scrollListings[_selectedListing].PurchaseListing();
					if(GameOptions.SfxEnabled)
						_purchaseSound.Play();
				}
				else if (!_manuallyDismissed)
				{
					// Shown for any disabled listing, whatever the reason it was disabled.
					_storeScreen.ShowNotEnoughMoneyDialog();
				}
			}

			// Exit
			if (input.IsMenuCancel(_playerIndex))
			{
				// Toggles, so a second cancel reopens the scroll.
				_manuallyDismissed = !_manuallyDismissed;
			}

			// Query information about an item!
			if (input.IsNewButtonPress(Buttons.X,_playerIndex) || input.IsNewKeyPress(Keys.H,_playerIndex))
			{
				if (!_scrollListings[_selectedListing].Disabled)
				{
					_scrollListings[_selectedListing].ShowListingHelp();
				}
			}
		}
		#endregion Input Handling

		void DrawCenteredString(SpriteBatch sb,float transitionAlpha, string stringToDraw)
		{
			// Centres the text in the scroll texture's bounds; with a width of 300 and text 120
			// wide, the x offset is 90.
			Vector2 fontLocation = new Vector2(
				_width / 2f - _scrollFontBig.MeasureString(stringToDraw).X / 2.0f,
				_height / 2f - _scrollFontBig.MeasureString(stringToDraw).Y / 2.0f);

			sb.DrawString(_scrollFontBig, stringToDraw, _screenLocation + fontLocation, _color*transitionAlpha);
		}
	}
}
