using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace ArrowInTheKnee.Store
{
    /// <summary>
    /// Shop entry priced at 40 points that adds one city guard to the buying player.
    /// </summary>
    class RecruitGuardListing : StoreInventoryListing
    {
        private const int RecruitGuardPrice = 40;

        static Texture2D _recruitGuardIcon;
        
        public static void LoadContent(ContentManager content)
        {
            _recruitGuardIcon = content.Load<Texture2D>(@"Bitmaps\Recruit");
        }

        /// <summary>
        /// Shows the game-wide guard count, not the owner's, and shows nothing when it is zero.
        /// </summary>
        protected override string ListingQuantity { get { if (_scroll.Owner.Game.NumCityGuardsInGame == 0) return String.Empty; else return " " + _scroll.Owner.Game.NumCityGuardsInGame.ToString(); } }
        protected override Texture2D ListingIcon { get { return _recruitGuardIcon; } }
        protected override string ListingDescription { get { return "Recruit\nguard"; } }
        public override int ListingPrice { get { return RecruitGuardPrice; } }
        public override string ListingHelp 
        { 
            get 
            { 
                return "A power shot to the knee of an adventurer will\nrecruit him as a guard (after he gets a chance to\nbandage his knee), but sometimes you need a few\ninstant mercenaries. This is for those times.\n"; 
            } 
        }
        /// <summary>
        /// Constructs a new recruit guard listing.
        /// </summary>
        /// <param name="storeScreen">The parent store screen.</param>
        /// <param name="scroll">The scroll that this listing is part of.</param>
        /// <param name="scrollPosition">The position of the parent scroll.</param>
        /// <param name="listingIndex">The position of this listing immediately following the function call as considered from the scroll's top-left corner.</param>
        /// <param name="listingFont">The font to be used by this listing.</param>
        public RecruitGuardListing(StoreScreen storeScreen, StoreInventoryScroll scroll, Vector2 scrollPosition, int listingIndex, SpriteFont listingFont)
            : base(storeScreen, scroll, scrollPosition, listingIndex, listingFont)
        {
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            // Only ever sets Disabled to true; re-enabling is left to the base Update.
            if (!_scroll.Owner.CanAddCityGuard()) Disabled = true;
        }
        
        public override void PurchaseListing()
        {
            // The purchase is silently ignored when points fall short.
            if (_scroll.Owner.Points >= ListingPrice)
            {
                // Adds the guard before taking the points, and does not check CanAddCityGuard
                // here, so the limit relies on the listing being disabled.
                _scroll.Owner.AddCityGuard();
                _scroll.Owner.Points -= ListingPrice;
            }
        }
    }
}
