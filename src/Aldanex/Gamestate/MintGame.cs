/*
 * Game host that owns named registries of screens and dialogs, tracks the current screen, and
 * forwards dialog stack calls to that screen. The constructor picks a depth-stencil format, sets a
 * 1280x720 back buffer and registers the "unplugged" dialog; Initialize adds the input and gamer
 * services components. Each Update clears paused, then pauses and returns while the Guide is
 * showing or the window is inactive. Otherwise it pushes "unplugged" when player one's controller
 * is disconnected and updates the current screen. Draw clears to black, draws the screen and its
 * dialogs, and can overlay a safe-zone texture.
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
using Aldanex.Gamestate;
using Aldanex.Interface.Transitions;
using Aldanex.Components;

namespace Aldanex.Gamestate
{
    public class MintGame : Game, Aldanex.Interface.IScreenContainer
    {
        /// <summary>
        /// Back buffer size, also used by screens and dialogs for full-screen rectangles.
        /// </summary>
        public const int SCREENW = 1280;
        public const int SCREENH = 720;
        public InputManager gameInput { get; protected set; }
        public MintAudioComponent audioComponent { get; protected set; }
        public SpriteFont mainFont { get; protected set; }
        /// <summary>
        /// Null until the first changeScreen; Update and Draw check for null, but currentDialog and
        /// the dialog forwarders dereference it directly.
        /// </summary>
        private GameScreen currentScreen;
        /// <summary>
        /// Set in the constructor, so it refers to the most recently constructed game.
        /// </summary>
        public static MintGame instance { get; protected set; }
        private Dictionary<String, GameScreen> screens;
        private Dictionary<String, GameDialog> dialogs;
        protected GraphicsDeviceManager graphics;
        /// <summary>
        /// Used only to draw the safe-zone overlay in Draw.
        /// </summary>
        protected SpriteBatch c;
        Texture2D safeZone;
        /// <summary>
        /// Must be true before LoadContent runs, or the texture is never loaded and Draw skips the
        /// overlay because safeZone is null.
        /// </summary>
        public bool showSafeZone;

        DepthFormat SelectStencilMode()
        {
            GraphicsAdapter adapter = GraphicsAdapter.DefaultAdapter;

            // Get the current display mode
            SurfaceFormat currentSurface = adapter.CurrentDisplayMode.Format;

            // Try to find a stencil mode that works. Depth24Stencil8 is the one format with a
            //  stencil that the 4.0 API offers
            SurfaceFormat selectedSurface;
            DepthFormat selectedDepth;
            int selectedMultiSample;
            // The query returns the closest formats the adapter supports, so the result is
            // accepted only when the depth format comes back unchanged as Depth24Stencil8.
            if (adapter.QueryRenderTargetFormat(GraphicsProfile.HiDef, currentSurface, DepthFormat.Depth24Stencil8, 0, out selectedSurface, out selectedDepth, out selectedMultiSample) && selectedDepth == DepthFormat.Depth24Stencil8)
            {
                return DepthFormat.Depth24Stencil8;
            }

            // We couldn't find a single stencil mode that was valid. Throw an exception to let
            //  the developer know during debug mode. Some shipping games silently recover and
            //  skip the steps when this occurs
            throw new ApplicationException("Could Not Find Stencil Buffer for Default Adapter");
        }

        public MintGame()
        {
            instance = this;
            screens = new Dictionary<String, GameScreen>();
            dialogs = new Dictionary<String, GameDialog>();
            graphics = new GraphicsDeviceManager(this);
            // Runs during construction, so an adapter without this format makes the constructor
            // throw.
            graphics.PreferredDepthStencilFormat = SelectStencilMode();
            graphics.PreferredBackBufferWidth = SCREENW;
            graphics.PreferredBackBufferHeight = SCREENH;
            // The dialogs dictionary has to exist before this call, which is why it is created
            // above.
            registerDialog("unplugged", new UnpluggedDialog());

            Guide.SimulateTrialMode = false;
            showSafeZone = false;
        }

        protected override void Initialize()
        {
            // Created here rather than in the constructor; Update and update read playerInputs
            // from this component, so they depend on Initialize having run.
            gameInput = new InputManager(this);
            this.Components.Add(gameInput);
            this.Components.Add(new GamerServicesComponent(this));
            base.Initialize();
        }

        protected override void LoadContent()
        {
            base.LoadContent();
            c = new SpriteBatch(GraphicsDevice);
            mainFont = Content.Load<SpriteFont>(@"Shared/Fonts/MainYellow");
            // Checked only once at load time; turning showSafeZone on later does not load the
            // texture.
            if (showSafeZone)
            {
                safeZone = Content.Load<Texture2D>(@"Shared/safeSize");
            }
        }

        /// <summary>
        /// Hook for subclasses to register their dialogs; SplashScreen's loading thread calls it
        /// before loadDialogContent, so those dialogs get their content loaded.
        /// </summary>
        public virtual void loadDialogs() { }

        /// <summary>
        /// Every name must be registered, because getScreen throws otherwise; each screen gets
        /// loadContent and then init, in that order.
        /// </summary>
        public void loadScreenList(IEnumerable<string> screens)
        {
            foreach (var screen in screens)
            {
                GameScreen s = getScreen(screen);
                s.loadContent();
                s.init();
            }
        }

        /// <summary>
        /// Cleared at the start of every Update and set by Update itself or by dialogs during the
        /// frame, so a pause lasts one frame unless it is set again.
        /// </summary>
        public bool paused
        {
            get;
            set;
        }

        public String currentDialog()
        {
            return currentScreen.currentDialog();
        }

        public GameDialog pushDialog(String newDialogName)
        {
            return pushDialog(newDialogName, null);
        }

        public GameDialog pushDialog(String newDialogName, IListener listener)
        {
            GameDialog d = getDialog(newDialogName);
            if (d == null)
                throw new System.InvalidOperationException("There is no dialog registered called: " + newDialogName);
            pushDialog(d, listener);
            return d;
        }

        public GameDialog pushDialog(GameDialog newDialog)
        {
            return pushDialog(newDialog, null);
        }

        public GameDialog pushDialog(GameDialog newDialog, IListener listener)
        {
            // Acts on whichever screen is current when called, so dialogs pushed before a screen
            // change are cleared by changeScreen.
            return currentScreen.pushDialog(newDialog, listener);
        }

        public GameDialog popDialog()
        {
            return currentScreen.popDialog();
        }

        public GameDialog regressToDialog(String dialog)
        {
            return currentScreen.regressToDialog(dialog);
        }

        public void clearDialogs()
        {
            currentScreen.clearDialogs();
        }

        /// <summary>
        /// Rejects null and "" names, and a name another dialog already has.
        /// </summary>
        public void registerDialog(String name, GameDialog newDialog)
        {
            // The null test is on the dialog; a null name reaches ContainsKey, which throws
            // ArgumentNullException for a Dictionary.
            if (newDialog == null)
                throw new System.InvalidOperationException("Cannot add null screen references to container");
            if (name == "")
                throw new System.InvalidOperationException("Cannot add a nameless screen to container");
            if (dialogs.ContainsKey(name))
                throw new System.InvalidOperationException("Cannot overwrite a pre existing screen in container");
            // Indexer assignment behaves as an add here, because the duplicate key was rejected
            // just above.
            dialogs[name] = newDialog;
        }

        public void unregisterDialog(GameDialog oldDialog)
        {
            // "" works as the not-found marker because registerDialog refuses empty names; if one
            // dialog is registered under several names, only the last name found is removed.
            String name = "";
            foreach (KeyValuePair<String, GameDialog> d in dialogs)
            {
                if (d.Value == oldDialog)
                    name = d.Key;
            }
            if (name != "")
                dialogs.Remove(name);
        }

        public void unregisterDialog(String name)
        {
            if (dialogs.ContainsKey(name))
                dialogs.Remove(name);
        }

        public String getDialogName(GameDialog cDialog)
        {
            // Returns "" for unregistered dialogs; for a dialog under several names, the first key
            // in enumeration order is returned.
            if (!dialogs.ContainsValue(cDialog))
                return "";
            foreach (KeyValuePair<String, GameDialog> d in dialogs)
            {
                if (d.Value == cDialog)
                    return d.Key;
            }
            return "";
        }

        public GameDialog getDialog(String name)
        {
            // Returns null on a miss, and the pushDialog and regressToDialog callers turn that
            // into an InvalidOperationException.
            if (dialogs.ContainsKey(name))
                return dialogs[name];
            return null;
        }

        public void loadDialogContent()
        {
            foreach (GameDialog gd in dialogs.Values)
            {
                // Dialogs load through the game's own Content manager, not a screen's, so their
                // assets are shared across screens.
                gd.LoadContent(Content);
            }
        }

        public void changeScreen(GameScreen newScreen, ITransition transition)
        {
            // The old screen gets onHide and loses its dialogs without hideDialog being called on
            // them; the new screen then gets onShow.
            if (currentScreen != null)
            {
                currentScreen.onHide();
                currentScreen.clearDialogs();
            }
            currentScreen = newScreen;
            currentScreen.onShow();
        }

        public void changeScreen(String newScreen, ITransition transition)
        {
            // Checked here so an unknown name throws InvalidOperationException instead of
            // KeyNotFoundException.
            if (!screens.ContainsKey(newScreen))
                throw new System.InvalidOperationException("Cannot change to a screen that does not exist");
            changeScreen(screens[newScreen], transition);
        }

        public GameScreen getScreen(String screenName)
        {
            if (!screens.ContainsKey(screenName))
                throw new System.InvalidOperationException("Cannot change to a screen that does not exist");
            return screens[screenName];
        }

        public GameScreen addScreen(GameScreen newScreen, String screenName)
        {
            if (newScreen == null)
                throw new System.InvalidOperationException("Cannot add null screen references to container");
            if (screenName == "")
                throw new System.InvalidOperationException("Cannot add a nameless screen to container");
            if (screens.ContainsKey(screenName))
                throw new System.InvalidOperationException("Cannot overwrite a pre existing screen in container");

            screens[screenName] = newScreen;
            return newScreen;
        }

        public void removeScreen(GameScreen oldScreen)
        {
            if (!screens.ContainsValue(oldScreen))
                throw new System.InvalidOperationException("Cannot remove a screen from the container that is not there");
            // Removing inside the foreach is allowed only because the method returns at once;
            // continuing the enumeration after Remove would throw.
            foreach (KeyValuePair<String, GameScreen> kvp in screens)
            {
                if (kvp.Value == oldScreen)
                {
                    screens.Remove(kvp.Key);
                    return;
                }
            }
        }

        public void removeScreen(String oldScreen)
        {
            if (!screens.ContainsKey(oldScreen))
                throw new System.InvalidOperationException("Cannot remove a screen from the container that is not there");
            screens.Remove(oldScreen);
        }

        protected override void Update(GameTime gameTime)
        {
            // Components update first, so input state is fresh before the screen reads it.
            base.Update(gameTime);
            paused = false;
            // While paused this way, the screen and its dialogs are not updated at all for the
            // frame.
            if (Guide.IsVisible || !IsActive)
            {
                paused = true;
                return;
            }
            else
            {
                if (currentScreen != null && gameInput.playerInputs.ContainsKey(LogicalGamerIndex.One))
                {
                    // The name check stops a second push each frame while disconnected; pushDialog
                    // would otherwise throw on a dialog already on the stack.
                    if (!gameInput.playerInputs[LogicalGamerIndex.One].isConnected && currentScreen.currentDialog() != "unplugged")
                    {
                            currentScreen.pushDialog("unplugged");
                    }
                }
            }

            if (currentScreen != null)
            {
                currentScreen.update(gameTime);
            }
            
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            if (currentScreen != null)
            {
                currentScreen.drawScreen();
            }
            if (showSafeZone)
            {
                if (safeZone != null)
                {
                    c.Begin();
                    c.Draw(safeZone, new Rectangle(0, 0, SCREENW, SCREENH), Color.White);
                    c.End();
                }
            }
            // Drawable components are drawn after the screen and overlay, so they appear on top.
            base.Draw(gameTime);
        }
    }
}
