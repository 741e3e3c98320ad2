// Replaces the Mercury particle engine, an outside XNA library: draws an effect's live particles.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectMercury.Renderers
{
    public abstract class Renderer
    {
        public IGraphicsDeviceService GraphicsDeviceService { get; set; }

        public abstract void LoadContent(ContentManager content);

        public abstract void RenderEffect(ParticleEffect effect);
    }

    public class SpriteBatchRenderer : Renderer
    {
        SpriteBatch spriteBatch;

        public override void LoadContent(ContentManager content)
        {
            spriteBatch = new SpriteBatch(GraphicsDeviceService.GraphicsDevice);
        }

        /// <summary>
        /// Draws each live particle's texture centred on its position.
        /// </summary>
        public override void RenderEffect(ParticleEffect effect)
        {
            Vector2 origin = new Vector2(effect.Texture.Width / 2f, effect.Texture.Height / 2f);
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);
            foreach (Particle p in effect.Particles)
                spriteBatch.Draw(effect.Texture, p.Position, null, Color.White * effect.Opacity(p), 0f, origin, 1f, SpriteEffects.None, 0f);
            spriteBatch.End();
        }
    }
}
