/*
 * Marks the selected board cell with a cursor tile. The tile is drawn once normally and again with
 * additive blending, with an alpha taken from a sine modifier, which makes it pulse. loadContent
 * must run before draw, and posX and posY are cell coordinates turned into a screen rectangle
 * through the level.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using Microsoft.Xna.Framework.Input;

using Aldanex.GUI.Modifiers;


class Cursor
{
	Match3Piece cursor;
	BlockInfo cursorInfo;
	Level gameLevel;
	SinModifier modifier;

	public int posX
	{
		get;
		set;
	}

	public int posY
	{
		get;
		set;
	}

	public bool visible
	{
		get;
		set;
	}

	public Cursor(Level _gameLevel)
	{
		gameLevel = _gameLevel;

		modifier = new SinModifier(2.0f, 1.0f);
	}

	public void update(GameTime gameTime)
	{
		modifier.update(gameTime);
	}

	public void loadContent(ContentManager content)
	{
			cursorInfo = new BlockInfo("Match3/Tiles/cursors/blue", "cursor", 1);
			cursorInfo.LoadContent(content);

			cursor = new Match3Piece(cursorInfo);
	}

	public void draw(SpriteBatch spriteBatch)
	{
		if (!visible)
			return;

		// draw opens and closes its own sprite batches, so it must not be called between another
		// Begin and End on the same batch.
		spriteBatch.Begin();
		spriteBatch.Draw(cursorInfo.image, Match3Piece.getRect(gameLevel, posX, posY, 0, 0), Color.White);
		spriteBatch.End();

		spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);
		spriteBatch.Draw(cursorInfo.image, Match3Piece.getRect(gameLevel, posX, posY, 0, 0), new Color(Color.White, (byte)(modifier.scaleInt(255))));
		spriteBatch.End();
	}
}
