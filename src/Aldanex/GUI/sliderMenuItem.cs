/*
 * Draws a text label followed by a slider track (left cap, middle and right cap textures) and a
 * knob with eleven positions, 0 to 10, spaced 30 pixels apart. create loads the textures by name
 * suffix, and the selected-knob texture is optional. update reads left and right menu actions,
 * clamps the position, and works out the knob offset. While the item is selected, the knob bobs
 * vertically with a sine modifier. draw lays out the label and then the track from the item's
 * position inside the menu rectangle, using the offsets computed in update and in the position
 * setter.
 */
using Microsoft.Xna.Framework;
using Aldanex.Gamestate;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Aldanex.GUI.Modifiers;
using System.IO;
namespace Aldanex.GUI {
    //  a menu item that draws its text and a slider.
    //  Can be selected by the
    //  menu
    public class sliderMenuItem : IMenuItem
    {
        SpriteFont font;
        string sliderText;
        public int sliderPos { get; protected set; }
        public void setPos(int position) {
            // Wraps the value with modulo 11, so 13 gives 2. sliderOff is not recomputed here, so
            // the knob only moves on screen after the next update.
            sliderPos = position%11;
        }
        Texture2D backTex;
        Texture2D leftTex;
        Texture2D rightTex;
        Texture2D sliderTex;
        Texture2D sliderSelTex;
        Vector2 backOff;
        Vector2 rightOff;
        Vector2 sliderOff;
        public bool clicked;
        bool amSelected;
        public bool visible { get; set; }
        /// <summary>
        /// The height comes from the right cap texture plus 10 pixels of spacing.
        /// </summary>
        public int Height { get { return rightTex.Height + 10; } }
        public int Width { get; protected set; }
        Aldanex.GUI.Modifiers.IGUIModifier pulse;
        Vector2 _position;
        public Vector2 position {
            get { return _position; }
            set {
                _position = value;
                // The offsets depend only on texture widths: the middle texture sits just right of
                // the left cap, and the right cap sits after both.
                backOff = new Vector2(leftTex.Width, 0);
                rightOff = new Vector2(leftTex.Width + backTex.Width, 0);
            }
        }
        /// <summary>
        /// MemberwiseClone copies field references, so a copy shares the same textures, font and
        /// pulse modifier object as the original.
        /// </summary>
        public sliderMenuItem copy() {
            return (sliderMenuItem)(this.MemberwiseClone());
        }

        protected sliderMenuItem(Texture2D _back, Texture2D _left, Texture2D _right, Texture2D _slider, Texture2D _sliderSel, string _text) {
            pulse = new Aldanex.GUI.Modifiers.SinModifier(2f, 0.2f);
            backTex = _back;
            leftTex = _left;
            rightTex = _right;
            sliderTex = _slider;
            // If no selected texture exists, the normal knob texture is used for both states.
            if (_sliderSel != null) {
                sliderSelTex = _sliderSel;
            } else {
                sliderSelTex = _slider;
            }
            backOff = new Vector2(leftTex.Width, 0);
            rightOff = new Vector2(leftTex.Width + backTex.Width, 0);
            // The knob starts at position 0, the left edge of the middle texture, until update
            // sets the real offset.
            sliderOff = backOff;
            font = MintGame.instance.mainFont;
            sliderText = _text;
            // For example, with caps 20 pixels wide, a 300-pixel middle and 100-pixel text:
            // rightOff.X is 320, so 320 + 20 + 100 + 20 = 460. The final 20 matches the gap draw
            // puts between the label and the track.
            Width = (int)(rightOff.X + rightTex.Width + font.MeasureString(sliderText).X) + 20;
            visible = true;
        }

