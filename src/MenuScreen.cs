using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace ArrowInTheKnee
{
    /// <summary>
    /// Base class for screens that contain a menu of options. The user can
    /// move up and down to select an entry, or cancel to back out of the screen.
    /// </summary>
    abstract class MenuScreen : GameScreen
    {
        /// <summary>
        /// The zero-based index of the menu item that is selected
        /// by the player.
        /// </summary>
        int selectedEntry = 0;

        /// <summary>
        /// The text of the menu (i.e. Title)
        /// </summary>
        string menuTitle;

        /// <summary>
        /// Gets the list of menu entries, so derived classes can add
        /// or change the menu contents.
        /// </summary>
        protected IList<MenuEntry> MenuEntries
        {
            get { return menuEntries; }
        }

        /// <summary>
        /// The list of menu entries.
        /// </summary>
        List<MenuEntry> menuEntries = new List<MenuEntry>();

        /// <summary>
        /// Bounds of all entries, reset and filled each time positions are recomputed, then used
        /// for the backdrop.
        /// </summary>
        Vector2 backgroundRectMin = new Vector2(float.MaxValue, float.MaxValue);
        Vector2 backgroundRectMax = new Vector2(float.MinValue, float.MinValue);

        /// <summary>
        /// Constructor.
        /// </summary>
        public MenuScreen(string menuTitle)
        {
            this.menuTitle = menuTitle;

            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        /// <summary>
        /// Responds to user input, changing the selected entry and accepting
        /// or cancelling the menu.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // Move to the previous menu entry?
            if (input.IsMenuUp(ControllingPlayer))
            {
                selectedEntry--;

                // Wraps to the last entry. With an empty list this gives -1, and selecting it
                // would throw.
                if (selectedEntry < 0)
                    selectedEntry = menuEntries.Count - 1;
            }

            // Move to the next menu entry?
            if (input.IsMenuDown(ControllingPlayer))
            {
                selectedEntry++;

                if (selectedEntry >= menuEntries.Count)
                    selectedEntry = 0;
            }

            PlayerIndex playerIndex;
            // Accept or cancel the menu?
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                OnSelectEntry(selectedEntry, playerIndex);
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                OnCancel(playerIndex);
            }
        }

        protected virtual void OnSelectEntry(int entryIndex, PlayerIndex playerIndex)
        {
            menuEntries[entryIndex].OnSelectEntry(playerIndex);
        }

        protected virtual void OnCancel(PlayerIndex playerIndex)
        {
                ExitScreen();
        }

        protected void OnCancel(object sender, PlayerIndexEventArgs e)
        {
            OnCancel(e.PlayerIndex);
        }

        protected virtual void UpdateMenuEntryLocations()
        {
            // make the menu slide into place during transitions, using a
            // power curve to make things look more interesting (this makes
            // the movement slow down as it nears the end).
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);

            // start at Y = 335 (under the MenuEntry.
            Vector2 position = new Vector2(0f, 335);

            backgroundRectMin = new Vector2(float.MaxValue, float.MaxValue);
            backgroundRectMax = new Vector2(float.MinValue, float.MinValue);

            // update each menu entry's location in turn
            for (int i = 0; i < menuEntries.Count; i++)
            {
                MenuEntry menuEntry = menuEntries[i];

                // each entry is to be centered horizontally
                position.X = ScreenManager.GraphicsDevice.Viewport.Width / 2 - menuEntry.GetWidth(this) / 2;

                // Entries slide in from the left and leave to the right at twice that distance.
                if (ScreenState == ScreenState.TransitionOn)
                    position.X -= transitionOffset * 256;
                else
                    position.X += transitionOffset * 512;

                // set the entry's position
                menuEntry.Position = position;

                // Running min/max over entries gives the backdrop box.
                if (backgroundRectMin.X > position.X)
                {
                    backgroundRectMin.X = position.X;
                }
                if (backgroundRectMin.Y > position.Y)
                {
                    backgroundRectMin.Y = position.Y;
                }
                
                if (backgroundRectMax.X < position.X + menuEntry.GetWidth(this))
                {
                    backgroundRectMax.X = position.X + menuEntry.GetWidth(this);
                }
                if (backgroundRectMax.Y < position.Y + menuEntry.GetHeight(this))
                {
                    backgroundRectMax.Y = position.Y + menuEntry.GetHeight(this);
                }

                // move down for the next entry the size of this entry
                position.Y += menuEntry.GetHeight(this);
            }
        }

        /// <summary>
        /// Updates the menu.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Update each nested MenuEntry object.
            for (int i = 0; i < menuEntries.Count; i++)
            {
                bool isSelected = IsActive && (i == selectedEntry);

                menuEntries[i].Update(this, isSelected, gameTime);
            }
        }

        /// <summary>
        /// Draws the menu.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Positions must be recomputed before drawing the backdrop, since it reads bounds set
            // there.
            UpdateMenuEntryLocations();
            // make sure our entries are in the right place before we draw them

            GraphicsDevice graphics = ScreenManager.GraphicsDevice;
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;

            spriteBatch.Begin();

            // With no entries the bounds stay at the float extremes, so the backdrop is skipped.
            if (0 < menuEntries.Count)
            {
                // The box extends 20 pixels left, right and above the entries, with none below.
                spriteBatch.Draw(this.ScreenManager.BlankTexture, new Rectangle(
                    (int)backgroundRectMin.X - 20,
                    (int)backgroundRectMin.Y - 20,
                    (int)(40 + backgroundRectMax.X - backgroundRectMin.X),
                    (int)(20 + backgroundRectMax.Y - backgroundRectMin.Y)),
                    Color.Black * TransitionAlpha * 0.6f);
            }

            // Draw each menu entry in turn.
            for (int i = 0; i < menuEntries.Count; i++)
            {
                MenuEntry menuEntry = menuEntries[i];

                bool isSelected = IsActive && (i == selectedEntry);

                menuEntry.Draw(this, isSelected, gameTime);
            }

            // make the menu slide into place during transitions, using a
            // power curve to make things look more interesting (this makes
            // the movement slow down as it nears the end).
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);

            // Make the menu title slide into place during transitions.
            Vector2 titlePosition = new Vector2(graphics.Viewport.Width / 2, 80);
            // Half the text size as origin makes titlePosition the title's center.
            Vector2 titleOrigin = font.MeasureString(menuTitle) / 2;
            Color titleColor = new Color(192, 192, 192) * TransitionAlpha;
            float titleScale = 1.25f;

            // The title slides up by up to 100 pixels during transitions.
            titlePosition.Y -= transitionOffset * 100;

            // Draw the menu title.
            spriteBatch.DrawString(font, menuTitle, titlePosition, titleColor, 0,
                                   titleOrigin, titleScale, SpriteEffects.None, 0);

            spriteBatch.End();
        }
    }
}
