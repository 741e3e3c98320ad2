using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using Aldanex.Components;

using Aldanex.Input;
using Aldanex.Gamestate;


using Aldanex.GUI;

/// <summary>
/// Base class to make a dialog put up a message with optional sprite/image.
/// </summary>
class baseNotificationDialog : Aldanex.Gamestate.GameDialog
{
    /// <summary>
    /// Default size of all dialogs
    /// </summary>
    public static Vector2 defaultSize = new Vector2(600,450);
    /// <summary>
    /// Default location of all dialogs, the center of our layout.
    /// </summary>
    public static Vector2 defaultPosition = new Vector2(340,130);

    /// <summary>
    /// Static art objects, shared between dialogs
    /// </summary>
    protected static SpriteFont mainFont;
    protected static Texture2D backGround;

    /// <summary>
    /// the message of the dialog
    /// </summary>
    public string text;

    /// <summary>
    /// the buttons shown below the message
    /// </summary>
    protected Menu tMenu;

    protected baseNotificationDialog()
    {
    }

    protected void init(string _text, Vector2 _position)
    {
        position = _position;
        size = defaultSize;
        text = _text;
    }

    protected override void onShow()
    {
        base.onShow();
    }

    protected override void onHide()
    {
        base.onHide();
    }
    /// <summary>
    /// Called to load stat resources only if this dialog needed.
    /// </summary>
    /// <param name="content"></param>
    protected static void LoadStaticContent(ContentManager content)
    {
        // The static art is loaded once and shared by all dialogs. A non-null font is taken to
        // mean the background has loaded as well.
        if (mainFont != null) return;
        mainFont = content.Load<SpriteFont>("Shared/Fonts/MainYellow");

        backGround = content.Load<Texture2D>("Shared/Dialogs/Menu");
    }
    /// <summary>
    /// Handle word wrap for all our systems.
    /// </summary>
    /// <param name="text"></param>
    /// <param name="spriteFont"></param>
    /// <param name="width"></param>
    /// <returns></returns>
    protected string formatStringForWidth(string text, SpriteFont spriteFont, int width)
    {

        // Newlines are folded into spaces and empty tokens are skipped, so line breaks the caller
        // put in are not kept.
        text = text.Replace("\n", " ");
        string[] tokens = text.Split(' ');
        List<string> splitted = new List<string>();
        string bigger = "";
        string concat = "";

        foreach (string a in tokens)
        {
            string b = a.Trim();
            if (b == "")
                continue;
            concat += b + " ";
            // A word that makes the line too wide starts a new line. A single word wider than the
            // whole width still stays on a line of its own.
            if (spriteFont.MeasureString(concat).X > width)
            {
                splitted.Add(bigger);
                bigger = concat = b + " ";
            }
            else
            {
                bigger += b + " ";
            }
        }
        splitted.Add(bigger);

        string ret = "";
        foreach (string a in splitted)
        {
            ret += a + "\n";
        }

        // Drops the last line's trailing space and newline; empty text comes back empty.
        ret = ret.TrimEnd();

        return ret;
    }

    /// <summary>
    /// Draw what ever the Menu and the Message overload provided.
    /// </summary>
    /// <param name="spriteBatch"></param>
    public override void Draw(SpriteBatch spriteBatch)
    {
        // text is overwritten with its wrapped form on every frame. The newlines get folded back
        // to spaces each time, so the wrapping comes out the same.
        text = formatStringForWidth(text, mainFont, 550);

        int height = (int)mainFont.MeasureString(text).Y;
        // The dialog is sized as a 30-pixel margin, then the text height, a 30-pixel gap, the
        // menu, and another 30-pixel margin.
        size = new Vector2(size.X, 30 + height + 30 + tMenu.height() + 30);

        tMenu.vOffset = 30 + height + 30;

        spriteBatch.Begin();

        // This tints the whole 1280x720 screen behind the dialog panel.
        spriteBatch.Draw(backGround, new Rectangle(0, 0, MintGame.SCREENW, MintGame.SCREENH), null, Color.Navy);

        spriteBatch.Draw(backGround, menuRect, null, Color.White);


        // The text is centred on x 640, which assumes a 1280-pixel-wide layout.
        spriteBatch.DrawString(mainFont, text, new Vector2(640-(mainFont.MeasureString(text).X / 2), menuRect.Y + 30), Color.White);

        tMenu.draw(spriteBatch, menuRect, true, true);


        spriteBatch.End();
    }
}
