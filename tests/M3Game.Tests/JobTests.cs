/*
 * Drives the whole game through a shared fixture. Each test gets a TestGame from fixture.Run and
 * moves between screens with changeScreen, Title or Play. It feeds keys with Press and advances
 * frames with Step or StepUntil. It then checks the current screen, the top dialog and its text,
 * and private fields read or called through TestGame.Get and Call. The same game object serves
 * every test, so tests that change sign-in, purchase, volumes, storage state or the exit flag put
 * them back, some inside finally blocks. Saved level progress is checked as raw XML text read from
 * the save container.
 */
using System;
using System.IO;
using System.Linq;
using Aldanex.GUI;
using Aldanex.Input;
using M3Game;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xunit;

/// <summary>
/// One test a job, each run by use through Game1 with keys going in as MonoGame's keyboard state.
/// </summary>
[Collection("game")]
public class JobTests
{
    /// <summary>
    /// Tests in the same xUnit collection ("game") never run in parallel, so only one test drives
    /// the game at a time.
    /// </summary>
    readonly GameFixture fixture;

    public JobTests(GameFixture fixture)
    {
        this.fixture = fixture;
    }

    /// <summary>
    /// Reads the level progress file from disk so a test can check what was actually written, not
    /// only the in-memory levels.
    /// </summary>
    static string SavedLevels()
    {
        return File.ReadAllText(Path.Combine(GameFixture.SaveContainer, "levelData.xml"));
    }

    [Fact]
    public void StartBindsTheKeyboardAndGoesToTheTitle_WarningWhenNobodyIsSignedIn()
    {
        fixture.Run(g =>
        {
            g.changeScreen("startscreen", null);
            // Space on the start screen binds the keyboard to logical player One and then shows
            // the title.
            g.Press(Keys.Space);
            Assert.IsType<TitleScreen>(g.Screen);
            Assert.True(g.gameInput.playerInputs[LogicalGamerIndex.One].KeyboardUser);

            // With player One signed out, the same press shows a warning first; A dismisses it and
            // the title follows.
            Gamer.SignedInGamers.SignOutForTest(PlayerIndex.One);
            try
            {
                g.changeScreen("startscreen", null);
                g.Press(Keys.Space);
                Assert.Equal("Progress will not be saved until you sign into a profile", g.TopText);
                g.Press(Keys.A);
                Assert.IsType<TitleScreen>(g.Screen);
            }
            finally
            {
                // Signing back in inside finally keeps a failed assertion from leaving later tests
                // without a profile.
                Gamer.SignedInGamers.SignInForTest(PlayerIndex.One);
            }
        });
    }

    [Fact]
    public void TitlePlaysDawnAndHoldsStartPurchaseOptionsExit()
    {
        fixture.Run(g =>
        {
            g.Title();
            // Two hundred frames give the title music time to start before the song name and
            // player state are checked.
            g.Step(200);
            Assert.Equal("dawn", TestGame.Get(g.audioComponent, "currentSong"));
            Assert.Equal(MediaState.Playing, MediaPlayer.State);
            // The title menu is a private field of the top dialog, so it is read by reflection.
            Menu menu = (Menu)TestGame.Get(g.TopDialog, "tMenu");
            foreach (string item in new[] { "Start", "purchase", "Options", "Exit" })
                Assert.NotNull(menu.getItem(item));

            // Down moves to purchase; with no account able to buy, A shows this notice, and its
            // text must not end in a newline.
            g.Press(Keys.Down, Keys.A);
            Assert.Equal("You need to be signed in with a valid account to purchase this game", g.TopText);
            Assert.False(((baseNotificationDialog)g.TopDialog).text.EndsWith("\n"));
            g.Press(Keys.A);
            Assert.IsType<MainDialog>(g.TopDialog);

            // A message with no text draws as well.
            g.Screen.pushDialog(new OkDialog(""));
            // A closes the empty message too, leaving the main dialog on top.
            g.Press(Keys.A);
            Assert.IsType<MainDialog>(g.TopDialog);
        });
    }

