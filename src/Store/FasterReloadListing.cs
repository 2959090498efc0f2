/*
 * Store listing that raises the owner's reload level. It is priced by the current level and closed
 * off once level 9 is reached.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace ArrowInTheKnee.Store
{
	class FasterReloadListing : StoreInventoryListing
	{
		const int InitialFasterReloadPrice = 45;
		const int ExpandableStatMax = 5;
		const int PoweredUpMaxLevel = 9;

		// Images this specific listing holds
		static Texture2D _fasterReloadIcon;

		#region Initialization
		public FasterReloadListing(StoreScreen storeScreen, StoreInventoryScroll scroll, Vector2 scrollPosition,
			int listingIndex, SpriteFont listingFont)
			: base(storeScreen, scroll, scrollPosition, listingIndex, listingFont)
		{
		}

		public static void LoadContent(ContentManager content)
		{
			_fasterReloadIcon = content.Load<Texture2D>("Bitmaps\\Reload");
		}
		#endregion Initialization

		#region Properties
		protected override string ListingQuantity
		{
			get
			{
				return " L" + _scroll.Owner.Inventory.ReloadLevel.ToString() ;
			}
		}

		protected override Texture2D ListingIcon
		{
			get
			{
				return _fasterReloadIcon;
			}
		}

		protected override string ListingDescription
		{
			get
			{
				return "Faster\nreload" ;
			}
		}

		public override int ListingPrice
		{
			get
			{
				// Below level 5 the price is 45 per level, from 5 to 8 it is that times 1.5
				// truncated, and from 9 it is 0. For example, level 2 costs 90 and level 7 costs
				// 472.
				if (ExpandableStatMax > _scroll.Owner.Inventory.ReloadLevel)
					return InitialFasterReloadPrice * _scroll.Owner.Inventory.ReloadLevel;
				else if (PoweredUpMaxLevel > _scroll.Owner.Inventory.ReloadLevel)
					return (int)(InitialFasterReloadPrice * _scroll.Owner.Inventory.ReloadLevel * 1.5f);
				else
					return 0;
			}
		}

		public override string ListingHelp
		{
			get
			{
				return
					"Are reloading times driving you crazy and leaving you\n" +
					"vulnerable? This is the upgrade for you! Every time you\n" +
                    "level this up, your reloads will go by more quickly.\n"; 
			}
		}

		#endregion Properties

		#region Updating
		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);

			// The scroll decides Disabled from affordability before calling this, so this check
			// overrides it at the level cap, where the price has dropped to 0.
			if (PoweredUpMaxLevel <= _scroll.Owner.Inventory.ReloadLevel)
			{
				Disabled = true;
			}
		}
		#endregion Updating

		public override void PurchaseListing()
		{
			// Only purchase if the player can afford it.
			if (_scroll.Owner.Points >= ListingPrice)
			{
				_scroll.Owner.Points -= ListingPrice;
				_scroll.Owner.Inventory.ReloadLevel += 1;
			}
		}
	}
}
