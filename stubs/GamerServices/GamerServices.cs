// Stand-in for XNA 4.0's Microsoft.Xna.Framework.GamerServices (Xbox Live sign-in and
// marketplace), which MonoGame does not have. It answers as a machine with nobody signed in and
// the game unbought: Guide.IsTrialMode is true and Gamer.SignedInGamers gives null for every
// player. Only a test's own call changes either (the setters are internal to this assembly and
// its tests). ShowMarketplace sells nothing; it only says on the console that it was asked.
using System;
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        public static bool IsTrialMode { get; internal set; } = true;

        public static void ShowMarketplace(PlayerIndex player)
        {
            Console.WriteLine("Marketplace asked for by " + player + "; this stand-in sells nothing.");
        }
    }

    public enum GamerPresenceMode
    {
        PlayingMinigame
    }

    public class GamerPresence
    {
        public GamerPresenceMode PresenceMode { get; set; }
    }

    public class GamerPrivileges
    {
        public bool AllowPurchaseContent { get; internal set; }
    }

    public class SignedInGamerCollection
    {
        readonly SignedInGamer[] _gamers = new SignedInGamer[4];

        public SignedInGamer this[PlayerIndex index]
        {
            get { return _gamers[(int)index]; }
            internal set { _gamers[(int)index] = value; }
        }
    }

    public abstract class Gamer
    {
        public static SignedInGamerCollection SignedInGamers { get; } = new SignedInGamerCollection();

        public string Gamertag { get; internal set; }
    }

    public class SignedInGamer : Gamer
    {
        public bool IsSignedInToLive { get; internal set; }
        public GamerPrivileges Privileges { get; } = new GamerPrivileges();
        public GamerPresence Presence { get; } = new GamerPresence();
    }

    /// <summary>
    /// Nothing to pump: the stand-in has no service behind it.
    /// </summary>
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }
    }
}
