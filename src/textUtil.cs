using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


/// <summary>
/// Class to save some time drawing a string
/// </summary>
public static class textUtil
{
    public static void drawTextCentered(SpriteBatch spriteBatch, SpriteFont spriteFont, string text, int x, int y, bool horiz, bool vert)
    {
        drawTextCentered(spriteBatch, spriteFont, text, new Vector2((float)x, (float)y), horiz, vert);
    }


    /// <summary>
    /// Draw text using current spriteBatch, center text horizontally or vetically
    /// </summary>
    public static void drawTextCentered(SpriteBatch spriteBatch, SpriteFont spriteFont, string text, Vector2 pos, bool horiz, bool vert)
    {
        string fText = getValidString(spriteFont, text);
        Vector2 offset = Vector2.Zero;
        // Offsets are measured from the substituted string that is drawn.
        offset.X = horiz?-spriteFont.MeasureString(fText).X/2.0f:0.0f;
        offset.Y = vert?-spriteFont.MeasureString(fText).Y/2.0f:0.0f;
        spriteBatch.DrawString(spriteFont, fText, pos+offset, Color.White);

    }

    /// <summary>
    /// Required since SpriteFont doesn't draw non-ascii strings correctly
    /// </summary>
    public static string getValidString(SpriteFont spriteFont, string text)
    {
        string result = "";
        for(int ix = 0; ix < text.Length; ix++)
        {
            // Characters the font lacks become spaces so DrawString does not fail on them.
            if (spriteFont.Characters.Contains(text[ix]))
                result += text[ix];
            else
                result += ' ';
        }
        return result;
    }


   
}
