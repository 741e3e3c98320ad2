/*
 * Dialog that lets the player pick normal or infinite play, or cancel. Its menu is built in
 * LoadContent, so LoadContent must run before onShow or Update touch the menu. Each Update passes
 * input to the menu, tells the listener which mode was picked, and pops the dialog off the calling
 * screen. It also reacts to "yes" and "donenag" messages, which exit the game or push the nag or
 * thank-you dialog depending on trial mode.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Aldanex.GUI;
using Aldanex.Input;
using Aldanex.Gamestate;

class GameTypeDialog : GameDialog
{
    SpriteFont hudFont;

    Texture2D backGround;
    Texture2D button;

    Menu tMenu;

    GameDialog yesNo;

    
    public GameTypeDialog()
    {
        position = new Vector2(140, 380);
        size = new Vector2(250, 180);
        drawBelow = false;
    }

    protected override void processMessage(String message)
    {
        base.processMessage(message);
        // A purchased game exits at once; in trial mode the nag dialog is pushed first, with this
        // dialog as its listener.
        if (message == "yes")
        {
            if (!Guide.IsTrialMode)
                MintGame.instance.Exit();
            else
                MintGame.instance.pushDialog("nag", this);

        }

        // If trial mode ended while the nag was up, a thank-you dialog is shown; otherwise the
        // game exits.
        if (message == "donenag")
        {
            if (!Guide.IsTrialMode)
                MintGame.instance.pushDialog(new OkDialog("Thank you for your purchase!"), this);
            else
                MintGame.instance.Exit();
        }
    }


    public override void LoadContent(ContentManager content)
    {
        hudFont = content.Load<SpriteFont>("Shared/Fonts/MainYellow");
        backGround = content.Load<Texture2D>("Shared/Dialogs/Menu");

        tMenu = new Menu("menuSelect", "menuClick");
       

        tMenu.addMenuItem("normal", imageMenuItem.create("Shared\\Buttons\\normal", content));
        tMenu.addMenuItem("infinite", imageMenuItem.create("Shared\\Buttons\\infinite", content));
        tMenu.addMenuItem("cancel", imageMenuItem.create("Shared\\Buttons\\cancel", content));

        
    }

    protected override void onShow()
    {
        base.onShow();
        // Resets the highlighted entry to "normal" each time the dialog opens.
        tMenu.setActive("normal");
    }

    public override void Update(GameTime gameTime, GameScreen callingScreen, InputState input)
    {
        base.Update(gameTime, callingScreen, input);

        tMenu.update(gameTime, input);

        // The listener is optional, so without one the dialog simply closes.
        if (tMenu.getActivated(false) == "normal")
        {
            if (listener != null)
                listener.sendMessage("normalPlay");

            callingScreen.popDialog();
        }

        if (tMenu.getActivated(false) == "infinite")
        {
            if (listener != null)
                listener.sendMessage("infinitePlay");

            callingScreen.popDialog();
        }

        if (tMenu.getActivated(false) == "cancel")
        {
            callingScreen.popDialog();
        }

        // Keeps the game paused every frame, so the main menu below takes none of this input.
        callingScreen.mainGame.paused = true;

    }

    public override void Draw(SpriteBatch spriteBatch)
    {
        spriteBatch.Begin();

        
        // The menu is laid out inside menuRect, centered both ways.
        tMenu.draw(spriteBatch, menuRect, true, true);

        spriteBatch.End();
    }
}
