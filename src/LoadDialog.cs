/*
 * Picks a storage device and loads saved level progress from it. Showing it pushes a device
 * selection dialog, and replies come back as messages in processMessage. Update then loads when a
 * device has been chosen, or closes. Loading reads the player info and the level save file and
 * merges the saved completion flags into the game's levels.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Content;
using Aldanex.Gamestate;
using Aldanex.Input;
using M3Game;


internal class LoadDialog : GameDialog
{
    protected override void processMessage(string message)
    {
        switch (message)
        {
            case "deviceselectioncomplete":
                {
                    break;
                }
            case "nodeviceselected":
                {
                    if (listener != null)
                    {
                        listener.sendMessage("doneload");
                    }
                    Game1.instance.popDialog();
                    return;
                }
            case "ok":
                {
                    // This branch deletes the level save file, the outcome announced by the
                    // corrupt-data notice that Update pushes.
                    Game1.instance.playerSave.Delete("SpacePopperData", "levelData.xml");
                    Game1.instance.popDialog();
                    return;
                }
            case "Yes":
                {
                    // Yes runs onShow again, which pushes a fresh device selection.
                    this.onShow();
                    return;
                }
            case "No":
                {
                    // No records that no storage was chosen before notifying the listener and
                    // closing.
                    Game1.instance.storageState = Game1.storageDeviceState.selectedNothing;
                    if (listener != null)
                    {
                        listener.sendMessage("doneload");
                    }
                    Game1.instance.popDialog();
                    return;
                }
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

        // Loads only with a valid device and the selected-storage state; any other state closes
        // the dialog at once.
        if ((Game1.instance.playerSave.HasValidStorageDevice) && (Game1.instance.storageState == Game1.storageDeviceState.selectedStorage))
        {
            if (!doLoad())
            {
                Game1.instance.pushDialog(new OkDialog("Error, data seems to be corrupt, it will have to be deleted"), this);
            }
            else
            {
                Game1.instance.popDialog();
            }
        }
        else
        {
            Game1.instance.popDialog();
        }

    }
    private bool doLoad()
    {
        // A missing save file counts as success, since there is nothing to merge.
        if (!Game1.instance.playerSave.FileExists("SpacePopperData", "levelData.xml"))
        {
            return true;
        }
        Game1.instance.playerInfo.pullFromFile();
        if (!Game1.instance.infoCombiner.pullFromFile() )
        {
            return false;
        }
        // Pull first so the combiner holds a record for every level, then push so each level's
        // record gains every completed flag read from the file.
        Game1.instance.infoCombiner.pullFromLevelsInfo(Game1.instance.gameLevels);
        Game1.instance.infoCombiner.pushToLevelsInfo(Game1.instance.gameLevels);



        return true;
    }
}