    [Fact]
    public void GameTypeSetsTheModeAndOpensTheLevelSelect_CancelCloses()
    {
        fixture.Run(g =>
        {
            // The Match3 screen is fetched once because its infiniteMode flag is what the
            // game-type choice sets.
            Match3 m3 = (Match3)g.getScreen("m3game");
            g.Title();
            // Start then the first type opens the map in normal mode, the second type gives
            // infinite mode, and the third entry cancels back to the main dialog.
            g.Press(Keys.A, Keys.A);
            Assert.IsType<MapScreen>(g.Screen);
            Assert.False(m3.infiniteMode);

            g.Title();
            g.Press(Keys.A, Keys.Down, Keys.A);
            Assert.IsType<MapScreen>(g.Screen);
            Assert.True(m3.infiniteMode);

            g.Title();
            g.Press(Keys.A, Keys.Down, Keys.Down, Keys.A);
            Assert.IsType<TitleScreen>(g.Screen);
            Assert.IsType<MainDialog>(g.TopDialog);
        });
    }

    [Fact]
    public void LevelSelectScrollsWithinTheLevelsAndStartsOnlyUnlockedLevels()
    {
        fixture.Run(g =>
        {
            // Level 2 is locked, so Right then A on it must leave the map showing.
            g.gameLevels[1].unlocked = false;
            g.changeScreen("mapscreen", null);
            g.Press(Keys.Right, Keys.A);
            Assert.IsType<MapScreen>(g.Screen);

            // Twelve presses, more than the rows allow, with 25 frames between them so each press
            // is taken; yOffset must clamp rather than run past the last row.
            for (int i = 0; i < 12; i++)
            {
                g.Press(Keys.Down);
                g.Step(25);
            }
            // 18 levels make 9 rows of two, two rows on view: the top row stops at 7.
            Assert.Equal(7, TestGame.Get(g.Screen, "yOffset"));
            for (int i = 0; i < 12; i++)
            {
                g.Press(Keys.Up);
                g.Step(25);
            }
            Assert.Equal(0, TestGame.Get(g.Screen, "yOffset"));

            // Left returns to level 1, which is unlocked, so A starts it with index 0.
            g.Press(Keys.Left, Keys.A);
            Assert.IsType<Match3>(g.Screen);
            Assert.Equal(0, g.gameLevels.currentLevelIndex);

            g.changeScreen("mapscreen", null);
            // S on the map leads back to the title.
            g.Press(Keys.S);
            Assert.IsType<TitleScreen>(g.Screen);
        });
    }

    /// <summary>
    /// Presses arrows until the level's private cursor reaches (x, y); the target must be a cell
    /// the cursor can reach, or a loop never ends.
    /// </summary>
    static void MoveCursor(TestGame g, Level level, int x, int y)
    {
        Cursor cursor = (Cursor)TestGame.Get(level, "cursor");
        while (cursor.posX < x) g.Press(Keys.Right);
        while (cursor.posX > x) g.Press(Keys.Left);
        while (cursor.posY < y) g.Press(Keys.Down);
        while (cursor.posY > y) g.Press(Keys.Up);
    }

    /// <summary>
    /// Five frames first let a just-pressed swap make the level busy before waiting for it to go
    /// idle again.
    /// </summary>
    static void Settle(TestGame g, Level level)
    {
        g.Step(5);
        g.StepUntil(() => !level.isBusy);
    }

