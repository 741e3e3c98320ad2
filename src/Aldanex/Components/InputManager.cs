/*
 * Detects which controller or keyboard pressed Start, binds a logical player slot to that physical
 * pad, and updates every bound input state once per frame. The constructor registers the component
 * as IInputManagerService, so screens can fetch it from the game's services. The usual sequence
 * is: waitForStartButtonPress records lastPlayerStartButton and lastPlayerStartKeyboard, the
 * caller hands them to setLogicalPlayer, and that call creates or reuses the InputState in
 * playerInputs. Update then ticks each stored state.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using Microsoft.Xna.Framework.Input;

using Aldanex.Input;

namespace Aldanex.Components
{
    public class InputManager : Microsoft.Xna.Framework.GameComponent, IInputManagerService
    {
        public PlayerIndex lastPlayerStartButton
        {
            get; protected set;
        }

        public bool lastPlayerStartKeyboard
        {
            get; protected set;
        }

        public Dictionary<LogicalGamerIndex, InputState> playerInputs
        {
            get; protected set;
        }

		/// <summary>
		/// Waits for any Start button on any Xbox 360 Controller to be pressed
		/// </summary>
		public bool waitForStartButtonPress()
		{
			// Pads are checked in order 0 to 3 and the first pressed one wins, so if pads 1 and 3
			// both hold Start, pad 1 is recorded.
			for (int i = 0; i < 4; i++)
			{
				if (GamePad.GetState((PlayerIndex)i).Buttons.Start == ButtonState.Pressed)
				{
					lastPlayerStartButton = (PlayerIndex)i;
					lastPlayerStartKeyboard = false;
					return true;
				}
			}


			//keyboard -- really only useful for moving from title to intro, so let's just do that
			KeyboardState keyboard = Keyboard.GetState();
			// A Space press sets only the keyboard flag, so lastPlayerStartButton keeps whatever
			// value it last had.
			if (keyboard.IsKeyDown(Keys.Space))
			{
				lastPlayerStartKeyboard = true;
				return true;
			}

			return false;
		}

		public void setLogicalPlayer(LogicalGamerIndex logicalPlayer, PlayerIndex player, bool useKeyboard)
		{
			LogicalGamer.SetPlayerIndex(logicalPlayer, player);
			// An existing InputState is reused, so binding the same logical player again keeps the
			// same object and only updates its settings.
			if (!playerInputs.ContainsKey(logicalPlayer))
			{
				playerInputs[logicalPlayer] = new InputState(logicalPlayer);
			}

			playerInputs[logicalPlayer].KeyboardUser = useKeyboard;
			//get update to run once to make sure no spurious inputs are read
			playerInputs[logicalPlayer].Update(null);
		}

        public InputManager(Microsoft.Xna.Framework.Game game):base(game)
        {
            // Registering here makes the service available as soon as the component is
            // constructed, before Initialize runs.
            game.Services.AddService(typeof(IInputManagerService), this);

            playerInputs = new Dictionary<LogicalGamerIndex, InputState>();
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {

            // Adding a player while this loop runs would change the dictionary during enumeration,
            // which throws.
            foreach (InputState keyState in playerInputs.Values)
			{
                keyState.Update(gameTime);
			}
            
            base.Update(gameTime);
        }
    }
}
