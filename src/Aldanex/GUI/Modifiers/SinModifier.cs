/*
 * Makes a scale factor that swings along a sine wave over time and applies it to rectangles,
 * vectors and numbers. update advances the angle by elapsed time at the set frequency, and every
 * scaling method reads currentVar at that angle.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Aldanex.GUI.Modifiers
{
    class SinModifier : IGUIModifier
    {
        /// <summary>
        /// Degrees advanced per millisecond: a frequency of 2 cycles per second gives 360 * 2 /
        /// 1000 = 0.72.
        /// </summary>
        private float degPerCycle = 0;
        private float freq;
        private float period;
        private float variation;
        private float currentAngle;
        private Rectangle theRect;

        /// <summary>
        /// Centred on 0.5 and swinging by half of variation either way: with variation 1 it runs
        /// from 0 to 1, and with variation 0.2 from 0.4 to 0.6.
        /// </summary>
        public float currentVar { get { return 0.5f + ((float)Math.Sin((double)MathHelper.ToRadians(currentAngle)) / 2) * variation; } }

        public SinModifier(float _freq, float _variation)
        {
            freq = _freq;
            period = 1000.0f / _freq;
            variation = _variation;
            currentAngle = 0;
            degPerCycle = 360.0f * _freq / 1000.0f;
        }

        public void reset()
        {
            currentAngle = 0;
        }

        public void update(GameTime gameTime)
        {
            // Example: a 16 ms frame at 0.72 degrees per ms advances 11.52 degrees; the modulo
            // keeps the angle inside 0 to 360.
            float diff = gameTime.ElapsedGameTime.Milliseconds * degPerCycle;

            currentAngle = (currentAngle + diff) % 360;
        }

        public Rectangle scaledRect(Vector2 pos, int width, int height, bool center)
        {            
            if (center)
            {
                // Centred case: width 100 with currentVar 0.5 gives X = pos.X - 75 and Width 150,
                // so the rectangle stays centred on pos. width / 2 is integer division.
                theRect.X = (int)pos.X - (int)(((1 + currentVar) * (width/2)));
                theRect.Y = (int)pos.Y - (int)(((1 + currentVar) * (height / 2)));
                theRect.Width = (int)((1 + currentVar) * width);
                theRect.Height = (int)((1 + currentVar) * height);
                
            }
            else
            {
                // Uncentred case: the full scaled size is subtracted, so the rectangle's right and
                // bottom edges sit at pos.
                theRect.X = (int)pos.X - (int)((1 + currentVar) * width);
                theRect.Y = (int)pos.Y - (int)((1 + currentVar) * height);
                theRect.Width = (int)((1 + currentVar) * width);
                theRect.Height = (int)((1 + currentVar) * height);
            }
            return theRect;
        }

        public Rectangle scaleRect(Rectangle orig)
        {
            // (int)currentVar truncates toward zero, so the rectangle grows by that whole number
            // on every side.
            theRect.X = orig.X - (int)currentVar;
            theRect.Y = orig.Y - (int)currentVar;
            theRect.Width = orig.Width + ((int)currentVar ) * 2;
            theRect.Height = orig.Height + ((int)currentVar ) * 2;
            return theRect;
        }

        public Vector2 scaledVector(float x, float y)
        {
            // The vector and number methods scale by 1 - currentVar: at currentVar 0.25, 8 becomes
            // 6.
            return new Vector2(x * (1 - currentVar), y * (1 - currentVar));
        }

        public Vector2 scaleVector(Vector2 orig)
        {
            return new Vector2(orig.X * (1 - currentVar), orig.Y * (1 - currentVar));
        }

        public float scaleFloat(float orig)
        {
            return orig * (1 - currentVar);
        }

        public int scaleInt(int orig)
        {
            return (int)(orig * (1 - currentVar));
        }
    }
}
