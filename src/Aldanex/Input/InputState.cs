/*
 * Tracks one player's input as a gamepad or, when KeyboardUser is set, as the keyboard. Update
 * keeps the previous and current snapshots, and the query methods compare them to report presses
 * and releases. Gamepad buttons map to fixed keys for keyboard users, and D-pad queries also
 * accept the left thumbstick.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Aldanex.Input
{
    public class InputState
    {
        bool activated;
        
        /// <summary>
        /// Previous and current snapshots: pressed and released events are read from the difference
        /// between them.
        /// </summary>
        GamePadState oldState;
        GamePadState currentState;

        KeyboardState oldKBState;
        KeyboardState currentKBState;

        public bool KeyboardUser { get; set; }
        private LogicalGamerIndex gIndex;

        /// <summary>
        /// Last update time at which the gamepad packet changed; for keyboard users it is set on
        /// every update.
        /// </summary>
        public GameTime lastChangeTime { get; protected set; }
        public bool isConnected { get; protected set; }

        public InputState(LogicalGamerIndex index)
        {
            gIndex = index;
        }

        /// <summary>
        /// Default states report no buttons or keys down, so all queries see nothing pressed.
        /// </summary>
        public void ResetInput()
        {
            oldState = new GamePadState();
            currentState = new GamePadState();

            currentKBState = new KeyboardState();
            oldKBState = new KeyboardState();
        }

        public void Update(GameTime cGameTime)
        {
            // A disconnected gamepad clears all input and marks the player disconnected, unless
            // the player uses the keyboard.
            if(!GamePad.GetState(LogicalGamer.GetPlayerIndex(gIndex)).IsConnected && KeyboardUser == false)
            {
                ResetInput();
                isConnected = false;
                return;
            }
            else
            {
                isConnected = true;
            }

            if (cGameTime != null)
            {
                if (KeyboardUser == false)
                {
                    oldState = currentState;
                    currentState = GamePad.GetState(LogicalGamer.GetPlayerIndex(gIndex));
                    // A changed PacketNumber means the pad's state differs from the last read, so
                    // it counts as input activity.
                    if (currentState.PacketNumber != oldState.PacketNumber)
                        lastChangeTime = cGameTime;
                }
                else
                {
                    oldKBState = currentKBState;
                    currentKBState = Keyboard.GetState();

                    lastChangeTime = cGameTime;
                }
            }
            else
            {
                // With a null GameTime both snapshots get the same state, so the next queries
                // report no press or release edges.
                if (KeyboardUser == false)
                {
                    currentState = GamePad.GetState(LogicalGamer.GetPlayerIndex(gIndex));
                    oldState = currentState;
                }
                else
                {
                    currentKBState = Keyboard.GetState();
                    oldKBState = currentKBState;
                }                    
            }
        }

        /// <summary>
        /// Maps each gamepad button to a key for keyboard users; any button not listed maps to
        /// Keys.None.
        /// </summary>
        Keys translateButton(Buttons button)
        {
            switch (button)
            {
                case Buttons.A:
                    return Keys.A;

                case Buttons.B:
                    return Keys.S;

                case Buttons.Back:
                    return Keys.Escape;

                case Buttons.DPadDown:
                    return Keys.Down;

                case Buttons.DPadLeft:
                    return Keys.Left;

                case Buttons.DPadRight:
                    return Keys.Right;

                case Buttons.DPadUp:
                    return Keys.Up;

                case Buttons.LeftShoulder:
                    return Keys.D1;

                case Buttons.LeftTrigger:
                    return Keys.D2;

                case Buttons.RightShoulder:
                    return Keys.D4;

                case Buttons.RightTrigger:
                    return Keys.D3;

                case Buttons.Start:
                    return Keys.Space;

                case Buttons.X:
                    return Keys.Z;

                case Buttons.Y:
                    return Keys.X;
            }

            return Keys.None;
        }

        /// <summary>
        /// A D-pad direction counts as pressed when the pad is held or the left stick leans past
        /// 0.2 that way, giving a small dead zone.
        /// </summary>
        bool mapDTOStick(Buttons button, GamePadState state)
        {
            switch (button)
            {
                case Buttons.DPadUp:
                    return (state.DPad.Up == ButtonState.Pressed || state.ThumbSticks.Left.Y > 0.2f);

                case Buttons.DPadRight:
                    return (state.DPad.Right == ButtonState.Pressed || state.ThumbSticks.Left.X > 0.2f);

                case Buttons.DPadDown:
                    return (state.DPad.Down == ButtonState.Pressed || state.ThumbSticks.Left.Y < -0.2f);

                case Buttons.DPadLeft:
                    return (state.DPad.Left == ButtonState.Pressed || state.ThumbSticks.Left.X < -0.2f);
            }

            return false;
        }

        /// <summary>
        /// True only on the update where the button goes from up to down. D-pad directions use the
        /// stick mapping on both snapshots, so a stick push counts once, as a D-pad press does.
        /// </summary>
        public bool buttonHit(Buttons button)
        {
            if (KeyboardUser == false)                        
            {
                if(button == Buttons.DPadDown || button ==  Buttons.DPadUp || button == Buttons.DPadRight || button == Buttons.DPadLeft)
                {
                    return (mapDTOStick(button, currentState) == true && mapDTOStick(button, oldState) == false);
                }
                else if (currentState.IsButtonDown(button) && oldState.IsButtonUp(button))
                {
                    return true;
                }
            }
            else
            {
                if (currentKBState.IsKeyDown(translateButton(button)) && oldKBState.IsKeyUp(translateButton(button)))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True only on the update where the button goes from down to up, with the same D-pad stick
        /// mapping as buttonHit.
        /// </summary>
        public bool buttonRelease(Buttons button)
        {
            if (KeyboardUser == false)
            {
                if (button == Buttons.DPadDown || button == Buttons.DPadUp || button == Buttons.DPadRight || button == Buttons.DPadLeft)
                {
                    return (mapDTOStick(button, currentState) == false && mapDTOStick(button, oldState) == true);                    
                }
                else if (currentState.IsButtonUp(button) && oldState.IsButtonDown(button))
                {
                    return true;
                }
            }
            else
            {
                if (currentKBState.IsKeyUp(translateButton(button)) && oldKBState.IsKeyDown(translateButton(button)))
                {
                    return true;
                }
            }

            return false;
        }

        public bool buttonDown(Buttons button)
        {
            if (KeyboardUser == false)
            {
                if (button == Buttons.DPadDown || button == Buttons.DPadUp || button == Buttons.DPadRight || button == Buttons.DPadLeft)
                {
                    return mapDTOStick(button, currentState);
                }
                else
                    return currentState.IsButtonDown(button);
            }
            else
                return currentKBState.IsKeyDown(translateButton(button));
        }

        /// <summary>
        /// Unlike buttonDown, this reads the raw button for D-pad directions too, so the left stick
        /// does not affect the result.
        /// </summary>
        public bool buttonUp(Buttons button)
        {
            if (KeyboardUser == false)
                return currentState.IsButtonUp(button);
            else
                return currentKBState.IsKeyUp(translateButton(button));
        }
    }
}
