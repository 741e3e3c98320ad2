/*
 * Runs the main menu dialog, building a menu of image buttons when content loads and acting on
 * whichever button is activated each frame. Start opens "gametype", Options opens "options", and
 * Exit asks for confirmation. Purchase first checks that player one is signed in to Live and may
 * buy content, and only then opens the marketplace. processMessage handles the string replies: it
 * exits or shows the nag screen, and it sets the Match3 play mode before moving to the map screen.
 * LoadContent must run before Update or Draw because it creates tMenu.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Aldanex.Gamestate;
using Aldanex.Input;
using Microsoft.Xna.Framework.GamerServices;
using Aldanex.GUI;

class MainDialog :GameDialog{

    private SpriteFont hudFont;
    private Texture2D backGround;
    private Texture2D button;
    private Menu tMenu;
    private GameDialog yesNo;

    #region Constructors
    public MainDialog()
    {
        this.position = new Vector2(140, 380);
        this.size = new Vector2(250, 180);
    }
    #endregion

    #region Inherited methods
    protected override void processMessage(string message){
        base.processMessage(message);
        if (message == "yes")
        {
            // A "yes" exits a paid game at once, but a trial player is sent to the "nag" dialog
            // first and the exit waits for its "donenag" reply.
            if (!Guide.IsTrialMode)
            {
                MintGame.instance.Exit();
            }
            else
            {
                MintGame.instance.pushDialog("nag", this);
            }
        }

        if(message == "donenag"){
            //this will be called from the nag if someone actually buys the game
            if(!Guide.IsTrialMode){
                MintGame.instance.pushDialog(new OkDialog("Thank you for your purchase!"), this);
            }
            else
            {
                MintGame.instance.Exit();
            }
        }

        if (message == "infinitePlay")
        {
            // This cast expects the "m3game" screen to be a Match3, and it throws otherwise. The
            // two play-mode replies differ only in the infiniteMode value set before switching to
            // "mapscreen".
            Match3 game = (Match3)MintGame.instance.getScreen("m3game");
            game.infiniteMode = true;
            MintGame.instance.changeScreen("mapscreen",null);
        }

        if (message == "normalPlay")
        {
            Match3 game = (Match3)MintGame.instance.getScreen("m3game");
            game.infiniteMode = false;
            MintGame.instance.changeScreen("mapscreen",null);
        }
    }

    public override void LoadContent(ContentManager content)
    {
        this.backGround = content.Load<Texture2D>("Shared/Dialogs/Menu");
        this.tMenu = new Menu("menuSelect", "menuClick");
        this.tMenu.addMenuItem("Start", imageMenuItem.create("Shared\\Buttons\\Start", content));
        // Purchase is only added in trial mode, so a full-version launch has three items and
        // getItem("purchase") returns nothing, which the null checks in Update allow for.
        if (Guide.IsTrialMode)
        {
            this.tMenu.addMenuItem("purchase", imageMenuItem.create("Shared\\Buttons\\Purchase",content));
        }
        this.tMenu.addMenuItem("Options", imageMenuItem.create("Shared\\Buttons\\Options", content));
        this.tMenu.addMenuItem("Exit", imageMenuItem.create("Shared\\Buttons\\Exit", content));
    }

    
    protected override void onShow()
    {
        base.onShow();
    }

    public override void Update(GameTime gameTime, GameScreen callingScreen, InputState input)
    {
        base.Update(gameTime, callingScreen, input);
        this.tMenu.update(gameTime,input);
        // Trial status is read again every frame, so a purchase made while the menu is open hides
        // the button without rebuilding the menu.
        if (Guide.IsTrialMode)
        {
            if (tMenu.getItem("purchase") != null)
            {
                this.tMenu.getItem("purchase").SetVisible(true);
            }
        }
        else
        {
            if (this.tMenu.getItem("purchase") != null)
            {
                this.tMenu.getItem("purchase").SetVisible(false);
            }
        }
        // Each button name is compared separately against the activated item, so only the matching
        // branch acts in a given frame.
        if (this.tMenu.getActivated(false) == "Start")
        {
            callingScreen.pushDialog("gametype", this);
        }
        if (this.tMenu.getActivated(false) == "purchase")
        {
            // Each failed account check pushes an explanation and returns early, skipping the
            // later checks and the rest of this frame's Update.
            PlayerIndex inp = LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One);
            if(Gamer.SignedInGamers[inp] == null){
                callingScreen.pushDialog(new OkDialog("You need to be signed in with a valid account to purchase this game"));
                return;
            }
            if(!Gamer.SignedInGamers[inp].IsSignedInToLive){
                callingScreen.pushDialog(new OkDialog("You need to be signed in with a valid account to purchase this game"));
                return;
            }
            if(!(Gamer.SignedInGamers[inp].Privileges.AllowPurchaseContent)){
                callingScreen.pushDialog(new OkDialog("You do not have the privileges required to purchase this game, please sign in with an account that can."));
                return;
            }
            Guide.ShowMarketplace(inp);
        }
        if (this.tMenu.getActivated(false) == "Options")
        {
            callingScreen.pushDialog("options");
        }
        if (this.tMenu.getActivated(false) == "Exit")
        {
            yesNo = callingScreen.pushDialog(new YesNoDialog("Are you sure you want to quit?"), this);
        }
    }

    public override void Draw(SpriteBatch spriteBatch)
    {
        // Draw opens and closes its own sprite batch and draws the menu centered inside menuRect.
        spriteBatch.Begin();
        this.tMenu.draw(spriteBatch,menuRect,true,true);
        spriteBatch.End();
    }
    #endregion
}
