/*
 * Single-method contract for receiving string messages, as dialogs send to their listener.
 */
using System;

using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

namespace Aldanex.Gamestate
{
    public interface IListener
    {
        void sendMessage(String message);
    }
}