        public static sliderMenuItem create(string fileName, ContentManager content, string text) {
            Texture2D _back = content.Load<Texture2D>(fileName + "_back");
            Texture2D _left = content.Load<Texture2D>(fileName + "_left");
            Texture2D _right = content.Load<Texture2D>(fileName + "_right");
            Texture2D _slider = content.Load<Texture2D>(fileName + "_slider");
            Texture2D _sliderSel = null;
            // The path is checked on disk with the .xnb suffix, under the content root, before
            // the optional texture is loaded.
            if (File.Exists(Path.Combine(content.RootDirectory, fileName + "_sel.xnb").Replace('\\', '/'))) {
                _sliderSel = content.Load<Texture2D>(fileName + "_sel");
            }
            return new sliderMenuItem(_back, _left, _right, _slider, _sliderSel, text);
        }

        public void reset() {
            pulse.reset();
            visible = true;
        }

        public void SetVisible(bool _visible) {
            this.visible = _visible;
        }


        //The update method - use to cycle the selection animation.
        public void update(GameTime gameTime, bool selected, MenuAction action) {
            // Stored so that draw can choose between the selected and normal knob textures.
            amSelected = selected;
            if (action == MenuAction.left) {
                // The position is clamped to 0–10, and the sound plays only if it really changed,
                // so pressing left at 0 is silent.
                int newPos = MathHelper.Clamp(sliderPos - 1,0,10);
                if(newPos != sliderPos) Aldanex.Audio.Instance.Manager.playSound("menuSelect", 100);
                sliderPos = newPos;
            }
            if (action == MenuAction.right) {
                int newPos = MathHelper.Clamp(sliderPos + 1, 0, 10);
                if (newPos != sliderPos) Aldanex.Audio.Instance.Manager.playSound("menuSelect", 100);
                sliderPos = newPos;
            }
            pulse.update(gameTime);
            if (selected) {
                // The knob moves 30 pixels per step (position 4 is 120 pixels right of backOff)
                // and is lifted upward by the pulse-scaled value of 10.
                sliderOff = new Vector2(sliderPos*30, -pulse.scaleFloat(10)) + backOff;
            } else {
                sliderOff = backOff + new Vector2(sliderPos*30, 0);
            }
        }
        public void draw(SpriteBatch spriteBatch, Rectangle menuRect) {
            draw(spriteBatch, menuRect, true, true, new Color(255,255,255));
        }
        public void draw(SpriteBatch spriteBatch, Rectangle menuRect, bool centered) {
            draw(spriteBatch, menuRect, centered, true, new Color(255,255,255));
        }
        public void draw(SpriteBatch spriteBatch, Rectangle menuRect, bool centered, bool menuCenter) {
            draw(spriteBatch, menuRect, centered, menuCenter, new Color(255, 255, 255));
        }
        public void draw(SpriteBatch spriteBatch, Rectangle menuRect, bool centered, bool menuCenter, Color color) {
            // Hidden items draw nothing at all.
            if (!visible) return;
            Vector2 drawPos;
            drawPos.X = menuRect.X;
            drawPos.Y = menuRect.Y;
            // With menuCenter, x starts at the horizontal middle of the menu rectangle rather than
            // at its left edge.
            drawPos.X += menuCenter ? menuRect.Width / 2:0;
            drawPos += position;
            // When centered, the item is shifted by half its Width and Height, so position marks
            // the item's center.
            if (centered) drawPos -= new Vector2(Width / 2f, Height / 2f);
            spriteBatch.DrawString(font, sliderText, drawPos, Color.White);
            // The track begins 20 pixels past the end of the measured label.
            drawPos += new Vector2(font.MeasureString(sliderText).X + 20, 0);
            spriteBatch.Draw(leftTex, drawPos, Color.White);
            spriteBatch.Draw(backTex, drawPos + backOff, Color.White);
            spriteBatch.Draw(rightTex, drawPos + rightOff, Color.White);
            // Uses the selection flag from the last update call, not the current state of the
            // menu.
            if (amSelected) {
                spriteBatch.Draw(sliderSelTex, drawPos + sliderOff, Color.White);
            } else {
                spriteBatch.Draw(sliderTex, drawPos + sliderOff, Color.White);
            }
        }
    }
}
