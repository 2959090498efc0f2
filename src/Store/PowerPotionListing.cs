/*
 * Defines the store listing for the potion of power, at a fixed price of 110 points. The icon is
 * static and shared by every instance, so LoadContent must be called before any listing draws. A
 * purchase goes through only when the owner has enough points. It then selects the potion as the
 * current item, adds one to the count and deducts the price. With too few points nothing changes.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using ArrowInTheKnee;

namespace ArrowInTheKnee.Store
{
    class PowerPotionListing : StoreInventoryListing
    {
        private static Texture2D _powerPotionIcon;
        private const int PowerPotionPrice = 110;
        
        public static void LoadContent(ContentManager content)
        {
            _powerPotionIcon = content.Load<Texture2D>(@"Bitmaps\PowerPotionIcon");
        }

        protected override string ListingQuantity
        {
            get 
            {
                // With no potions owned, no quantity is shown. Otherwise the count gets a leading
                // space, as in " 3".
                if (_scroll.Owner.Inventory.PowerPotionCount == 0)
                    return string.Empty;

                return " " + _scroll.Owner.Inventory.PowerPotionCount.ToString();
                    
            }
        }
        
        protected override Texture2D ListingIcon
        {
            get { return PowerPotionListing._powerPotionIcon; }
        }

        protected override string ListingDescription
        {
            get { return "Potion of\npower"; }
        }

        public override int ListingPrice
        {
            get { return PowerPotionPrice; }
        }

        public override string ListingHelp
        {
            get
            {
                return "One swig of a potion of power, and you'll be shooting\n" +
                    "power shots without needing to hold down the A button\n" +
                    "to charge. Power shots do triple the damage of regular\n" +
                    "arrows, making this a versatile weapon. How many knees\n" +
                    "can you hit during its ten second duration?\n";
            }
        }

        public PowerPotionListing(StoreScreen storeScreen, StoreInventoryScroll scroll, 
            Vector2 scrollPosition, int listingIndex ,SpriteFont listingFont) 
            : base(storeScreen, scroll, scrollPosition, listingIndex, listingFont)
        {

        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        public override void PurchaseListing()
        {
            // Example: an owner with 150 points ends with 40 and one more potion. With 100 points
            // nothing changes.
            if (_scroll.Owner.Points >= ListingPrice)
            {
                _scroll.Owner.CurrentItem = ItemType.PowerPotion;
                _scroll.Owner.Inventory.PowerPotionCount += 1;

                _scroll.Owner.Points -= this.ListingPrice;
            }
        }
    }
}
