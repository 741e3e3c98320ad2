/*
 * Guides the player through choosing a save device, using a small state machine held in static
 * fields. The constructor creates the player's save device once and hooks its events. onShow picks
 * a starting state, often by pushing a yes/no question. Update checks that question's result each
 * frame, prompts for a device when asked to, and at either end state sends the listener a message
 * and pops the dialog. The selector callbacks also set currentState, so state can change between
 * frames.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using Aldanex.Components;

using Aldanex.Input;
using Aldanex.Gamestate;

using System.Xml.Serialization;
using EasyStorage;

using M3Game;

class DeviceSelectDialog : Aldanex.Gamestate.GameDialog
{
    private enum dialogState
    {
        askForSave,
        askContinue,
        deviceSelection,
        selectedStorage,
        noStorage
    }

    /// <summary>
    /// These are static so that the static deviceSelected callback can set them; every instance
    /// shares them.
    /// </summary>
    static Aldanex.Gamestate.GameDialog theDialog;
    static DeviceSelectDialog.dialogState currentState;
    protected static void deviceSelected(object s, System.EventArgs e)
    {
        // Runs after the device selector closes. Without a valid device, the player is asked
        // whether to go on without saving, and Update's askContinue case reads the answer.
        if (!Game1.instance.playerSave.HasValidStorageDevice)
        {
            theDialog = Game1.instance.pushDialog(new YesNoDialog("Are you sure you want to continue without saving?"));
            currentState = dialogState.askContinue;
        }
        else
        {
            Game1.instance.storageState = M3Game.Game1.storageDeviceState.selectedStorage;
            currentState = dialogState.selectedStorage;
        }
    }
    /// <summary>
    /// Runs when the selector is cancelled. Storage is marked as nothing selected and the state
    /// moves to selectedStorage, which Update handles on its next call.
    /// </summary>
    protected void promptUser(EasyStorage.SaveDeviceEventArgs e)
    {
        Game1.instance.storageState = M3Game.Game1.storageDeviceState.selectedNothing;
        currentState = dialogState.selectedStorage;
    }

    public DeviceSelectDialog()
    {
        // The save device is created only once. Later instances reuse it and add no more handlers.
        if (Game1.instance.playerSave == null)
        {
            // If no gamer is signed in at the first logical player's index, no device is created.
            // onShow then finds playerSave null and goes to noStorage.
            if (Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers[Aldanex.Input.LogicalGamer.GetPlayerIndex(Aldanex.Input.LogicalGamerIndex.One)] == null)
            {
                Game1.instance.storageState = M3Game.Game1.storageDeviceState.selectedNothing;
                return;
            }

            Game1.instance.playerSave = new EasyStorage.PlayerSaveDevice(Aldanex.Input.LogicalGamer.GetPlayerIndex(Aldanex.Input.LogicalGamerIndex.One));
            // Added to the game's Components so that it is updated along with the game.
            Game1.instance.Components.Add(Game1.instance.playerSave);

            Game1.instance.playerSave.DeviceSelected += new System.EventHandler(deviceSelected);
            Game1.instance.playerSave.DeviceSelectorCanceled += (s, e) => promptUser(e);
            Game1.instance.playerSave.DeviceDisconnected += (s, e) => e.Response = EasyStorage.SaveDeviceEventResponse.Nothing;
        }
    }

    protected override void onShow()
    {
        base.onShow();
        if (Game1.instance.playerSave == null)
        {
            currentState = DeviceSelectDialog.dialogState.noStorage;
            return;
        }
        // A player who has already chosen not to save is not asked again, because storageState
        // keeps selectedNothing.
        if (Game1.instance.storageState == M3Game.Game1.storageDeviceState.selectedNothing)
        {
            currentState = DeviceSelectDialog.dialogState.noStorage;
            return;
        }
        if (!Game1.instance.playerSave.HasValidStorageDevice)
        {
            switch (Game1.instance.storageState)
            {
                case M3Game.Game1.storageDeviceState.nothing:
                    theDialog = Game1.instance.pushDialog(new YesNoDialog("Would you like to save your progress?"));
                    currentState = DeviceSelectDialog.dialogState.askForSave;
                    break;
                case M3Game.Game1.storageDeviceState.selectedNothing:
                    currentState = DeviceSelectDialog.dialogState.selectedStorage;
                    break;
                // A device chosen earlier is no longer valid, so the player is asked to choose
                // another. A yes is handled by the askForSave case.
                case M3Game.Game1.storageDeviceState.selectedStorage:
                    theDialog = Game1.instance.pushDialog(new YesNoDialog("Your selected storage device is not available. Select another?"));
                    currentState = DeviceSelectDialog.dialogState.askForSave;
                    break;
            }
        }
        else
        {
            currentState = DeviceSelectDialog.dialogState.selectedStorage;
        }
    }
    public override void Update(Microsoft.Xna.Framework.GameTime gameTime, Aldanex.Gamestate.GameScreen callingScreen, Aldanex.Input.InputState input)
    {
        base.Update(gameTime, callingScreen, input);
        // Each question state checks theDialog.result every frame. Until it reads yes or no, the
        // state stays the same and the dialog waits.
        switch (currentState)
        {
            case dialogState.askForSave:
                if (theDialog.result == "no")
                {
                    // After a no, an OK notice is pushed and the state moves to noStorage, so the
                    // next Update sends nodeviceselected.
                    theDialog = Game1.instance.pushDialog(new OkDialog("Your progress will not be saved"));
                    Game1.instance.storageState = Game1.storageDeviceState.selectedNothing;
                    currentState = dialogState.noStorage;
                }
                if (theDialog.result == "yes")
                {
                    // No case below handles deviceSelection, so the dialog waits until a selector
                    // callback sets a new state.
                    currentState = dialogState.deviceSelection;
                    Game1.instance.playerSave.PromptForDevice();
                }
                break;
            case dialogState.askContinue:
                // Here yes means going on without saving, and no means choosing a device again.
                if (theDialog.result == "yes")
                {
                    Game1.instance.storageState = Game1.storageDeviceState.selectedNothing;
                    currentState = dialogState.noStorage;
                }
                if (theDialog.result == "no")
                {
                    currentState = dialogState.deviceSelection;
                    Game1.instance.playerSave.PromptForDevice();
                }
                break;
            case dialogState.selectedStorage:
                if (listener != null)
                {
                    listener.sendMessage("deviceselectioncomplete");
                }
                // Both end states finish by calling the game's popDialog after telling the
                // listener how the selection ended.
                Game1.instance.popDialog();
                break;
            case dialogState.noStorage:
                if (listener != null)
                {
                    listener.sendMessage("nodeviceselected");
                }
                Game1.instance.popDialog();
                break;
        }
        // Keeps the calling screen's game paused for as long as this dialog is being updated.
        callingScreen.mainGame.paused = true;
    }
    /// <summary>
    /// Nothing is drawn here; everything the player sees comes from the pushed yes/no and OK
    /// dialogs.
    /// </summary>
    public override void Draw(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch)
    {
    }
}
