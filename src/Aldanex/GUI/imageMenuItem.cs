/*
 * A menu entry drawn as a sprite, with optional "Selected" and "Clicked" texture variants. create
 * resolves a content path, checks the .xnb files on disk and loads whichever variants exist, while
 * the public constructor takes a single texture. update is called each frame with the item's
 * selection state and drives a sine-based scale pulse. draw picks the clicked texture first, then
 * the selected one, then the base one, and places the sprite relative to the menu rectangle. copy
 * produces clones from a shared template.
 */
using System;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using System.IO;

using Microsoft.Xna.Framework.Input;

using Aldanex.GUI.Modifiers;

namespace Aldanex.GUI
{
    public class imageMenuItem : IMenuItem
    {
        protected Texture2D imageTexture;
        protected Texture2D imageSelTexture;
        protected Texture2D imageClickTexture;
        /// <summary>
        /// This is the centre of the base texture. It serves as the draw origin, so position marks
        /// the sprite's centre and scaling grows around it.
        /// </summary>
        protected Vector2 orig;

        protected Vector2 _position;
        protected bool _visible;
        protected bool amSelected;
        protected bool wasSelected;
        /// <summary>
        /// The flag is set from outside. In draw it takes priority over selection when a clicked
        /// texture exists.
        /// </summary>
        public bool clicked;

        protected float scale;
        /// <summary>
        /// Phase in radians of the selected-item scale pulse, kept between 0 and 6.28.
        /// </summary>
        protected float scaleRot;

        protected IGUIModifier pulse;

		public bool visible
		{
			get { return _visible; }
			set { _visible = value; }
		}

		public int Height
		{
			get { return imageTexture.Height; }
		}

		public Vector2 position //Relative to the menu
		{
			get { return _position; }
			set { _position = value; }
		}

		public imageMenuItem copy()
		{
			// MemberwiseClone is shallow, so copies share the textures and the same pulse modifier
			// object.
			return (imageMenuItem)this.MemberwiseClone();
		}

        protected void setTextures(Texture2D _imageTexture, Texture2D _imageSelTexture, Texture2D _imageClickTexture)
        {
            imageTexture = _imageTexture;
            imageSelTexture = _imageSelTexture;
            imageClickTexture = _imageClickTexture;

            // The division is integer division, so a 101x51 texture gets the origin (50, 25).
            orig = new Vector2(imageTexture.Width/2, imageTexture.Height / 2);
        }

        public imageMenuItem(Texture2D _imageTexture)
        {
            if (_imageTexture == null)
            {
                throw new InvalidOperationException("Cannot pass null texture");
            }

            setTextures(_imageTexture, null, null);

            pulse = new SinModifier(1, 0);

            visible = true;
        }

        ~imageMenuItem()
        {
        }

        protected imageMenuItem()
        {
            pulse = new SinModifier(1.0f, 0.5f);

            visible = true;
        }

        public static imageMenuItem create(string fileName, ContentManager content)
        {
            // Backslashes become the platform separator before the path is compared and checked on
            // disk.
            fileName = fileName.Replace('\\', Path.DirectorySeparatorChar);
            // With root "Content", the name "Shared/Buttons/yes" becomes
            // "Content/Shared/Buttons/yes". A name that already starts with the root is left as it
            // is.
            if (!fileName.StartsWith(content.RootDirectory + Path.DirectorySeparatorChar))
            {
                fileName = content.RootDirectory + Path.DirectorySeparatorChar + fileName;
            }

            // The relative path is checked against the process's current directory.
            if (!File.Exists(fileName + ".xnb"))
            {
                throw new InvalidOperationException("resource file does not exist");
            }

            // The content manager puts its root in front of the name itself.
            string assetName = fileName.Substring(content.RootDirectory.Length + 1);
            Texture2D newTexture = content.Load<Texture2D>(assetName);
            Texture2D newSelTexture = null;
            Texture2D newClickTexture = null;

            // A variant is loaded only when its file exists. Otherwise it stays null and draw
            // falls back to the base texture.
            if(File.Exists(fileName + "Selected.xnb"))
            {
                newSelTexture = content.Load<Texture2D>(assetName + "Selected");
            }

            if (File.Exists(fileName + "Clicked.xnb"))
            {
                newClickTexture = content.Load<Texture2D>(assetName + "Clicked");
            }

            // The protected constructor gives this item a SinModifier(1.0f, 0.5f), while the
            // public constructor uses (1, 0).
            imageMenuItem tem = new imageMenuItem();

            tem.setTextures(newTexture, newSelTexture, newClickTexture);

            return tem;
        }

        public void reset()
        {
            scaleRot = 0;
            pulse.reset();
            visible = true;
        }

        public void SetVisible(bool _visible)
        {
            this.visible = _visible;
        }

        public void update(GameTime gameTime, bool selected, MenuAction action)
        {
            // Comparing the previous and current states detects the frame on which the item
            // becomes selected.
            wasSelected = amSelected;
            amSelected = selected;

            if (!wasSelected && amSelected)
            {
                // 1.55 is close to pi/2, so a newly selected item starts near the peak of the
                // sine, at a scale of about 1.2.
                scaleRot = 1.55f;
            }

            // The phase advances 0.00314 radians per millisecond, so a 16 ms frame adds about
            // 0.05. The scale then swings between 0.8 and 1.2.
            scaleRot = (scaleRot + 0.00314f * gameTime.ElapsedGameTime.Milliseconds) % 6.28f;
            scale = 1.0f + (float)Math.Sin(scaleRot) / 5.0f;

            pulse.update(gameTime);
        }

        public void draw(SpriteBatch spriteBatch, Rectangle menuRect)
        {
            // The shorter overloads fill in centered = true, menuCenter = true and white.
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
            if (!visible)
            {
                return;
            }

            Vector2 drawPosition = new Vector2();
            //Position on screen where menu is drawn
            drawPosition.X = menuRect.X;
            drawPosition.Y = menuRect.Y;

            //move to the right by rect.width/2 if menuCenter is true


            drawPosition.X += (menuCenter ? (menuRect.Width / 2) : 0);

            //Move to item's position
            drawPosition += position;

            Texture2D drawtexture = imageTexture;

            // A clicked texture has priority over a selected one, and both fall back to the base
            // texture.
            if (clicked && imageClickTexture != null)
            {
                drawtexture = imageClickTexture;
            }
            else if (amSelected && imageSelTexture != null)
            {
                drawtexture = imageSelTexture;
            }

            // The selected item is drawn at the pulsing scale from update.
            spriteBatch.Draw(drawtexture, drawPosition, null, Color.White, 0, orig, amSelected ? scale : 1, SpriteEffects.None, 0);
        }
	}
}
