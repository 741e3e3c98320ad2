/*
 * Draws a horizontal gauge filled in proportion to progress out of maxVal, built from a left end,
 * a stretched middle and a right end, both for the empty gauge and for the fill. Each setter of
 * maxVal, progress, position and gaugeSize recomputes the two rectangles that draw uses, so draw
 * does no layout work. loadContent must run before draw.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using M3Game;

namespace Match3Game.GUI
{
    class FuelGauge
    {
        private Texture2D fuel;
        private Texture2D fuelGauge;
        private Texture2D rightFuel;
        private Texture2D rightFuelGauge;
        private Texture2D leftFuel;
        private Texture2D leftFuelGauge;
        private Vector2 _position;
        private Vector2 _gaugeSize;
        private int _progress;
        private int _maxVal;
        private Rectangle gaugeRect;
        private Rectangle fuelRect;
        private Rectangle fillToRect;
        public int maxVal
        {
            get
            {
                return _maxVal;
            }
            set
            {
                // Values below 1 are refused, which keeps the divisor in recalcRects positive.
                if (value < 1)
                {
                    throw new InvalidOperationException("Cannot set a max value of < 1");
                }
                this._maxVal = value;
                // Progress above the new maximum is brought down to it.
                this._progress = MathHelper.Clamp(_progress, 0, value);
                recalcRects();
            }
        }
        public int progress
        {
            get
            {
                return _progress;
            }
            set
            {
                // Progress is held within 0 to maxVal, so the fill never extends past the gauge.
                this._progress = MathHelper.Clamp(value, 0, maxVal);
                recalcRects();
            }
        }
        public Vector2 gaugeSize
        {
            get
            {
                return _gaugeSize;
            }
            set
            {
                this._gaugeSize = value;
                recalcRects();
            }
        }
        public Vector2 position
        {
            get
            {
                return _position;
            }
            set
            {
                this._position = value;
                recalcRects();
            }
        }
        private void recalcRects()
        {
            // The middle starts 11 pixels right of position and is 11 pixels narrower, so its
            // right edge stays at position.X + gaugeSize.X, where the right end is drawn.
            gaugeRect = new Rectangle((int)(position.X)+11, (int)(position.Y), (int)(gaugeSize.X)-11, (int)(gaugeSize.Y));
            float scale = (float)(gaugeRect.Width) / (float)(maxVal);
            // The fill width is progress / maxVal of the middle's width, truncated; the default
            // size of 400 gives a middle 389 wide, and progress 50 of 100 gives a fill 194 wide.
            fuelRect = new Rectangle(gaugeRect.X, gaugeRect.Y, (int)(scale*progress), (int)(gaugeSize.Y));

        }
        public FuelGauge()
        {
            position = Vector2.Zero;
            gaugeSize = new Vector2(400f, 30f);
            // maxVal is set last, so the rectangles are recomputed once all three values are in
            // place.
            maxVal = 100;
        }
        public void loadContent(ContentManager content)
        {
            fuel = content.Load<Texture2D>(@"Match3\GUI\FuelGauge\fuel");
            fuelGauge = content.Load<Texture2D>(@"Match3\GUI\FuelGauge\fuelGauge");
            rightFuel = content.Load<Texture2D>(@"Match3\GUI\FuelGauge\rightFuel");
            rightFuelGauge = content.Load<Texture2D>(@"Match3\GUI\FuelGauge\rightFuelGauge");
            leftFuel = content.Load<Texture2D>(@"Match3\GUI\FuelGauge\leftFuel");
            leftFuelGauge = content.Load<Texture2D>(@"Match3\GUI\FuelGauge\leftFuelGauge");
        }
        public void update(GameTime gameTime)
        {

        }
        public void draw(SpriteBatch spriteBatch)
        {
            // Opens and closes its own sprite batch, so it must be called outside any other
            // Begin/End pair.
            spriteBatch.Begin();
            spriteBatch.Draw(leftFuelGauge, position, Color.White);
            spriteBatch.Draw(fuelGauge, gaugeRect, Color.White);
            spriteBatch.Draw(rightFuelGauge, new Vector2(position.X+gaugeSize.X, position.Y), Color.White);
            // The fill pieces are skipped at zero progress; the right fill end follows the fill's
            // right edge and is drawn with alpha 150.
            if(progress > 0)
            {
                spriteBatch.Draw(leftFuel, position, Color.White);
                spriteBatch.Draw(fuel, fuelRect, Color.White);
                spriteBatch.Draw(rightFuel, new Vector2(fuelRect.X+fuelRect.Width, position.Y), new Color(Color.White, 150));
            }
            spriteBatch.End();
        }
    }
}
