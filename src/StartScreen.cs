/*
 * The start screen that waits for Start. On each unpaused frame it polls for a Start press and
 * binds the pad or keyboard that pressed it as logical player one. With no signed-in profile, a
 * dialog warns that progress won't be saved, and the dialog's "ok" message, arriving through
 * processMessage, moves on to the title screen. The prompt is drawn twice, the second time as a
 * green overlay with pulsing alpha.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.GamerServices;

using Aldanex.Gamestate;
using Aldanex.GUI;
using Aldanex.GUI.Modifiers;
using Aldanex.Input;


class StartScreen : GameScreen
{
	SpriteFont hudFont;
	bool started = false;
	float colAngle;

	SinModifier modifier;

	 decalManager decals;

	protected override void processMessage(string message)
	{
		base.processMessage(message);
		switch (message)
		{
		// This message arrives from the dialog pushed in update, which has this screen as its
		// listener.
		case "ok":
			changeScreen("titlescreen", null);
			break;

		case "doneload":
			changeScreen("titlescreen", null);
			break;
		}
	}

	public StartScreen(MintGame game)
		: base(game)
	{
		modifier = new SinModifier(0.6f, 0.8f);
	}

	public override void loadContent()
	{
		base.loadContent();

		backDrop = content.Load<Texture2D>("Match3/Backs/titlescreen");

		hudFont = content.Load<SpriteFont>("Shared/Fonts/MainYellow");
	}

	public override void init()
	{
		base.init();
	}

	public override void onShow()
	{
		base.onShow();

		Aldanex.Audio.Instance.Manager.playMusic("dawn", 1500);
	}

	public override void onHide()
	{
		base.onHide();
	}

	public override void update(GameTime gameTime)
	{
		base.update(gameTime);

		// While the game is paused, for example with a dialog open, no Start press is read.
		if (!mainGame.paused)
		{
			if (input.waitForStartButtonPress())
			{
				input.setLogicalPlayer(LogicalGamerIndex.One, input.lastPlayerStartButton, input.lastPlayerStartKeyboard);
				if (Gamer.SignedInGamers[LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One)] == null)
				{
					pushDialog(new OkDialog("Progress will not be saved until you sign into a profile"), this);
				}
				else
				{
					changeScreen("titlescreen", null);
				}
			}
		}
		// The pulse keeps advancing even while the game is paused.
		modifier.update(gameTime);
	}

	public override void draw()
	{
		base.draw();

		spriteBatch.Begin();

		spriteBatch.DrawString(hudFont, "please press start to continue", new Vector2(250, 550), Color.White);
		// The green copy is drawn over the white text in the same spot, with alpha from the
		// modifier.
		spriteBatch.DrawString(hudFont, "please press start to continue", new Vector2(250, 550), new Color(Color.Green, (byte)(modifier.scaleInt(160))));
		spriteBatch.End();
	}
}
