/*
 * Shows a logo, waits a little over two seconds of game time, then starts a background thread that
 * loads screens, dialogs, dialog content, songs and a particle pool. t counts elapsed milliseconds
 * and becomes -1 once the thread starts, which also turns on drawing of the loading dialog. That
 * dialog is kept in a field rather than pushed on the stack, so this screen updates and draws it
 * itself. When the thread sets loadDone, update forces a garbage collection and switches to
 * "startscreen".
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Threading;

using Aldanex.Input;
using Aldanex.Gamestate;
using Aldanex.Particles;

/// <summary>
/// Main Splash screen, during load, shows the logo in the middle of the screen
/// Game loading on this screen is done in a thread, after the thread completes, the game
/// switches to the start screen
/// </summary>
class SplashScreen : GameScreen
{
    Texture2D logo;
    /// <summary>
    /// Not on the dialog stack, so drawDialogs and the stack loop in update never touch it.
    /// </summary>
    GameDialog lDialog;

    Thread lThread;
    bool loadDone;
    int t;

    public SplashScreen(MintGame game) : base(game)
    {
        lThread = new Thread(loadThread);
        // A background thread does not keep the process alive if the game exits while loading.
        lThread.IsBackground = true;
        loadDone = false;
        lDialog = new LoadingDialog();
        
    }

    public override void loadContent()
    {
        base.loadContent();
        logo = content.Load<Texture2D>(@"Shared/splash");
        lDialog.LoadContent(content);
    }

    public override void onShow()
    {
        base.onShow();
    }

    public override void update(GameTime gameTime)
    {
        base.update(gameTime);
        // Passes null input; LoadingDialog.Update does not read its input.
        lDialog.Update(gameTime, this, null);
       
        // t starts at 0; setting it to -1 ensures Start is called only once, since a thread cannot
        // be started twice.
        if (t != -1 )
        {
            t += gameTime.ElapsedGameTime.Milliseconds;
            if( t > 2000)
            {
                t = -1;
                lThread.Start();
            }
        }
        if (loadDone)
        {
            System.GC.Collect();
            // changeScreen calls this screen's onHide and makes "startscreen" current, so this
            // update is no longer called afterwards.
            changeScreen("startscreen", null);
        }
    }

    public override void draw()
    {
        base.draw();
        spriteBatch.Begin();
        spriteBatch.Draw(logo, new Vector2(400, 300), Color.White);
        spriteBatch.End();
        // The loading dialog appears only after the load thread has started.
        if (t == -1)
            lDialog.Draw(spriteBatch);
    }

    protected void loadThread()
    {
        List<String> toLoad = new List<string>();

        //Screens loaded by default
        toLoad.Add("m3game");
        // Each name must be a registered screen, or getScreen throws on the load thread and
        // loadDone never becomes true.
        toLoad.Add("mapscreen");
        toLoad.Add("titlescreen");
        toLoad.Add("startscreen");

        // Runs loadContent and then init for each listed screen on this thread, before dialogs and
        // songs are loaded.
        mainGame.loadScreenList(toLoad);
        mainGame.loadDialogs();
        mainGame.loadDialogContent();
        mainGame.audioComponent.loadSongs();

        Aldanex.Particles.Instance.Manager.initPool("explode", 0);
        // Set last, so the screen change waits until every load call above has returned.
        loadDone = true;
    }
}
