#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
#endregion

namespace ArrowInTheKnee.Store
{
    class IceArrowListing : StoreInventoryListing
    {
        private const int IceArrowPrice = 70;

        private static Texture2D _iceArrowIcon;

        /// <summary>
        /// Loads the texture for this listing
        /// </summary>
        public static void LoadContent(ContentManager content)
        {
            _iceArrowIcon = content.Load<Texture2D>("Bitmaps\\IceArrowIcon");
        }

        protected override string ListingQuantity
        {
            get
            {
                // A count of zero shows nothing at all. Any other count gets a leading space, for
                // example " 10".
                if ( this._scroll.Owner.Inventory.IceArrowCount == 0 )
                {
                    return String.Empty;
                }
                else
                {
                    return " " + _scroll.Owner.Inventory.IceArrowCount.ToString();
                }
            }
        }

        protected override Texture2D ListingIcon
        {
            get { return _iceArrowIcon; }
        }

        protected override string ListingDescription
        {
            // The "(10)" matches the ten arrows that each purchase adds.
            get { return "Ice arrow\n(10)"; }
        }

        public override int ListingPrice
        {
            get { return IceArrowPrice; }
        }

        public override string ListingHelp
        {
            get { 
                return 
                    "Ice arrows will freeze solid anything they hit.\n" +
                    "They're particularly handy for keeping large,\n" +
                    "dangerous enemies stationary before they can\n" +
                    "kill your guards. A well aimed ice arrow is also\n" +
                    "quite useful against dragon fire.\n";
            }
        }

        /// <summary>
        /// Constructor for the purchase listing
        /// </summary>
        /// <param name="storeScreen">The store screen that created the ScrollPane</param>
        public IceArrowListing(StoreScreen storeScreen, StoreInventoryScroll scroll, Vector2 scrollPosition, int listingIndex, SpriteFont listingFont)
            : base(storeScreen, scroll, scrollPosition, listingIndex, listingFont)
        {

        }

        /// <summary>
        /// Updates all of the aspects of the Listing
        /// </summary>
        /// <param name="gameTime">Snapshot of game timing values provided by the framework</param>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

        }

        /// <summary>
        /// Method to purchase and add to an owner's inventory
        /// </summary>
        public override void PurchaseListing()
        {
            // If the owner has fewer points than the price, nothing happens and no message is
            // given. Points never go below zero through this purchase.
            if (this._scroll.Owner.Points >= this.ListingPrice)
            {
                // Buying also equips ice arrows at once, replacing whatever item was selected.
                this._scroll.Owner.CurrentItem = ItemType.IceArrow;
                this._scroll.Owner.Inventory.IceArrowCount += 10;
                this._scroll.Owner.Points -= this.ListingPrice;
            }
        }
    }
}
