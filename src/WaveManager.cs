/*
 * Runs one wave of enemies. The constructor picks, by wave number, a difficulty value, a spawn
 * timing range, a list holding one entry per spawn event, the info text and the time of day.
 * Update runs each frame and shortens the gap between spawns every two seconds. After seven
 * shortenings it pauses for a break and then restarts from the slowest gap. When the gap has
 * passed, AddNewRandomBaddie takes an entry and adds a group of that type to the GameplayScreen.
 * The wave is marked complete once the entries run out, while InstantKillAddBaddies drains every
 * remaining entry at once into player points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using ArrowInTheKnee.GameObjects;

namespace ArrowInTheKnee
{
    internal class WaveManager
    {
        /// <summary>
        /// Supplies the living player count, castle health, the object list that spawns join, and
        /// the zombie pool.
        /// </summary>
        GameplayScreen _game; // access to general game information
        private int _waveNumber;
        /// <summary>
        /// Passed to every ground enemy's constructor: 0.15 per wave through wave 25, so wave 10
        /// gives 1.5 and wave 25 gives 3.75, then a flat 4.0.
        /// </summary>
        private float _difficulty;

        private TimeSpan _minSpawnTime;
        private TimeSpan _maxSpawnTime;
        private TimeSpan _spawnTimeStep;
        private TimeSpan _timeSinceLastSpawn;
        /// <summary>
        /// The gap that _timeSinceLastSpawn must exceed before the next spawn. It drops by one step
        /// at each rate change, is pushed to 99999 ms for a break and goes back to the maximum on
        /// reset. SetNewSpawnRate can also set it to a random value.
        /// </summary>
        public TimeSpan _timeUntilNextSpawn;
        private TimeSpan _timeSinceLastRateChange;

        public TimeOfDay CurrentTimeOfDay { get; private set; }

        public string NextWaveInfoBoxText { get; private set; }

        private int _numRateChangesSinceReset; // keeps track of how many times we changed the spawn rate, so the wave can take a short
        // break before it ramps up again.
        private bool _onWaveBreak;
        private int _castleHealthAtLastRateChange; // used to adaptively compute the spawn rate
        /// <summary>
        /// Starts false, so a wave's first spawn takes the rounded-down group size and the second
        /// takes the rounded-up one.
        /// </summary>
        private bool _oddNumberedSpawn; // every other spawn should spawn twice as many baddies as usual

        private TimeSpan _timeBetweenRateChanges = TimeSpan.FromSeconds(2);
        /// <summary>
        /// Seven is both the number of equal steps the gap range is split into and the rate change
        /// that starts a break.
        /// </summary>
        private int _numRateChangesBeforeReset = 7;

        private bool _initialUpdate = true; // used because GameTime will have some very large initial value (i.e. time elapsed since computer turned on)
        // This causes the wave to skip over most of the spawning mechanisms we have if we don't throw away the very first update

        private int _baddiesRemainingInWave;
        /// <summary>
        /// Counted in list entries, not enemies: one entry can spawn a group, and in the default
        /// wave entries are reused.
        /// </summary>
        private int _initialBaddiesInWave;
        private List<ObjectType> _baddieTypesAvailableInWave;
        /// <summary>
        /// When false, drawn entries stay in the list, so the type mix never runs out and only the
        /// remaining count reaching zero ends the wave.
        /// </summary>
        private bool _useSpecificBaddiesInWave = true;

        /// <summary>
        /// Share of entries already drawn, with the remaining share truncated: with 16 entries and
        /// 7 left, 100*7/16 is 43.75, cast to 43, giving 57.
        /// </summary>
        public int PercentageOfWaveComplete { get { return 100 - (int)(100f*_baddiesRemainingInWave/_initialBaddiesInWave); } }

        public bool WaveComplete { get; private set; }

        public Song WaveSong
        {
            get
            {
                // Cycles the five theme songs: wave 1 and wave 6 both give index 1, wave 5 gives
                // index 5. Wave 0 gives index 0 (the C# remainder of -1 is -1): the default case.
                int songIndex = (_waveNumber - 1) % 5 + 1;
                switch (songIndex)
                {
                    case 1:
                        return Jukebox.gruntThemeSong;
                    case 2:
                        return Jukebox.bruteThemeSong;
                    case 3:
                        return Jukebox.ninjaThemeSong;
                    case 4:
                        return Jukebox.dragonThemeSong;
                    case 5:
                        return Jukebox.zombieThemeSong;
                    default:
                        return Jukebox.gruntThemeSong;
                }
            }
        }

        /// <summary>
        /// The first seven members follow the numbering listed in AddNewRandomBaddie. SetBaddieList
        /// can add every member except ShadowDragon, which only wave 30 adds directly.
        /// </summary>
        private enum ObjectType
            {
                Grunt,
                Brute,
                ZombieBrute,
                Ninja,
                Zombie,
                Glutton,
                Dragon,
                Villager,
                ShadowDragon,
            }

        public WaveManager(GameplayScreen game, int waveNumber)
        {
            // Negative waves throw; wave 0 and anything above 30 fall to the default case of the
            // switch below.
            if (0 > waveNumber)
                throw new ArgumentException("Tried to begin a negative wave");
            _game = game;
            _waveNumber = waveNumber;

            // if wave number is less than 26, everything uses a difficulty parameter that increases as the wave progresses
            _difficulty = (_waveNumber < 26) ? _waveNumber * 0.15f : 4.0f;

            WaveComplete = false;
            NextWaveInfoBoxText = String.Empty;

            // compute times for spawn timer
            TimeSpan starterSpawnTime = TimeSpan.FromMilliseconds(1500 - waveNumber * 30);
            // The gap ranges from 0.3 to 1.5 times a starting value that drops 30 ms per wave from
            // 1500 ms. Wave 10 starts at 1200 ms, so its gap runs from 360 ms up to 1800 ms.
            _minSpawnTime = TimeSpan.FromMilliseconds(starterSpawnTime.TotalMilliseconds * 0.3f);
            _maxSpawnTime = TimeSpan.FromMilliseconds(starterSpawnTime.TotalMilliseconds * 1.5f);

            // The range is split into seven equal steps so that seven rate changes take the spawn
            // gap from its maximum down to its minimum: at wave 10, which starts at 1200 ms, each
            // step is about 206 ms.
            _spawnTimeStep = new TimeSpan((_maxSpawnTime - _minSpawnTime).Ticks / _numRateChangesBeforeReset);

            // A day is far above any gap, so the first counted Update spawns straight away.
            _timeSinceLastSpawn = TimeSpan.FromDays(1); // just want it to be big so first update will cause a spawn
            _timeSinceLastRateChange = TimeSpan.Zero;
            // Each ramp of the spawn rate begins from the slowest gap.
            _timeUntilNextSpawn = _maxSpawnTime;

            // Every case builds the entry list through SetBaddieList, and the counts after the
            // switch rely on that list.
            switch (waveNumber)
            {
                case 1:
                    SetBaddieList(grunts: 15, brutes: 0, zombieBrutes: 0, ninjas: 0, zombies: 0, gluttons: 0, dragons: 0, villagers: 1);
                    NextWaveInfoBoxText = "Welcome to the store! You'll need to buy\nsome equipment and upgrades to survive.\nBe sure to save villagers to earn extra money.";
                    CurrentTimeOfDay = TimeOfDay.Day;
                    break;
                case 2:
                    SetBaddieList(grunts: 18, brutes: 2, zombieBrutes: 0, ninjas: 0, zombies: 0, gluttons: 0, dragons: 0, villagers: 2);
                    NextWaveInfoBoxText = "Ninjas will assassinate you quickly if they\nget past your defenses. Strike them while\ntheir guard is down.";
                    CurrentTimeOfDay = TimeOfDay.Day;
                    break;
                case 3:
                    // Positional order is grunts, brutes, zombie brutes, ninjas, zombies,
                    // gluttons, dragons, villagers: here 12 grunts, 1 brute, 12 ninjas and 2
                    // villagers.
                    SetBaddieList(12, 1, 0, 12, 0, 0, 0, 2);
                    NextWaveInfoBoxText = "Beware of dragons! Shoot their fireballs\nwith ice arrows before they do massive\ndamage to your castle.";
                    CurrentTimeOfDay = TimeOfDay.Evening;
                    break;
                case 4:
                    SetBaddieList(grunts: 17, brutes: 3, zombieBrutes: 0, ninjas: 9, zombies: 0, gluttons: 0, dragons: 1, villagers: 4);
                    NextWaveInfoBoxText = "You'll need a lot of firepower to handle \nthe zombie brutes, coming next!";
                    CurrentTimeOfDay = TimeOfDay.Evening;
                    break;
                case 5:
                    SetBaddieList(grunts: 28, brutes: 0, zombieBrutes: 2, ninjas: 5, zombies: 0, gluttons: 0, dragons: 0, villagers: 1);
                    NextWaveInfoBoxText = "There's a nasty surprise waiting around\nthe corner. Remember to hold A for a\npower shot.";
                    CurrentTimeOfDay = TimeOfDay.Dusk;
                    break;
                case 6:
                    SetBaddieList(grunts: 30, brutes: 8, zombieBrutes: 0, ninjas: 0, zombies: 0, gluttons: 1, dragons: 1, villagers: 1);
                    NextWaveInfoBoxText = "Next is the zombie wave! Prepare for\nan onslaught of undead";
                    CurrentTimeOfDay = TimeOfDay.Dusk;
                    break;
                case 7:
                    // Positionally: 5 zombie brutes, 40 zombies and 1 villager.
                    SetBaddieList(0, 0, 5, 0, 40, 0, 0, 1);
                    NextWaveInfoBoxText = "Hey, you're really getting the hang of this.";
                    CurrentTimeOfDay = TimeOfDay.Night;
                    break;
                case 8:
                    SetBaddieList(grunts: 39, brutes: 10, zombieBrutes: 0, ninjas: 0, zombies: 0, gluttons: 0, dragons: 1, villagers: 0);
                    NextWaveInfoBoxText = "This next wave is brute-al.";
                    CurrentTimeOfDay = TimeOfDay.Night;
                    break;
                case 9:
                    SetBaddieList(grunts: 0, brutes: 15, zombieBrutes: 3, ninjas: 1, zombies: 0, gluttons: 0, dragons: 0, villagers: 3);
                    NextWaveInfoBoxText = "Gluttons can only be killed with power\nshots. Be careful where you pop them!";
                    CurrentTimeOfDay = TimeOfDay.Dusk;
                    break;
                case 10:
                    SetBaddieList(grunts: 30, brutes: 0, zombieBrutes: 0, ninjas: 5, zombies: 17, gluttons: 2, dragons: 0, villagers: 0);
                    NextWaveInfoBoxText = "Next up, the convent level. Watch where   \nyou're shooting!";
                    CurrentTimeOfDay = TimeOfDay.Dusk;
                    break;
                case 11:
                    SetBaddieList(grunts: 36, brutes: 2, zombieBrutes: 2, ninjas: 0, zombies: 0, gluttons: 1, dragons: 1, villagers: 30);
                    NextWaveInfoBoxText = "Be sure to recruit more guards in this    \nnext wave";
                    CurrentTimeOfDay = TimeOfDay.Evening;
                    break;
                case 12:
                    SetBaddieList(grunts: 65, brutes: 3, zombieBrutes: 1, ninjas: 0, zombies: 0, gluttons: 0, dragons: 0, villagers: 2);
                    NextWaveInfoBoxText = "Day of Zombies 2, Zombie Boogaloo";
                    CurrentTimeOfDay = TimeOfDay.Evening;
                    break;
                case 13:
                    SetBaddieList(grunts: 0, brutes: 0, zombieBrutes: 12, ninjas: 0, zombies: 60, gluttons: 3, dragons: 0, villagers: 3);
                    NextWaveInfoBoxText = "Can you handle double dragons???";
                    CurrentTimeOfDay = TimeOfDay.Day;
                    break;
                case 14:
                    SetBaddieList(grunts: 20, brutes: 0, zombieBrutes: 0, ninjas: 0, zombies: 0, gluttons: 0, dragons: 2, villagers: 3);
                    NextWaveInfoBoxText = "A horde of assassins is approaching!";
                    CurrentTimeOfDay = TimeOfDay.Day;
                    break;
                case 15:
                    SetBaddieList(grunts: 20, brutes: 0, zombieBrutes: 0, ninjas: 50, zombies: 0, gluttons: 5, dragons: 0, villagers: 0);
                    NextWaveInfoBoxText = "Have you tried buying everything in the  \nstore yet?";
                    CurrentTimeOfDay = TimeOfDay.Evening;
                    break;
                case 16:
                    SetBaddieList(grunts: 50, brutes: 10, zombieBrutes: 0, ninjas: 0, zombies: 0, gluttons: 0, dragons: 1, villagers: 2);
                    NextWaveInfoBoxText = "Helm's Deep is nothing compared to this wave.";
                    CurrentTimeOfDay = TimeOfDay.Evening;
                    break;
                case 17:
                    SetBaddieList(grunts: 30, brutes: 5, zombieBrutes: 2, ninjas: 40, zombies: 25, gluttons: 3, dragons: 1, villagers: 5);
                    NextWaveInfoBoxText = "Will you suffer death by 100 adventurers?";
                    CurrentTimeOfDay = TimeOfDay.Dusk;
                    break;
                case 18:
                    SetBaddieList(grunts: 100, brutes: 0, zombieBrutes: 0, ninjas: 0, zombies: 0, gluttons: 0, dragons: 0, villagers: 0);
                    NextWaveInfoBoxText = "Another brute-al assault is on the way!";
                    CurrentTimeOfDay = TimeOfDay.Dusk;
                    break;
                case 19:
                    SetBaddieList(grunts: 0, brutes: 30, zombieBrutes: 5, ninjas: 3, zombies: 0, gluttons: 0, dragons: 0, villagers: 2);
                    NextWaveInfoBoxText = "Beware, another zombie moon is rising";
                    CurrentTimeOfDay = TimeOfDay.Night;
                    break;
                case 20:
                    SetBaddieList(grunts: 0, brutes: 0, zombieBrutes: 0, ninjas: 50, zombies: 53, gluttons: 4, dragons: 0, villagers: 5);
                    NextWaveInfoBoxText = "Green things are striking back!";
                    CurrentTimeOfDay = TimeOfDay.Night;
                    break;
                case 21:
                    SetBaddieList(grunts: 0, brutes: 0, zombieBrutes: 10, ninjas: 0, zombies: 90, gluttons: 0, dragons: 1, villagers: 0);
                    NextWaveInfoBoxText = "A pair of dragons have been seen hatching\nin the mountains...";
                    CurrentTimeOfDay = TimeOfDay.Dusk;
                    break;
                case 22:
                    SetBaddieList(grunts: 118, brutes: 0, zombieBrutes: 0, ninjas: 0, zombies: 0, gluttons: 0, dragons: 2, villagers: 0);
                    NextWaveInfoBoxText = "Something odd is in the water. The zombies\nare growing large and strong.";
                    CurrentTimeOfDay = TimeOfDay.Dusk;
                    break;
                case 23:
                    SetBaddieList(grunts: 60, brutes: 0, zombieBrutes: 0, ninjas: 15, zombies: 38, gluttons: 8, dragons: 0, villagers: 0);
                    NextWaveInfoBoxText = "There's an ancient story of three dragons\nwho pick on warriors in castles...";
                    CurrentTimeOfDay = TimeOfDay.Evening;
                    break;
                case 24:
                    SetBaddieList(grunts: 0, brutes: 0, zombieBrutes: 0, ninjas: 0, zombies: 0, gluttons: 0, dragons: 3, villagers: 0);
                    NextWaveInfoBoxText = "Collect a lot of guards in this wave.    \nYou'll need them to make it to the end.";
                    CurrentTimeOfDay = TimeOfDay.Evening;
                    break;
                case 25:
                    SetBaddieList(grunts: 120, brutes: 0, zombieBrutes: 0, ninjas: 17, zombies: 0, gluttons: 2, dragons: 0, villagers: 10);
                    NextWaveInfoBoxText = "These last five waves are going to be\nrather difficult.";
                    CurrentTimeOfDay = TimeOfDay.Day;
                    break;
                case 26:
                    SetBaddieList(grunts: 70, brutes: 20, zombieBrutes: 10, ninjas: 20, zombies: 0, gluttons: 2, dragons: 0, villagers: 0);
                    NextWaveInfoBoxText = "Do you give up yet?";
                    CurrentTimeOfDay = TimeOfDay.Day;
                    break;
                case 27:
                    SetBaddieList(grunts: 30, brutes: 30, zombieBrutes: 1, ninjas: 20, zombies: 50, gluttons: 2, dragons: 1, villagers: 3);
                    NextWaveInfoBoxText = "You're really dedicated to making it to \nthe end of the game!";
                    CurrentTimeOfDay = TimeOfDay.Evening;
                    break;
                case 28:
                    SetBaddieList(grunts: 50, brutes: 0, zombieBrutes: 10, ninjas: 5, zombies: 50, gluttons: 5, dragons: 2, villagers: 15);
                    NextWaveInfoBoxText = "How good are you at killing zombies?";
                    CurrentTimeOfDay = TimeOfDay.Evening;
                    break;
                case 29:
                    SetBaddieList(grunts: 50, brutes: 0, zombieBrutes: 0, ninjas: 0, zombies: 95, gluttons: 15, dragons: 0, villagers: 1);
                    NextWaveInfoBoxText = "You've made it to the last wave! Do you\nhave what it takes to survive? There are\nsome things a Patella Smasher can't kill...";
                    CurrentTimeOfDay = TimeOfDay.Dusk;
                    break;
                case 30:
                    SetBaddieList(grunts: 0, brutes: 0, zombieBrutes: 0, ninjas: 0, zombies: 60, gluttons: 0, dragons: 0, villagers: 5);
                    // Appended after the list is built. AddNewRandomBaddie takes a ShadowDragon
                    // entry ahead of any other whenever one is present, so it is this wave's first
                    // spawn, and the wave holds 66 entries.
                    _baddieTypesAvailableInWave.Add(ObjectType.ShadowDragon);
                    NextWaveInfoBoxText = "Welcome to the store! Press A to purchase an\nitem. Press B once you're finished.";
                    CurrentTimeOfDay = TimeOfDay.Night;
                    break;
                default:
                    // this will only happen if infinite waves is turned on
                    SetBaddieList(grunts: 12, brutes: 3, zombieBrutes: 1, ninjas: 5, zombies: 4, gluttons: 2, dragons: 1, villagers: 2);
                    // The default list has 30 entries. Because drawn entries are kept, the type
                    // mix stays fixed and the wave ends after 30 spawn events. CurrentTimeOfDay is
                    // not set here, so it keeps the enum's default value.
                    _useSpecificBaddiesInWave = false;
                    NextWaveInfoBoxText = "Welcome to the store! Press A to purchase an\nitem. Press B once you're finished.";
                    break;
            }

            // Both counts come from the list size, so progress is measured in spawn events: wave 1
            // has 16 (15 grunts and 1 villager).
            _initialBaddiesInWave = _baddieTypesAvailableInWave.Count;
            _baddiesRemainingInWave = _initialBaddiesInWave;
        }

        public void Update(GameTime gameTime)
        {
            if (_initialUpdate)
            {
                _initialUpdate = false;
                return; // throw away the first update to get rid of the bogus gameTime with a super large time elapsed
            }

            // Both timers advance by the same frame time. The rate change is handled first, so a
            // spawn on the same update already sees the new gap.
            _timeSinceLastSpawn += gameTime.ElapsedGameTime;
            _timeSinceLastRateChange += gameTime.ElapsedGameTime;

            if (_timeSinceLastRateChange > _timeBetweenRateChanges) // time for us to change the spawn rate
            {
                // decrement spawn times (increase spawn rate)
                _timeUntilNextSpawn -= _spawnTimeStep;
                // Wave 10 trace: after k changes the gap is 1800 - 205.7k ms, so about 1594 ms
                // after one change and about 566 ms after six.
                _numRateChangesSinceReset++;

                // Zeroed rather than reduced by the interval, so any overshoot is dropped and
                // changes come slightly more than two seconds apart.
                _timeSinceLastRateChange = TimeSpan.Zero;

                if (_numRateChangesSinceReset == _numRateChangesBeforeReset) // time for a wave break!
                {
                    _onWaveBreak = true;
                    // This replaces the value the seventh step just reached, so the shortest gap
                    // spawns actually use is the one after the sixth change. Steps taken during
                    // the break leave the gap far above any real value.
                    _timeUntilNextSpawn = TimeSpan.FromMilliseconds(99999); // force the wave to wait basically forever
                }

                // The break lasts 5 minus the living player count rate changes. With 4 players the
                // reset comes at the eighth change, about two seconds after the break began, and
                // with 1 player at the eleventh, about eight seconds.
                if (_numRateChangesSinceReset > _numRateChangesBeforeReset + (4 - _game.NumLivingPlayers))
                {
                    _timeUntilNextSpawn = _maxSpawnTime; // force the wave to wait for the maximum time before spawning
                    _numRateChangesSinceReset = 0; // reset the number of rate changes
                    _onWaveBreak = false;
                }
            }

            // WaveComplete stops spawning for good, and the break blocks spawning without stopping
            // _timeSinceLastSpawn. After a reset, that time has usually grown past the maximum
            // gap, so the first spawn follows almost at once.
            if (!WaveComplete && !_onWaveBreak && _timeSinceLastSpawn > _timeUntilNextSpawn) // time to spawn something
            {
                AddNewRandomBaddie();
                _timeSinceLastSpawn = TimeSpan.Zero;
                // Counts entries, not enemies, so a group of three still lowers the count by one.
                _baddiesRemainingInWave--;

                if (0 >= _baddiesRemainingInWave)
                {
                    WaveComplete = true;
                }
            }
        }

        private void SetBaddieList(int grunts, int brutes, int zombieBrutes, int ninjas, int zombies, int gluttons, int dragons, int villagers)
        {
            // Replaces any earlier list, with entries grouped by type. Spawns pick entries by
            // random index, so this order has no effect on play. Zero or negative counts add
            // nothing.
            _baddieTypesAvailableInWave = new List<ObjectType>();
            for (int i = 0; i < grunts; i++)
            {
                _baddieTypesAvailableInWave.Add(ObjectType.Grunt);
            }
            for (int i = 0; i < brutes; i++)
            {
                _baddieTypesAvailableInWave.Add(ObjectType.Brute);
            }
            for (int i = 0; i < zombieBrutes; i++)
            {
                _baddieTypesAvailableInWave.Add(ObjectType.ZombieBrute);
            }
            for (int i = 0; i < ninjas; i++)
            {
                _baddieTypesAvailableInWave.Add(ObjectType.Ninja);
            }
            for (int i = 0; i < zombies; i++)
            {
                _baddieTypesAvailableInWave.Add(ObjectType.Zombie);
            }
            for (int i = 0; i < gluttons; i++)
            {
                _baddieTypesAvailableInWave.Add(ObjectType.Glutton);
            }
            for (int i = 0; i < dragons; i++)
            {
                _baddieTypesAvailableInWave.Add(ObjectType.Dragon);
            }
            for (int i = 0; i < villagers; i++)
            {
                _baddieTypesAvailableInWave.Add(ObjectType.Villager);
            }
        }

        public void SetNewSpawnRate(TimeSpan minSpawnTime, TimeSpan maxSpawnTime)
        {
            // A reversed range collapses to the maximum.
            if (minSpawnTime > maxSpawnTime)
                minSpawnTime = maxSpawnTime;

            // Milliseconds are truncated to int, and Random.Next excludes its upper bound: min 500
            // and max 800 give 500 to 799 ms, and equal bounds give exactly that value.
            _timeUntilNextSpawn = TimeSpan.FromMilliseconds(ArrowInTheKneeGame.random.Next((int)minSpawnTime.TotalMilliseconds,
                                                                                           (int)maxSpawnTime.TotalMilliseconds));
            // The two-second rate-change timer also restarts, so Update's stepping waits a full
            // interval before moving this value.
            _castleHealthAtLastRateChange = _game.castle.Health;
            _timeSinceLastRateChange = TimeSpan.Zero;
        }

        private void AddNewRandomBaddie()
        {
            // check if baddieTypesAvailableInWave is empty, and make the wave end if yes
            if (0 == _baddieTypesAvailableInWave.Count)
            {
                // Marks the wave done without spawning; Update still lowers the remaining count
                // after this call returns.
                WaveComplete = true;
                return;
            }

            // choose which type of baddie to spawn
            // 0 = Grunt
            // 1 = Brute
            // 2 = ZombieBrute
            // 3 = Ninja
            // 4 = Zombie
            // 5 = Glutton
            // 6 = Dragon

            int rand;

            if (_baddieTypesAvailableInWave.Contains(ObjectType.ShadowDragon))
            {
                rand = _baddieTypesAvailableInWave.IndexOf(ObjectType.ShadowDragon);
            }
            else
            {
                rand = ArrowInTheKneeGame.random.Next(_baddieTypesAvailableInWave.Count);
            }

            ObjectType idOfBaddieSpawning = _baddieTypesAvailableInWave[rand];

            // Removing limits each entry to one use; in the default wave the entry stays, so the
            // same odds apply next time.
            if (_useSpecificBaddiesInWave)
            {
                _baddieTypesAvailableInWave.RemoveAt(rand);
            }


            float numSpawning;
            // Dragons, villagers and the shadow dragon come one at a time, whatever the player
            // count.
            if (ObjectType.Dragon == idOfBaddieSpawning || ObjectType.Villager == idOfBaddieSpawning || 
                ObjectType.ShadowDragon == idOfBaddieSpawning)
            {
                numSpawning = 1; // only one dragon needed, will not attempt to kill players
            }
            else if(ObjectType.Glutton == idOfBaddieSpawning)
            {
                // Half a unit fewer than ordinary attackers, but never fewer than one:
                // two players give 1.0, four give 2.0.
                numSpawning = ((_game.NumLivingPlayers + 1) / 2f) - 0.5f;
                // With 3 living players this gives 1.5, so group sizes alternate between 1 and 2;
                // with 1 player, 0.5 is raised to 1.
                if (1 > numSpawning)
                    numSpawning = 1;
            }
            else
            {
                // With n living players: 1 gives 1.0, 2 gives 1.5, 3 gives 2.0 and 4 gives 2.5.
                numSpawning = (_game.NumLivingPlayers + 1) / 2f; // 1/2 normal spawn rate per player living
            }

            int numToSpawn;
            // Floor and ceiling alternate: 1.5 gives 1, then 2, then 1, and whole values such as
            // 2.0 give the same size every time. The flag toggles for every type, single units
            // included, so a dragon shifts which calls round up.
            if (_oddNumberedSpawn)
            {
                numToSpawn = (int)Math.Ceiling(numSpawning); // make odd numbered spawns bigger
            }
            else
            {
                numToSpawn = (int)Math.Floor(numSpawning);
            }
            _oddNumberedSpawn = !_oddNumberedSpawn; // alternate between odd/even spawns

            for (int i = 0; i < numToSpawn; i++)
            {
                // Members of one group stand 40 pixels apart from x 1280, so a group of three is
                // at 1280, 1320 and 1360; dragons ignore this offset.
                float offset = 1280 + i * 40; // stagger visually so the multiple baddies don't stack on top of each other

                switch (idOfBaddieSpawning)
                {
                    case ObjectType.Grunt:
                        _game.AddObject(new Grunt(_game, new Vector2(offset, 680.0f), _difficulty));
                        break;
                    case ObjectType.Brute:
                        _game.AddObject(new Brute(_game, new Vector2(offset, 680.0f), _difficulty));
                        break;
                    case ObjectType.ZombieBrute:
                        _game.AddObject(new ZombieBrute(_game, new Vector2(offset, 680.0f), _difficulty));
                        break;
                    case ObjectType.Ninja:
                        _game.AddObject(new Ninja(_game, new Vector2(offset, 680.0f), _difficulty));
                        break;
                    case ObjectType.Zombie:
                        _game.AddObject(_game.ZombiePoolInstance.GetNewZombie(new Vector2(offset, 680.0f), _difficulty, true));
                        break;
                    case ObjectType.Glutton:
                        // The last argument is true from wave 20 on.
                        _game.AddObject(new Glutton(_game, new Vector2(offset, 680.0f), _difficulty, _waveNumber >= 20));
                        break;
                    case ObjectType.Dragon:
                        // Dragons enter from the left at a fixed point, with a fixed 1.0 in place
                        // of the wave difficulty and the living player count passed in.
                        _game.AddObject(new DragonStandard(_game, new Vector2(-200.0f, 350.0f), 1.0f, _game.NumLivingPlayers));
                        break;
                    case ObjectType.Villager:
                        _game.AddObject(new Villager(_game, new Vector2(offset, 680.0f)));
                        break;
                    case ObjectType.ShadowDragon:
                        _game.AddObject(new ShadowDragon(_game, new Vector2(-300.0f, 380.0f), 2.0f, _game.NumLivingPlayers));
                        break;
                }
            }       
        }

        /// <summary>
        /// Empties the whole entry list at once without adding anything to the game. Each drawn
        /// entry builds its group only to read the points for killing it, and those points go to
        /// players in turn. The search for the next player needs at least one non-null entry among
        /// indexes 0 to 3, or it never ends.
        /// </summary>
        public void InstantKillAddBaddies(Player[] players)
        {
            int rand;
            int curPlayer = 0;
            ObjectType idOfBaddieSpawning;
            GameObject tempGameObject = null;

            while (0 < _baddieTypesAvailableInWave.Count)
            {
                rand = ArrowInTheKneeGame.random.Next(_baddieTypesAvailableInWave.Count);
                idOfBaddieSpawning = _baddieTypesAvailableInWave[rand];
                _baddieTypesAvailableInWave.RemoveAt(rand);

                float numSpawning;
                // Gluttons count as ordinary attackers here, and every entry is removed whatever
                // _useSpecificBaddiesInWave holds.
                if (ObjectType.Dragon == idOfBaddieSpawning || ObjectType.Villager == idOfBaddieSpawning)
                {
                    numSpawning = 1; // only one dragon needed, will not attempt to kill players
                }
                else
                {
                    numSpawning = (_game.NumLivingPlayers + 1) / 2f; // 1/2 normal spawn rate per player living
                }

                int numToSpawn;
                if (_oddNumberedSpawn)
                {
                    numToSpawn = (int)Math.Ceiling(numSpawning); // make odd numbered spawns bigger
                }
                else
                {
                    numToSpawn = (int)Math.Floor(numSpawning);
                }
                _oddNumberedSpawn = !_oddNumberedSpawn; // alternate between odd/even spawns

                for (int i = 0; i < numToSpawn; i++)
                {
                    switch (idOfBaddieSpawning)
                    {
                        case ObjectType.Grunt:
                            tempGameObject = new Grunt(_game, new Vector2(1280.0f, 680.0f), _difficulty);
                            break;
                        case ObjectType.Brute:
                            tempGameObject = new Brute(_game, new Vector2(1280.0f, 680.0f), _difficulty);
                            break;
                        case ObjectType.ZombieBrute:
                            tempGameObject = new ZombieBrute(_game, new Vector2(1280.0f, 680.0f), _difficulty);
                            break;
                        case ObjectType.Ninja:
                            tempGameObject = new Ninja(_game, new Vector2(1280.0f, 680.0f), _difficulty);
                            break;
                        case ObjectType.Zombie:
                            tempGameObject = _game.ZombiePoolInstance.GetNewZombie(new Vector2(1280.0f, 680.0f), _difficulty, true);
                            break;
                        case ObjectType.Glutton:
                            tempGameObject = new Glutton(_game, new Vector2(1280.0f, 680.0f), _difficulty, true);
                            break;
                        case ObjectType.Dragon:
                            tempGameObject = new DragonStandard(_game, new Vector2(-200.0f, 350.0f), _difficulty, _game.NumLivingPlayers);
                            break;
                        case ObjectType.Villager:
                            tempGameObject = new Villager(_game, new Vector2(1280.0f, 680.0f));
                            break;
                    }

                    // Points go to the current player, then the turn moves to the next non-null
                    // slot, wrapping after index 3. With players at 0 and 2, awards alternate
                    // between them.
                    if (tempGameObject is Baddie) // only give the player points if they shot the baddie
                    {
                        if (null != players[curPlayer])
                        {
                            players[curPlayer].Points += tempGameObject.PointsForKilling;
                        }
                        do
                        {
                            curPlayer++;
                            if (curPlayer >= 4)
                                curPlayer = 0;
                        } while (null == players[curPlayer]);
                    }
                }
            }

            WaveComplete = true;
        }
    }
}
