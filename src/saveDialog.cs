/*
 * Saves progress after the player picks a storage device: showing the dialog pushes a device
 * selection dialog with itself as the message target, then the dialog closes on either reply.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

using Aldanex.GUI;
using Aldanex.Input;
using Aldanex.Gamestate;
using M3Game;

class SaveDialog : GameDialog
{
    protected override void processMessage(string message)
    {
        switch(message)
        {
            case "nodeviceselected":
                Game1.instance.popDialog();
                break;
            case "deviceselectioncomplete":
                // Saving runs only when a valid storage device is present; the dialog closes
                // either way.
                if (Game1.instance.playerSave.HasValidStorageDevice)
                    doSave();
                Game1.instance.popDialog();
                break;
        }
    }
    protected override void onShow()
    {
        

        base.onShow();
        Game1.instance.pushDialog(new DeviceSelectDialog(), this);
    }
    public override void Update(GameTime gameTime, GameScreen callingScreen, InputState input)
    {
        base.Update(gameTime, callingScreen, input);
        
    }

    private void doSave()
    {
        // Loads the stored data before adding the current level info, then writes the result.
        Game1.instance.infoCombiner.pullFromFile();
        Game1.instance.infoCombiner.pullFromLevelsInfo(Game1.instance.gameLevels);
        Game1.instance.infoCombiner.pushToFile();

    }
    
}
