/*
 * Defines the left or right action a menu can pass on and the contract every menu entry meets: a
 * position and height for layout, visibility, a reset, an update told whether the entry is
 * selected and which action applies, and draw overloads that add centering and color options.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Aldanex.GUI
{
    public enum MenuAction { nothing, left, right };

    public interface IMenuItem
    {
        Vector2 position { get; set; }
        int Height { get; }
        bool visible { get; }

        void SetVisible(bool visible);
        void reset();
        void update(GameTime gameTime, bool selected, MenuAction action);
        void draw(SpriteBatch spriteBatch, Rectangle menuRect);
        void draw(SpriteBatch spriteBatch, Rectangle menuRect, bool centered);
        void draw(SpriteBatch spriteBatch, Rectangle menuRect, bool centered, bool menuCenter);
        void draw(SpriteBatch spriteBatch, Rectangle menuRect, bool centered, bool menuCenter, Color color);
    }
}