    [Fact]
    public void PlayingMovesTheCursorInsideTheMaskSwapsPopsRunsAndSwapsBackOtherwise()
    {
        fixture.Run(g =>
        {
            // Level 9's mask leaves the cells above the cursor's start out.
            Level level = g.Level(g.Play(8, false));
            Cursor cursor = (Cursor)TestGame.Get(level, "cursor");
            Assert.Equal(new Point(0, 6), new Point(cursor.posX, cursor.posY));
            // Up and Left from (0, 6) lead into masked cells, so the cursor must stay where it is.
            g.Press(Keys.Up, Keys.Left);
            Assert.Equal(new Point(0, 6), new Point(cursor.posX, cursor.posY));

            Match3 m3 = g.Play(0, false);
            level = g.Level(m3);
            Settle(g, level);
            // getValidMoves fills possibleMoves; the first move's dir indexes Up, Down, Left,
            // Right in that order to pick the key.
            TestGame.Call(level, "getValidMoves");
            object move = ((System.Collections.IList)TestGame.Get(level, "possibleMoves"))[0];
            MoveCursor(g, level, (int)TestGame.Get(move, "x"), (int)TestGame.Get(move, "y"));
            Keys toward = new[] { Keys.Up, Keys.Down, Keys.Left, Keys.Right }[(int)TestGame.Get(move, "dir")];
            // The key sequence swaps the move's piece with its neighbour in that direction, and
            // once settled, the run must have scored at least 300.
            g.Press(Keys.A, toward, Keys.A);
            Settle(g, level);
            Assert.True(level.currentScore >= 300);
            // Two more frames let the fuel gauge catch up with the score.
            g.Step(2);
            Assert.Equal(level.currentScore, ((Match3Game.GUI.FuelGauge)TestGame.Get(m3, "fuelGauge")).progress);
            // X asks for a hint, which must set a direction on theHint.
            g.Press(Keys.X);
            g.Step(2);
            Assert.NotEqual(direction.none, ((hint)TestGame.Get(level, "theHint")).cDir);

            // A swap that makes no run goes back.
            int score = level.currentScore;
            TestGame.Call(level, "getValidMoves");
            var moves = ((System.Collections.IEnumerable)TestGame.Get(level, "possibleMoves")).Cast<object>().Select(m => new Point((int)TestGame.Get(m, "x"), (int)TestGame.Get(m, "y"))).ToList();
            for (int y = 0; y < level.LEVEL_HEIGHT; y++)
                for (int x = 0; x < level.LEVEL_WIDTH - 1; x++)
                {
                    // Skips any pair near a known move: within one row, and m.X from x - 1 to x +
                    // 2; for example, a move at (4, 3) rules out x from 2 to 5 on rows 2 to 4.
                    if (moves.Any(m => Math.Abs(m.Y - y) <= 1 && m.X >= x - 1 && m.X <= x + 2))
                        continue;
                    Match3Piece left = level.getGameGrid(x, y), right = level.getGameGrid(x + 1, y);
                    MoveCursor(g, level, x, y);
                    g.Press(Keys.A, Keys.Right, Keys.A);
                    Settle(g, level);
                    // Both pieces must be back in their own cells, with the score unchanged.
                    Assert.Same(left, level.getGameGrid(x, y));
                    Assert.Same(right, level.getGameGrid(x + 1, y));
                    Assert.Equal(score, level.currentScore);
                    // One such swap is enough; reaching the end of both loops means none was
                    // found.
                    return;
                }
            Assert.Fail("no swap without a run on the board");
        });
    }

    [Fact]
    public void FinishingANormalLevelUnlocksAndSavesTheNextAndStartsIt()
    {
        fixture.Run(g =>
        {
            // Locking level 2 first shows that the unlock comes from finishing level 1.
            g.gameLevels[1].unlocked = false;
            Match3 m3 = g.Play(0, false);
            Level level = g.Level(m3);
            // Setting the score to the target by reflection finishes the level without play.
            typeof(Level).GetProperty("currentScore").SetValue(level, level.targetScore);
            g.StepUntil(() => g.TopDialog is LevelCompleteDialog);
            Assert.False(((Cursor)TestGame.Get(level, "cursor")).visible);
            Assert.True(g.gameLevels[1].unlocked);
            // Waits for a new Level object and for screenSate to be back at playing.
            g.StepUntil(() => g.Level(m3) != level && TestGame.Get(m3, "screenSate").ToString() == "playing");
            Assert.Equal(2, g.Level(m3).levelNumber);
            // Carriage returns are stripped so the check holds for either line ending.
            Assert.Contains("<levelNumber>2</levelNumber>\n    <completed>true</completed>", SavedLevels().Replace("\r", ""));

            // After the last level, the game-complete dialog and A back to the title.
            level = g.Level(g.Play(17, false));
            // Index 17 is the last of the 18 levels, so reaching its target brings up the
            // game-complete dialog.
            typeof(Level).GetProperty("currentScore").SetValue(level, level.targetScore);
            g.StepUntil(() => g.TopDialog is GameCompleteDialog);
            g.Press(Keys.A);
            Assert.IsType<TitleScreen>(g.Screen);
        });
    }

