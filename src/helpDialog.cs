/*
 * Shows a help image over a navy-tinted backdrop and closes when A is hit, keeping the main game
 * paused while it is open.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Content;

using Aldanex.Audio;
using Aldanex.Gamestate;
using Aldanex.Input;


class HelpDialog : GameDialog
{
    private SpriteFont hudFont;
    private Texture2D backGround;
    private Texture2D dialog;
    public HelpDialog():base()
    {
        this.position = new Vector2(460, 130);
        this.size = new Vector2(350, 450);
    }

    public override void LoadContent(ContentManager content)
    {
        hudFont = content.Load<SpriteFont>("Shared/Fonts/largeFont");
        backGround = content.Load<Texture2D>(@"Shared/Dialogs/Menu");
        dialog = content.Load<Texture2D>(@"Shared\Dialogs\help");

    }

    public override void Update(GameTime gameTime, GameScreen callingScreen, InputState input)
    {
        base.Update(gameTime, callingScreen, input);

        if (input.buttonHit(Buttons.A))
        {
            Aldanex.Audio.Instance.Manager.playSound("menuClick", 100);
            callingScreen.popDialog();
        }
        // Set on every update, including the one that pops the dialog, so the game stays paused
        // while this dialog runs.
        callingScreen.mainGame.paused = true;
   }
    public override void Draw(SpriteBatch spriteBatch)
    {
        spriteBatch.Begin();

        // The backdrop texture is stretched over the whole screen and tinted navy, then drawn
        // again untinted in menuRect, with the help image on top.
        spriteBatch.Draw(backGround, new Rectangle(0, 0, MintGame.SCREENW, MintGame.SCREENH), null, Color.Navy);
        spriteBatch.Draw(backGround, menuRect, null, Color.White);
        spriteBatch.Draw(dialog, new Vector2(315, 85), Color.White);


        spriteBatch.End();
    }
}
