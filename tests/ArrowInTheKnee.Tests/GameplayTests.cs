/*
 * Drives the real game through GameHarness to check gameplay end to end. Each test starts a
 * gameplay screen either in trial mode, where the tutorial runs and no wave spawns, or in full
 * mode, which goes straight to wave 1. It then scripts pad and keyboard state frame by frame and
 * reads the game's private members by name through GameHarness.Private to judge the outcome. The
 * helpers at the bottom reach the enemy, friendly and pending-add lists, the arrow and score pools
 * and the jukebox's song the same way, so a renamed member fails at run time with
 * MissingMemberException. Shoot and Aim together turn a target point into a stick position and a
 * hold length.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ArrowInTheKnee.GameObjects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace ArrowInTheKnee.Tests
{
    /// <summary>
    /// The gameplay jobs, each from Play Game through the real GameplayScreen stepped frame by
    /// frame, with pad and keyboard state put into the game's InputState; then the rules they rest
    /// on.
    /// </summary>
    public class GameplayTests
    {
        /// <summary>
        /// Trial mode keeps the tutorial on, so the first box reads Tutorial and the narrator
        /// already has a line to speak before any dummy appears.
        /// </summary>
        [Fact]
        public void TutorialTeachesThreeDummiesInTurnThenStartsWaveOne()
        {
            // Each test owns one harness; disposing it at the end of the block stops the music but
            // keeps the game object referenced.
            using (var game = new GameHarness())
            {
                GameplayScreen gameplay = StartGameplay(game, false);
                Assert.True(gameplay.TutorialActive);
                Assert.Equal("Tutorial", GameHarness.Private<string>(game.Top<MessageBoxScreen>(), "_message"));
                // The chain goes tutorial manager, narrator, current line; the line is kept so
                // that a later reference comparison can show the narrator has moved on.
                object tutorial = GameHarness.Private<object>(gameplay, "_tutorialManager");
                object narrator = GameHarness.Private<object>(tutorial, "_narrator");
                object welcome = GameHarness.Private<object>(narrator, "_currentSpeakingLine");
                Assert.NotNull(welcome);
                // Enter answers the Tutorial box before the first dummy is awaited.
                game.Press(Keys.Enter);

                // Any hit fells the first dummy; the second takes only a power shot.
                TargetDummy first = LandedDummy(game, gameplay);
                // Five frames is well under the 31 that make a power shot, so this is a standard
                // arrow.
                Shoot(game, Aim(gameplay, first.CollisionRectangle.Center), 5);
                // Sixty undrawn frames are one second of game time, enough for the arrow to fly
                // and for its damage to be processed.
                game.Step(60, false);
                Assert.False(first.IsAlive);
                TargetDummy second = LandedDummy(game, gameplay);
                // LandedDummy picks the first living dummy, so with the first one dead this must
                // be a new object.
                Assert.NotSame(first, second);
                Assert.NotSame(welcome, GameHarness.Private<object>(narrator, "_currentSpeakingLine"));
                Shoot(game, Aim(gameplay, second.CollisionRectangle.Center), 5);
                game.Step(60, false);
                // The five-frame arrow hit but did not fell the second dummy.
                Assert.True(second.IsAlive);
                // Thirty-one frames reaches the power-shot threshold named in Shoot.
                Shoot(game, Aim(gameplay, second.CollisionRectangle.Center), 31);
                game.Step(60, false);
                Assert.False(second.IsAlive);

                // The third needs a power shot in the knee; one in the body leaves it standing.
                TargetDummy third = LandedDummy(game, gameplay);
                Shoot(game, Aim(gameplay, third.CollisionRectangle.Center), 31);
                game.Step(60, false);
                Assert.True(third.IsAlive);
                // Refills player one's quiver, so the knee shot does not depend on how many arrows
                // are left.
                GameHarness.Private<Player[]>(gameplay, "_players")[0].InstantReload();
                // Aim matches only the height where the arc reaches the target's x. The point is
                // therefore set 50 px before the dummy's left edge and 12 px above its bottom, and
                // the arrow goes on from there into the knee. The grunt knee shot uses 68 px, the
                // same 50 plus the 18 px the grunt walks while the arrow flies.
                Shoot(game, Aim(gameplay, new Point(third.CollisionRectangle.Left - 50, third.CollisionRectangle.Bottom - 12)), 31);
                game.Step(60, false);
                Assert.False(third.IsAlive);

                // With the third dummy down the tutorial ends, and the next box must come within
                // four seconds.
                game.StepUntil(() => game.Top<MessageBoxScreen>() != null, 4, false);
                Assert.False(gameplay.TutorialActive);
                Assert.Equal(1, gameplay.CurrentWaveNumber);
                Assert.Equal("Wave 1", GameHarness.Private<string>(game.Top<MessageBoxScreen>(), "_message"));
            }
        }

        [Fact]
        public void WavesSpawnTheirOwnEnemiesWithTitleBarSkyAndSongThenCompleteThroughTheStore()
        {
            using (var game = new GameHarness())
            {
                // Full mode skips the tutorial, so the first box is Wave 1.
                GameplayScreen gameplay = StartGameplay(game, true);
                Player[] players = GameHarness.Private<Player[]>(gameplay, "_players");
                // One pair per wave, indexed by wave minus one: the sky's time of day and the song
                // object that must be playing while the wave's box shows.
                var waves = new[] { Tuple.Create(TimeOfDay.Day, Jukebox.gruntThemeSong), Tuple.Create(TimeOfDay.Day, Jukebox.bruteThemeSong), Tuple.Create(TimeOfDay.Evening, Jukebox.ninjaThemeSong) };
                for (int wave = 1; wave <= 3; wave++)
                {
                    Assert.Equal("Wave " + wave, GameHarness.Private<string>(game.Top<MessageBoxScreen>(), "_message"));
                    Assert.Equal("Wave " + wave, GameHarness.Private<string>(gameplay, "_waveTitle"));
                    Assert.Equal(waves[wave - 1].Item1, gameplay.BackdropInstance.CurrentTimeOfDay);
                    // Songs are compared by reference, so the jukebox must hold the very object
                    // exposed as the theme field.
                    Assert.Same(waves[wave - 1].Item2, CurrentSong());
                    game.Press(Keys.Enter);

                    // Wave 1 sends grunts (and a villager), wave 2 adds brutes, wave 3 ninjas.
                    Type newcomer = wave == 1 ? typeof(Grunt) : wave == 2 ? typeof(Brute) : typeof(Ninja);
                    // Forty seconds of game time is the most the test waits for the first enemy of
                    // the wave's own type.
                    game.StepUntil(() => gameplay.CountEnemyObjects(newcomer) > 0, 40, false);
                    game.StepSeconds(0.2, false);
                    // The progress bar is read two levels deep; a fill above zero shows the wave
                    // is being counted.
                    Assert.True(GameHarness.Private<int>(GameHarness.Private<object>(gameplay, "_progressBar"), "_currentFillLevel") > 0);

                    // The rest of the wave is dealt at once; the wave ends when the last is gone.
                    GameHarness.Private<WaveManager>(gameplay, "_waveManager").InstantKillAddBaddies(players);
                    foreach (GameObject enemy in Enemies(gameplay))
                        enemy.RemoveFromGame();
                    // Once every enemy is removed, the Wave Complete box must come within one
                    // second.
                    game.StepUntil(() => game.Top<MessageBoxScreen>() != null, 1, false);
                    Assert.Equal("Wave Complete!", GameHarness.Private<string>(game.Top<MessageBoxScreen>(), "_message"));
                    game.Press(Keys.Enter);
                    // Accepting the Wave Complete box leads to the store, which switches to the
                    // store song.
                    game.StepUntil(() => game.Top<StoreScreen>() != null, 1, false);
                    Assert.Same(Jukebox.storeSong, CurrentSong());
                    // The test lets 0.6 s of store time pass before player one's B, which leaves
                    // the store and brings the next wave's box.
                    game.StepSeconds(0.6, false);
                    game.Press(PlayerIndex.One, Buttons.B);
                    game.StepUntil(() => game.Top<MessageBoxScreen>() != null, 2, false);
                }
                // After three waves the counter stands at the fourth, and player one is credited
                // with three defeated waves.
                Assert.Equal(4, gameplay.CurrentWaveNumber);
                Assert.Equal(3, players[0].TotalWavesDefeated);
                Assert.True(players[0].Points > 0);
            }
        }

        [Fact]
        public void ShootingAimsKnocksFiresChargesEmptiesAndReloadsTheQuiverAndScoresKills()
        {
            using (var game = new GameHarness())
            {
                GameplayScreen gameplay = StartQuietField(game);
                Player player = GameHarness.Private<Player[]>(gameplay, "_players")[0];

                // The held stick only becomes current on the next frame, hence two steps. The
                // expected angle follows the same flip Aim uses: atan2(-0.5, 0.5) = -π/4.
                game.Hold(PlayerIndex.One, 0, new Vector2(0.5f, 0.5f));
                game.Step(2, false);
                Assert.Equal(-MathHelper.PiOver4, player.Rotation, 3);

                // A short press fires a pooled arrow; with the stick centred it goes (1.9, 0).
                game.Hold(PlayerIndex.One, Buttons.A);
                game.Step(1, false);
                // Nothing is fired while A is still held; the arrow comes only on release.
                Assert.Empty(Arrows(gameplay));
                game.Step(4, false);
                game.Hold(PlayerIndex.One);
                game.Step(1, false);
                Arrow standard = Arrows(gameplay).Single();
                Assert.IsType<ArrowStandard>(standard);
                // The arrow must be the pool's first slot, not a new object, so the pool hands out
                // index 0 first.
                Assert.Same(GameHarness.Private<ArrowStandard[]>(gameplay.ArrowPoolInstance, "_arrowPool")[0], standard);
                Assert.Equal(new Vector2(1.9f, 0f), GameHarness.Private<Vector2>(standard, "Velocity"));
                // The quiver starts at five; this single shot leaves four.
                Assert.Equal(4, player.Ammo);

                // Held past the charge time it is a power shot.
                Shoot(game, Vector2.Zero, 31);
                // Arrows lists the field before the pending queue, so the newest arrow is last.
                Assert.IsType<ArrowCharged>(Arrows(gameplay).Last());
                Assert.Equal(3, player.Ammo);

                // Three arrows kill a grunt: 3 points, shown floating where it fell.
                var grunt = new Grunt(gameplay, new Vector2(600, 672), 0f);
                gameplay.AddObject(grunt);
                for (int shot = 0; shot < 3; shot++)
                {
                    // The aim point is 20 px left of the grunt's centre, which allows for its walk
                    // while the arrow flies.
                    Shoot(game, Aim(gameplay, new Point(grunt.CollisionRectangle.Center.X - 20, grunt.CollisionRectangle.Center.Y)), 5);
                    // Forty frames between shots let each arrow land and its damage be processed.
                    game.Step(40, false);
                }
                Assert.False(grunt.IsAlive);
                // Ammo worked through: 5, less one standard, one power and three at the grunt, is
                // 0.
                Assert.Equal(3, player.Points);
                Assert.Contains(ScoreTexts(gameplay), text => text == "+3");

                // The quiver is empty: no arrow until the reload (2.25 s of wall time) is over.
                Assert.Equal(0, player.Ammo);
                int arrows = Arrows(gameplay).Count();
                Shoot(game, Vector2.Zero, 5);
                Assert.Equal(arrows, Arrows(gameplay).Count());
                // The reload runs on wall-clock time, not GameTime, so stepping frames alone would
                // not finish it. A 2.3 s sleep covers the 2.25 s with 50 ms to spare.
                System.Threading.Thread.Sleep(2300);
                game.Step(1, false);
                Assert.Equal(5, player.Ammo);

                // X empties the quiver at once.
                game.Press(PlayerIndex.One, Buttons.X);
                Assert.Equal(0, player.Ammo);
            }
        }

        [Fact]
        public void KneeShotMakesAGruntServeThePlayerAndAGuardJoinsWhenItLeaves()
        {
            using (var game = new GameHarness())
            {
                GameplayScreen gameplay = StartGameplay(game, true);
                // Enter answers the Wave 1 box so the field updates; the grunt is then added by
                // hand, beside the wave's own.
                game.Press(Keys.Enter);
                Player player = GameHarness.Private<Player[]>(gameplay, "_players")[0];
                var grunt = new Grunt(gameplay, new Vector2(800, 672), 0f);
                gameplay.AddObject(grunt);
                game.Step(1, false);

                // It walks 0.5 px a frame, about 18 px while the arrow flies.
                Shoot(game, Aim(gameplay, new Point(grunt.CollisionRectangle.Left - 68, grunt.CollisionRectangle.Bottom - 12)), 31);
                // Forty frames carry the power shot to the grunt.
                game.Step(40, false);
                Assert.False(grunt.IsAlive);
                Assert.Same(player, grunt.PlayerToServeOnDeath);
                // A knee kill pays 9 against the 3 of a body kill, and the floating text names it.
                Assert.Equal(9, player.Points);
                Assert.Equal(1, player.TotalGruntsShotInKnee);
                Assert.Contains(ScoreTexts(gameplay), text => text == "+9 Knee shot!");

                // No guard exists while the grunt is still in the game; one is counted as soon as
                // the grunt is out of the game.
                Assert.Equal(0, gameplay.NumCityGuardsInGame);
                game.StepUntil(() => grunt.IsOutOfGame, 3, false);
                Assert.Equal(1, gameplay.NumCityGuardsInGame);
                // The guard waits in the add queue, so two more frames move it into the friendly
                // list where it can be found.
                game.Step(2, false);
                CityGuard guard = Friendlies(gameplay).OfType<CityGuard>().Single();
                Assert.Same(player, GameHarness.Private<Player>(guard, "_owner"));
                // X above -100 shows the guard has begun entering from the left.
                Assert.True(guard.Position.X > -100);
            }
        }

        [Fact]
        public void CastleTakesDamageShowsRubbleSinksIsDestroyedAndRepairmenRepairIt()
        {
            using (var game = new GameHarness())
            {
                GameplayScreen gameplay = StartQuietField(game);
                Castle castle = gameplay.castle;
                // The sprite is read once; castleY and rubble below are lambdas, so every call
                // reads the current value.
                object castleSprite = GameHarness.Private<object>(castle, "_castleSprite");
                Func<float> castleY = () => GameHarness.Private<Vector2>(castleSprite, "Position").Y;
                Func<string> rubble = () => GameHarness.Private<string>(GameHarness.Private<object>(castle, "_rubbleSprite"), "_spriteName");

                // A dragon crosses far off, turns at the castle and breathes a fireball at it.
                gameplay.AddObject(new DragonStandard(gameplay, new Vector2(-200, 350), 1f, 1));
                game.StepUntil(() => gameplay.CountEnemyObjects(typeof(FireballStandard)) > 0, 25, false);
                game.StepUntil(() => castle.Health < 100, 3, false);
                // One fireball costs 10 of 100 health, and the rubble sprite becomes the light
                // one.
                Assert.Equal(90, castle.Health);
                Assert.Equal("RubbleLight", rubble());
                // At 90 the castle sprite sinks until its y reaches 733.
                game.StepUntil(() => castleY() == 733, 1, false);

                // A grunt at the wall strikes it once a second.
                gameplay.AddObject(new Grunt(gameplay, new Vector2(250, 672), 0f));
                game.StepSeconds(1.5, false);
                // After a second and a half by the wall, the grunt has cost 2 health, 90 to 88.
                Assert.Equal(88, castle.Health);

                // Exactly the remaining 88 takes health to 0, yet Destroyed is set only later as
                // the castle sinks, within six seconds, to y 1030.
                castle.Damage(88);
                Assert.Equal("RubbleHeavy", rubble());
                Assert.False(castle.Destroyed);
                game.StepUntil(() => castle.Destroyed, 6, false);
                Assert.Equal(1030, castleY());

                // A repairman stands at the first repair point and mends a point about a second.
                Player player = GameHarness.Private<Player[]>(gameplay, "_players")[0];
                // Clears the field so nothing damages the castle while the repair is counted.
                foreach (GameObject enemy in Enemies(gameplay))
                    enemy.RemoveFromGame();
                gameplay.AddObject(new Repairman(gameplay, player));
                game.Step(1, false);
                // The first repair point is x 260 on the ground line; the fleet test shows the
                // next three 20 px further left.
                Assert.Equal(new Vector2(260, 672), Friendlies(gameplay).OfType<Repairman>().Single().Position);
                game.StepSeconds(2.2, false);
                // From 0, 2.2 s of repair gives 2 health, which is enough to clear Destroyed and
                // lift the sprite.
                Assert.Equal(2, castle.Health);
                Assert.False(castle.Destroyed);
                Assert.True(castleY() < 1030);
            }
        }

        [Fact]
        public void PlayersJoinDieAndRetryOrGiveUpAtGameOverAndADisconnectedPadBringsItsBox()
        {
            using (var game = new GameHarness())
            {
                GameplayScreen gameplay = StartGameplay(game, true);
                game.Press(Keys.Enter);
                Player[] players = GameHarness.Private<Player[]>(gameplay, "_players");
                // Pad two is connected with nothing down for a frame first, so A then arrives as a
                // fresh press on a connected pad.
                game.Hold(PlayerIndex.Two);
                game.Step(1, false);
                game.Press(PlayerIndex.Two, Buttons.A);
                Assert.NotNull(players[1]);
                // The joining player takes the slot matching its pad.
                Assert.Equal(PlayerIndex.Two, players[1].Index);

                // A default GamePadState is a disconnected pad; the box text includes the trailing
                // newline.
                game.Input.GamePads[1] = default(GamePadState);
                game.Step(1, false);
                Assert.Equal("Player 2 disconnected their controller\n", GameHarness.Private<string>(game.Top<MessageBoxScreen>(), "_message"));
                // Pad two is connected again before Enter answers the box, and 0.3 s later the
                // gameplay screen must be back on top.
                game.Hold(PlayerIndex.Two);
                game.Press(Keys.Enter);
                game.StepSeconds(0.3, false);
                Assert.Same(gameplay, game.Top<GameScreen>());

                // A ninja throws its bush, leaps onto the roof and cuts down both archers; once
                // they have fallen out of the game, the Game Over box comes.
                gameplay.AddObject(new Ninja(gameplay, new Vector2(330, 672), 0f));
                game.StepUntil(() => Friendlies(gameplay).OfType<Bush>().Any(), 2, false);
                game.StepUntil(() => !players[0].IsAlive && !players[1].IsAlive, 20, false);
                // Each archer's death is counted once in TotalDeaths.
                Assert.Equal(1, players[0].TotalDeaths);
                game.StepUntil(() => game.Top<MessageBoxScreen>() != null, 4, false);
                var gameOver = game.Top<MessageBoxScreen>();
                Assert.Contains("Game Over!", GameHarness.Private<string>(gameOver, "_message"));
                // The box's accept and cancel captions are checked, since Enter and Escape pick
                // them below.
                Assert.Equal("Retry wave", GameHarness.Private<string>(gameOver, "_acceptText"));
                Assert.Equal("Give up, it's too hard", GameHarness.Private<string>(gameOver, "_cancelText"));

                // Retry: both rise again, the store opens, then the same wave starts over.
                game.Press(Keys.Enter);
                game.StepUntil(() => game.Top<StoreScreen>() != null, 1, false);
                Assert.True(players[0].IsAlive && players[1].IsAlive);
                game.StepSeconds(0.6, false);
                // Each joined player presses B after the 0.6 s wait before the next wave's box is
                // awaited.
                game.Press(PlayerIndex.One, Buttons.B);
                game.Press(PlayerIndex.Two, Buttons.B);
                game.StepUntil(() => game.Top<MessageBoxScreen>() != null, 2, false);
                Assert.Equal("Wave 1", GameHarness.Private<string>(game.Top<MessageBoxScreen>(), "_message"));
                // Retrying keeps the wave number at 1 rather than advancing.
                Assert.Equal(1, gameplay.CurrentWaveNumber);
                game.Press(Keys.Enter);

                // Give up goes back to the main menu.
                players[0].Kill();
                players[1].Kill();
                game.StepUntil(() => game.Top<MessageBoxScreen>() != null, 4, false);
                // Escape takes the cancel choice, Give up.
                game.Press(Keys.Escape);
                game.StepUntil(() => game.Top<MainMenuScreen>() != null, 2);
                // The stack must hold exactly the background and main menu, with no gameplay or
                // box left behind.
                Assert.Equal(new[] { typeof(BackgroundScreen), typeof(MainMenuScreen) }, game.Screens.Select(s => s.GetType()));
            }
        }

        [Fact]
        public void DamageCountsAfterTheFrameAndEachEnemyTakesOnlyItsOwnArrows()
        {
            using (var game = new GameHarness())
            {
                GameplayScreen gameplay = StartQuietField(game);
                Player player = GameHarness.Private<Player[]>(gameplay, "_players")[0];
                // Both arrows stand still at the origin; they serve only as damage sources. The
                // charged one is never added to the field.
                ArrowStandard arrow = gameplay.ArrowPoolInstance.GetNewArrow(Vector2.Zero, Vector2.Zero, player);
                var charged = new ArrowCharged(gameplay, Vector2.Zero, Vector2.Zero, player);

                // A grunt (health 3) reports death only on the lethal hit, and dies when the
                // frame's damage is processed.
                var grunt = new Grunt(gameplay, new Vector2(600, 672), 0f);
                Assert.False(grunt.Damage(arrow, 1));
                Assert.False(grunt.Damage(arrow, 1));
                Assert.True(grunt.Damage(arrow, 1));
                Assert.True(grunt.IsAlive);
                grunt.ProcessDamage();
                Assert.False(grunt.IsAlive);

                // A glutton ignores standard arrows; a power shot bursts it into ten zombies.
                var glutton = new Glutton(gameplay, new Vector2(600, 672), 0f, false);
                gameplay.AddObject(glutton);
                // One step moves the glutton from the add queue into the field, which the burst
                // needs before its zombies are queued.
                game.Step(1, false);
                Assert.False(glutton.Damage(arrow, 1));
                Assert.True(glutton.Damage(charged, 3));
                // The burst takes effect within 0.6 s, leaving exactly ten zombies counted as
                // enemies.
                game.StepSeconds(0.6, false);
                Assert.True(glutton.IsOutOfGame);
                Assert.Equal(10, gameplay.CountEnemyObjects(typeof(Zombie)));

                // A dragon's fireball falls to any arrow; a shadow fire only to a tar arrow.
                var fireball = new FireballStandard(gameplay, new Vector2(600, 300), Vector2.Zero, 1f);
                Assert.True(fireball.Damage(arrow, 1));
                var shadowFire = new ShadowFire(gameplay, new Vector2(600, 300), Vector2.Zero, 1f);
                Assert.False(shadowFire.Damage(charged, 3));
                // A tar arrow at zero damage still destroys the shadow fire, so the arrow's type
                // decides, not the amount.
                Assert.True(shadowFire.Damage(new ArrowTar(gameplay, Vector2.Zero, Vector2.Zero, player), 0));
                Assert.True(shadowFire.IsOutOfGame);
            }
        }

        [Fact]
        public void GuardsStopAtFortyRepairmenAtFourAndAFullFieldHoldsBackBaddiesButNotArrows()
        {
            using (var game = new GameHarness())
            {
                GameplayScreen gameplay = StartQuietField(game);
                Player player = GameHarness.Private<Player[]>(gameplay, "_players")[0];
                // Private hands back the game's own list object, so later counts see what is
                // queued after this point.
                var queue = GameHarness.Private<List<GameObject>>(gameplay, "_objectsToAdd");

                // Forty-one requests against a cap of forty: the last is refused, and all forty
                // wait in the add queue.
                for (int i = 0; i < 41; i++)
                    player.AddCityGuard();
                Assert.Equal(40, gameplay.NumCityGuardsInGame);
                Assert.Equal(40, queue.OfType<CityGuard>().Count());
                Assert.False(gameplay.SpaceForMoreCityGuards);

                for (int i = 0; i < 5; i++)
                    gameplay.AddObject(new Repairman(gameplay, player));
                // Five are added and four counted, the fifth refused.
                Assert.Equal(4, gameplay.NumRepairmenInGame);
                game.Step(1, false);
                Repairman[] repairmen = Friendlies(gameplay).OfType<Repairman>().ToArray();
                // The four stand at the repair points in order, 20 px apart, from x 260 to 200.
                Assert.Equal(new[] { 260f, 240f, 220f, 200f }, repairmen.Select(r => r.Position.X));
                Assert.False(gameplay.SpaceForMoreRepairmen);
                // Killing one frees space at once, without a step.
                repairmen[0].Kill();
                Assert.True(gameplay.SpaceForMoreRepairmen);

                // 46 in play; 60 more grunts fill it to 100 and the rest wait, but an arrow and a
                // fireball still go in.
                for (int i = 0; i < 60; i++)
                    gameplay.AddObject(new Grunt(gameplay, new Vector2(1000, 672), 0f));
                gameplay.AddObject(new FireballStandard(gameplay, new Vector2(900, 300), Vector2.Zero, 1f));
                gameplay.AddObject(gameplay.ArrowPoolInstance.GetNewArrow(new Vector2(500, 300), Vector2.Zero, player));
                game.Step(1, false);
                Assert.Equal(6, gameplay.CountObjectsNotAdded(typeof(Grunt)));
                Assert.Equal(1, gameplay.CountEnemyObjects(typeof(FireballStandard)));
                // The total is the 100 cap plus the fireball and the arrow, which the cap does not
                // hold back.
                Assert.Equal(102, Friendlies(gameplay).Count + Enemies(gameplay).Count);
            }
        }

        [Fact]
        public void EachWaveSendsItsOwnListWithMoreAPerSpawnForMorePlayers()
        {
            using (var game = new GameHarness())
            {
                GameplayScreen gameplay = StartQuietField(game);
                // SpawnWave reports Type:count strings sorted by type name, so the lists compare
                // in that order.
                Assert.Equal(new[] { "Grunt:15", "Villager:1" }, SpawnWave(gameplay, 1));
                Assert.Equal(new[] { "Brute:8", "DragonStandard:1", "Glutton:1", "Grunt:30", "Villager:1" }, SpawnWave(gameplay, 6));
                Assert.Equal(new[] { "Villager:1", "Zombie:40", "ZombieBrute:5" }, SpawnWave(gameplay, 7));

                // The shadow dragon comes first; zombies come from the pool, rising out of dirt.
                var queue = GameHarness.Private<List<GameObject>>(gameplay, "_objectsToAdd");
                Assert.Equal(new[] { "ShadowDragon:1", "Villager:5", "Zombie:60" }, SpawnWave(gameplay, 30));
                Assert.IsType<ShadowDragon>(queue.First());
                // Every slot of the dirt pool must hold an object, since rising zombies draw dirt
                // from it.
                Assert.All(GameHarness.Private<Dirt[]>(gameplay.DirtPoolInstance, "_dirtCollection"), Assert.NotNull);

                // Three players make each spawn of grunts two; dragons and villagers stay one.
                gameplay.AddNewPlayer(PlayerIndex.Two);
                gameplay.AddNewPlayer(PlayerIndex.Three);
                // Wave 4 with three players, checked against fixed counts.
                Assert.Equal(new[] { "Brute:6", "DragonStandard:1", "Grunt:34", "Ninja:18", "Villager:4" }, SpawnWave(gameplay, 4));
            }
        }

        [Fact]
        public void KillsPayTheirPointsToTheShooterVillagersCostOrPayAndPointsNeverFallBelowZero()
        {
            using (var game = new GameHarness())
            {
                GameplayScreen gameplay = StartQuietField(game);
                Player player = GameHarness.Private<Player[]>(gameplay, "_players")[0];
                // AddNewPlayer returns the new player so its points can be checked separately.
                Player second = gameplay.AddNewPlayer(PlayerIndex.Two);

                // A villager shot dead costs 10, but points stop at 0.
                var villager = new Villager(gameplay, new Vector2(600, 672));
                gameplay.AddObject(villager);
                game.Step(1, false);
                // The aim point is 60 px left of the villager's centre, allowing for its walk.
                Shoot(game, Aim(gameplay, villager.CollisionRectangle.Center + new Point(-60, 0)), 5);
                game.Step(40, false);
                Assert.False(villager.IsAlive);
                // The −10 penalty on 0 points is held at 0, while the kill is still counted.
                Assert.Equal(0, player.Points);
                Assert.Equal(1, player.TotalVillagersKilled);
                Assert.Contains(ScoreTexts(gameplay), text => text == "-10");

                // One that runs off the left edge pays 10 to every player.
                var runner = new Villager(gameplay, new Vector2(100, 672));
                gameplay.AddObject(runner);
                game.StepUntil(() => runner.IsOutOfGame, 3, false);
                Assert.Equal(10, player.Points);
                Assert.Equal(10, second.Points);

                // A guard's kill is paid to its owner.
                second.AddCityGuard();
                gameplay.AddObject(new Grunt(gameplay, new Vector2(200, 672), 0f));
                game.StepUntil(() => second.Points > 10, 5, false);
                // The guard's grunt kill pays its owner 3: 10 becomes 13, while player one stays
                // at 10.
                Assert.Equal(13, second.Points);
                Assert.Equal(10, player.Points);
            }
        }

        /// <summary>
        /// Runs a new WaveManager for the wave until it has sent its last spawn, and counts what
        /// it queued, by type.
        /// </summary>
        static string[] SpawnWave(GameplayScreen gameplay, int wave)
        {
            // The shared queue is cleared first, so the counts cover only this wave's spawns.
            var queue = GameHarness.Private<List<GameObject>>(gameplay, "_objectsToAdd");
            queue.Clear();
            // This WaveManager is separate from the gameplay's own and is stepped by hand with its
            // own clock, so the gameplay's wave state does not change.
            var waveManager = new WaveManager(gameplay, wave);
            TimeSpan total = TimeSpan.Zero;
            // The cap is 60 × 600 frames, ten minutes of game time; the assert below fails the
            // test if the wave has not finished by then.
            for (int frame = 0; frame < 60 * 600 && !waveManager.WaveComplete; frame++)
            {
                total += GameHarness.Frame;
                waveManager.Update(new GameTime(total, GameHarness.Frame));
            }
            Assert.True(waveManager.WaveComplete);
            // Objects are grouped by runtime type name and sorted by that name, giving lists such
            // as Grunt:15, Villager:1.
            return queue.GroupBy(o => o.GetType().Name).OrderBy(g => g.Key).Select(g => g.Key + ":" + g.Count()).ToArray();
        }

        /// <summary>
        /// The trial's Play Game start, past the Tutorial box: no wave spawns while the tutorial
        /// runs, so the field holds only what the test adds (and the dummy at x 800).
        /// </summary>
        static GameplayScreen StartQuietField(GameHarness game)
        {
            GameplayScreen gameplay = StartGameplay(game, false);
            // Enter answers the Tutorial box, and ten undrawn frames let the field settle before
            // the test adds anything.
            game.Press(Keys.Enter);
            game.Step(10, false);
            return gameplay;
        }

        static IEnumerable<Arrow> Arrows(GameplayScreen gameplay)
        {
            // Arrows still in the add queue count as well as those in the field, but only living
            // ones, so spent pool arrows drop out.
            return Friendlies(gameplay).Concat(GameHarness.Private<List<GameObject>>(gameplay, "_objectsToAdd")).OfType<Arrow>().Where(a => a.IsAlive);
        }

        static IEnumerable<string> ScoreTexts(GameplayScreen gameplay)
        {
            // Only active score sprites are read, so texts from pool slots not in use are left
            // out.
            return GameHarness.Private<ScoreSprite[]>(gameplay.ScorePoolInstance, "_scoreCollection").Where(s => s.Active).Select(s => GameHarness.Private<string>(s, "_text"));
        }

        static object CurrentSong()
        {
            // The song is a private static field, so it is read with a null instance.
            return typeof(Jukebox).GetField("_currentlyPlayingSong", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
        }

        /// <summary>
        /// Play Game then select, as the README starts the game: full mode skips the tutorial.
        /// Waits for the first box (Tutorial or Wave 1) to show.
        /// </summary>
        static GameplayScreen StartGameplay(GameHarness game, bool full, int seed = 1)
        {
            // The seed replaces the game's shared Random, so spawns repeat from run to run; the
            // default is 1.
            GameplayScreen gameplay = game.PlayGame(full, seed);
            // Up to four seconds for the first box to come up.
            game.StepUntil(() => game.Top<MessageBoxScreen>() != null, 4);
            return gameplay;
        }

        static TargetDummy LandedDummy(GameHarness game, GameplayScreen gameplay)
        {
            // The lambda searches again on every call, so once the current dummy dies it yields
            // the next living one.
            Func<TargetDummy> dummy = () => Enemies(gameplay).OfType<TargetDummy>().FirstOrDefault(d => d.IsAlive);
            // A dummy counts as landed only when its y equals exactly 672, the ground line.
            game.StepUntil(() => dummy() != null && dummy().Position.Y == 672, 6, false);
            return dummy();
        }

        static List<GameObject> Enemies(GameplayScreen gameplay)
        {
            // The game's own list, not a copy: removing or adding through it changes the field.
            return GameHarness.Private<List<GameObject>>(gameplay, "_enemiesInGame");
        }

        static List<GameObject> Friendlies(GameplayScreen gameplay)
        {
            return GameHarness.Private<List<GameObject>>(gameplay, "_friendliesInGame");
        }

        /// <summary>
        /// Holds A with the stick at the aim for the given frames, then lets A go (31 or more
        /// frames is a power shot).
        /// </summary>
        static void Shoot(GameHarness game, Vector2 stick, int frames, PlayerIndex pad = PlayerIndex.One)
        {
            // The stick is held at the aim both while A is down and on the release frame, so the
            // arrow leaves along the aimed line.
            game.Hold(pad, Buttons.A, stick);
            game.Step(frames, false);
            game.Hold(pad, 0, stick);
            game.Step(1, false);
        }

        /// <summary>
        /// The left stick (1, y) whose arrow from player one passes nearest the point, flown as an
        /// arrow flies: from the bow hand, at 19 × the stick with y flipped, 0.2 gravity a frame.
        /// </summary>
        static Vector2 Aim(GameplayScreen gameplay, Point target, PlayerIndex pad = PlayerIndex.One)
        {
            // Only the player's position is read; the pad argument chooses which player's slot is
            // used.
            Vector2 player = GameHarness.Private<Player[]>(gameplay, "_players")[(int)pad].Position;
            float best = 0, bestMiss = float.MaxValue;
            // The scan tries stick heights from −1 to 0.5 in steps of 0.002, about 750 candidate
            // arcs.
            for (float y = -1f; y <= 0.5f; y += 0.002f)
            {
                float rotation = (float)Math.Atan2(-y, 1);
                // The launch point is the player offset by (15, −65), plus the bow hand at (22,
                // −23) turned by the aim angle.
                Vector2 position = player + new Vector2(15f, -65f) + Vector2.Transform(new Vector2(22f, -23f), Matrix.CreateRotationZ(rotation));
                // Screen y grows downward, so the stick's y is negated: y 0.5 gives (19, −9.5),
                // rising, and y −1 gives (19, 19), falling.
                Vector2 velocity = new Vector2(19f, -y * 19f);
                // Each arc is flown frame by frame until it reaches the target's x or drops below
                // 690, near the ground line.
                while (position.X < target.X && position.Y < 690)
                {
                    velocity.Y += 0.2f;
                    position += velocity;
                }
                float miss = Math.Abs(position.Y - target.Y);
                // Only arcs that actually reach the target's x count; if none does, best stays 0
                // and the stick aims level at (1, 0).
                if (position.X >= target.X && miss < bestMiss)
                {
                    bestMiss = miss;
                    best = y;
                }
            }
            return new Vector2(1, best);
        }
    }
}