    [Fact]
    public void InfiniteModeGoesOnPastTheTarget()
    {
        fixture.Run(g =>
        {
            Match3 m3 = g.Play(0, true);
            Level level = g.Level(m3);
            // One point past the target, yet after 200 frames, the same Level object is still
            // playing.
            typeof(Level).GetProperty("currentScore").SetValue(level, level.targetScore + 1);
            g.Step(200);
            Assert.Equal("playing", TestGame.Get(m3, "screenSate").ToString());
            Assert.Same(level, g.Level(m3));
        });
    }

    [Fact]
    public void TrialNagsAfterTheSixthLevelAndOnExit_ABoughtGameExitsAtOnceAndPausesWithoutPurchase()
    {
        fixture.Run(g =>
        {
            // Index 5 is the sixth level; finishing it in the trial brings up the nag, then A
            // shows the purchase notice and the next A goes to the title.
            Level level = g.Level(g.Play(5, false));
            typeof(Level).GetProperty("currentScore").SetValue(level, level.targetScore);
            g.StepUntil(() => g.TopDialog is NagDialog);
            g.Press(Keys.A);
            Assert.Equal("You need to purchase the game to continue onto the remaining levels", g.TopText);
            g.Press(Keys.A);
            Assert.IsType<TitleScreen>(g.Screen);

            g.Title();
            // Three Downs reach Exit; in the trial, the nag comes up and the game only asks to
            // exit once A is pressed on it.
            g.Press(Keys.Down, Keys.Down, Keys.Down, Keys.A, Keys.A);
            Assert.IsType<NagDialog>(g.TopDialog);
            Assert.False(g.ExitRequested);
            g.Press(Keys.A);
            Assert.True(g.ExitRequested);
            // The flag is cleared so the game keeps running for the rest of the test.
            g.ExitRequested = false;

            // Once bought, Exit needs no nag and the pause menu hides purchase; restoring in
            // finally keeps other tests in trial.
            Guide.MarkBoughtForTest(true);
            try
            {
                g.Title();
                g.Press(Keys.Down, Keys.Down, Keys.Down, Keys.A, Keys.A);
                Assert.True(g.ExitRequested);
                g.ExitRequested = false;

                g.Play(0, false);
                g.Press(Keys.Space);
                Menu pause = (Menu)TestGame.Get(g.TopDialog, "tMenu");
                Assert.False(pause.getItem("purchase").visible);
            }
            finally
            {
                Guide.MarkBoughtForTest(false);
                g.ExitRequested = false;
            }
        });
    }

    [Fact]
    public void PauseExitAsksAndNoStaysYesGoesToTheTitle()
    {
        fixture.Run(g =>
        {
            g.Play(0, false);
            g.Press(Keys.Space);
            Assert.IsType<PauseDialog>(g.TopDialog);
            Assert.True(((Menu)TestGame.Get(g.TopDialog, "tMenu")).getItem("purchase").visible);
            // Four Downs reach the pause menu's exit; Down, A answers No and returns to pause,
            // while the later A, A answers Yes.
            g.Press(Keys.Down, Keys.Down, Keys.Down, Keys.Down, Keys.A);
            Assert.Equal("Would you like to return to the main menu?", g.TopText);
            g.Press(Keys.Down, Keys.A);
            Assert.IsType<PauseDialog>(g.TopDialog);
            Assert.IsType<Match3>(g.Screen);
            g.Press(Keys.Down, Keys.Down, Keys.Down, Keys.Down, Keys.A, Keys.A);
            Assert.IsType<TitleScreen>(g.Screen);
        });
    }

