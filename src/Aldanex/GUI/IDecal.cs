/*
 * Contract for a drawable effect with an alive flag, an update step, and batched or unbatched
 * drawing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Aldanex.GUI
{
    using Components;
    using Gamestate;

    interface IDecal
    {
        bool alive { get; }
        void update(GameTime gameTime);
        void drawBatched(SpriteBatch spriteBatch);
        void draw(SpriteBatch spriteBatch);
    }
}
