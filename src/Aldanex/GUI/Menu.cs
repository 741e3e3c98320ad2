/*
 * Keeps a named, ordered set of menu items with one selected position, moves that selection over
 * visible items from D-pad input, and reports which item was pressed with A or Start. Each frame
 * the owner calls update, then reads getActivated or getActivatedItem, then calls draw, which lays
 * out the visible items vertically before drawing them. The selection is a position in the
 * dictionary's enumeration order, and update, draw, setActive and getActivated all read it that
 * way. onShow clears the selection and press flags and resets every item before the menu is shown
 * again.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Aldanex.Input;
using Aldanex.Audio;

namespace Aldanex.GUI
{
    /// <summary>
    /// Class for logic and display for separate menus
    /// </summary>
    public class Menu
    {
        private Dictionary<string, IMenuItem> items;
        /// <summary>
        /// Position of the selected item in the enumeration of items, counting hidden items too; it
        /// is not an index into the visible items alone.
        /// </summary>
        private int selectedIndex;
        /// <summary>
        /// Set by update when A (activated) or Start (startActivated) is hit and cleared at the
        /// start of the next update, so they hold a press only between one update and the next.
        /// </summary>
        private bool activated;
        private bool startActivated;

        private string selectSound;
        private string clickSound;
        
        public Rectangle menuRect;

        public bool centerV { get; set; }
        public int vSpacing { get; set; }
        public int vOffset { get; set; }
        

        private void ctorInit(string _selectSound, string _clickSound)
        {
            items = new Dictionary<string, IMenuItem>();
            selectedIndex = 0;
            this.selectSound = _selectSound;
            this.clickSound = _clickSound;
            this.vSpacing = 10;
            this.centerV = false;
            this.vOffset = 30;
        }

        public Menu()
        {
            ctorInit("", "");
        }

        public Menu(string _selectSound)
        {
            ctorInit(_selectSound, "");
        }
        public Menu(string _selectSound, string _clickSound)
        {
            ctorInit(_selectSound, _clickSound);
        }

        public void onShow()
        {
            this.selectedIndex = 0;
            this.activated = false;
            this.startActivated = false;

            foreach (IMenuItem item in items.Values)
                item.reset();
            
        }

        public void removeMenuItem(string name)
        {
            if(!items.ContainsKey(name))
                return;
                

            items.Remove(name);
            // The selection stays in the menu when its last item goes.
            if (selectedIndex > 0 && selectedIndex >= items.Count)
                selectedIndex = items.Count - 1;
        }

        /// <summary>
        /// Add a menu item to the menu, should not be called on a running menu
        /// </summary>
        /// <param name="name">name of new menu item</param>
        /// <param name="menuItem">the new menu item</param>
        public void addMenuItem(string name, IMenuItem menuItem)
        {
            if(menuItem == null)
                throw new InvalidOperationException("New menu item must not be null");
            if(items.ContainsKey(name))
                throw new InvalidOperationException("Cannot add duplicate items to a menu");
            items[name] = menuItem;
            // Temporary layout by insertion count, so the first item sits at y 50 and the third at
            // y 150; vAlignMenu replaces the y of visible items on each draw and keeps this x.
            menuItem.position = new Vector2(0f, items.Count*50);
        }

        public void setActive(string name)
        {
            if (!items.ContainsKey(name))
                return;
            // Counts keys in enumeration order up to the match, giving the same position that
            // update and draw use; an unknown name leaves the selection unchanged.
            int ix = 0;
            foreach(string key in items.Keys)
            {
                if(key == name)
                {
                    selectedIndex = ix;
                    break;
                }
                ix++;
            }
        }

        public string getActivated(bool includeStart)
        {
            // Returns the selected item's name when A was hit, or when includeStart is true and
            // Start was hit; otherwise it returns an empty name. For example, with only Start hit,
            // includeStart false returns empty here, while includeStart true passes both checks
            // and returns the selected key.
            if (!activated && !includeStart)
                return "";

            if(!startActivated)
                if(!activated)
                    if(includeStart)
                        return "";


            playMenuClickSound();
            return items.ElementAt(selectedIndex).Key;
        }
        public IMenuItem getItem(string name)
        {
            if (!items.ContainsKey(name))
                return null;
            return items[name];
        }

        public IMenuItem getActivatedItem(bool includeStart)
        {

            return getItem(getActivated(includeStart));
        }
        private void playMenuSelectSound()
        {
            Audio.Instance.Manager.playSound(selectSound, 100);
        }
        private void playMenuClickSound()
        {
            Audio.Instance.Manager.playSound(clickSound, 100);
        }
        public int height()
        {
            // Example: three visible items 40 high with vSpacing 10 add up to 150, and 140 is
            // returned.
            int h = 0;
            foreach (IMenuItem item in items.Values)
                if (item.visible)
                    h += vSpacing + item.Height;

            // Only visible items are placed. Spacing only goes between items, so one trailing
            // spacing is removed; a menu with none gives minus vSpacing.
            return h - vSpacing;

        }
        private void vAlignMenu(Rectangle menuRect)
        {
            int height = this.height();
            // Centred layout starts at half the rectangle's height minus half the menu height,
            // using only menuRect.Height; e.g. 510 and 140 give 255 - 70 = 185. Otherwise layout
            // starts at vOffset.
            int y = centerV?menuRect.Height/2 - height/2:vOffset;
            foreach (IMenuItem item in items.Values)
            {
                if (item.visible)
                {
                    item.position = new Vector2(item.position.X, y);
                    y += item.Height + vSpacing;
                }
            }

        }

        public int getNext(int index, int direction)
        {

            // Any direction below 1, including 0, steps backward; 1 or more steps forward by one.
            direction = direction < 1 ? -1 : 1;
            int next = index + direction;
            IMenuItem[] menuItems = items.Values.ToArray();

            // Skips hidden items in the chosen direction; if it runs off either end, the original
            // index is returned. E.g. index 1 moving forward, with item 2 hidden and item 3
            // visible, gives 3.
            while(next > -1 && next < items.Values.Count)
            {
                if (menuItems[next].visible)
                    return next;
                next += direction;
            }
            return index;
            
        }
        public void update(GameTime gameTime, InputState input)
        {
            this.activated = false;
            this.startActivated = false;
            
            // If the selected item has been hidden, jumps to the first visible item.
            if(!items.Values.ElementAt(selectedIndex).visible)
                selectedIndex = items.Values.ElementAt(0).visible ? 0 : getNext(0 , 1);


            // Left or right becomes an action passed to the selected item only; if both are hit in
            // one frame, right wins.
            MenuAction action = MenuAction.nothing;
            if (input.buttonHit(Buttons.DPadLeft))
                action = MenuAction.left;
            if (input.buttonHit(Buttons.DPadRight))
                action = MenuAction.right;

            if (input.buttonHit(Buttons.DPadDown))
            {
                if (selectedIndex < items.Count - 1)
                {
                    selectedIndex = getNext(selectedIndex, 1);
                    playMenuSelectSound();
                }
            }

            if (input.buttonHit(Buttons.DPadUp))
            {
                if (selectedIndex > 0)
                {
                    selectedIndex = getNext(selectedIndex, -1);
                    playMenuSelectSound();
                }
            }


            if (input.buttonHit(Buttons.A))
            {

                activated = true;
            }
            if (input.buttonHit(Buttons.Start))
            {

                startActivated = true;
            }

            int ix = 0;
            // Every item is updated every frame; only the item at selectedIndex is told it is
            // selected and gets the left/right action.
            foreach (IMenuItem item in items.Values)
            {
                if (ix == selectedIndex)
                    item.update(gameTime, true, action);
                else
                    item.update(gameTime, false,MenuAction.nothing);
                ix++;



            }

        }

        public void draw(SpriteBatch spriteBatch, Rectangle menuRect, bool centered, bool menuCenter)
        {

            vAlignMenu(menuRect);
            int ix = 0;

            foreach (IMenuItem item in items.Values)
            {
                // ix advances for hidden items as well, so it counts the same way as
                // selectedIndex; the selected item is tinted blue and the others white.
                if (!item.visible)
                    ix++;
                else
                {

                    if (ix == selectedIndex)
                        item.draw(spriteBatch, menuRect, centered, menuCenter, Color.Blue);
                    else
                        item.draw(spriteBatch, menuRect, centered, menuCenter, Color.White);
                    ix++;
                }
            }
        }

    }
   

}
