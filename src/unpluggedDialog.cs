/*
 * Covers the screen with a pulsing prompt to reconnect the first player's controller, pausing the
 * game until Start is hit.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Content;

using Aldanex.GUI;
using Aldanex.Input;
using Aldanex.Gamestate;

class UnpluggedDialog : GameDialog
{
    private SpriteFont hudFont;
    private Texture2D backGround;
    private float colAngle;
    private int controllerNo;
    public UnpluggedDialog()
    {
        this.position = new Vector2(0.0f, 0.0f);
        this.size = new Vector2(MintGame.SCREENW, MintGame.SCREENH);
    }

    public override void LoadContent(ContentManager content)
    {
        hudFont = content.Load<SpriteFont>("Shared/Fonts/MainYellow");
        backGround = content.Load<Texture2D>(@"Shared/Dialogs/Menu");
    }

    public override void Update(GameTime gameTime, GameScreen callingScreen, InputState input)
    {
        base.Update(gameTime, callingScreen, input);
        callingScreen.mainGame.paused = true;
        // PlayerIndex counts from zero, so adding 1 shows controller 1 for PlayerIndex.One.
        controllerNo = 1 + (int)LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One);

        if(input.buttonHit(Buttons.Start))
            callingScreen.popDialog();

        // The angle grows by about pi radians per second, so the brightness cycle in Draw repeats
        // about every two seconds.
        colAngle += 3.141f * (gameTime.ElapsedGameTime.Milliseconds / 1000.0f);

    }
    public override void Draw(SpriteBatch spriteBatch)
    {
        spriteBatch.Begin();

        spriteBatch.Draw(backGround, menuRect, null, Color.Navy);
        // colVal runs from 0.5 when the sine is -1 to 1.0 when it is 1, a grey that pulses between
        // half and full brightness.
        float colVal = (1.0f + (float)Math.Sin(colAngle))/4.0f + 0.5f;
        // Two black copies, offset two pixels up-left and two pixels down-right, sit under the
        // pulsing copy at (80, 350).
        spriteBatch.DrawString(hudFont, "Please reconnect Controller " + controllerNo + " and press start",
            new Vector2(78, 348), Color.Black);
        spriteBatch.DrawString(hudFont, "Please reconnect Controller " + controllerNo + " and press start",
            new Vector2(82, 352), Color.Black);
        spriteBatch.DrawString(hudFont, "Please reconnect Controller " + controllerNo + " and press start",
            new Vector2(80, 350), new Color(colVal, colVal, colVal));

        spriteBatch.End();
    }
}
