using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Xunit;

/// <summary>
/// Level's rules on a board laid out by hand: runs, scores, moves, the mask, frozen cells, the
/// bomb and the refresh when no move is left.
/// </summary>
[Collection("game")]
public class LevelRuleTests
{
    readonly GameFixture fixture;

    public LevelRuleTests(GameFixture fixture)
    {
        this.fixture = fixture;
    }

    static readonly GameTime frame = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(16));

    /// <summary>Level 5's mask, x.xml: its top corners are in, the middle of rows 0, 1, 6, 7 out.</summary>
    static Level NewLevel(TestGame g)
    {
        Level level = new Level(g, new LevelInfo { levelNumber = 5, randSeed = 2, maskFile = @"Match3\Levels\x.xml", targetScore = 13000, startX = 6, startY = 3 });
        level.loadContent(g.Content);
        level.init();
        return level;
    }

    /// <summary>
    /// Lays four kinds out so that no run and no move exists, then the fifth kind where asked.
    /// </summary>
    static List<Match3Piece> Lay(Level level, params Point[] fifth)
    {
        List<BlockInfo> kinds = ((BlockList)TestGame.Get(level, "allBlocks")).blocks;
        List<Match3Piece> pieces = (List<Match3Piece>)TestGame.Get(level, "gamePieces");
        pieces.Clear();
        for (int x = 0; x < level.LEVEL_WIDTH; x++)
            for (int y = 0; y < level.LEVEL_HEIGHT; y++)
            {
                Match3Piece p = new Match3Piece(kinds[fifth.Contains(new Point(x, y)) ? 4 : (x + 2 * y) % 4]);
                p.gridX = x;
                p.gridY = y;
                pieces.Add(p);
                level.setGameGrid(x, y, p);
            }
        return pieces;
    }

    static List<Point> Moves(Level level)
    {
        TestGame.Call(level, "getValidMoves");
        return ((System.Collections.IEnumerable)TestGame.Get(level, "possibleMoves")).Cast<object>()
            .Select(m => new Point((int)TestGame.Get(m, "x"), (int)TestGame.Get(m, "y"))).ToList();
    }

    [Fact]
    public void RunsOfThreeOrMoreScoreAndTheMaskBreaksARun()
    {
        fixture.Run(g =>
        {
            Level level = NewLevel(g);
            Lay(level);
            TestGame.Call(level, "checkGridForMatches");
            Assert.Empty((List<List<Match3Piece>>)TestGame.Get(level, "currentRuns"));
            Assert.Empty(Moves(level));

            // A run of four in row 4, a run of three in column 10, and three in row 0 across the
            // masked cell (3, 0).
            Lay(level, new Point(0, 4), new Point(1, 4), new Point(2, 4), new Point(3, 4),
                new Point(10, 1), new Point(10, 2), new Point(10, 3), new Point(1, 0), new Point(2, 0), new Point(3, 0));
            TestGame.Call(level, "checkGridForMatches");
            level.processScores();
            // 100, 20 for each piece past the third, 50 for the second run.
            Assert.Equal(170, level.getGameGrid(0, 4).dieScore);
            Assert.Equal(150, level.getGameGrid(10, 2).dieScore);
            Assert.True(level.getGameGrid(3, 4).dying);
            Assert.False(level.getGameGrid(1, 0).dying);
            Assert.Equal(0, level.getGameGrid(4, 4).dieScore);
        });
    }

    [Fact]
    public void MovesAreFoundAndFrozenCellsTakeNoPart()
    {
        fixture.Run(g =>
        {
            Level level = NewLevel(g);
            Lay(level, new Point(0, 5), new Point(1, 5), new Point(2, 6));
            Assert.Equal(new[] { new Point(2, 5) }, Moves(level));

            blockInfo[,] cells = (blockInfo[,])TestGame.Get(level, "levelData");
            cells[2, 6].frozen = true;
            Assert.Null(level.getSelectableGameGrid(2, 6));
            Assert.Empty(Moves(level));
            level.unFreeze(2, 6);
            Assert.NotNull(level.getSelectableGameGrid(2, 6));
            // A piece dying on a frozen cell thaws it.
            cells[4, 4].frozen = true;
            Match3Piece dying = level.getGameGrid(4, 4);
            dying.kill();
            dying.update(60, level);
            Assert.False(level.isFrozen(4, 4));

            // Off the board: masked, never frozen, never passable, never held.
            Assert.True(level.isMasked(-1, 0) && level.isMasked(13, 0) && level.isMasked(0, 8));
            Assert.True(level.isMasked(3, 0));
            Assert.False(level.isFrozen(-1, 0));
            Assert.False(level.passable(0, 8));
            Assert.Null(level.getGameGrid(13, 0));
            Match3Piece first = level.getGameGrid(0, 0), second = level.getGameGrid(1, 0);
            Assert.True(level.setCollisionGrid(5, 5, first));
            Assert.False(level.setCollisionGrid(5, 5, second));
            Assert.False(level.passable(5, 5));

            // A swap ends in its new cell at short frame times too.
            Match3Piece mover = level.getGameGrid(6, 4);
            mover.moveTo(7, 4, false);
            for (int i = 0; i < 100; i++)
                mover.update(3, level);
            Assert.Equal(7, mover.gridX);
        });
    }

    [Fact]
    public void TheBombClearsItsThreeByThreeWhenSelected()
    {
        fixture.Run(g =>
        {
            Level level = NewLevel(g);
            List<Match3Piece> pieces = Lay(level);
            Match3Piece bomb = new Match3Piece(new BombBlockInfo("Match3/Tiles/overlay/dynamite", "first", 2)) { gridX = 5, gridY = 4 };
            pieces.Remove(level.getGameGrid(5, 4));
            pieces.Add(bomb);
            Assert.False(bomb.select(level));
            Assert.Equal(13 * 8 - 9, pieces.Count);
            Assert.DoesNotContain(pieces, p => Math.Abs(p.gridX - 5) <= 1 && Math.Abs(p.gridY - 4) <= 1);
        });
    }

    [Fact]
    public void WithNoMoveLeftTheBoardIsRefreshed()
    {
        fixture.Run(g =>
        {
            Level level = NewLevel(g);
            List<Match3Piece> laid = new List<Match3Piece>(Lay(level));
            typeof(Level).GetField("forceCheck", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(level, true);
            level.update(frame);
            Assert.Equal(1000, TestGame.Get(level, "levelCountdown"));
            for (int i = 0; i < 70; i++)
                level.update(frame);
            Assert.Equal(-1, TestGame.Get(level, "levelCountdown"));
            Assert.DoesNotContain(laid, p => ((List<Match3Piece>)TestGame.Get(level, "gamePieces")).Contains(p));
        });
    }
}
