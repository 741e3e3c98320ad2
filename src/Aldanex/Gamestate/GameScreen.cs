/*
 * Screen that owns a stack of dialogs, with the last list element as the top. Pushing, popping and
 * regressing change the stack and set dialogStackChanged, so update's top-down loop stops after
 * the dialog that caused the change. update runs dialogs only while player one has an input entry,
 * and it stops early once the game is paused. drawDialogs starts at the topmost dialog that hides
 * what is below and draws upward. Name lookups go through mainGame's registry, and init must run
 * before update because it fetches the input service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using Aldanex.Input;
using Aldanex.Interface.Transitions;

namespace Aldanex.Gamestate
{
    public class GameScreen : IListener
    {
        public MintGame mainGame { get; protected set; }
        public bool isLoaded { get; protected set; }
        public bool loading { get; set; }
        protected Texture2D backDrop;
        protected SpriteBatch spriteBatch;
        protected ContentManager content;
        /// <summary>
        /// The last element is the top; update walks it from the end and drawDialogs draws toward
        /// the end, so order decides both input priority and layering.
        /// </summary>
        protected List<GameDialog> activeDialogs;
        protected IInputManagerService input;
        /// <summary>
        /// Covers the full SCREENW x SCREENH area, so the backdrop is stretched to the whole
        /// screen.
        /// </summary>
        private Rectangle screenRect;
        

        public GameScreen(MintGame _mainGame)
        {
            mainGame = _mainGame;
            activeDialogs = new List<GameDialog>();
            screenRect = new Rectangle(0, 0, MintGame.SCREENW, MintGame.SCREENH);
        }

        public void changeScreen(String newScreen, ITransition trans)
        {
            mainGame.changeScreen(newScreen, trans);
        }

        public String currentDialog()
        {
            if (activeDialogs.Count == 0)
                return "";
            // The name comes from the game's registry, so a dialog pushed as an object but never
            // registered gives "".
            return mainGame.getDialogName(activeDialogs[activeDialogs.Count - 1]);
        }

        public GameDialog pushDialog(String newDialogName)
        {
            return pushDialog(newDialogName, null);
        }

        public GameDialog pushDialog(String newDialogName, IListener listener)
        {
            GameDialog d = mainGame.getDialog(newDialogName);
            if (d == null)
                throw new System.InvalidOperationException("There is no dialog registered called: " + newDialogName);
            pushDialog(d, listener);
            return d;
        }

        public GameDialog pushDialog(GameDialog newDialog)
        {
            return pushDialog(newDialog, null);
        }

        /// <summary>
        /// Set whenever the stack changes, so update stops looping over a changed list. update
        /// clears it before each pass.
        /// </summary>
        private bool dialogStackChanged;

        public GameDialog pushDialog(GameDialog newDialog, IListener listener)
        {
            // Keeps each dialog on the stack at most once, which popDialog relies on because
            // List.Remove drops the first match, not the top one.
            if (activeDialogs.Contains(newDialog))
                throw new System.InvalidOperationException("Cannot push same dialog onto stack multiple times");
            activeDialogs.Add(newDialog);
            newDialog.showDialog(listener);
            // Set after showDialog, so update's loop breaks even when the push came from inside a
            // dialog's own Update.
            dialogStackChanged = true;
            return newDialog;
        }

        public GameDialog popDialog()
        {
            GameDialog g = null;
            if (activeDialogs.Count > 0)
            {
                g = activeDialogs[activeDialogs.Count - 1];
                // The dialog is hidden while still on the stack, then removed; on an empty stack
                // nothing happens and null is returned.
                g.hideDialog();
                activeDialogs.Remove(g);
                dialogStackChanged = true;
            }
            return g;
        }

        public GameDialog regressToDialog(String dialog)
        {
            GameDialog d = mainGame.getDialog(dialog);
            if (d == null)
                throw new System.InvalidOperationException("Gamedialog does not exist with name: " + dialog);

            bool found = false;
            // Searches down from the top. With stack [A, B, C, D] and target B, regBack ends at 1,
            // then D and C are hidden and removed, leaving [A, B]; B is not shown again.
            int regBack = activeDialogs.Count - 1;
            while(regBack >= 0)
            {
                if (d == activeDialogs[regBack])
                {
                    found = true;
                    break;
                }
                regBack--;
            }
            if (found)
            {
                // Pops until the target is on top; each popped dialog gets hideDialog before
                // removal, as in popDialog.
                while (activeDialogs.Count - 1 > regBack)
                {
                    activeDialogs[activeDialogs.Count-1].hideDialog();
                    activeDialogs.Remove(activeDialogs[activeDialogs.Count - 1]);
                }
                dialogStackChanged = true;
            }
            else
                throw new System.InvalidOperationException("Dialog cannot be found on stack: " + dialog);

            return d;
        }

        public void clearDialogs()
        {
            // Empties the list without calling hideDialog or setting dialogStackChanged, so
            // removed dialogs keep their active flag and listener.
            activeDialogs.Clear();
        }

        public virtual void init()
        {
            // update dereferences input, so init has to run before the first update.
            input = (IInputManagerService)mainGame.Services.GetService(typeof(IInputManagerService));
        }

        public virtual void loadContent()
        {
            // Returns early when isLoaded is already set, leaving the existing sprite batch and
            // content manager in place.
            if (isLoaded)
                return;
            spriteBatch = new SpriteBatch(mainGame.GraphicsDevice);
            content = new ContentManager(mainGame.Services);
            content.RootDirectory = "Content";
        }

        public virtual void onShow()
        {

        }

        public virtual void onHide()
        {

        }

        /// <summary>
        /// Called when a screen has finished loading and sends a message to this one
        /// </summary>
        /// <param name="message"></param>
        public void sendMessage(String message)
        {
            processMessage(message);
        }

        protected virtual void processMessage(String message) { }

        public virtual void update(GameTime gameTime)
        {
            // Without an entry for player one, no dialog on the stack gets updated this frame.
            if (input.playerInputs.ContainsKey(LogicalGamerIndex.One))
            {
                // Reset before each pass so that only changes made during this pass stop the loop.
                dialogStackChanged = false;
                for (int i = activeDialogs.Count - 1; i >= 0; i--)
                {
                    // Each dialog receives this screen, so it can pop or push on the same stack it
                    // is running from.
                    activeDialogs.ElementAt(i).Update(gameTime, this, input.playerInputs[LogicalGamerIndex.One]);
                    // Indices no longer match after a change; for example, when the top dialog
                    // pops itself the loop ends here instead of running lower dialogs against a
                    // shifted list.
                    if (dialogStackChanged)
                        break;
                    // A dialog can set mainGame.paused in its Update, as GameCompleteDialog does,
                    // to keep the dialogs below it from updating this frame.
                    if (mainGame.paused)
                        return;
                }
            }
            
        }

        public void drawScreen()
        {
            // The screen draws first and the dialogs draw over it; the screen's own draw runs even
            // when a dialog has drawBelow false.
            draw();
            drawDialogs();
        }

        public void drawDialogs()
        {
            // Example: with stack [A true, B false, C true] for drawBelow, firstDraw becomes 1, so
            // B then C are drawn and A is skipped; if every dialog allows drawing below, all of
            // them are drawn from 0.
            int firstDraw = 0;
            for (int i = activeDialogs.Count - 1; i >= 0; i--)
            {
                if (!activeDialogs[i].drawBelow)
                {
                    firstDraw = i;
                    break;
                }
            }

            for (int i = firstDraw; i < activeDialogs.Count; i++)
            {
                activeDialogs[i].Draw(spriteBatch);
            }
        }

        public virtual void draw()
        {
            // A screen with no backdrop draws nothing here, and the black clear from the game
            // shows through.
            if (backDrop != null)
            {
                spriteBatch.Begin();
                spriteBatch.Draw(backDrop, screenRect, Color.White);
                spriteBatch.End();
            }
            
        }
    }
}
