/*
 * Title screen that loads its backdrop and a font. When shown, it starts the "dawn" music and
 * pushes the "mainMenu" dialog and then a LoadDialog, in that order. Update and draw add nothing
 * beyond the base screen behavior.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;
using Aldanex.Interface.Transitions;
using Aldanex.Gamestate;

class TitleScreen : GameScreen
{
    private SpriteFont hudFont;

    public TitleScreen(MintGame game)
        : base(game)
    {
    }

    public override void loadContent()
    {
        base.loadContent();
        this.backDrop = this.content.Load<Texture2D>("Match3/Backs/titlescreen");
        this.hudFont = this.content.Load<SpriteFont>("Shared/Fonts/MainYellow");
        
    }

    public override void onShow()
    {
        base.onShow();
        Aldanex.Audio.Instance.Manager.playMusic("dawn",1500);
        this.pushDialog("mainMenu");
        pushDialog(new LoadDialog());
    }
    public override void update(GameTime gameTime)
    {
        base.update(gameTime);
    }
    public override void draw()
    {
        base.draw();
    }
}
