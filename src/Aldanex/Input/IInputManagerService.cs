/*
 * Contract for an input service that maps logical gamer slots to input states, records which
 * controller or keyboard last pressed Start, and binds a logical slot to a physical player.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;

namespace Aldanex.Input
{
    public interface IInputManagerService
    {
        PlayerIndex lastPlayerStartButton { get; } 

        bool lastPlayerStartKeyboard { get; }

        Dictionary<LogicalGamerIndex, InputState> playerInputs { get; }

        bool waitForStartButtonPress();

        void setLogicalPlayer(LogicalGamerIndex logicalPlayer, PlayerIndex player, bool useKeyboard);
    }

    public enum LogicalGamerIndex { One, Two, Three, Four, Keyboard };
}
