// Stand-in for Xbox LIVE's service (Microsoft.Xna.Framework.GamerServices): sign-in, trial and
// marketplace. It is not rebuilt: the game is unpaid and the marketplace buys nothing.
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        static bool bought;

        /// <summary>
        /// True while the game is unpaid, whatever SimulateTrialMode says. Only a test's own call
        /// to MarkBoughtForTest changes that.
        /// </summary>
        public static bool IsTrialMode
        {
            get { return !bought; }
        }

        public static bool SimulateTrialMode { get; set; }

        /// <summary>
        /// No Guide overlay is ever shown.
        /// </summary>
        public static bool IsVisible
        {
            get { return false; }
        }

        /// <summary>
        /// There is no marketplace: nothing is bought.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
        }

        internal static void MarkBoughtForTest(bool isBought)
        {
            bought = isBought;
        }
    }

    /// <summary>
    /// The component that pumped LIVE's service; there is nothing to pump here.
    /// </summary>
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game)
        {
        }
    }
}
