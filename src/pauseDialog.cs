/*
 * Runs the pause menu: a five-entry Menu whose choices resume the game, open the options or help
 * dialogs, ask to return to the title screen, or start a purchase. Update first lets the menu read
 * input, then acts on the entry pressed with A by comparing its name, and keeps the main game
 * paused. A yes/no dialog pushed for Exit is kept in yesNo and polled on later updates.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Content;

using Aldanex.Audio;
using Aldanex.Gamestate;
using Aldanex.Input;
using Aldanex.GUI;


class PauseDialog : GameDialog
{
    private SpriteFont hudFont;
    private Texture2D backGround;
    private Texture2D button;
    private Menu tMenu;
    private GameDialog yesNo;
    public PauseDialog():base()
    {
        this.position = new Vector2(460, 100);
        this.size = new Vector2(350, 510);
    }

    /// <summary>
    /// Relies on LoadContent having built tMenu; clearing yesNo stops an earlier yes answer from
    /// being acted on.
    /// </summary>
    protected override void onShow()
    {
        base.onShow();
        tMenu.onShow();
        yesNo = null;
    }
    public override void LoadContent(ContentManager content)
    {
        hudFont = content.Load<SpriteFont>("Shared/Fonts/largeFont");
        backGround = content.Load<Texture2D>(@"Shared/Dialogs/Menu");

        tMenu = new Menu("menuSelect", "menuClick");
        tMenu.vOffset = 140;
        tMenu.addMenuItem("purchase", imageMenuItem.create(@"Shared\Buttons\Purchase", content));
        // The resume button is stored under the name Start, which is the name Update checks.
        tMenu.addMenuItem("Start", imageMenuItem.create(@"Shared\Buttons\Resume", content));
        tMenu.addMenuItem("Options", imageMenuItem.create(@"Shared\Buttons\Options", content));
        tMenu.addMenuItem("Help", imageMenuItem.create(@"Shared\Buttons\help", content));
        tMenu.addMenuItem("Exit", imageMenuItem.create(@"Shared\Buttons\Exit", content));

    }

    public override void Update(GameTime gameTime, GameScreen callingScreen, InputState input)
    {
        base.Update(gameTime, callingScreen, input);

        tMenu.update(gameTime, input);

        // Purchase is shown only in trial mode; this runs after tMenu.update, so the menu moves
        // away from a newly hidden selection on the next update.
        if (Guide.IsTrialMode)
        {
            tMenu.getItem("purchase").SetVisible(true);

        }
        else
        {
            tMenu.getItem("purchase").SetVisible(false);
        }


        if (tMenu.getActivated(false) == "Start")
        {
            callingScreen.popDialog();
        }
        if (tMenu.getActivated(false) == "Options")
        {
            callingScreen.pushDialog("options");
        }
        if (tMenu.getActivated(false) == "Help")
        {
            callingScreen.pushDialog("help");
        }
        if (tMenu.getActivated(false) == "Exit")
        {
            yesNo = callingScreen.pushDialog(new YesNoDialog("Would you like to return to the main menu?"));
        }

        // Checked on every update while yesNo is set, so a yes answer given in the pushed dialog
        // switches to the title screen.
        if (yesNo != null && yesNo.result == "yes")
        {
            callingScreen.changeScreen("titlescreen", null);
        }

        if (tMenu.getActivated(false) == "purchase")
        {
            PlayerIndex ix = LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One);
            // Each failed check shows a message and returns before the final paused assignment of
            // this update.
            if (Gamer.SignedInGamers[ix] == null)
            {
                callingScreen.pushDialog(new OkDialog("You need to be signed in with a valid account to purchase this game"));
                return;
            }
            if (!Gamer.SignedInGamers[ix].IsSignedInToLive)
            {
                callingScreen.pushDialog(new OkDialog("You need to be signed in with a valid account to purchase this game"));
                return;
            }
            if (!Gamer.SignedInGamers[ix].Privileges.AllowPurchaseContent)
            {
                callingScreen.pushDialog(new OkDialog("You do not have the privileges required to purchase this game, please sign in with an account that can."));
                return;
            }

            // Opens the marketplace for the first logical player's controller.
            Guide.ShowMarketplace(ix);
        }
        callingScreen.mainGame.paused = true;
   }
    public override void Draw(SpriteBatch spriteBatch)
    {
        spriteBatch.Begin();

        spriteBatch.Draw(backGround, new Rectangle(0, 0, MintGame.SCREENW, MintGame.SCREENH), null, Color.Navy);
        spriteBatch.Draw(backGround, menuRect, null, Color.White);
        spriteBatch.DrawString(hudFont, "PAUSED",
            new Vector2(465, 106), Color.White);

        tMenu.draw(spriteBatch, menuRect, true, true);

        spriteBatch.End();
    }
}
