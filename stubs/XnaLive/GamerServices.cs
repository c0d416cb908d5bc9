// Stands in for XNA 4's Microsoft.Xna.Framework.GamerServices: one local profile signed in on
// controller One (not on LIVE, not a guest), the Guide never visible, and billing always unpaid.
using System;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class Gamer
    {
        static readonly SignedInGamerCollection signedInGamers = new SignedInGamerCollection();

        public static SignedInGamerCollection SignedInGamers
        {
            get { return signedInGamers; }
        }

        public string Gamertag { get; protected set; }
    }

    public class SignedInGamer : Gamer
    {
        internal SignedInGamer(string gamertag)
        {
            Gamertag = gamertag;
            Privileges = new GamerPrivileges();
        }

        public bool IsGuest
        {
            get { return false; }
        }

        public bool IsSignedInToLive
        {
            get { return false; }
        }

        public GamerPrivileges Privileges { get; private set; }
    }

    /// <summary>
    /// A local profile has no LIVE membership, so it may not join online sessions.
    /// </summary>
    public class GamerPrivileges
    {
        public bool AllowOnlineSessions
        {
            get { return false; }
        }
    }

    /// <summary>
    /// Indexed by controller: the local profile on One, nobody on the others (null).
    /// </summary>
    public class SignedInGamerCollection
    {
        readonly SignedInGamer localProfile = new SignedInGamer(Environment.UserName);

        public SignedInGamer this[PlayerIndex index]
        {
            get { return index == PlayerIndex.One ? localProfile : null; }
        }
    }

    public static class Guide
    {
        /// <summary>
        /// True: the game is never paid for here. Only a test may change it (internal, visible to
        /// the Game.Tests assembly).
        /// </summary>
        public static bool IsTrialMode { get; internal set; } = true;

        public static bool IsVisible
        {
            get { return false; }
        }

        /// <summary>
        /// No store here: nothing opens and the game stays unpaid.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
        }
    }

    /// <summary>
    /// Nothing to pump: the local profile is signed in from the start.
    /// </summary>
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game)
        {
        }
    }
}
