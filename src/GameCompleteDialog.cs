/*
 * Completion dialog that tints the whole screen navy and waits for the A button. On A it plays a
 * click, pops itself and sends "donegame" to its listener. Update sets paused on every frame,
 * which keeps the dialogs below it on the stack from updating.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Aldanex.Input;
using Aldanex.Audio;
using Aldanex.Gamestate;

class GameCompleteDialog : GameDialog
{
    SpriteFont hudFont;
    Texture2D backGround;
    Texture2D dialog;

    public GameCompleteDialog()
    {
        // screenCenter is left false, so menuRect is (460, 130, 350, 450).
        position = new Vector2(460.0f, 130.0f);
        size = new Vector2(350.0f, 450.0f);
    }

    public override void LoadContent(ContentManager content)
    {
        hudFont = content.Load<SpriteFont>(@"Shared/Fonts/largeFont");
        backGround = content.Load<Texture2D>(@"Shared/Dialogs/Menu");
        dialog = content.Load<Texture2D>(@"Shared\Dialogs\complete");
    }

    public override void Update(GameTime gameTime, GameScreen callingScreen, InputState input)
    {
        base.Update(gameTime, callingScreen, input);
        if (input.buttonHit(Buttons.A) == true)
        {
            Aldanex.Audio.Instance.Manager.playSound("menuClick", 100);
            // Copied first because popDialog calls hideDialog, which sets listener to null.
            IListener l = listener; 
            callingScreen.popDialog();

            if (l != null)
                l.sendMessage("donegame");
        }

        // Runs even after popping; paused is cleared again by the next game Update.
        callingScreen.mainGame.paused = true;
    }

    public override void Draw(SpriteBatch spriteBatch)
    {
        spriteBatch.Begin();
        // The menu texture stretched over the full screen with a navy tint serves as the backdrop
        // behind the panel.
        spriteBatch.Draw(backGround, new Rectangle(0, 0, MintGame.SCREENW, MintGame.SCREENH), null, Color.Navy);

        spriteBatch.Draw(backGround, menuRect, null, Color.White);
        spriteBatch.Draw(dialog, new Vector2(315.0f, 85.0f), Color.White);
        spriteBatch.End();
        
    }
}