    [Fact]
    public void OptionsSlidersSetTheVolumesHelpOpensAndExitSavesThem()
    {
        fixture.Run(g =>
        {
            g.Title();
            // Down twice and A opens Options; from 70, Right on the first slider gives sound 80
            // and Left on the second gives music 60.
            g.Press(Keys.Down, Keys.Down, Keys.A);
            Assert.IsType<OptionsDialog>(g.TopDialog);
            g.Press(Keys.Right, Keys.Down, Keys.Left);
            Assert.Equal(80, g.audioComponent.soundVolume);
            Assert.Equal(60, g.audioComponent.musicVolume);
            g.Press(Keys.Down, Keys.A);
            Assert.IsType<HelpDialog>(g.TopDialog);
            g.Press(Keys.A);
            Assert.IsType<OptionsDialog>(g.TopDialog);
            g.Press(Keys.Down, Keys.A);
            Assert.IsType<MainDialog>(g.TopDialog);
            // Closing Options must have written both volumes to userData.xml.
            string saved = File.ReadAllText(Path.Combine(GameFixture.SaveContainer, "userData.xml"));
            Assert.Contains("<volume>60</volume>", saved);
            Assert.Contains("<sound>80</sound>", saved);
            // Both volumes go back to 70 so later tests start with the same values.
            g.audioComponent.soundVolume = 70;
            g.audioComponent.musicVolume = 70;
        });
    }

    [Fact]
    public void AnUnpluggedPadAsksForItsControllerUntilStart()
    {
        fixture.Run(g =>
        {
            g.Title();
            // Bound as a pad player, as StartScreen does for a pad's Start; no pad is there.
            g.gameInput.setLogicalPlayer(LogicalGamerIndex.One, PlayerIndex.One, false);
            g.Step(2);
            Assert.IsType<UnpluggedDialog>(g.TopDialog);
            // The dialog names controller 1, the physical pad bound to player One.
            Assert.Equal(1, TestGame.Get(g.TopDialog, "controllerNo"));
            // Rebinding as a keyboard user lets Space dismiss the dialog.
            g.gameInput.setLogicalPlayer(LogicalGamerIndex.One, PlayerIndex.One, true);
            g.Press(Keys.Space);
            Assert.IsType<MainDialog>(g.TopDialog);
        });
    }

    [Fact]
    public void SigningOutStopsSaving()
    {
        fixture.Run(g =>
        {
            g.Title();
            Assert.NotNull(g.playerSave);
            // A sign-out followed by a sign-in drops the save object and the chosen device and
            // shows a notice.
            Gamer.SignedInGamers.SignOutForTest(PlayerIndex.One);
            Gamer.SignedInGamers.SignInForTest(PlayerIndex.One);
            Assert.Equal("Progress will no longer be saved!", g.TopText);
            Assert.Null(g.playerSave);
            Assert.Equal(Game1.storageDeviceState.selectedNothing, g.storageState);
            g.Press(Keys.A);
            // Resetting to nothing lets later tests be asked about storage again.
            g.storageState = Game1.storageDeviceState.nothing;
        });
    }

    [Fact]
    public void MusicCrossesOverToTheLevelAndCuesAreSpaced()
    {
        fixture.Run(g =>
        {
            g.Title();
            g.Step(200);
            // Starting a level switches the song to sea, and after 100 frames the volume is 35% of
            // musicVolume, compared to two decimal places.
            g.Play(0, false);
            Assert.Equal("sea", TestGame.Get(g.audioComponent, "currentSong"));
            g.Step(100);
            Assert.Equal(g.audioComponent.musicVolume / 100f * 0.35f, MediaPlayer.Volume, 2);

            // cCount counts cues played: a second blockPop at once is dropped, while one seven
            // frames later plays.
            int played = (int)TestGame.Get(g.audioComponent, "cCount");
            g.audioComponent.playSound("blockPop", 100);
            g.audioComponent.playSound("blockPop", 100);
            Assert.Equal(played + 1, TestGame.Get(g.audioComponent, "cCount"));
            g.Step(7);
            g.audioComponent.playSound("blockPop", 100);
            Assert.Equal(played + 2, TestGame.Get(g.audioComponent, "cCount"));
        });
    }
}
