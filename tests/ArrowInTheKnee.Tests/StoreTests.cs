/*
 * Drives the real game through GameHarness into play and the store between waves, then checks
 * purchases, item use, the trial limit and victory. Play brings the game to wave 1 with its box
 * up. ClearWave and EndWave empty the wave through the wave manager's InstantKillAddBaddies and
 * dismiss boxes until the store appears, and JumpToWave writes the private wave counter and status
 * so that dismissing the box starts a later wave. Internal state is read with GameHarness.Private
 * and written with Set, both by field name, so these tests depend on the game's private field
 * names and on the numbers stored in its private enums.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ArrowInTheKnee.GameObjects;
using ArrowInTheKnee.Screens;
using ArrowInTheKnee.Store;
using Microsoft.Xna.Framework;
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
                // Trial play with player One alone, ended straight after the first wave.
                GameplayScreen gameplay = Play(game, false);
                ClearWave(game, gameplay);

                // In tutorial mode the store's info box comes first.
                var info = game.Top<MessageBoxScreen>();
                Assert.StartsWith("Welcome to the store!", Message(info));
                game.Press(Keys.Enter);
                game.StepSeconds(0.3, false);
                StoreScreen store = game.Top<StoreScreen>();
                // Each scroll belongs to one player slot, and only joined players own one, so the
                // second scroll has no owner until pad Two joins.
                StoreInventoryScroll[] scrolls = Scrolls(store);
                Player one = Players(gameplay)[0];
                Assert.Same(one, scrolls[0].Owner);
                Assert.Null(scrolls[1].Owner);

                // Pad Two joins from its scroll.
                game.Press(PlayerIndex.Two, Buttons.A);
                // Pressing A on an unowned scroll joins that pad as a new player, and the scroll
                // takes the new player as its owner.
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
                // 30 is below the 70 price, so this A brings the refusal box.
                Assert.StartsWith("You either can't afford this item", Message(game.Top<MessageBoxScreen>()));
                game.Press(Keys.Enter);
                game.StepSeconds(0.3, false);
                Assert.Equal(30, one.Points);

                // X shows the help of an affordable listing: Repair Castle, five up from Ice Arrow
                // through the wrap.
                for (int i = 0; i < 5; i++)
                    game.Press(PlayerIndex.One, Buttons.DPadUp);
                // Five Ups from listing 2 pass 1 and 0, then wrap to 8 and 7 and land on 6, which
                // costs 30, exactly the points One has.
                Assert.Equal(6, Selected(scrolls[0]));
                game.Press(PlayerIndex.One, Buttons.X);
                // X shows the listing's own help text as the box message, unchanged.
                Assert.Equal(Listings(scrolls[0])[6].ListingHelp, Message(game.Top<MessageBoxScreen>()));
                game.Press(Keys.Enter);
                game.StepSeconds(0.3, false);

                // B finishes; the store waits for Two, then closes and the next wave begins.
                game.Press(PlayerIndex.One, Buttons.B);
                // B marks only One's scroll as dismissed, and the store is still the topmost store
                // screen 0.6 s later.
                Assert.True(scrolls[0].IsDismissed);
                game.StepSeconds(0.6, false);
                Assert.Same(store, game.Top<StoreScreen>());
                game.Press(PlayerIndex.Two, Buttons.B);
                game.StepUntil(() => !game.Screens.Contains(store), 1);
                game.StepUntil(() => gameplay.CurrentWaveNumber == 2, 1);
            }
        }

        [Fact]
        public void EveryListingTakesItsPriceAndAppliesOnEachJoinedScrollFromTheKeyboard()
        {
            using (var game = new GameHarness())
            {
                // Full mode with pad Two joining, so both scrolls are owned. Without the tutorial
                // no info box comes first, and the store itself is on top.
                GameplayScreen gameplay = Play(game, true, PlayerIndex.Two);
                StoreScreen store = ClearWave(game, gameplay);
                Assert.Same(store, game.Top<GameScreen>());
                Player[] players = Players(gameplay);
                // Take(2) covers the two joined players; the array has no players in the remaining
                // slots.
                foreach (Player player in players.Take(2))
                    player.Points = 1000;

                // Each listing in order: its price, then what it gave, for both players at once.
                int[] prices = { 40, 45, 70, 90, 110, 150, 30, 40 };
                // Each gain reads 1 after one purchase: levels start at 1, ice arrows come in tens
                // and tar arrows in fives, and repairmen and guards are counted for the whole
                // game, so one hire by each of the two players gives 2.
                Func<Player, int>[] gains =
                {
                    p => p.Inventory.QuiverLevel - 1,
                    p => p.Inventory.ReloadLevel - 1,
                    p => p.Inventory.IceArrowCount / 10,
                    p => p.Inventory.TarArrowCount / 5,
                    p => p.Inventory.PowerPotionCount,
                    p => p.Inventory.PatellaSmasherCount,
                    p => gameplay.NumRepairmenInGame / 2,
                    p => gameplay.NumCityGuardsInGame / 2,
                };
                int points = 1000;
                for (int i = 0; i < prices.Length; i++)
                {
                    game.Press(Keys.Enter);
                    points -= prices[i];
                    foreach (Player player in players.Take(2))
                    {
                        Assert.Equal(points, player.Points);
                        Assert.Equal(1, gains[i](player));
                    }
                    game.Press(Keys.Down);
                }
                // Listings 6 and 7 hire people and give no item, so the held item stays the last
                // item bought, the Patella Smasher.
                Assert.Equal(ItemType.PatellaSmasher, players[1].CurrentItem);

                // Escape finishes both scrolls. In the next wave the quivers hold ten, the
                // repairmen mend the castle and the guards stand in the field.
                gameplay.castle.Damage(20);
                game.Press(Keys.Escape);
                game.StepUntil(() => gameplay.CurrentWaveNumber == 2 && game.Top<MessageBoxScreen>() != null, 2, false);
                Assert.Equal(10, players[1].Ammo);
                game.Press(Keys.Enter);
                game.StepSeconds(2.5, false);
                // The castle took 20 damage before the wave. The range shows that mending has
                // begun within 2.5 s but is not finished.
                Assert.InRange(gameplay.castle.Health, 82, 99);
                // The two guards bought, one per player, stand alive in the field.
                Assert.Equal(2, Objects<CityGuard>(gameplay).Count(guard => guard.IsAlive));
            }
        }

        [Fact]
        public void UpgradesCostMoreFromLevelFiveAndListingsStopAtTheirMaximum()
        {
            using (var game = new GameHarness())
            {
                // Full mode with player One alone and enough points for every price below.
                GameplayScreen gameplay = Play(game, true);
                StoreScreen store = ClearWave(game, gameplay);
                Player one = Players(gameplay)[0];
                one.Points = 10000;

                // Quiver, then reload: 40 or 45 a level below 5, half as much again from 5, none past 8.
                int[][] prices = { new[] { 160, 300, 480 }, new[] { 180, 337, 540 } };
                for (int listing = 0; listing < 2; listing++)
                {
                    // The lambdas read the loop variable listing only within the same pass, so
                    // each one sees that pass's listing.
                    Func<int> level = () => listing == 0 ? one.Inventory.QuiverLevel : one.Inventory.ReloadLevel;
                    Action<int> setLevel = l => { if (listing == 0) one.Inventory.QuiverLevel = l; else one.Inventory.ReloadLevel = l; };
                    setLevel(4);
                    foreach (int price in prices[listing])
                    {
                        int before = one.Points;
                        game.Press(PlayerIndex.One, Buttons.A);
                        Assert.Equal(price, before - one.Points);
                        if (level() == 6)
                            setLevel(8);
                    }
                    Assert.Equal(9, level());
                    // Past the maximum the listing refuses: the box appears, the level stays at 9
                    // and no points are taken.
                    ExpectCantAfford(game, () => one.Points, 9, level);
                    // Down moves from the quiver to the reload listing, and after the second pass
                    // on to listing 2.
                    game.Press(PlayerIndex.One, Buttons.DPadDown);
                }

                // Four repairmen at most, then forty guards.
                for (int i = 0; i < 4; i++)
                    game.Press(PlayerIndex.One, Buttons.DPadDown);
                // Four Downs from listing 2 reach listing 6, the repairmen, and four As hire up to
                // the cap.
                for (int i = 0; i < 4; i++)
                    game.Press(PlayerIndex.One, Buttons.A);
                Assert.Equal(4, gameplay.NumRepairmenInGame);
                ExpectCantAfford(game, () => one.Points, 4, () => gameplay.NumRepairmenInGame);

                game.Press(PlayerIndex.One, Buttons.DPadDown);
                // Setting the count to 39 leaves room for one hire before the cap of 40.
                gameplay.NumCityGuardsInGame = 39;
                game.Press(PlayerIndex.One, Buttons.A);
                Assert.Equal(40, gameplay.NumCityGuardsInGame);
                ExpectCantAfford(game, () => one.Points, 40, () => gameplay.NumCityGuardsInGame);
            }
        }

        [Fact]
        public void ResurrectRevivesTheOneDeadPlayerAtOnceAndAsksWhichWhenSeveralAreDead()
        {
            using (var game = new GameHarness())
            {
                // Three players, with pads Two and Three joining.
                GameplayScreen gameplay = Play(game, true, PlayerIndex.Two, PlayerIndex.Three);
                StoreScreen store = ClearWave(game, gameplay);
                Player[] players = Players(gameplay);
                // Resurrection costs 50, so the two paid revivals take the points from 200 to 150
                // and then to 100.
                players[0].Points = 200;

                // Up from the first listing wraps to Resurrect Player, disabled while all live.
                game.Press(PlayerIndex.One, Buttons.DPadUp);
                Assert.Equal(8, Selected(Scrolls(store)[0]));
                // While everyone is alive the listing acts as unaffordable even at 200 points, and
                // nothing is charged.
                ExpectCantAfford(game, () => players[0].Points, 200, () => players[0].Points);

                // With exactly one player dead, the purchase revives that player at once and opens
                // no menu.
                players[1].Kill();
                game.Press(PlayerIndex.One, Buttons.A);
                Assert.True(players[1].IsAlive);
                Assert.Equal(150, players[0].Points);

                // With two players dead, a menu lists them plus Cancel, and the 50 points are
                // already taken when it opens.
                players[1].Kill();
                players[2].Kill();
                game.Press(PlayerIndex.One, Buttons.A);
                var menu = game.Top<ResurrectPlayerMenuScreen>();
                Assert.Equal(new[] { "Player 2", "Player 3", "Cancel" }, GameHarness.MenuTexts(menu));
                Assert.Equal(100, players[0].Points);
                // Down picks Player 3, so only that slot is revived. The menu then closes back to
                // the store.
                game.Press(PlayerIndex.One, Buttons.DPadDown);
                game.Press(PlayerIndex.One, Buttons.A);
                Assert.False(players[1].IsAlive);
                Assert.True(players[2].IsAlive);
                game.StepSeconds(0.6, false);
                Assert.Same(store, game.Top<GameScreen>());
            }
        }

        [Fact]
        public void ShouldersCycleTheHeldItemAndEachUseTakesOneShownInThePlayersDisplay()
        {
            using (var game = new GameHarness())
            {
                GameplayScreen gameplay = Play(game, true);
                // Enter dismisses the first wave's box before the item checks.
                game.Press(Keys.Enter);
                Player one = Players(gameplay)[0];
                PlayerInventory inventory = one.Inventory;
                inventory.IceArrowCount = 2;
                inventory.TarArrowCount = 1;
                inventory.PowerPotionCount = 1;
                inventory.PatellaSmasherCount = 1;
                one.CurrentItem = ItemType.IceArrow;
                // The display keeps the held item and its text. shown joins the enum name to the
                // count text, so "TarArrow: 1" is TarArrow followed by ": 1".
                object display = GameHarness.Private<PlayerInfoDisplay[]>(gameplay, "_playerInfoDisplays")[0];
                Func<string> shown = () => GameHarness.Private<ItemType>(display, "_currentItem") + GameHarness.Private<string>(display, "_itemString");

                // From Ice Arrow, Right Shoulder moves to Tar Arrow. K on the keyboard steps on to
                // Power Potion, J steps back, and Left Shoulder then returns to Ice Arrow.
                game.Press(PlayerIndex.One, Buttons.RightShoulder);
                Assert.Equal("TarArrow: 1", shown());
                game.Press(Keys.K);
                Assert.Equal("PowerPotion: 1", shown());
                game.Press(Keys.J);
                game.Press(PlayerIndex.One, Buttons.LeftShoulder);
                Assert.Equal("IceArrow: 2", shown());

                // One use fires one ice arrow and drops the count from 2 to 1.
                Use(game, new Vector2(1f, 0f));
                Assert.Single(Objects<ArrowIce>(gameplay));
                Assert.Equal("IceArrow: 1", shown());

                // Using the last of an item moves on to the next one held.
                game.Press(PlayerIndex.One, Buttons.RightShoulder);
                // Right Shoulder selects Tar Arrow, and using its only arrow leaves the count at
                // 0.
                Use(game, new Vector2(1f, 0f));
                Assert.Single(Objects<ArrowTar>(gameplay));
                Assert.Equal(0, inventory.TarArrowCount);
                Assert.Equal("PowerPotion: 1", shown());

                // A single Y press uses the potion at once, and since no potion is left the held
                // item moves on.
                game.Press(PlayerIndex.One, Buttons.Y);
                Assert.True(GameHarness.Private<bool>(one, "_onPowerPotion"));
                Assert.Equal("PatellaSmasher: 1", shown());

                Use(game, new Vector2(1f, 0f));
                Assert.Single(Objects<PatellaSmasher>(gameplay));
                Assert.Equal(0, inventory.PatellaSmasherCount);
                // With the smasher spent, the cycle moves on to Ice Arrow, the only item still
                // held, with one left.
                Assert.Equal("IceArrow: 1", shown());
            }
        }

        [Fact]
        public void IceArrowsFreezeAndOnlyATarArrowBringsDownAShadowFireLeavingTar()
        {
            using (var game = new GameHarness())
            {
                GameplayScreen gameplay = Play(game, true);
                game.Press(Keys.Enter);
                Player one = Players(gameplay)[0];
                one.Inventory.IceArrowCount = 1;
                one.Inventory.TarArrowCount = 1;
                one.CurrentItem = ItemType.IceArrow;

                // Down and right from the wall: the ice arrow meets the grunt and stops it.
                var grunt = new Grunt(gameplay, new Vector2(560, 680), 0.15f);
                gameplay.AddObject(grunt);
                // The grunt stands to the right of and below the wall. The stick (1, −0.5) aims
                // there because a negative stick Y points down on screen.
                Use(game, new Vector2(1f, -0.5f));
                game.StepUntil(() => grunt.Frozen, 1, false);
                Vector2 frozenAt = grunt.Position;
                // Half a second later the frozen grunt has not moved.
                game.StepSeconds(0.5);
                Assert.Equal(frozenAt, grunt.Position);

                // Straight out, a standard arrow is taken by the shadow fire; a tar arrow kills it.
                var fire = new ShadowFire(gameplay, new Vector2(600, 400), Vector2.Zero, 1f);
                gameplay.AddObject(fire);
                // A fires a standard arrow, not the held item. It is held for one frame and then
                // let go.
                game.Hold(PlayerIndex.One, Buttons.A, new Vector2(1f, 0f));
                game.Step(1, false);
                game.Hold(PlayerIndex.One, 0, new Vector2(1f, 0f));
                game.StepSeconds(0.6, false);
                Assert.True(fire.IsAlive);
                // No standard arrow is still alive while the fire lives, so the fire absorbed the
                // shot.
                Assert.Empty(Objects<ArrowStandard>(gameplay).Where(a => a.IsAlive));

                // The held item is now the tar arrow, because the ice arrow was the last of its
                // kind.
                Use(game, new Vector2(1f, 0f));
                game.StepUntil(() => !fire.IsAlive, 1, false);
                game.Step();
                // The extra step lets the dead fire's tar appear; Objects also counts objects
                // still queued to join.
                Assert.Single(Objects<Tar>(gameplay));
            }
        }

        [Fact]
        public void PowerPotionChargesEveryShotForTenSecondsAndThePatellaSmasherFiresWhereAimedOnRelease()
        {
            using (var game = new GameHarness())
            {
                GameplayScreen gameplay = Play(game, true);
                game.Press(Keys.Enter);
                Player one = Players(gameplay)[0];
                one.Inventory.PowerPotionCount = 1;
                one.Inventory.PatellaSmasherCount = 1;
                one.CurrentItem = ItemType.PowerPotion;

                // H uses the held power potion from the keyboard.
                game.Press(Keys.H);
                // At 9.5 s the potion is still in effect, so the A shot is a charged arrow. At
                // 10.1 s it has run out, and the next shot is a standard arrow.
                game.StepSeconds(9.5, false);
                game.Press(PlayerIndex.One, Buttons.A);
                Assert.Single(Objects<ArrowCharged>(gameplay));
                game.StepSeconds(0.6, false);
                game.Press(PlayerIndex.One, Buttons.A);
                Assert.Single(Objects<ArrowCharged>(gameplay));
                Assert.Single(Objects<ArrowStandard>(gameplay));

                // Held, the smasher charges and follows the stick; let go, it fires down at the grunt.
                var grunt = new Grunt(gameplay, new Vector2(460, 680), 0.15f);
                gameplay.AddObject(grunt);
                // Held to the right, the smasher points along 0 rad. The stick (1, −1), with Y
                // flipped to point down on screen, turns it to π/4 while it charges.
                game.Hold(PlayerIndex.One, Buttons.Y, new Vector2(1f, 0f));
                game.StepSeconds(0.5, false);
                PatellaSmasher smasher = GameHarness.Private<PatellaSmasher>(one, "_patellaSmasher");
                Assert.Equal(0f, smasher.Rotation, 3);
                game.Hold(PlayerIndex.One, Buttons.Y, new Vector2(1f, -1f));
                game.Step(1, false);
                Assert.Equal(MathHelper.PiOver4, smasher.Rotation, 3);
                Assert.True(GameHarness.Private<bool>(smasher, "_charging"));
                Assert.True(grunt.IsAlive);
                // Letting go of Y fires the smasher. Within three frames the beam has killed the
                // grunt, and the last smasher is gone from the inventory.
                game.Hold(PlayerIndex.One, 0, new Vector2(1f, -1f));
                game.Step(3);
                Assert.False(grunt.IsAlive);
                Assert.Equal(0, one.Inventory.PatellaSmasherCount);
            }
        }

        [Fact]
        public void CyclingSkipsEmptyItemsWrapsBothWaysAndEndsAtNoneWhenAllAreUsed()
        {
            using (var game = new GameHarness())
            {
                // Only tar arrows and the smasher are held, so cycling alternates between those
                // two.
                GameplayScreen gameplay = Play(game, true);
                game.Press(Keys.Enter);
                Player one = Players(gameplay)[0];
                PlayerInventory inventory = one.Inventory;
                inventory.TarArrowCount = 1;
                inventory.PatellaSmasherCount = 1;

                // Nothing held yet: the shoulders leave it so.
                game.Press(PlayerIndex.One, Buttons.RightShoulder);
                Assert.Equal(ItemType.None, one.CurrentItem);

                // From Tar Arrow, Right skips the empty Power Potion and lands on the smasher.
                // Right again wraps past the end and over Ice Arrow back to Tar Arrow, and Left
                // wraps the other way.
                one.CurrentItem = ItemType.TarArrow;
                game.Press(PlayerIndex.One, Buttons.RightShoulder);
                Assert.Equal(ItemType.PatellaSmasher, one.CurrentItem);
                game.Press(PlayerIndex.One, Buttons.RightShoulder);
                Assert.Equal(ItemType.TarArrow, one.CurrentItem);
                game.Press(PlayerIndex.One, Buttons.LeftShoulder);
                Assert.Equal(ItemType.PatellaSmasher, one.CurrentItem);

                // A smasher held out is put away when the player cycles on.
                game.Hold(PlayerIndex.One, Buttons.Y);
                game.Step(1, false);
                PatellaSmasher smasher = GameHarness.Private<PatellaSmasher>(one, "_patellaSmasher");
                // Y stays down while Left Shoulder joins it, so the cycle happens in the middle of
                // the hold.
                game.Hold(PlayerIndex.One, Buttons.Y | Buttons.LeftShoulder);
                game.Step(1, false);
                Assert.Equal(ItemType.TarArrow, one.CurrentItem);
                Assert.True(smasher.IsOutOfGame);

                // Letting go of Y uses the item now held: the last tar arrow, so the smasher is next.
                game.Hold(PlayerIndex.One);
                // Hold with no buttons lets go of Y.
                game.Step(1, false);
                Assert.Single(Objects<ArrowTar>(gameplay));
                Assert.Equal(ItemType.PatellaSmasher, one.CurrentItem);
                Assert.Equal(1, inventory.PatellaSmasherCount);

                // Using the smasher, the last item held, leaves None, and the display drops its
                // item image.
                Use(game, new Vector2(1f, 0f));
                Assert.Equal(ItemType.None, one.CurrentItem);
                Assert.Null(GameHarness.Private<object>(GameHarness.Private<PlayerInfoDisplay[]>(gameplay, "_playerInfoDisplays")[0], "_itemImage"));
            }
        }

        [Fact]
        public void TrialEndsAtWaveSevenWithTheBuyScreenNoShootingAndNoGuards()
        {
            using (var game = new GameHarness())
            {
                // Trial mode with player One alone.
                GameplayScreen gameplay = Play(game, false);
                Player one = Players(gameplay)[0];
                Assert.True(ArrowInTheKneeGame.IsTrialMode);
                // One guard is placed in the field before the jump.
                one.AddCityGuard();
                // Jumping to wave 6 makes the following store the last one the trial reaches.
                JumpToWave(game, gameplay, 6);
                StoreScreen store = ClearWave(game, gameplay);
                Assert.Single(GameHarness.Private<List<GameObject>>(gameplay, "_friendliesInGame").OfType<CityGuard>());
                // Enter closes the store's tutorial info box.
                game.Press(Keys.Enter);
                game.StepSeconds(0.3, false);

                // The Patella Smasher: too dear at 149; once affordable, an upsell that charges nothing.
                one.Points = 149;
                // Five Downs reach listing 5, the smasher, priced 150, so 149 points are one
                // short.
                for (int i = 0; i < 5; i++)
                    game.Press(PlayerIndex.One, Buttons.DPadDown);
                ExpectCantAfford(game, () => one.Points, 149, () => one.Points);
                // At 230 points the trial shows the buy screen and sells nothing, so Escape leaves
                // both the points and the count unchanged.
                one.Points = 230;
                game.Press(PlayerIndex.One, Buttons.A);
                Assert.StartsWith("The Patella Smasher is magical purple beam of death", Message(game.Top<BuyGameScreen>()));
                game.Press(Keys.Escape);
                game.StepSeconds(0.6, false);
                Assert.Equal(230, one.Points);
                Assert.Equal(0, one.Inventory.PatellaSmasherCount);

                // One guard in the field and one hired just before wave 7.
                game.Press(PlayerIndex.One, Buttons.DPadDown);
                // Two Downs from listing 5 reach listing 7, the guards. With one guard already in
                // play, the count becomes 2.
                game.Press(PlayerIndex.One, Buttons.DPadDown);
                game.Press(PlayerIndex.One, Buttons.A);
                Assert.Equal(2, gameplay.NumCityGuardsInGame);
                // B finishes the only scroll, so wave 7 starts and the trial's end brings the buy
                // screen.
                game.Press(PlayerIndex.One, Buttons.B);
                game.StepUntil(() => game.Top<BuyGameScreen>() != null, 1, false);
                Assert.Equal(7, gameplay.CurrentWaveNumber);
                Assert.StartsWith("You're out arrows!", Message(game.Top<BuyGameScreen>()));

                // Escape on the buy screen leads to a message box. After it closes, gameplay is
                // back on top with no guards, and neither A nor Space fires an arrow or uses ammo.
                game.Press(Keys.Escape);
                game.StepUntil(() => game.Top<MessageBoxScreen>() != null, 1, false);
                game.Press(Keys.Enter);
                game.StepSeconds(0.6, false);
                Assert.Same(gameplay, game.Top<GameScreen>());
                Assert.Equal(0, gameplay.NumCityGuardsInGame);
                Assert.Empty(Objects<CityGuard>(gameplay));
                int ammo = one.Ammo;
                game.Press(PlayerIndex.One, Buttons.A);
                game.Press(Keys.Space);
                Assert.Equal(ammo, one.Ammo);
                Assert.Empty(Objects<Arrow>(gameplay));
            }
        }

        [Fact]
        public void ClearingWaveThirtyShowsVictoryWithTotalsThenTheCreditsThenTheMainMenu()
        {
            using (var game = new GameHarness())
            {
                // Full mode with pad Three joining. Player One's totals are preset so that One's
                // grade comes out as A++.
                GameplayScreen gameplay = Play(game, true, PlayerIndex.Three);
                Player[] players = Players(gameplay);
                players[0].TotalWavesDefeated = 29;
                players[0].TotalMoneyEarned = 500;
                players[0].TotalBaddiesKilled = 100;
                players[0].TotalGruntsShotInKnee = 20;
                // Clearing wave 30 adds one wave to every player's count: 29 + 1 = 30 for One, and
                // 1 for Three, who gets a D.
                JumpToWave(game, gameplay, 30);
                EndWave(game, gameplay);
                Assert.IsType<LoadingScreen>(game.Top<GameScreen>());
                game.StepUntil(() => game.Top<VictoryScreen>() != null, 2);
                // The victory screen sits over the credits, the main menu and the background, so
                // each screen that closes reveals the next.
                Assert.Equal(new[] { typeof(BackgroundScreen), typeof(MainMenuScreen), typeof(CreditsScreen), typeof(VictoryScreen) }, game.Screens.Select(s => s.GetType()));

                VictoryScreen victory = game.Top<VictoryScreen>();
                Assert.Same(players, GameHarness.Private<Player[]>(victory, "_players"));
                Assert.Equal(30, players[0].TotalWavesDefeated);
                Assert.Equal("A++", players[0].Grade);
                Assert.Equal(1, players[2].TotalWavesDefeated);
                Assert.Equal("D", players[2].Grade);

                game.StepSeconds(0.6);
                // After 0.6 s to come on, Enter closes the victory screen, and the next Enter
                // closes the credits.
                game.Press(Keys.Enter);
                game.StepSeconds(0.6, false);
                Assert.IsType<CreditsScreen>(game.Top<GameScreen>());
                game.Press(Keys.Enter);
                game.StepSeconds(0.6, false);
                Assert.IsType<MainMenuScreen>(game.Top<GameScreen>());
            }
        }

        // ---- helpers ----

        /// <summary>
        /// Main menu, Play Game, the joining pads' A, then select on the instruction screen: player
        /// One's game (with the joined pads), past the
        /// tutorial and the first wave's box. Full mode sets both trial flags false first.
        /// </summary>
        static GameplayScreen Play(GameHarness game, bool full, params PlayerIndex[] joining)
        {
            // In trial mode the first box is dismissed, and the tutorial manager's _currentState
            // is written as 3 through Set, which turns the number into the field's enum type.
            GameplayScreen gameplay = game.PlayGame(full, 12, joining);
            if (!full)
            {
                game.StepUntil(() => game.Top<MessageBoxScreen>() != null, 2, false);
                game.Press(Keys.Enter);
                Set(GameHarness.Private<object>(gameplay, "_tutorialManager"), "_currentState", 3);
            }
            // Returns only once wave 1 has begun with its box up, so every caller starts from the
            // same point.
            game.StepUntil(() => gameplay.CurrentWaveNumber == 1 && game.Top<MessageBoxScreen>() != null, 3, false);
            return gameplay;
        }

        /// <summary>
        /// Ends the current wave at once and returns the store that follows, once it has come on.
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
            InstantKill(gameplay);
            // Waits until the box is fully Active, not just on top, before pressing Enter, then
            // waits for "Wave Complete!" and dismisses that too.
            game.StepUntil(() => game.Top<MessageBoxScreen>() != null && game.Top<MessageBoxScreen>().ScreenState == ScreenState.Active, 2, false);
            game.Press(Keys.Enter);
            game.StepUntil(() => game.Top<MessageBoxScreen>() != null && Message(game.Top<MessageBoxScreen>()) == "Wave Complete!", 2, false);
            game.Press(Keys.Enter);
        }

        /// <summary>
        /// Empties the current wave and marks its store done while the wave's box is up, so that
        /// dismissing the box starts the given wave; returns with that wave's box up.
        /// </summary>
        static void JumpToWave(GameHarness game, GameplayScreen gameplay, int wave)
        {
            InstantKill(gameplay);
            // _currentWave holds one less than the wave to start, so JumpToWave(…, 30) writes 29.
            // The status is written as the number 2.
            Set(gameplay, "_currentWave", wave - 1);
            Set(gameplay, "_currentWaveStatus", 2);
            game.Press(Keys.Enter);
            game.StepUntil(() => gameplay.CurrentWaveNumber == wave && game.Top<MessageBoxScreen>() != null, 2, false);
        }

        static void InstantKill(GameplayScreen gameplay)
        {
            object waveManager = GameHarness.Private<object>(gameplay, "_waveManager");
            // The wave manager's method is found by name through reflection and is given the
            // players array as its only argument.
            waveManager.GetType().GetMethod("InstantKillAddBaddies").Invoke(waveManager, new object[] { Players(gameplay) });
        }

        /// <summary>
        /// Expects the selected listing to bring the can't-afford box and leave the value as it
        /// was, then closes the box.
        /// </summary>
        static void ExpectCantAfford(GameHarness game, Func<int> points, int value, Func<int> read)
        {
            // Points are read before the press, so a charge of any size makes the last assertion
            // fail.
            int before = points();
            game.Press(PlayerIndex.One, Buttons.A);
            Assert.StartsWith("You either can't afford this item", Message(game.Top<MessageBoxScreen>()));
            Assert.Equal(value, read());
            Assert.Equal(before, points());
            game.Press(Keys.Enter);
            game.StepSeconds(0.3, false);
        }

        /// <summary>
        /// Player One's Y held with the stick where given, then let go: the held item is used.
        /// </summary>
        static void Use(GameHarness game, Vector2 stick)
        {
            game.Hold(PlayerIndex.One, Buttons.Y, stick);
            game.Step();
            game.Hold(PlayerIndex.One, 0, stick);
            game.Step();
        }

        /// <summary>
        /// The objects of the type in play or queued to join it.
        /// </summary>
        static List<T> Objects<T>(GameplayScreen gameplay)
        {
            // In-play and queued objects are joined, so an object created this frame counts before
            // it enters play.
            return GameHarness.Private<List<GameObject>>(gameplay, "_friendliesInGame")
                .Concat(GameHarness.Private<List<GameObject>>(gameplay, "_objectsToAdd")).OfType<T>().ToList();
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
            // DeclaredOnly limits GetField to the type's own fields, so the loop climbs through
            // the base types to find a private field declared on a base class.
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (field != null)
                {
                    // Enum.ToObject turns a number into the field's enum type, so callers can pass
                    // plain ints such as 2 or 3.
                    field.SetValue(owner, field.FieldType.IsEnum ? Enum.ToObject(field.FieldType, value) : value);
                    return;
                }
            }
            // No type up the chain declares the field, so the exception names the owner's type and
            // the field.
            throw new MissingMemberException(owner.GetType().Name, name);
        }
    }
}
