// Stand-in for Xbox LIVE's service (Microsoft.Xna.Framework.GamerServices): the signed-in profiles.
// One local profile is signed in on controller one; it is not signed in to LIVE.
using System;
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class Gamer
    {
        public static readonly SignedInGamerCollection SignedInGamers = new SignedInGamerCollection();
    }

    public class SignedInGamerCollection
    {
        readonly SignedInGamer[] gamers = { new SignedInGamer(PlayerIndex.One), null, null, null };

        /// <summary>
        /// Null means nobody is signed in on that controller.
        /// </summary>
        public SignedInGamer this[PlayerIndex index]
        {
            get { return gamers[(int)index]; }
        }

        /// <summary>
        /// Signs the profile on that controller out and raises SignedOut; only tests call it.
        /// </summary>
        internal void SignOutForTest(PlayerIndex index)
        {
            SignedInGamer gamer = gamers[(int)index];
            gamers[(int)index] = null;
            if (gamer != null)
                gamer.RaiseSignedOut();
        }

        internal void SignInForTest(PlayerIndex index)
        {
            gamers[(int)index] = new SignedInGamer(index);
        }
    }

    public class SignedInGamer : Gamer
    {
        public static event EventHandler<SignedOutEventArgs> SignedOut;

        internal SignedInGamer(PlayerIndex index)
        {
            PlayerIndex = index;
            Privileges = new GamerPrivileges();
            Avatar = new GamerAvatar();
        }

        public PlayerIndex PlayerIndex { get; private set; }

        internal void RaiseSignedOut()
        {
            if (SignedOut != null)
                SignedOut(null, new SignedOutEventArgs(this));
        }

        public bool IsSignedInToLive
        {
            get { return false; }
        }

        public GamerPrivileges Privileges { get; private set; }

        public GamerAvatar Avatar { get; private set; }
    }

    public class GamerPrivileges
    {
        public bool AllowPurchaseContent
        {
            get { return false; }
        }
    }

    /// <summary>
    /// A local profile has no avatar of its own.
    /// </summary>
    public class GamerAvatar
    {
        public AvatarDescription Description
        {
            get { return null; }
        }
    }

    public class SignedOutEventArgs : EventArgs
    {
        public SignedOutEventArgs(SignedInGamer gamer)
        {
            Gamer = gamer;
        }

        public SignedInGamer Gamer { get; private set; }
    }
}
