using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ArrowInTheKnee.GameObjects;
using ArrowInTheKnee.Screens;
using ArrowInTheKnee.Store;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace ArrowInTheKnee.Tests
{
    /// <summary>
    /// The store, item, trial-limit and victory jobs, each through the real game stepped frame by
    /// frame, with gamepad and keyboard state put into its input.
    /// </summary>
    public class StoreTests
    {
        [Fact]
        public void StoreAfterAWaveSellsFromEachPlayersScrollAndClosesWhenAllHaveFinished()
        {
            using (var game = new GameHarness())
            {
                GameplayScreen gameplay = Play(game, false);
                ClearWave(game, gameplay);

                // In tutorial mode the store's info box comes first.
                var info = game.Top<MessageBoxScreen>();
                Assert.StartsWith("Welcome to the store!", Message(info));
                game.Press(Keys.Enter);
                game.StepSeconds(0.3, false);
                StoreScreen store = game.Top<StoreScreen>();
                StoreInventoryScroll[] scrolls = Scrolls(store);
                Player one = Players(gameplay)[0];
                Assert.Same(one, scrolls[0].Owner);
                Assert.Null(scrolls[1].Owner);

                // Pad Two joins from its scroll.
                game.Press(PlayerIndex.Two, Buttons.A);
                Assert.NotNull(Players(gameplay)[1]);
                Assert.Same(Players(gameplay)[1], scrolls[1].Owner);

                // Down twice picks Ice Arrow; A buys it.
                one.Points = 100;
                game.Press(PlayerIndex.One, Buttons.DPadDown);
                game.Press(PlayerIndex.One, Buttons.DPadDown);
                Assert.Equal(2, Selected(scrolls[0]));
                game.Press(PlayerIndex.One, Buttons.A);
                Assert.Equal(30, one.Points);
                Assert.Equal(10, one.Inventory.IceArrowCount);
                Assert.Equal(ItemType.IceArrow, one.CurrentItem);

                // Now out of reach: the box says so and nothing is charged.
                game.Press(PlayerIndex.One, Buttons.A);
                Assert.StartsWith("You either can't afford this item", Message(game.Top<MessageBoxScreen>()));
                game.Press(Keys.Enter);
                game.StepSeconds(0.3, false);
                Assert.Equal(30, one.Points);

                // X shows the help of an affordable listing: Repair Castle, five up from Ice Arrow
                // through the wrap.
                for (int i = 0; i < 5; i++)
                    game.Press(PlayerIndex.One, Buttons.DPadUp);
                Assert.Equal(6, Selected(scrolls[0]));
                game.Press(PlayerIndex.One, Buttons.X);
                Assert.Equal(Listings(scrolls[0])[6].ListingHelp, Message(game.Top<MessageBoxScreen>()));
                game.Press(Keys.Enter);
                game.StepSeconds(0.3, false);

                // B finishes; the store waits for Two, then closes and the next wave begins.
                game.Press(PlayerIndex.One, Buttons.B);
                Assert.True(scrolls[0].IsDismissed);
                game.StepSeconds(0.6, false);
                Assert.Same(store, game.Top<StoreScreen>());
                game.Press(PlayerIndex.Two, Buttons.B);
                game.StepUntil(() => !game.Screens.Contains(store), 1);
                game.StepUntil(() => gameplay.CurrentWaveNumber == 2, 1);
            }
        }

        // ---- helpers ----

        /// <summary>
        /// Main menu, Play Game, then select on the instruction screen: player One's game, past the
        /// tutorial and the first wave's box. Full mode sets both trial flags false first.
        /// </summary>
        static GameplayScreen Play(GameHarness game, bool full)
        {
            ArrowInTheKneeGame.random = new Random(12);
            if (full)
                Guide.IsTrialMode = ArrowInTheKneeGame.IsTrialMode = false;
            game.StartToMainMenu();
            game.Press(Keys.Enter);
            game.Press(Keys.Enter);
            game.StepUntil(() => game.Top<GameplayScreen>() != null, 2);
            GameplayScreen gameplay = game.Top<GameplayScreen>();
            if (!full)
            {
                game.StepUntil(() => game.Top<MessageBoxScreen>() != null, 2, false);
                game.Press(Keys.Enter);
                Set(GameHarness.Private<object>(gameplay, "_tutorialManager"), "_currentState", 3);
            }
            game.StepUntil(() => gameplay.CurrentWaveNumber == 1 && game.Top<MessageBoxScreen>() != null, 3, false);
            return gameplay;
        }

        /// <summary>
        /// Ends the current wave at once while its box is up, then dismisses the box and "Wave
        /// Complete!" and returns the store that follows, once it has come on.
        /// </summary>
        static StoreScreen ClearWave(GameHarness game, GameplayScreen gameplay)
        {
            EndWave(game, gameplay);
            game.StepUntil(() => game.Top<StoreScreen>() != null, 2, false);
            StoreScreen store = game.Top<StoreScreen>();
            game.Step();
            return store;
        }

        /// <summary>
        /// Empties the current wave through the wave manager while the wave's box is up, then
        /// dismisses that box and "Wave Complete!".
        /// </summary>
        static void EndWave(GameHarness game, GameplayScreen gameplay)
        {
            object waveManager = GameHarness.Private<object>(gameplay, "_waveManager");
            waveManager.GetType().GetMethod("InstantKillAddBaddies").Invoke(waveManager, new object[] { Players(gameplay) });
            game.StepUntil(() => game.Top<MessageBoxScreen>() != null && game.Top<MessageBoxScreen>().ScreenState == ScreenState.Active, 2, false);
            game.Press(Keys.Enter);
            game.StepUntil(() => game.Top<MessageBoxScreen>() != null && Message(game.Top<MessageBoxScreen>()) == "Wave Complete!", 2, false);
            game.Press(Keys.Enter);
        }

        static Player[] Players(GameplayScreen gameplay)
        {
            return GameHarness.Private<Player[]>(gameplay, "_players");
        }

        static StoreInventoryScroll[] Scrolls(StoreScreen store)
        {
            return GameHarness.Private<StoreInventoryScroll[]>(store, "_inventoryScrolls");
        }

        static List<StoreInventoryListing> Listings(StoreInventoryScroll scroll)
        {
            return GameHarness.Private<List<StoreInventoryListing>>(scroll, "_scrollListings");
        }

        static int Selected(StoreInventoryScroll scroll)
        {
            return GameHarness.Private<int>(scroll, "_selectedListing");
        }

        static string Message(GameScreen box)
        {
            return GameHarness.Private<string>(box, "_message");
        }

        static void Set(object owner, string name, object value)
        {
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (field != null)
                {
                    field.SetValue(owner, field.FieldType.IsEnum ? Enum.ToObject(field.FieldType, value) : value);
                    return;
                }
            }
            throw new MissingMemberException(owner.GetType().Name, name);
        }
    }
}
