/*
 * Base for modal dialogs that sit on a screen's dialog stack. It holds a placement rectangle, the
 * listener to notify, an active flag and a result string, and offers virtual hooks for subclasses
 * to fill in. showDialog stores the listener, runs onShow, clears result and sets active;
 * hideDialog clears active, runs onHide and then drops the listener. Setting position, size or
 * screenCenter recomputes menuRect at once, and the coordinate helpers shift points into and out
 * of that rectangle.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Aldanex.Input;

namespace Aldanex.Gamestate
{
    public class GameDialog : IListener
    {
        //Can the game BELOW the dialog be drawn?
        //This is for blurring style boxes
        public bool drawBelow { get; protected set; }

        /// <summary>
        /// Cached placement derived from position, size and screenCenter; only calcMenuRect writes
        /// it, through the private setter.
        /// </summary>
        private Rectangle _menuRect;
        private Vector2 _position;
        private Vector2 _size;
        private bool _screenCenter;

        protected IListener listener;

        public bool active { get; protected set; }

        public string result { get; protected set; }

        public void sendMessage(String message)
        {
            processMessage(message);
        }

        protected virtual void processMessage(String message) { }

        protected bool screenCenter
        {
            get { return _screenCenter; }
            set
            {
                _screenCenter = value;
                // Each of the three setters recomputes, so menuRect is current right after any one
                // of them changes, whatever order they are set in.
                calcMenuRect();
            }
        }

        protected Rectangle menuRect
        {
            get { return _menuRect; }
            private set { _menuRect = value; }
        }

        protected Vector2 position
        {
            get { return _position; }
            set
            {
                _position = value;
                calcMenuRect();
            }
        }

        protected Vector2 size
        {
            get { return _size; }
            set
            {
                _size = value;
                calcMenuRect();
            }
        }

        private void calcMenuRect()
        {
            if (screenCenter)
            {
                // Centers horizontally on a 1280-wide screen and ignores position.X: size.X 350
                // gives X = 640 - 175 = 465, while Y still comes from position.Y.
                menuRect = new Rectangle(640 - (int)(size.X/2.0f), (int)position.Y, (int)size.X, (int)size.Y);
            }
            else
            {
                menuRect = new Rectangle((int)position.X, (int)position.Y, (int)size.X, (int)size.Y);
            }
        }

        public virtual void LoadContent(ContentManager content) { }

        public GameDialog()
        {
            drawBelow = true;
        }

        /// <summary>
        /// Tells the dialog to show itself and to initialize any variables
        /// </summary>
        public void showDialog(IListener _listener)
        {
            listener = _listener;
            // onShow runs before result is reset to "" and active is set, so a result written
            // inside onShow is overwritten.
            onShow();
            result = "";
            active = true;
        }

        protected virtual void onShow()
        {

        }

        /// <summary>
        /// Tells the dialog to hide itself
        /// </summary>
        public void hideDialog()
        {
            active = false;
            // active is cleared before onHide and listener is nulled after it, so onHide can still
            // reach the listener.
            onHide();
            listener = null;
        }

        protected virtual void onHide()
        {

        }

        public virtual void Update(GameTime gameTime, GameScreen callingScreen, InputState input) { }

        /// <summary>
        /// Handels all the logic and drawing for the dialog, Draws content shifted relative to menuRect position
        /// </summary>
        public virtual void Draw(SpriteBatch spriteBatch) { }

        public Vector2 toScreenCoord(Vector2 relCoord)
        {
            // Relative to screen: with menuRect at (465, 130), a relative point (10, 20) becomes
            // (475, 150); fromScreenCoord undoes this.
            return new Vector2(relCoord.X + menuRect.X, relCoord.Y + menuRect.Y);
        }

        public Vector2 toScreenCoord(Int32 relX, Int32 relY)
        {
            return new Vector2(relX + menuRect.X, relY + menuRect.Y);
        }

        public Vector2 fromScreenCoord(Vector2 screenCoord)
        {
            return new Vector2(screenCoord.X - menuRect.X, screenCoord.Y - menuRect.Y);
        }

        public Vector2 fromScreenCoord(Int32 screenX, Int32 screenY)
        {
            return new Vector2(screenX - menuRect.X, screenY - menuRect.Y);
        }

        protected Vector2 centCoords(SpriteFont font, String str, Vector2 coords)
        {
            Vector2 size = font.MeasureString(str);
            // Centers the text on coords.X and puts its bottom edge at coords.Y: a 100x30 string
            // at (200, 100) starts at (150, 70).
            return new Vector2(coords.X - size.X / 2.0f, coords.Y - size.Y);
        }

    }
}
