/*
 * Drives a value that swings between minus and plus half the variation at a rate set by the
 * frequency, and applies it as a scale to rectangles, vectors and numbers so GUI elements pulse.
 * update moves the value each frame, the scale methods read whatever the last update left, and
 * reset puts it back to zero, moving upward.
 */
using Microsoft.Xna.Framework;

namespace Aldanex.GUI.Modifiers
{
   internal class PulseModifier : IGUIModifier
    {
       private float freq;
       private float period;

       private float variation;
       
       private float currentVar;
       private int varDir;
       private Rectangle theRect;

        public PulseModifier(float _freq, float _variation)
       {
           freq = _freq;
           period  = 1000.0f/_freq ;
           variation = _variation;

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
            // The step is freq times variation per second, so one sweep across the full range
            // takes 1/freq seconds. Example: freq 2, variation 0.2 and a 16 ms frame give a step
            // of 0.0064.
            float var = (((float)freq * variation) / 1000) * gameTime.ElapsedGameTime.Milliseconds;
            currentVar += var * (float)varDir;
            // Direction flips only after the value has crossed a bound, so it can overshoot a
            // bound by up to one step.
            if ((currentVar < (-variation/2)) || (currentVar > (variation/2)))
            {
                varDir = -varDir;
            }

        }

        public Rectangle scaledRect(Vector2 pos, int width, int height, bool center )
        {
            if (center)
            {
                // When centered, pos is the middle: width 100 with currentVar 0.1 gives width 110
                // and X at pos.X minus 55.
                theRect.X = (int)pos.X - (int)((1 + currentVar) * (width / 2));
                theRect.Y = (int)pos.Y - (int)((1 + currentVar) * (height / 2));
                theRect.Width = (int)((1 + currentVar) * width);
                theRect.Height = (int)((1 + currentVar) * height);
                
            }else
            {
                // When not centered, pos is the bottom-right corner of the scaled rectangle.
                theRect.X = (int)pos.X - (int)((1 + currentVar) * (width ));
                theRect.Y = (int)pos.Y - (int)((1 + currentVar) * (height ));
                theRect.Width = (int)((1 + currentVar) * width);
                theRect.Height = (int)((1 + currentVar) * height);
 
            }
            return theRect;

        }
        public Rectangle scaleRect(Rectangle orig)
        {
            theRect.X = orig.X - (int)currentVar;
            theRect.Y = orig.Y - (int)currentVar;
            theRect.Width = orig.Width + (int)currentVar *2;
            theRect.Height = orig.Height + (int)currentVar * 2;
            return theRect;
        }
        public Vector2 scaledVector(float  x, float y)
        {
            // Vectors and numbers scale by 1 minus currentVar, so they shrink while rectangles
            // grow, and the reverse.
            return new Vector2( x * (1.0f - currentVar), y * (1.0f-currentVar));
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
            return (int)((float)orig * (1.0f - currentVar));
        }

    }
}
