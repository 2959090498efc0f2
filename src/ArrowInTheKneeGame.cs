#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using ArrowInTheKnee.Screens;
#endregion

namespace ArrowInTheKnee
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class ArrowInTheKneeGame : Microsoft.Xna.Framework.Game
    {
        GraphicsDeviceManager graphics;

        static readonly string[] preloadAssets =
        {
            "Bitmaps\\Gradient",
        };

        public static bool IsTrialMode;
        public static Random random = new Random();
        ScreenManager screenManager;
        public static bool DemoMode = false;

        public ArrowInTheKneeGame()
        {
            Content.RootDirectory = "Content";
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            screenManager = new ScreenManager(this);
            this.Components.Add(screenManager);
            this.Components.Add(new GamerServicesComponent(this));
            screenManager.AddScreen(new LogoScreen(), null);
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            foreach (string asset in preloadAssets)
            {
                Content.Load<object>(asset);
            }

            Jukebox.LoadIntro(Content);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            graphics.GraphicsDevice.Clear(Color.Black);
            base.Draw(gameTime);
        }

        protected override void OnActivated(object sender, EventArgs args)
        {
            base.OnActivated(sender, args);
            IsTrialMode = Guide.IsTrialMode;
        }
    }
#if WINDOWS || XBOX
    static class Program
    {
        static void Main()
        {
            using (ArrowInTheKneeGame game = new ArrowInTheKneeGame())
            {
                game.Run();
            }
        }
    }
#endif
}
