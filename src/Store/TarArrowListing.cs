/*
 * Represents the store's tar arrow listing: it shows an icon, the owner's current tar arrow count,
 * a description and help text. Buying adds five tar arrows for 90 points. The icon is a static
 * texture filled by LoadContent, so that must run before the listing is shown.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace ArrowInTheKnee.Store
{
    class TarArrowListing : StoreInventoryListing
    {
        const int TarArrowPrice = 90;

        static Texture2D _tarArrowIcon;

        public static void LoadContent(ContentManager content)
        {
            _tarArrowIcon = content.Load<Texture2D>(@"Bitmaps\TarArrowIcon");
        }

        protected override string ListingQuantity
        {
            get
            {
                // No count is shown when the owner has none; otherwise the count comes with a
                // leading space, such as " 5".
                if (_scroll.Owner.Inventory.TarArrowCount == 0)
                {
                    return string.Empty;
                }
                else
                {
                    return " " + _scroll.Owner.Inventory.TarArrowCount.ToString();
                }
            }
        }

        protected override Texture2D ListingIcon
        {
            get { return _tarArrowIcon; }
        }

        protected override string ListingDescription
        {
            // The "(5)" matches the five arrows that PurchaseListing adds.
            get { return "Tar arrow\n(5)"; }
        }

        public override int ListingPrice
        {
            get { return TarArrowPrice; }
        }

        public override string ListingHelp
        {
            get
            {
                return "Use tar arrows to slow down enemies before they reach\nyour guards and your castle. Focus on laying down tar as\nfar away as possible to give yourself a buffer zone\nwhen large amounts of enemies are attacking.\n";
            }
        }

        public TarArrowListing(StoreScreen storeScreen, StoreInventoryScroll scroll, Vector2 scrollPosition, int listingIndex, SpriteFont listingFont) : base(storeScreen, scroll, scrollPosition, listingIndex, listingFont)
        {
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        public override void PurchaseListing()
        {
            // With too few points, nothing changes.
            if (_scroll.Owner.Points >= ListingPrice)
            {
                // Selects tar arrows, then adds five and deducts the price; 100 points become 10
                // and the tar arrow count rises by 5.
                _scroll.Owner.CurrentItem = ItemType.TarArrow;

                _scroll.Owner.Inventory.TarArrowCount += 5;

                _scroll.Owner.Points -= ListingPrice;
            }
        }
    }
}
