/*
 * Options dialog with sound and music sliders plus help and exit buttons. Slider positions use a
 * scale one tenth of the audio manager's volume. onShow reads the volumes into the sliders, and
 * every Update writes them back so changes are heard at once. onHide copies them into the player's
 * settings and writes those to file when a storage device has been selected. The menu is built in
 * LoadContent, which must run before the dialog is shown, and while open the dialog keeps the game
 * paused.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Aldanex.GUI;
using Aldanex.Input;
using Aldanex.Gamestate;

class OptionsDialog : GameDialog
{
    SpriteFont hudFont;

    Texture2D backGround;
    Texture2D button;

    Menu tMenu;

    GameDialog yesNo;

    
    public OptionsDialog()
    {
        position = new Vector2(210, 130);
        size = new Vector2(850, 450);
    }

    protected override void onShow()
    {
        base.onShow();

        // The menu is prepared for showing before the sliders are set from the current volumes
        // below.
        tMenu.onShow();
        yesNo = null;

        (tMenu.getItem("Music") as sliderMenuItem).setPos(Aldanex.Audio.Instance.Manager.musicVolume / 10);
        (tMenu.getItem("Sound") as sliderMenuItem).setPos(Aldanex.Audio.Instance.Manager.soundVolume / 10);
    }

     protected override void onHide()
     {
        base.onHide();
        // Sound goes to playerInfo.sound and music to playerInfo.volume, both on the audio
        // manager's 0 to 100 style scale, i.e. slider position times ten.
        M3Game.Game1.instance.playerInfo.sound = (tMenu.getItem("Sound") as sliderMenuItem).sliderPos * 10;
        M3Game.Game1.instance.playerInfo.volume = (tMenu.getItem("Music") as sliderMenuItem).sliderPos * 10;

        // Without a selected storage device the values stay in playerInfo only and are not written
        // to file.
        if (M3Game.Game1.instance.storageState == M3Game.Game1.storageDeviceState.selectedStorage)
            M3Game.Game1.instance.playerInfo.pushToFile();
    }


    public override void LoadContent(ContentManager content)
    {
        hudFont = content.Load<SpriteFont>("Shared/Fonts/largeFont");
        backGround = content.Load<Texture2D>("Shared/Dialogs/Menu");

        tMenu = new Menu("menuSelect","menuClick");
        tMenu.vOffset = 150;
        // Items are listed in this order: sound, music, help, exit.
        tMenu.addMenuItem("Sound", sliderMenuItem.create("Shared\\GUI\\Slider\\slider", content,"Sound: "));
        tMenu.addMenuItem("Music", sliderMenuItem.create("Shared\\GUI\\Slider\\slider", content,"Music: "));

        tMenu.addMenuItem("Help", imageMenuItem.create("Shared\\Buttons\\help", content));
        tMenu.addMenuItem("Exit", imageMenuItem.create("Shared\\Buttons\\Exit", content));
    }

    public override void Update(GameTime gameTime, GameScreen callingScreen, InputState input)
    {
        base.Update(gameTime, callingScreen, input);

        tMenu.update(gameTime, input);

        if (tMenu.getActivated(false) == "Start")
        {
            callingScreen.popDialog();
        }

        if (tMenu.getActivated(false) == "Help")
        {
            // Help opens on the calling screen without closing this dialog.
            callingScreen.pushDialog("help");
        }

        if (tMenu.getActivated(false) == "Exit")
        {
            callingScreen.popDialog();
        }

        // Written on every update, so a volume of 75 read in onShow as slider 7 becomes 70 on the
        // first update.
        Aldanex.Audio.Instance.Manager.soundVolume = (tMenu.getItem("Sound") as sliderMenuItem).sliderPos * 10;
        Aldanex.Audio.Instance.Manager.musicVolume = (tMenu.getItem("Music") as sliderMenuItem).sliderPos * 10;


        // Keeps the screen below from advancing while the options are open.
        callingScreen.mainGame.paused = true;
    }

    public override void Draw(SpriteBatch spriteBatch)
    {
        spriteBatch.Begin();
        // The panel texture is stretched over the whole screen tinted navy as a backdrop, then
        // drawn untinted within menuRect.
        spriteBatch.Draw(backGround, new Rectangle(0, 0, MintGame.SCREENW, MintGame.SCREENH), null, Color.Navy);
        spriteBatch.Draw(backGround, menuRect, null, Color.White);
        spriteBatch.DrawString(hudFont, "OPTIONS", new Vector2(465, 136), Color.White);
        
        tMenu.draw(spriteBatch, menuRect, true, true);

        spriteBatch.End();
    }
}
