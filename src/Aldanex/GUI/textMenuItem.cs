/*
 * Shows a fixed text string as a menu entry, drawn through a menuString that holds the on-screen
 * position and receives each frame's update. update passes the frame time and selection flag to
 * the menuString and also stores the flag, and draw reads that stored flag to choose the color.
 * Because of this, update must run before draw for the color to match the current selection. The
 * font is required at construction and is reused for every draw.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Aldanex.GUI
{
    public class textMenuItem : IMenuItem
    {

        #region Fields
        private SpriteFont font;
        private bool amSelected = false;
        #endregion

        #region Public properties
        public string text { get; protected set; }
        public menuString dispString { get; protected set; }
        /// <summary>
        /// Height stays 20 whatever the font or text, so menu layout using it does not depend on
        /// the rendered string size.
        /// </summary>
        public int Height { get { return 20; } }

        public bool visible { get; set; }

        #endregion

        #region Accessors
        /// <summary>
        /// Position lives only in dispString, so setting it here moves the drawn text directly with
        /// no separate copy to keep in sync.
        /// </summary>
        public Vector2 position
        {
            get { return this.dispString.position; }
            set { this.dispString.position = value; }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Creates a new menu item with the specified text
        /// </summary>
        /// <param name="_text">The specified text</param>
        public textMenuItem(string _text, SpriteFont _font)
        {
            // A null font is rejected here, not later at the first draw call.
            if (_font == null) { throw new InvalidOperationException("Cannot pass null font"); }
            this.text = _text;
            this.font = _font;
            // The text starts at the origin until a caller sets position.
            this.dispString = new menuString(this.text,Vector2.Zero);
        }


        /// <summary>
        /// Creates a new menu item with the specified text
        /// </summary>
        /// <param name="_text">The specified text</param>
        public textMenuItem(string _text, SpriteFont _font, Vector2 _position)
        {
            if (_font == null) { throw new InvalidOperationException("Cannot pass null font"); }
            this.text = _text;
            this.font = _font;
            this.dispString = new menuString(this.text, _position);
        }

        #endregion

        #region Interface implementations

        public void reset()
        {
        }

        public void SetVisible(bool _visible)
        {
            this.visible = _visible;
        }

        /// <summary>
        /// action is not used; only the selection flag is kept for draw.
        /// </summary>
        public void update(GameTime gameTime, bool selected, MenuAction action)
        {
            this.dispString.Update(gameTime, selected);
            this.amSelected = selected;
        }
        public void draw(SpriteBatch spriteBatch, Rectangle menuRect)
        {
            // The shorter overloads fill in centered and menuCenter as true and White before
            // calling the full overload.
            draw(spriteBatch, menuRect, true, true, Color.White);
        }

        public void draw(SpriteBatch spriteBatch, Rectangle menuRect, bool centered)
        {
            draw(spriteBatch, menuRect, centered, true, Color.White);
        }

        public void draw(SpriteBatch spriteBatch, Rectangle menuRect, bool centered, bool menuCenter)
        {
            draw(spriteBatch, menuRect, centered, menuCenter, Color.White);
        }

        public void draw(SpriteBatch spriteBatch, Rectangle menuRect, bool centered, bool menuCenter, Color color)
        {
            // A selected item is drawn white and an unselected one blue.
            if (amSelected)
            {
                this.dispString.draw(spriteBatch, font, menuRect, centered, menuCenter, Color.White);
            }
            else
            {
                this.dispString.draw(spriteBatch, font, menuRect, centered, menuCenter, Color.Blue);

            }
        }
#endregion
    }
}
