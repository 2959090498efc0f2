using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace ArrowInTheKnee.Store
{
	/// <summary>
	/// Flat-priced listing that is only enabled while at least one joined player is dead.
	/// </summary>
	class ResurrectPlayerListing : StoreInventoryListing
	{
		const int ResurrectPlayerPrice = 50;

		// Images this specific listing holds
		static Texture2D _resurrectPlayerIcon;

		#region Initialization
		public ResurrectPlayerListing(StoreScreen storeScreen, StoreInventoryScroll scroll, Vector2 scrollPosition, int listingIndex, SpriteFont listingFont)
			: base(storeScreen, scroll, scrollPosition, listingIndex, listingFont)
		{
		}

		public static void LoadContent(ContentManager content)
		{
			_resurrectPlayerIcon = content.Load<Texture2D>("Bitmaps\\Resurrect");
		}
		#endregion Initialization

		#region Properties
		protected override string ListingQuantity
		{
			get 
			{ 
				return String.Empty;
			}
		}

		protected override Texture2D ListingIcon
		{
			get { return _resurrectPlayerIcon; }
		}

		protected override string ListingDescription
		{
			get { return "Resurrect\nplayer"; }
		}

		public override int ListingPrice
		{
			get
			{
				return ResurrectPlayerPrice;
			}
		}

		public override string ListingHelp
		{
			get
			{
				return "Did you lose one of your teammates in that last wave?\n" +
					"A little money can bring them back to continue the fight!\n";
			}
		}

		#endregion Properties

		#region Updating
		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);

			// Empty (null) slots are skipped. This only ever adds Disabled on top of the base
			// affordability check; it never re-enables the listing.
			bool disableThis = true;
			foreach (Player player in _storeScreen.Players)
			{
				if (player != null && !player.IsAlive)
				{
					disableThis = false;
				}
			}

			if (disableThis)
			{
				// Only available while some player is dead
				Disabled = true;
			}
		}
		#endregion Updating

		#region Purchase*
		public override void PurchaseListing()
		{
			// Determine which player has died and store that... If there are two players that are dead, then we need to ask the user which player they would 
			// like to resurrect. Otherwise, let them resurrect the one and only players who died in the last wave!

			int numPlayersDead = 0;
			Player playerToResurrect = null;
			foreach (Player player in _storeScreen.Players)
			{
				if (player != null && !player.IsAlive)
				{
					// The last dead player found is kept, but it is used only when exactly one
					// player is dead.
					playerToResurrect = player;
					numPlayersDead++;
				}
			}

			// With nobody dead, the purchase does nothing and nothing is charged.
			if (numPlayersDead == 0)
				return;

			
			// A single dead player is revived at once. With several, a menu screen controlled by
			// the buyer's pad picks who is revived, and the price is charged either way.
			if (1 == numPlayersDead)
			{
				playerToResurrect.Resurrect();
			}
			else
			{
				// Allow the user to select who they want to resurrect.
				_storeScreen.ScreenManager.AddScreen(new ResurrectPlayerMenuScreen(_storeScreen.Players), _scroll.Owner.playerIndex);
			}


			// We don't refund money, not even if you don't resurrect a player.
			_scroll.Owner.Points -= ListingPrice;
		}
		#endregion Purchase*
	}
}
