/*
 * Serves as the base for one row in the store scroll. Subclasses supply the quantity text, icon,
 * description, price, help text and purchase action, and this class lays them out and draws them.
 * The constructor fixes every column position once from the row index. Draw overlays a shade for
 * the selected and disabled states, and ShowListingHelp pushes a message box onto the store's
 * screen manager. The static LoadContent must run before any row is drawn, since both overlays use
 * its texture.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace ArrowInTheKnee.Store
{
    abstract class StoreInventoryListing
    {
        #region Screen and Scroll References
        protected StoreScreen _storeScreen;
        protected StoreInventoryScroll _scroll;
        private int _listingIndex;
        #endregion

        // Renders
        private SpriteFont _listingFont;
        private Vector2 _listingPosition;
        private Vector2 _countPosition;
        private Vector2 _iconPosition;
        private Vector2 _descriptionPosition;
        private Vector2 _pricePosition;
        protected abstract string ListingQuantity { get; }
        protected abstract Texture2D ListingIcon { get; }
        protected abstract string ListingDescription { get; }

        public bool Disabled { get; set; }
        public bool Selected { get; set; }
        public abstract int ListingPrice { get; }
        public abstract string ListingHelp { get; }

        #region Formatting Constants
        /// <summary>
        /// Rows are 55 by 232 pixels, and the offsets are fractions of that width, so count, icon,
        /// description and price start at about 2, 35, 74 and 183 pixels from the row's left edge.
        /// </summary>
        private const float ListingHeight = 55f;
        private const float ListingWidth = 232f;
        private const float CountOffset = 0.01f;
        private const float IconOffset = 0.15f;
        private const float DescriptionOffset = 0.32f;
        private const float PriceOffset = 0.79f;
        #endregion

        #region Texture Loading
        private static Texture2D _selectedListingBox;

        public static void LoadContent(ContentManager content)
        {
            _selectedListingBox = content.Load<Texture2D>(@"Bitmaps\Blank");
        }
        #endregion

        public StoreInventoryListing(StoreScreen storeScreen, StoreInventoryScroll scroll, 
            Vector2 scrollPosition, int listingIndex, SpriteFont listingFont)
        {
            _storeScreen = storeScreen;
            _scroll = scroll;
            _listingIndex = listingIndex;
            // Rows stack downward by index: index 2 starts 110 pixels below the scroll position.
            _listingPosition = scrollPosition + new Vector2(0f, listingIndex * ListingHeight);
            _listingFont = listingFont;

            // Centres one line of text vertically: the row's middle is 27.5 pixels down, minus
            // half the height of a sample string.
            _countPosition = new Vector2(_listingPosition.X + ListingWidth * CountOffset, _listingPosition.Y + ListingHeight / 2f - 
                listingFont.MeasureString("123").Y / 2.0f);
            // ListingIcon is abstract and read here, inside the base constructor, so a subclass's
            // icon must not depend on fields that its own constructor body sets.
            _iconPosition = new Vector2(_listingPosition.X + ListingWidth * IconOffset, _listingPosition.Y + ListingHeight / 2f
                - ListingIcon.Height / 2f);
            // Raised by a full line height rather than half, so a two-line description is centred
            // on the row.
            _descriptionPosition = new Vector2(_listingPosition.X + ListingWidth * DescriptionOffset, _listingPosition.Y +
                ListingHeight / 2f - listingFont.MeasureString("123").Y);
            _pricePosition = new Vector2(_listingPosition.X + ListingWidth * PriceOffset, _listingPosition.Y + ListingHeight / 2f
                - listingFont.MeasureString("123").Y / 2.0f);
        }

        public abstract void PurchaseListing();

        public virtual void Update(GameTime gameTime)
        {
        }

        public void Draw(SpriteBatch sb, float transitionAlpha)
        {
            // Multiplying by the transition alpha fades the text along with the screen.
            Color textColor = Color.White * transitionAlpha;

            if (Selected)
            {
                // Draw box around listing
                Rectangle boxRectangle = new Rectangle((int)_listingPosition.X, (int)_listingPosition.Y,
                    (int)ListingWidth, (int)ListingHeight);
                Color boxColor = new Color(.5f, .5f, .5f, .5f);
                sb.Draw(_selectedListingBox, boxRectangle, boxColor);
            }

            // Drawn after the selection box, so a disabled row that is also selected shows both
            // shades, and its text turns black.
            if (Disabled)
            {
                Rectangle boxRectangle = new Rectangle((int)_listingPosition.X, (int)_listingPosition.Y,
                    (int)ListingWidth, (int)ListingHeight);
                Color boxColor = new Color(0f, 0f, 0f, 0.3f);
                sb.Draw(_selectedListingBox, boxRectangle, boxColor);
                textColor = Color.Black * transitionAlpha; 
            }

            sb.DrawString(_listingFont, ListingQuantity, _countPosition, textColor);
            sb.Draw(ListingIcon, _iconPosition, textColor);
            sb.DrawString(_listingFont, ListingDescription, _descriptionPosition, textColor);

            // A price of zero or less is left off.
            if (ListingPrice > 0)
            {
                sb.DrawString(_listingFont, @"$" + ListingPrice.ToString(),
                    _pricePosition, textColor);
            }
        }

        public void ShowListingHelp()
        {
            // Line breaks in the description are replaced by spaces before it is passed to the
            // message box.
            MessageBoxScreen screen = new MessageBoxScreen(ListingHelp, false,
                "Go back", null, ListingIcon, ListingDescription.Replace('\n', ' '));

            _storeScreen.ScreenManager.AddScreen(screen, null);
        }
    }
}
