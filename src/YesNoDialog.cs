/*
 * A modal dialog with Yes and No image buttons. The button templates are loaded once by
 * LoadStaticContent and copied for each dialog. Each Update passes input to the menu, and when a
 * button is activated it stores the result, pops itself from the calling screen and sends "yes" or
 * "no" to its listener.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

using Aldanex.GUI;
using Aldanex.Gamestate;
using Aldanex.Input;

class YesNoDialog : baseNotificationDialog
{
	static protected imageMenuItem YesButtonTemplate;
	static protected imageMenuItem NoButtonTemplate;

	void createMenu()
	{
		tMenu = new Menu("menuSelect", "menuClick");

		tMenu.addMenuItem("Yes", YesButtonTemplate.copy());
		tMenu.addMenuItem("No", NoButtonTemplate.copy());
	}

	public YesNoDialog()
		: base()
	{
		// This constructor builds no menu, so LoadContent must run before Update.
		init("", defaultPosition);
	}

	public YesNoDialog(string _text)
		: base()
	{
		init(_text, defaultPosition);

		createMenu();
	}

	public YesNoDialog(string _text, Vector2 _position)
		: base()
	{
		init(_text, _position);

		createMenu();
	}

	public new static void LoadStaticContent(ContentManager content)
	{
		baseNotificationDialog.LoadStaticContent(content);

		YesButtonTemplate = imageMenuItem.create("Shared/Buttons/yes", content);
		NoButtonTemplate = imageMenuItem.create("Shared/Buttons/no", content);
	}

	public override void LoadContent(ContentManager content)
	{
		// If the shared font isn't loaded yet, the static content is loaded through OkDialog.
		if (baseNotificationDialog.mainFont == null)
			OkDialog.LoadStaticContent(content);

		// The menu is rebuilt here even when a constructor already built one.
		createMenu();
	}

	public override void Update(GameTime gameTime, GameScreen callingScreen, InputState input)
	{
		base.Update(gameTime, callingScreen, input);

		tMenu.update(gameTime, input);

		// The listener is copied before popDialog, so the message goes to the listener held at
		// that moment.
		IListener tmp = listener;

		if (tMenu.getActivated(false)=="Yes")
		{
			result = "yes";
			callingScreen.popDialog();

			if (tmp != null)
			{
				tmp.sendMessage("yes");
			}
		}

		if (tMenu.getActivated(false) == "No")
		{
			result = "no";
			callingScreen.popDialog();

			if (tmp != null)
			{
				tmp.sendMessage("no");
			}
		}

		// The game is paused on every call, including the one that closes the dialog.
		callingScreen.mainGame.paused = true;
	}
}
