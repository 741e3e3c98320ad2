/*
 * Draws an arrow over one grid cell to point out a suggested move direction. cDir selects the
 * arrow texture, gridX and gridY select the cell, and a sine modifier advanced in update makes the
 * arrow bob along its own axis. draw opens and closes its own sprite batch, so it has to be called
 * outside any other Begin/End pair.
 */
using Microsoft.Xna.Framework;
using Aldanex.Gamestate;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Aldanex.GUI;

class hint {
    protected Texture2D up;
    protected Texture2D down;
    protected Texture2D left;
    protected Texture2D right;
    public direction cDir { get; set; }
    public int gridX;
    public int gridY;
    protected Aldanex.GUI.Modifiers.IGUIModifier pulse;
    public hint() {
        pulse = new Aldanex.GUI.Modifiers.SinModifier(1.0f, 0.5f);
        // With direction none, draw shows nothing until a direction is set.
        cDir = direction.none;
    }
    public virtual void LoadContent(ContentManager content) {
        up = content.Load<Texture2D>(@"Match3\Tiles\cursors\hints\hintUp");
        down = content.Load<Texture2D>(@"Match3\Tiles\cursors\hints\hintDown");
        left = content.Load<Texture2D>(@"Match3\Tiles\cursors\hints\hintLeft");
        right = content.Load<Texture2D>(@"Match3\Tiles\cursors\hints\hintRight");
    }
    public void update(GameTime gameTime) {
        pulse.update(gameTime);
    }
    public void draw(SpriteBatch spriteBatch, Level level) {
        // Begin and End run even when no arrow is drawn.
        spriteBatch.Begin();
        switch (cDir) {
            case direction.up:
                // The arrow is set 32 pixels toward its direction (negative y is above the piece)
                // plus the pulse-scaled value of 10, so it moves back and forth along the vertical
                // axis.
                Match3Piece.DrawOverPiece(spriteBatch, level, up,
                    gridX, gridY, 0, pulse.scaleInt(10) - 32
                    );
                break;
            case direction.down:
                Match3Piece.DrawOverPiece(spriteBatch, level, down,
                    gridX, gridY, 0, pulse.scaleInt(10) + 32
                    );
                break;
            case direction.left:
                // The horizontal arrows use the same 32-pixel offset and pulse on the x axis
                // instead.
                Match3Piece.DrawOverPiece(spriteBatch, level, left,
                    gridX, gridY, pulse.scaleInt(10) - 32, 0
                    );
                break;
            case direction.right:
                Match3Piece.DrawOverPiece(spriteBatch, level, right,
                    gridX, gridY, pulse.scaleInt(10) + 32, 0
                    );
                break;
            case direction.none:
            default:
                break;
        }
        spriteBatch.End();
    }
}
