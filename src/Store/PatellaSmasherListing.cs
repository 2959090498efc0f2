/*
 * Defines the store listing for the Patella Smasher: its icon, label, help text, a price of 150
 * points and the owned count shown beside it. The static LoadContent must run before the icon is
 * used. A purchase needs enough points. In trial mode a buy-the-game prompt appears and nothing is
 * charged. Otherwise the item is selected, the owner's count rises by one and the price is
 * deducted.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace ArrowInTheKnee.Store
{
    class PatellaSmasherListing : StoreInventoryListing
    {
        private const int PatellaSmasherPrice = 150;

        private static Texture2D _patellaSmasherIcon;

        public static void LoadContent(ContentManager content)
        {
            _patellaSmasherIcon = content.Load<Texture2D>(@"Bitmaps\PatellaSmasherIcon");
        }

        //Abstract implementations
        protected override string ListingQuantity
        {
            get
            {
                // Nothing owned shows no number; otherwise the count gets a leading space, so 3
                // becomes a space followed by 3.
                if (0 == _scroll.Owner.Inventory.PatellaSmasherCount) { return string.Empty; }
                return " " + _scroll.Owner.Inventory.PatellaSmasherCount.ToString();
            }
        }
        protected override Texture2D ListingIcon { get { return _patellaSmasherIcon; } }
        protected override string ListingDescription { get { return "Patella\nSmasher"; } }
        public override int ListingPrice { get { return PatellaSmasherPrice; } }
        public override string ListingHelp
        {
            get
            {
                return "The Patella Smasher is the ultimate in magical\n" +
                "destruction! Hold Y to take careful aim, then\n" +
                "release to unleash a purple blast of death that\n" + 
                "will vaporize anything it touches. Well, almost\n" +
                "anything...\n";
            }
        }

        //Special stuffs
        public PatellaSmasherListing(StoreScreen storeScreen, StoreInventoryScroll scroll,
            Vector2 scrollPosition, int listingIndex, SpriteFont listingFont)
            : base(storeScreen, scroll, scrollPosition, listingIndex, listingFont)
        {
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        public override void PurchaseListing()
        {
            // With fewer points than the price, the call does nothing at all, with no prompt and
            // no change.
            if (_scroll.Owner.Points >= ListingPrice)
            {
                // Guide.IsTrialMode is true while the game runs as an unpurchased trial; points
                // and inventory stay unchanged on this branch.
                if (Guide.IsTrialMode)
                {
                    string message = "The Patella Smasher is magical purple beam of death that\n" +
                    "carves up enemies with aplomb. In fact, it's so powerful\n" +
                    "that you need to spend a dollar on your wizarding license.\n";
                    _scroll.Owner.Game.ScreenManager.AddScreen(new BuyGameScreen(message, "Get your wizarding license", "Go back to regular wimpy weapons"), null);

                }
                else //the user can proceed - purchase the listing and get to mowin' down hordes of the undead.
                {
                    // The new item becomes the owner's current item. Buying with 200 points leaves
                    // 50 points and raises the count by one.
                    _scroll.Owner.CurrentItem = ItemType.PatellaSmasher;

                    _scroll.Owner.Inventory.PatellaSmasherCount++;
                    _scroll.Owner.Points -= ListingPrice;
                }
            }
        }
    }
}
