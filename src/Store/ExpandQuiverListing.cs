/*
 * Store listing that raises the owner's quiver level. Its price scales with the current level and
 * goes up by half from level 5, and the listing is disabled from level 9 on.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace ArrowInTheKnee.Store
{
	class ExpandQuiverListing : StoreInventoryListing
	{
		const int ExpandQuiverPrice = 40;
		const int ExpandableStatMax = 5;
		const int PoweredUpMaxLevel = 9;

		// Images this specific listing holds
		static Texture2D _expandQuiverIcon;

		#region Initialization
		public ExpandQuiverListing(StoreScreen storeScreen, StoreInventoryScroll scroll, Vector2 scrollPosition,
			int listingIndex, SpriteFont listingFont)
			: base(storeScreen, scroll, scrollPosition, listingIndex, listingFont)
		{
		}

		public static void LoadContent(ContentManager content)
		{
			_expandQuiverIcon = content.Load<Texture2D>("Bitmaps\\Quiver");
		}
		#endregion Initialization

		#region Properties
		protected override string ListingQuantity
		{
			get
			{
				return " L" + _scroll.Owner.Inventory.QuiverLevel.ToString() ;
			}
		}

		protected override Texture2D ListingIcon
		{
			get
			{
				return _expandQuiverIcon;
			}
		}

		protected override string ListingDescription
		{
			get
			{
				return "Expand\nquiver" ;
			}
		}

		public override int ListingPrice
		{
            get
            {
                // Below level 5 the price is 40 per level, from 5 to 8 it is that times 1.5
                // truncated, and from 9 it is 0. For example, level 3 costs 120 and level 6 costs
                // 360.
                if (ExpandableStatMax > _scroll.Owner.Inventory.QuiverLevel)
                    return ExpandQuiverPrice * _scroll.Owner.Inventory.QuiverLevel;
                else if (PoweredUpMaxLevel > _scroll.Owner.Inventory.QuiverLevel)
                    return (int)(ExpandQuiverPrice * _scroll.Owner.Inventory.QuiverLevel * 1.5f);
                else
                    return 0;
            }
		}

		public override string ListingHelp
		{
			get
			{
				return
					"Are you frustrated by having to reload too often? This\n" +
					"is just what you need! Increase your quiver size by five\n" +
					"arrows with every level, and you'll be delivering more\n" +
                    "punishment before stopping to reload.\n" ;
			}
		}

		#endregion Properties

		#region Updating
		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);

			// Runs after the scroll has set Disabled from affordability, so at level 9 or above
			// the listing stays disabled even though its price is 0.
			if (PoweredUpMaxLevel <= _scroll.Owner.Inventory.QuiverLevel)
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
				_scroll.Owner.Inventory.QuiverLevel += 1;
			}
		}
	}
}
