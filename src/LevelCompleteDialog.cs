/*
 * Shows a "Preparing level" banner that slides up into view, waits, then slides back down and
 * tells the calling screen to start the next level. A small state machine drives it. onShow starts
 * the slide in, and reaching the top pushes a save dialog. A 2000 ms countdown ends the wait, and
 * reaching the bottom sends "startnextlevel" and pops the dialog. onHide forces the slide out
 * early.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Aldanex.GUI;
using Aldanex.Input;
using Aldanex.Gamestate;

public class LevelCompleteDialog : GameDialog
{
    SpriteFont hudFont;

    Texture2D backGround;

    enum dialogState { inactive, slidingIn, avail, slidingOut};
    dialogState currentState;

    int showTime;

    protected override void onShow()
    {
        base.onShow();
        currentState = dialogState.slidingIn;
        showTime = 2000;
    }

    protected override void onHide()
    {
        base.onHide();
        currentState = dialogState.slidingOut;
    }


    public LevelCompleteDialog()
    {
        position = new Vector2(640, 730);
        size = new Vector2(640, 360);
        screenCenter = true;
        currentState = dialogState.inactive;
    }


    public override void LoadContent(ContentManager content)
    {
        hudFont = content.Load<SpriteFont>("Shared/Fonts/largeFont");
        backGround = content.Load<Texture2D>("Shared/Dialogs/Menu");
    }

    public override void Update(GameTime gameTime, GameScreen callingScreen, InputState input)
    {
        base.Update(gameTime, callingScreen, input);

        switch (currentState)
        {
            case dialogState.slidingIn:
                // Moves 20 up per update; from 730 it reaches 170 after 28 steps and is clamped to
                // exactly 180 on the next, which the equality check needs.
                position = position.Y <= 180 ? new Vector2(0, 180) : position + new Vector2(0, -20);
                if (position.Y == 180)
                {
                    // The save dialog goes on the calling screen once the banner is fully up.
                    callingScreen.pushDialog(new SaveDialog());
                    currentState = dialogState.avail;
                }
                            
                break;
            case dialogState.avail:
                // Counts down the 2000 set in onShow by each frame's elapsed milliseconds.
                showTime -= gameTime.ElapsedGameTime.Milliseconds;
                if (showTime <= 0)
                    currentState = dialogState.slidingOut;

                break;
            case dialogState.slidingOut:
                // Mirrors the slide in: from 180 it reaches 740 after 28 steps of 20 and is
                // clamped to exactly 730 on the next.
                position = position.Y >= 730 ? new Vector2(0, 730) : position + new Vector2(0, 20);

                if (position.Y == 730)
                {
                    // Match3.processMessage resets and prepares the next level on this message.
                    callingScreen.sendMessage("startnextlevel");
                    callingScreen.popDialog();
                }
                break;
            default:
                break;
        }

       

        
    }

    public override void Draw(SpriteBatch spriteBatch)
    {
        spriteBatch.Begin();
        // (320, 180) is half the 640x360 size, the dialog's local center, mapped through
        // toScreenCoord.
        textUtil.drawTextCentered(spriteBatch, hudFont, "Preparing level", toScreenCoord( new Vector2(320, 180)), true, true);
    
        spriteBatch.End();
    }
    
}
