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
/// Okay notification dialog.. so original so subclass.
/// </summary>
class OkDialog : baseNotificationDialog
{
    /// <summary>
    /// Immutable ok button template, for loading quicker.
    /// </summary>
    protected static imageMenuItem OKButtonTemplate;

    /// <summary>
    /// Creates and configures the menu structure
    /// </summary>
    private void createMenu()
    {
        tMenu = new Menu("menuSelect", "menuClick");

        // Every dialog receives its own copy of the shared button template, so the menu's
        // selection state is not shared between dialogs.
        tMenu.addMenuItem("OK", OKButtonTemplate.copy());
    }

    public OkDialog()
    {
        // This constructor creates no menu. The menu is built later, in LoadContent.
        init("",defaultPosition);
    }
    /// <summary>
    /// Creates with a default position
    /// </summary>
    /// <param name="_text"></param>
    public OkDialog(string _text)
    {
        init(_text,defaultPosition);
        createMenu();
    }
    /// <summary>
    /// Creates with a given position
    /// </summary>
    /// <param name="_text"></param>
    /// <param name="_position"></param>
    public OkDialog(string _text, Vector2 _position)
    {
        init(_text,_position);

        createMenu();
    }
    /// <summary>
    /// Loads art only necessary if subclass is used.
    /// </summary>
    /// <param name="content"></param>
    public static void LoadStaticContent(ContentManager content)
    {
        baseNotificationDialog.LoadStaticContent(content);
        OKButtonTemplate = imageMenuItem.create("Shared/Buttons/ok", content);
    }
    public override void LoadContent(ContentManager content)
    {
        // The shared art is loaded only on first use. createMenu depends on OKButtonTemplate
        // already existing.
        if (mainFont == null)
        {
            LoadStaticContent(content);
        }
        createMenu();
    }
    /// <summary>
    /// Reads input, positions and activates button and such.
    /// </summary>
    /// <param name="gameTime"></param>
    /// <param name="input"></param>
    public override void Update(Microsoft.Xna.Framework.GameTime gameTime, Aldanex.Gamestate.GameScreen callingScreen, Aldanex.Input.InputState input)
    {
        base.Update(gameTime, callingScreen, input);
        tMenu.update(gameTime, input);
        if (tMenu.getActivated(false) == "OK")
        {
            if (listener != null)
            {
                listener.sendMessage("ok");
            }
            // The dialog closes on the frame OK is activated, after its listener has been told
            // "ok".
            callingScreen.popDialog();
        }
        callingScreen.mainGame.paused = true;
    }
}
