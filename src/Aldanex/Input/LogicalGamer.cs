/*
 * A static table maps each logical gamer to the controller it uses; it starts as One to Four and
 * can be reassigned at run time, shared by all callers.
 */
using Microsoft.Xna.Framework;

namespace Aldanex.Input
{
    /// <summary>
    /// Maps logical gamers to the physical controller they are using
    /// </summary>
    public static class LogicalGamer
    {
        private static readonly PlayerIndex[] playerIndices =
        {
            PlayerIndex.One,
            PlayerIndex.Two,
            PlayerIndex.Three,
            PlayerIndex.Four
        };

        public static PlayerIndex GetPlayerIndex(LogicalGamerIndex index)
        {
            // The enum is cast to an index into a four-entry array, so only values 0 to 3 work;
            // any other throws IndexOutOfRangeException.
            return playerIndices[(int)index];
        }

        public static void SetPlayerIndex(LogicalGamerIndex gamerIndex, PlayerIndex playerIndex)
        {
            playerIndices[(int)gamerIndex] = playerIndex;
        }
    }
}
