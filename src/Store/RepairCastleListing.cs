/*
 * Defines the store listing that hires a repairman for 30 points. The quantity shown is the number
 * of repairmen now in the game, not an inventory count. The listing is disabled during Update once
 * the game reports no space for more. Buying adds a new Repairman owned by the buyer to the
 * gameplay screen and deducts the price.
 */
using System.Linq;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using ArrowInTheKnee.GameObjects;

namespace ArrowInTheKnee.Store
{
    class RepairCastleListing : StoreInventoryListing
    {
        private const int RepairCastlePrice = 30;

        private static Texture2D _repairCastleIcon;

        public static void LoadContent(ContentManager content)
        {
            _repairCastleIcon = content.Load<Texture2D>(@"Bitmaps\Repair");
        }

        //Abstract implementations
        protected override string ListingQuantity
        {
            get 
            {
                // Shows nothing when no repairmen are in play; otherwise a space and the live
                // count, such as a space followed by 2.
                if (0 == _scroll.Owner.Game.NumRepairmenInGame) { return string.Empty; }
                return " " + _scroll.Owner.Game.NumRepairmenInGame.ToString();
            }
        }
        protected override Texture2D ListingIcon { get { return _repairCastleIcon; } }
        protected override string ListingDescription { get { return "Hire\nrepairman"; } }
        public override int ListingPrice { get { return RepairCastlePrice; } }
        public override string ListingHelp
        {
            get
            {
                return "A healthy castle is key to staying alive, but even\n" +
                    "the best players get their castle damaged from time\n" +
                    "to time. Hire a cheerful repairman, and he'll work\n" +
                    "dilligently to fix up your castle, then flip around\n" +
                    "and fend off enemies with his hammer once the\n" +
                    "castle's done. What a guy!\n";
            }
        }

        //Special stuffs
        public RepairCastleListing(StoreScreen storeScreen, StoreInventoryScroll scroll,
            Vector2 scrollPosition, int listingIndex, SpriteFont listingFont)
            : base(storeScreen, scroll, scrollPosition, listingIndex, listingFont)
        {
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Checked every frame, so the listing is disabled as soon as the game reports no room
            // for more repairmen.
            if (!_scroll.Owner.Game.SpaceForMoreRepairmen) { Disabled = true; }
        }

        public override void PurchaseListing()
        {
            // With 45 points a hire leaves 15; with fewer than 30 points the call does nothing.
            if (_scroll.Owner.Points >= ListingPrice)
            {
                _scroll.Owner.Game.AddObject(new Repairman(_scroll.Owner.Game, _scroll.Owner));
                _scroll.Owner.Points -= ListingPrice;
            }
        }
    }
}
