/*
 * Produces a size factor that swings back and forth around zero over time and applies it to
 * rectangles, vectors and numbers so a GUI element appears to pulse. update advances currentVar
 * each frame and reverses its direction once it passes half the variation either way; the scale
 * methods only read currentVar.
 */
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;



namespace Aldanex.GUI.Modifiers
{
    /// <summary>
    /// Pulse an item by varying it's size from some oririginal size by some variation at some frequency 
    /// </summary>
    class RectPulseModifier:IGUIModifier
    {
        private float freq;
        private float period;
        private float variation;
        private float currentVar;
        private int varDir;
        private Rectangle theRect;

        public RectPulseModifier(float _freq, float _variation)
        {
            this.freq = _freq;
            this.period = 1000.0f / _freq; //in milliseconds
            this.variation = _variation;
            theRect = new Rectangle();
            varDir = 1;
        }

        public void reset()
        {
            varDir = 1;
            currentVar = 0.0f;
        }
        public void update(GameTime gameTime)
        {
            // currentVar moves by freq * variation per second, so one sweep across the variation
            // takes about 1/freq seconds; e.g. freq 2, variation 0.2 and a 16 ms frame give a step
            // of 0.0064.
            float varDelta = (freq * variation / 1000.0f) * gameTime.ElapsedGameTime.Milliseconds;
            currentVar += varDelta * varDir;
            // The value is not clamped, so it can pass the limit by up to one step before turning
            // back.
            if (currentVar < -(variation / 2.0f) || currentVar > (variation/2.0f))
                varDir = -varDir;
        }

        public Rectangle scaledRect(Vector2 pos, int width, int height, bool center)
        {
            if (center)
            {
                // When centred, the rectangle is centred on pos and grown by 1 + currentVar; width
                // 100 with currentVar 0.1 gives X = pos.X - 55 and Width 110. Otherwise its
                // bottom-right corner is at pos.
                theRect.X = (int)pos.X - (int)((1.0f + currentVar) * (width / 2));
                theRect.Y = (int)pos.Y - (int)((1.0f + currentVar) * (height / 2));
                theRect.Width = (int)((1.0f + currentVar) * width);
                theRect.Height = (int)((1.0f + currentVar) * height);

            }
            else
            {
                theRect.X = (int)pos.X - (int)((1.0f + currentVar) * (width));
                theRect.Y = (int)pos.Y - (int)((1.0f + currentVar) * (height));
                theRect.Width = (int)((1.0f + currentVar) * width);
                theRect.Height = (int)((1.0f + currentVar) * height);


            }
            return theRect;
        }

        public Rectangle scaleRect(Rectangle orig)
        {
            
            // Here currentVar counts as pixels, truncated toward zero, so each side moves out only
            // once its magnitude reaches 1 or more.
            theRect.X = orig.X - (int)(currentVar);
            theRect.Y = orig.Y - (int)(currentVar);
            theRect.Width = orig.Width + (int)(currentVar)*2;
            theRect.Height = orig.Height + (int)(currentVar)*2;

            return theRect;
        }

        public Vector2 scaledVector(float x, float y)
        {
            // The vector and number methods scale by 1 - currentVar, opposite to the rect methods:
            // with currentVar 0.1 a rectangle grows to 1.1 while these give 0.9.
            return new Vector2( x * (1.0f - currentVar), y * (1.0f - currentVar));
        }
        
        public Vector2 scaleVector(Vector2 orig)
        {
            return new Vector2(orig.X * (1.0f - currentVar), orig.Y * (1.0f - currentVar));
        }
        public float scaleFloat(float orig)
        {
            return orig * (1.0f - currentVar);
        }

        public int scaleInt(int orig)
        {
            return (int)((float)orig*(1.0f-currentVar));
        }

        

    }
}
