/*
 * Animated "Loading" label: Update counts a 400 ms timer down and cycles a dot counter through 0,
 * 1 and 2. Draw wraps the word in that count plus one dots on each side, centered at (640, 450).
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Aldanex.Input;
using Aldanex.Gamestate;

class LoadingDialog : GameDialog
{
    int dots;
    int nextDot;

    SpriteFont mainFont;

    public override void LoadContent(ContentManager content)
    {
        base.LoadContent(content);
        mainFont = content.Load<SpriteFont>(@"Shared/Fonts/MainYellow");
    }

    public override void Update(GameTime gameTime, GameScreen callingScreen, InputState input)
    {
        // nextDot starts at 0, so the first Update advances the counter at once.
        nextDot -= gameTime.ElapsedGameTime.Milliseconds;
        if (nextDot <= 0)
        {
            // Wraps after 2, so the sequence is 1, 2, 0, 1 and so on.
            dots = (dots + 1) % 3;
            nextDot = 400;
        }
        
    }

    public override void Draw(SpriteBatch spriteBatch)
    {
        base.Draw(spriteBatch);
        String s = "Loading";
        // Adds dots + 1 dots to each side: 0 gives ".Loading.", and 2 gives "...Loading...".
        for (int i = 0; i <= dots; i++)
            s = "." + s + ".";
        spriteBatch.Begin();
        textUtil.drawTextCentered(spriteBatch, mainFont, s, 640, 450, true, true);
        spriteBatch.End();
    }
}
