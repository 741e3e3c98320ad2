/*
 * A modal dialog tied to trial mode. A closes it and sends "donenag" to the listener. B checks the
 * first player's sign-in, Live connection and purchase privilege, and either pushes an OkDialog
 * explaining what is missing or opens the marketplace. Once Guide reports the game is no longer in
 * trial mode, the dialog closes itself and notifies the listener. While it runs, each update keeps
 * the game paused.
 */
using Microsoft.Xna.Framework;
using Aldanex.Gamestate;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Aldanex.GUI;
class NagDialog : GameDialog {
    SpriteFont hudFont;
    Texture2D backGround;
    Texture2D dialog;
    public NagDialog() {
        position = new Vector2(460,130);
		size = new Vector2(350, 450);
    }

    /// <summary>
    /// The "ok" message closes the dialog through the game instance instead of the calling screen.
    /// </summary>
    protected override void processMessage(string message) {
        base.processMessage(message);
        if (message == "ok") {
            if (listener != null) listener.sendMessage("donenag");
            MintGame.instance.popDialog();
        }
    }

    public override void LoadContent(ContentManager content) {
        hudFont = content.Load<SpriteFont>("Shared/Fonts/largeFont");
        backGround = content.Load<Texture2D>(@"Shared/Dialogs/Menu");
        dialog = content.Load<Texture2D>(@"Shared\Dialogs\nag");
    }
    public override void Update(GameTime gameTime, GameScreen callingScreen, Aldanex.Input.InputState input) {
        base.Update(gameTime,callingScreen,input);
        if (input.buttonHit(Buttons.A)) {
            Aldanex.Audio.Instance.Manager.playSound("menuClick", 100);
            // The listener is read into a local before popping, and "donenag" is sent only after
            // the dialog is off the stack.
            IListener nagListener = listener;
            callingScreen.popDialog();
            if (nagListener != null) nagListener.sendMessage("donenag");
        }
        if (input.buttonHit(Buttons.B)) {
            PlayerIndex gamer = Aldanex.Input.LogicalGamer.GetPlayerIndex(Aldanex.Input.LogicalGamerIndex.One);
            // The checks run in order. The first one that fails pushes an explanation and returns,
            // which skips the trial check and the pause for this update.
            if (Gamer.SignedInGamers[gamer] == null) {
                callingScreen.pushDialog( new OkDialog("You need to be signed in with a valid account to purchase this game"));
                return;
            } else if (!Gamer.SignedInGamers[gamer].IsSignedInToLive) {
                callingScreen.pushDialog(new OkDialog("You need to be signed in with a valid account to purchase this game"));
                return;
            } else if (!Gamer.SignedInGamers[gamer].Privileges.AllowPurchaseContent) {
                callingScreen.pushDialog(new OkDialog("You do not have the privileges required to purchase this game, please sign in with an account that can."));
                return;
            } else {
                // After a purchase ends trial mode, the IsTrialMode check below closes the dialog.
                Guide.ShowMarketplace(gamer);
            }
        }

        if (!Guide.IsTrialMode) {
            IListener nagListener = listener;
            MintGame.instance.popDialog();
            if(nagListener != null) nagListener.sendMessage("donenag");
        }

        // Set on every update, so the game stays paused while this dialog is active.
        callingScreen.mainGame.paused = true;
    }
    public override void Draw(SpriteBatch spriteBatch) {
        spriteBatch.Begin();
        // The menu texture is stretched over the whole screen and tinted navy behind the dialog
        // image.
        spriteBatch.Draw(backGround, new Rectangle(0, 0, MintGame.SCREENW, MintGame.SCREENH), null, Color.Navy);
        spriteBatch.Draw(dialog, new Vector2(315,85), Color.White);
        spriteBatch.End();
    }
}
