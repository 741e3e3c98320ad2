/*
 * Draws a text string that waits for a countdown, then drifts from its position toward position
 * plus finalOffset while fading out. update advances the timers, and drawBatched draws the text
 * centred and at a fixed 0.6 scale.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Aldanex.GUI
{
    class TextDecal : IDecal
    {
        private int lifeSpan;
        private int lifeRemaining;
        private int countDown;

        private SpriteFont theFont;
        private string text;
        private Vector2 position;
        private Vector2 offset;
        private Vector2 finalOffset;

        private int alpha;

        public bool alive { get; protected set; }

        /// <summary>
        /// Countdown and life span are in milliseconds and are reduced by each frame's elapsed
        /// milliseconds.
        /// </summary>
        public TextDecal(SpriteFont _theFont, Vector2 _position, Vector2 _finalOffset, int _lifeSpan, int _countdown, string _text)
        {
            theFont = _theFont;
            lifeSpan = _lifeSpan;
            lifeRemaining = lifeSpan;
            countDown = _countdown;
            position = _position;
            offset = Vector2.Zero;
            finalOffset = _finalOffset;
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

            // Life does not drain and the text is not drawn until the countdown has expired.
            if (countDown > 0)
            {
                countDown -= gameTime.ElapsedGameTime.Milliseconds;
                return;
            }

            float percentRemaining = (float)lifeRemaining / (float)lifeSpan;

            // Alpha fades linearly from 255 at the start to 0 at the end of life.
            alpha = (int)(255 * percentRemaining);

            // The offset moves from zero to finalOffset: with finalOffset (0, -40) and 25% life
            // left, the offset is (0, -30).
            offset.X = ((1 - percentRemaining)) * (finalOffset.X);
            offset.Y = ((1 - percentRemaining)) * (finalOffset.Y);            

            lifeRemaining -= gameTime.ElapsedGameTime.Milliseconds;      
        }

        public void drawBatched(SpriteBatch spriteBatch)
        {
            // The text is centred on its moving position by using half the measured string as the
            // origin.
            if (alive && countDown <= 0)
                spriteBatch.DrawString(theFont, text, (position + offset), new Color(Color.White, (byte)alpha), 0.0f, theFont.MeasureString(text) / 2, 0.6f, SpriteEffects.None, 0);
        }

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
