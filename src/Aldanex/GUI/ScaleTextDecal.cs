/*
 * Draws a text string that waits for a countdown, then grows from zero to a final scale while
 * fading out over its life span. update drives the timers and drawBatched reads the resulting
 * scale and alpha.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Aldanex.GUI
{
    class ScaleTextDecal : IDecal
    {
        private int lifeSpan;
        private int lifeRemaining;
        private int countDown;

        private SpriteFont theFont;
        private string text;
        private Vector2 position;
        private Vector2 offset;
        private float scale;
        private float finalScale;

        private int alpha;

        /// <summary>
        /// Becomes false on the first update after lifeRemaining reaches zero or below.
        /// </summary>
        public bool alive { get; protected set; }

        public ScaleTextDecal(SpriteFont _theFont, Vector2 _position, float _finalScale, int _lifeSpan, int _countdown, string _text)
        {
            theFont = _theFont;
            lifeSpan = _lifeSpan;
            lifeRemaining = lifeSpan;
            countDown = _countdown;
            position = _position;
            offset = Vector2.Zero;
            scale = 1.0f;
            finalScale = _finalScale;
            alpha = 255;
            alive = true;
            text = _text;
        }

        public void update(GameTime gameTime)
        {
            if (lifeRemaining <= 0)
            {
                alive = false;
                return;
            }

            // The countdown delays the start; life does not drain and nothing is drawn until it
            // has expired.
            if (countDown > 0)
            {
                countDown -= gameTime.ElapsedGameTime.Milliseconds;
                return;
            }

            float percentRemaining = (float)lifeRemaining / (float)lifeSpan;

            // The +20 keeps full opacity until about 92% of life remains. At 50% left, alpha is
            // 147.
            alpha = (int)MathHelper.Clamp((255f * percentRemaining) + 20, 0, 255);

            // Scale grows from 0 at the start to finalScale at the end: at 25% left with
            // finalScale 2, it is 1.5.
            scale = ((1 - percentRemaining)) * (finalScale);
            scale = ((1 - percentRemaining)) * (finalScale);

            lifeRemaining -= gameTime.ElapsedGameTime.Milliseconds;      
        }

        public void drawBatched(SpriteBatch spriteBatch)
        {
            // The origin is half the measured string, so the text is centred on position.
            if (alive && countDown <= 0 )
                spriteBatch.DrawString(theFont, text, (position + offset), new Color(Color.White,(byte)alpha), 0.0f, theFont.MeasureString(text) / 2, scale, SpriteEffects.None, 0);
        }

        /// <summary>
        /// Wraps drawBatched in its own Begin and End for callers that do not already hold a batch
        /// open.
        /// </summary>
        public void draw(SpriteBatch spriteBatch)
        {
            if (alive)
            {
                spriteBatch.Begin();
                drawBatched(spriteBatch);
                spriteBatch.End();
            }
        }
    }
}
