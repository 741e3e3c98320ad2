using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using Aldanex.Gamestate;
using M3Game;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

/// <summary>
/// One Game1 for the whole run, built and initialised the way Program.Main starts it, on a thread
/// of its own (the one that owns the graphics context). Frames are stepped with a fixed 16 ms game
/// time and keys go in through MonoGame's own keyboard state.
/// </summary>
public class TestGame : Game1
{
    /// <summary>The keys MonoGame's keyboard state reports as held.</summary>
    public static readonly List<Keys> keys = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
    static readonly MethodInfo runQueued = typeof(Game).Assembly.GetType("Microsoft.Xna.Framework.Threading").GetMethod("Run", BindingFlags.NonPublic | BindingFlags.Static);
    TimeSpan total;

    public void Step(int frames = 1)
    {
        for (int i = 0; i < frames; i++)
        {
            GameTime gameTime = new GameTime(total, TimeSpan.FromMilliseconds(16));
            total += TimeSpan.FromMilliseconds(16);
            Update(gameTime);
            Draw(gameTime);
            // Runs what other threads (the splash loader) queued for the graphics thread.
            runQueued.Invoke(null, null);
        }
    }

    /// <summary>Holds the keys down for one frame, then releases them for one.</summary>
    public void Press(params Keys[] pressed)
    {
        foreach (Keys k in pressed)
        {
            keys.Add(k);
            Step();
            keys.Remove(k);
            Step();
        }
    }

    public GameScreen Screen
    {
        get { return (GameScreen)typeof(MintGame).GetField("currentScreen", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this); }
    }

    public List<GameDialog> Dialogs
    {
        get { return (List<GameDialog>)typeof(GameScreen).GetField("activeDialogs", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Screen); }
    }

    public GameDialog TopDialog
    {
        get { return Dialogs.Count == 0 ? null : Dialogs[Dialogs.Count - 1]; }
    }

    /// <summary>Steps until the condition holds, failing after 30 seconds.</summary>
    public void StepUntil(Func<bool> condition)
    {
        DateTime end = DateTime.Now.AddSeconds(30);
        while (!condition() && DateTime.Now < end)
        {
            Step();
            Thread.Sleep(1);
        }
        Assert.True(condition(), "condition not reached");
    }

    public static object Get(object target, string name)
    {
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
            if (f != null) return f.GetValue(target);
            PropertyInfo p = t.GetProperty(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
            if (p != null) return p.GetValue(target);
        }
        throw new MissingMemberException(name);
    }

    public static object Call(object target, string name, params object[] args)
    {
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            MethodInfo m = t.GetMethod(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
            if (m != null) return m.Invoke(target, args);
        }
        throw new MissingMethodException(name);
    }

    /// <summary>The text of the top dialog when it is an OK or Yes/No dialog.</summary>
    public string TopText
    {
        get { baseNotificationDialog d = TopDialog as baseNotificationDialog; return d == null ? null : string.Join(" ", d.text.Split(new[] { ' ', '\n' }, StringSplitOptions.RemoveEmptyEntries)); }
    }

    /// <summary>
    /// Goes to the title screen and answers the storage question, if it is asked, with Yes.
    /// </summary>
    public void Title()
    {
        // Lets a music change still under way finish first.
        Step(60);
        changeScreen("titlescreen", null);
        Step(2);
        if (TopDialog is YesNoDialog)
            Press(Keys.A);
        StepUntil(() => TopDialog is MainDialog);
        // The menu keeps its selection between visits: back to Start.
        Press(Keys.Up, Keys.Up, Keys.Up);
    }

    /// <summary>Starts a level as the level select does, then waits for play.</summary>
    internal Match3 Play(int levelIndex, bool infinite)
    {
        Title();
        Match3 m3 = (Match3)getScreen("m3game");
        m3.infiniteMode = infinite;
        gameLevels.currentLevelIndex = levelIndex;
        changeScreen("m3game", null);
        StepUntil(() => Get(m3, "screenSate").ToString() == "playing");
        return m3;
    }

    internal Level Level(Match3 m3)
    {
        return (Level)Get(m3, "gameLevel");
    }

    /// <summary>Whether Exit was called: the run loop would close the game on its next tick.</summary>
    public bool ExitRequested
    {
        get { return (bool)Get(this, "_shouldExit"); }
        set
        {
            typeof(Game).GetField("_shouldExit", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(this, value);
            typeof(Game).GetField("_suppressDraw", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(this, value);
        }
    }
}

public class GameFixture : IDisposable
{
    public static readonly string SaveRoot = Path.Combine(Path.GetTempPath(), "m3game-tests-" + Environment.ProcessId);
    /// <summary>The container the game saves into, on player one's device.</summary>
    public static readonly string SaveContainer = Path.Combine(SaveRoot, "M3Game", "Player1", "SpacePopperData");
    readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
    readonly Thread thread;
    TestGame game;

    public GameFixture()
    {
        // The save device's folder follows XDG_DATA_HOME.
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", SaveRoot);
        thread = new Thread(() => { foreach (Action a in work.GetConsumingEnumerable()) a(); });
        thread.IsBackground = true;
        thread.Start();
        Run(g => 0, create: true);
    }

    /// <summary>Runs the call on the game's thread and hands back its result.</summary>
    public T Run<T>(Func<TestGame, T> call, bool create = false)
    {
        T result = default(T);
        Exception error = null;
        using (ManualResetEventSlim done = new ManualResetEventSlim())
        {
            work.Add(() =>
            {
                try
                {
                    if (create)
                    {
                        game = new TestGame();
                        // Initialises the game and begins the run on the splash screen.
                        game.RunOneFrame();
                        // The splash screen loads the rest on its thread, then shows the start screen.
                        game.StepUntil(() => game.Screen is StartScreen);
                        game.Press(Keys.Space);
                    }
                    result = call(game);
                }
                catch (Exception e) { error = e; }
                done.Set();
            });
            done.Wait();
        }
        if (error != null)
            throw new Exception("on the game thread", error);
        return result;
    }

    public void Run(Action<TestGame> call)
    {
        Run(g => { call(g); return 0; });
    }

    public void Dispose()
    {
        work.CompleteAdding();
    }
}

[CollectionDefinition("game")]
public class GameCollection : ICollectionFixture<GameFixture>
{
}
