/*
 * Contract for a modifier that is reset, updated with game time, and applied to scale rectangles,
 * vectors, floats and ints.
 */
using Microsoft.Xna.Framework;

namespace Aldanex.GUI.Modifiers
{
    public interface IGUIModifier
    {
        void reset();

        void update(GameTime gameTime);
        Rectangle scaledRect(Vector2 pos, int width, int height, bool center);
        Rectangle scaleRect(Rectangle orig);
        Vector2 scaledVector(float x, float y);
        Vector2 scaleVector(Vector2 orig);
        float scaleFloat(float orig);
        int scaleInt(int orig);
    }
}
