/*
 * Exercises the screen and dialog registry, the dialog stack, keyboard input, menus, the slider,
 * images, music and particle pools against the one TestGame that the "game" collection shares.
 * Each test hands its body to fixture.Run, so it runs on the thread that owns the graphics context
 * and shares the game, its content and MonoGame's static key list with the other tests. Keys are
 * fed by adding to and removing from that list between InputState.Update calls. Frames come either
 * from the fixed 16 ms frame below or from g.Step, which runs the whole game.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using Aldanex.Components;
using Aldanex.Gamestate;
using Aldanex.GUI;
using Aldanex.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xunit;

/// <summary>
/// Rules of the parts that need the game's device, content, input or services, run on its thread.
/// </summary>
[Collection("game")]
public class GameRuleTests
{
    /// <summary>
    /// Handed in by xUnit from the collection fixture: the same GameFixture, and so the same game,
    /// for every test in the collection.
    /// </summary>
    readonly GameFixture fixture;

    public GameRuleTests(GameFixture fixture)
    {
        this.fixture = fixture;
    }

    /// <summary>
    /// The list MonoGame's Keyboard reads: a key added here shows as held from the next
    /// InputState.Update until it is removed.
    /// </summary>
    static readonly List<Keys> keys = TestGame.keys;
    /// <summary>
    /// A 16 ms step with zero total time, used where a real frame is wanted. Update(null) instead
    /// primes the state, so a key already held does not read as a new hit.
    /// </summary>
    static readonly GameTime frame = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(16));

    [Fact]
    public void ScreenAndDialogRegistryAndTheDialogStack()
    {
        fixture.Run(g =>
        {
            GameScreen screen = new GameScreen(g);
            // The registry refuses a null dialog, an empty name, a dialog name that is taken
            // ("help"), a screen name that is taken ("m3game"), and unknown screen or dialog
            // names, each with InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => g.registerDialog("x", null));
            Assert.Throws<InvalidOperationException>(() => g.registerDialog("", new GameDialog()));
            Assert.Throws<InvalidOperationException>(() => g.registerDialog("help", new GameDialog()));
            Assert.Throws<InvalidOperationException>(() => g.addScreen(screen, "m3game"));
            Assert.Throws<InvalidOperationException>(() => g.changeScreen("nowhere", null));
            Assert.Throws<InvalidOperationException>(() => screen.pushDialog("nowhere"));

            GameDialog help = g.getDialog("help"), options = g.getDialog("options");
            screen.pushDialog(help);
            // A dialog already on the stack can't be pushed again.
            Assert.Throws<InvalidOperationException>(() => screen.pushDialog(help));
            screen.pushDialog(new GameDialog());
            // An unnamed dialog reports "" as the current dialog name.
            Assert.Equal("", screen.currentDialog());
            // Regressing needs the named dialog on the stack. "options" is registered but not
            // pushed, so it throws just as an unknown name does. Regressing to "help" pops the
            // unnamed dialog above it and returns help.
            Assert.Throws<InvalidOperationException>(() => screen.regressToDialog("options"));
            Assert.Throws<InvalidOperationException>(() => screen.regressToDialog("nowhere"));
            Assert.Same(help, screen.regressToDialog("help"));
            Assert.Equal("help", screen.currentDialog());
            Assert.False(options.active);
            // popDialog hands back the top dialog and leaves it inactive. On an empty stack it
            // gives null.
            Assert.Same(help, screen.popDialog());
            Assert.False(help.active);
            Assert.Null(screen.popDialog());

            // Every frame updates the whole stack from the top down, and the dialogs above the
            // highest opaque one are drawn over it.
            screen.init();
            // Stack from bottom to top: lower (drawBelow true), opaque (drawBelow false), top
            // (drawBelow true).
            CountingDialog lower = new CountingDialog(true), opaque = new CountingDialog(false), top = new CountingDialog(true);
            screen.pushDialog(lower);
            screen.pushDialog(opaque);
            screen.pushDialog(top);
            g.paused = false;
            // Two updates with the game unpaused. lower sits under an opaque dialog yet still
            // counts both, so opacity limits drawing only.
            screen.update(frame);
            screen.update(frame);
            Assert.Equal(2, lower.updates);
            screen.drawDialogs();
            // Drawing starts at the highest dialog whose drawBelow is false. top lets opaque draw,
            // and opaque stops there, so lower is drawn 0 times and the other two once each.
            Assert.Equal(new[] { 0, 1, 1 }, new[] { lower.draws, opaque.draws, top.draws });
        });
    }

    /// <summary>
    /// Counts its Update and Draw calls. The constructor argument sets drawBelow, the flag that
    /// decides whether the dialog under it is drawn too.
    /// </summary>
    class CountingDialog : GameDialog
    {
        public int updates, draws;

        public CountingDialog(bool below)
        {
            drawBelow = below;
        }

        public override void Update(GameTime gameTime, GameScreen callingScreen, InputState input)
        {
            updates++;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            draws++;
        }
    }

    [Fact]
    public void InputStateReportsHitsAndReleasesOnceAndMapsTheKeys()
    {
        fixture.Run(g =>
        {
            // Player two with KeyboardUser set, so keyboard keys stand for pad buttons.
            InputState input = new InputState(LogicalGamerIndex.Two) { KeyboardUser = true };
            input.Update(null);
            keys.Add(Keys.S);
            // S maps to B. On the first frame it is held, B reads as both hit and down. On the
            // next frame it is no longer a hit.
            input.Update(frame);
            Assert.True(input.buttonHit(Buttons.B));
            Assert.True(input.buttonDown(Buttons.B));
            input.Update(frame);
            Assert.False(input.buttonHit(Buttons.B));
            keys.Remove(Keys.S);
            // Letting go of S reads as a release of B for one frame only.
            input.Update(frame);
            Assert.True(input.buttonRelease(Buttons.B));
            input.Update(frame);
            Assert.False(input.buttonRelease(Buttons.B));

            // A held key primed with a null time is not a new hit.
            keys.Add(Keys.X);
            input.Update(null);
            Assert.False(input.buttonHit(Buttons.Y));
            Assert.True(input.buttonDown(Buttons.Y));
            keys.Remove(Keys.X);
            // Further key mappings. Each one primes with null, holds the key for one frame and
            // checks the hit after the key is removed, since buttonHit reflects the last Update.
            foreach (var pair in new[] { (Buttons.Start, Keys.Space), (Buttons.Back, Keys.Escape), (Buttons.X, Keys.Z), (Buttons.DPadLeft, Keys.Left) })
            {
                input.Update(null);
                keys.Add(pair.Item2);
                input.Update(frame);
                keys.Remove(pair.Item2);
                Assert.True(input.buttonHit(pair.Item1), pair.Item1.ToString());
            }

            // A pad player without a pad is disconnected and reads nothing.
            InputState pad = new InputState(LogicalGamerIndex.Two);
            pad.Update(frame);
            // isConnected is false after an Update, because no pad is attached for player two.
            Assert.False(pad.isConnected);
        });
    }

    [Fact]
    public void MenuSkipsHiddenItemsAndReportsTheActivatedItem()
    {
        fixture.Run(g =>
        {
            InputState input = new InputState(LogicalGamerIndex.Two) { KeyboardUser = true };
            Menu menu = new Menu("menuSelect", "menuClick");
            foreach (string name in new[] { "a", "b", "c" })
            {
                // Items start hidden until SetVisible(true).
                menu.addMenuItem(name, new textMenuItem(name, g.mainFont));
                menu.getItem(name).SetVisible(true);
            }
            // Duplicate item names and a null font both throw.
            Assert.Throws<InvalidOperationException>(() => menu.addMenuItem("a", new textMenuItem("a", g.mainFont)));
            Assert.Throws<InvalidOperationException>(() => new textMenuItem("x", null));
            // Three visible items and the two gaps between them: 3×20 + 2×10 = 80.
            Assert.Equal(3 * 20 + 2 * 10, menu.height());
            menu.getItem("b").SetVisible(false);

            // Primes the input, holds the key for one frame, releases it, then lets the menu read
            // that frame's hit.
            Action<Keys> press = k => { input.Update(null); keys.Add(k); input.Update(frame); keys.Remove(k); menu.update(frame, input); };
            // From a, Down skips the hidden b and lands on c. A then activates c.
            press(Keys.Down);
            press(Keys.A);
            Assert.Equal("c", menu.getActivated(false));
            // Down on the last item keeps the selection on c. Space activates it for
            // getActivated(true) but not for getActivated(false).
            press(Keys.Down);
            press(Keys.Space);
            Assert.Equal("", menu.getActivated(false));
            Assert.Equal("c", menu.getActivated(true));
            // Up from c skips b back to a.
            press(Keys.Up);
            press(Keys.A);
            Assert.Equal("a", menu.getActivated(false));
            // Stepping up from index 0 gives 0: the menu does not wrap.
            Assert.Equal(0, menu.getNext(0, -1));

            // Taking away the selected last item leaves the selection in the menu.
            press(Keys.Down);
            menu.removeMenuItem("c");
            // With b hidden, the selection falls back to a.
            press(Keys.A);
            Assert.Equal("a", menu.getActivated(false));
        });
    }

    [Fact]
    public void SliderStepsWithinZeroToTenAndSetPosWrapsAtEleven()
    {
        fixture.Run(g =>
        {
            sliderMenuItem slider = sliderMenuItem.create("Shared/GUI/Slider/slider", g.Content, "Sound: ");
            // setPos wraps at eleven: 13 becomes 13 − 11 = 2.
            slider.setPos(13);
            Assert.Equal(2, slider.sliderPos);
            slider.setPos(10);
            // Stepping right at 10 and left at 0 leaves the value unchanged. Stepping right from 0
            // gives 1.
            slider.update(frame, true, MenuAction.right);
            Assert.Equal(10, slider.sliderPos);
            slider.setPos(0);
            slider.update(frame, true, MenuAction.left);
            Assert.Equal(0, slider.sliderPos);
            slider.update(frame, true, MenuAction.right);
            Assert.Equal(1, slider.sliderPos);
        });
    }

    [Fact]
    public void ImageInfoLoadsItsTextureAndItsCloneSharesIt()
    {
        fixture.Run(g =>
        {
            ImageInfo info = new ImageInfo("Shared/splash");
            info.LoadContent(g.Content);
            Assert.Equal(480, info.image.Width);
            // The clone holds the same Texture2D instance, not a copy.
            Assert.Same(info.image, info.Clone().image);
        });
    }

    [Fact]
    public void MusicFadesOutToAStopAndStopsAtOnceWithoutAFade()
    {
        fixture.Run(g =>
        {
            g.Title();
            // Runs 200 frames so the title music is playing at full volume before it is read.
            g.Step(200);
            MintAudioComponent audio = g.audioComponent;
            float full = MediaPlayer.Volume;
            // A 1000 ms fade. After 32 frames of 16 ms, 512 ms have passed, about halfway, so the
            // volume sits between 40% and 60% of full.
            audio.stopMusic(1000);
            g.Step(32);
            Assert.InRange(MediaPlayer.Volume, full * 0.4f, full * 0.6f);
            // 40 more frames bring the total to 1152 ms, past the 1000 ms fade, so playback has
            // stopped.
            g.Step(40);
            Assert.Equal(MediaState.Stopped, MediaPlayer.State);

            // With a zero fade, full volume is back within two frames, checked to 3 decimal
            // places. stopMusic(0) then stops playback just as quickly.
            audio.playMusic("sea", 0);
            g.Step(2);
            Assert.Equal(full, MediaPlayer.Volume, 3);
            audio.stopMusic(0);
            g.Step(2);
            Assert.Equal(MediaState.Stopped, MediaPlayer.State);

            // The stopped track starts again when asked for, muted music plays at 0 and muted
            // sounds don't play.
            audio.playMusic("sea", 0);
            g.Step(2);
            Assert.Equal(MediaState.Playing, MediaPlayer.State);
            audio.musicMute = true;
            g.Step(2);
            Assert.Equal(0f, MediaPlayer.Volume);
            audio.musicMute = false;
            // cCount is read by reflection and must be unchanged after a sound is played while
            // muted.
            int played = (int)TestGame.Get(audio, "cCount");
            audio.soundMute = true;
            audio.playSound("blockLand");
            audio.soundMute = false;
            Assert.Equal(played, TestGame.Get(audio, "cCount"));
            // Ends back on the title screen with music and sounds unmuted.
            g.Title();
        });
    }

    [Fact]
    public void ParticlePoolsLendAndTakeBackAndGroupsUpdateAndClear()
    {
        fixture.Run(g =>
        {
            MintParticleComponent particles = (MintParticleComponent)Aldanex.Particles.Instance.Manager;
            // An unregistered effect name throws, as does a negative third argument.
            Assert.Throws<InvalidOperationException>(() => particles.createEffect("nothing", Vector2.Zero, 10));
            Assert.Throws<InvalidOperationException>(() => particles.createEffect("explode", Vector2.Zero, -1));

            particles.initPool("explode", 2);
            // The pool's spare instances, reached by reflection through the manager's pools
            // dictionary.
            IList pool = (IList)TestGame.Get(((IDictionary)TestGame.Get(particles, "pools"))["explode"], "instances");
            Assert.Equal(2, pool.Count);
            // Firing takes one instance out of the pool and into the "test" group.
            particles.fireEffect("explode", new Vector2(100, 100), 50, "test");
            Assert.Equal(1, pool.Count);

            IList group = (IList)((IDictionary)TestGame.Get(particles, "instances"))["test"];
            particleEffectInstance fired = (particleEffectInstance)group[0];
            particles.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(16)), "test");
            // The update happens on another thread, so the particles appear only after waiting,
            // not straight after the call.
            WaitFor(() => fired.effect.ActiveParticlesCount > 0);
            // Updates for up to 150 frames until every particle has died. The finished instance
            // then goes back to the pool, which holds 2 again.
            for (int i = 0; i < 150 && group.Count > 0; i++)
            {
                particles.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(16)), "test");
                Thread.Sleep(5);
            }
            WaitFor(() => group.Count == 0);
            Assert.Equal(2, pool.Count);

            // An instance that died comes out of the pool alive and plays.
            particles.fireEffect("explode", new Vector2(100, 100), 50, "test");
            particles.fireEffect("explode", new Vector2(100, 100), 50, "test");
            particleEffectInstance recycled = (particleEffectInstance)group[1];
            // The second of the two new effects in the group is the very instance fired first.
            Assert.Same(fired, recycled);
            particles.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(16)), "test");
            WaitFor(() => recycled.effect.ActiveParticlesCount > 0);
            // The worker holds the group's lock for the whole update.
            lock (group)
                Assert.True(group.Contains(recycled));

            particles.fireEffect("explode", Vector2.Zero, 1000, "test");
            // Clear empties the group even while its 1000-unit effect is still alive.
            particles.Clear("test");
            WaitFor(() => group.Count == 0);
            particles.initPool("explode", 0);
        });
    }

    /// <summary>
    /// Polls every 5 ms for up to 10 seconds without stepping frames, for work that finishes on
    /// another thread. Unlike TestGame.StepUntil, no frames are run while it waits.
    /// </summary>
    static void WaitFor(Func<bool> condition)
    {
        DateTime end = DateTime.Now.AddSeconds(10);
        while (!condition() && DateTime.Now < end)
            Thread.Sleep(5);
        Assert.True(condition());
    }
}
