/*
 * Builds game types directly, with no running game or graphics device. The tests cover block
 * equality, weighted random blocks and 3x3 turns, level lookup and unlock flags, the one-way merge
 * of saved progress, gauge clamping, pulse modifiers and a pad-button mask check. Each test makes
 * its own objects, so the class shares no state and needs no fixture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Aldanex.GUI.Modifiers;
using Aldanex.Input;
using Match3Game.GUI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

/// <summary>
/// Rules of the parts that need no graphics device.
/// </summary>
public class RuleTests
{
    static GameTime Frame(int ms)
    {
        // Only the elapsed time is set, with the total at zero.
        return new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(ms));
    }

    [Fact]
    public void BlockInfoEqualityNeedsTheSameKindAndBothMatchable()
    {
        BlockInfo a = new BlockInfo("t", "a", 1), b = new BlockInfo("t", "a", 1);
        Assert.True(a == a.Clone());
        // Two blocks built from the same arguments are not ==, while a clone is.
        Assert.False(a == b);
        Assert.False(a == null);
        BombBlockInfo bomb = new BombBlockInfo("t", "bomb", 1);
        // A bomb is neither == to its clone nor equal by !=, so for non-matchable blocks the two
        // operators are not opposites.
        Assert.False(bomb == bomb.Clone());
        Assert.True(bomb != bomb.Clone());
        // One non-matchable block is both == and != itself.
        BlockInfo same = bomb;
        Assert.True(bomb == same && bomb != same);
    }

    [Fact]
    public void BlockGeneratorDrawsByWeightAndFindsOnlyWeightedBlocksByName()
    {
        BlockList list = new BlockList();
        // Weight 0 keeps the first block out of random draws and makes createNew by its name
        // throw.
        list.blocks[0].weight = 0;
        BlockGenerator gen = new BlockGenerator(3);
        gen.updateAvailableBlocks("normal", list);
        for (int i = 0; i < 200; i++)
            Assert.NotEqual("first", gen.generateRandom().data.name);
        Assert.Equal("second", gen.createNew("second").data.name);
        Assert.Throws<InvalidOperationException>(() => gen.createNew("first"));

        // With a null list there is nothing to draw, so generateRandom returns null.
        gen.updateAvailableBlocks("normal", null);
        Assert.Null(gen.generateRandom());

        // A 3x3 block comes out in all eight of its turns and mirror images.
        HashSet<string> seen = new HashSet<string>();
        // Names are read in array order, one string per layout; 200 tries must show exactly the
        // eight symmetries of a square.
        for (int i = 0; i < 200; i++)
        {
            Match3Piece[,] block = new Match3Piece[3, 3];
            for (int c = 0; c < 9; c++)
                block[c % 3, c / 3] = new Match3Piece(new BlockInfo("t", c.ToString(), 1));
            gen.randomize3x3(block);
            seen.Add(string.Concat(block.Cast<Match3Piece>().Select(p => p.data.name)));
        }
        Assert.Equal(8, seen.Count);
    }

    [Fact]
    public void LevelsAreFoundByLevelNumber()
    {
        levelsInfo levels = new levelsInfo();
        // The indexer is zero-based and gives levelNumber index + 1, returning null past the end;
        // only the first level starts unlocked.
        Assert.Equal(18, levels.levelCount);
        Assert.Equal(1, levels[0].levelNumber);
        Assert.Equal(10, levels[9].levelNumber);
        Assert.Null(levels[18]);
        levels.currentLevelIndex = 5;
        Assert.Equal(6, levels.currentLevel.levelNumber);
        Assert.True(levels[0].unlocked);
        Assert.False(levels[1].unlocked);
    }

    [Fact]
    public void SavedProgressMergesOneWay()
    {
        levelsInfo levels = new levelsInfo();
        saveInfoCombiner combiner = new saveInfoCombiner();
        levels[2].unlocked = true;
        // Unlocks flow from levels into the combiner and then into fresh without clearing: fresh
        // keeps level 5, gains level 3, and level 4 stays locked.
        combiner.pullFromLevelsInfo(levels);

        levelsInfo fresh = new levelsInfo();
        fresh[4].unlocked = true;
        combiner.pushToLevelsInfo(fresh);
        Assert.True(fresh[2].unlocked);
        Assert.True(fresh[4].unlocked);
        Assert.False(fresh[3].unlocked);

        levelSaveInfo done = new levelSaveInfo { levelNumber = 1, completed = true };
        // Merging a not-completed record keeps completed true, and isSame with null returns false.
        done.mergeWith(new levelSaveInfo { levelNumber = 1, completed = false });
        Assert.True(done.completed);
        Assert.False(done.isSame(null));
    }

    [Fact]
    public void FuelGaugeClampsProgressAndRefusesAMaximumBelowOne()
    {
        FuelGauge gauge = new FuelGauge();
        gauge.maxVal = 100;
        // Progress is clamped into 0 to maxVal on set, and a maximum of 0 throws.
        gauge.progress = 150;
        Assert.Equal(100, gauge.progress);
        gauge.progress = -5;
        Assert.Equal(0, gauge.progress);
        Assert.Throws<InvalidOperationException>(() => gauge.maxVal = 0);
    }

    [Fact]
    public void PulseModifiersTurnBackPastHalfTheVariation()
    {
        foreach (IGUIModifier pulse in new IGUIModifier[] { new PulseModifier(1, 0.2f), new RectPulseModifier(1, 0.2f) })
        {
            // 0.2 per second, so 600 ms passes +0.1 and turns back.
            for (int i = 0; i < 6; i++)
                pulse.update(Frame(100));
            float peak = pulse.scaleFloat(1);
            pulse.update(Frame(100));
            // The seventh step must scale higher than the sixth; scaleRect leaves the rectangle as
            // it was, and reset returns the scale to 1.
            Assert.True(pulse.scaleFloat(1) > peak);
            Assert.Equal(new Rectangle(10, 10, 20, 20), pulse.scaleRect(new Rectangle(10, 10, 20, 20)));
            pulse.reset();
            Assert.Equal(1f, pulse.scaleFloat(1));
        }
    }

    [Fact]
    public void AnyButtonsPressedTestsEachFlagOfTheMask()
    {
        // With A and B held, any shared flag counts; no shared flag or an empty mask gives false.
        GamePadState state = new GamePadState(new GamePadThumbSticks(), new GamePadTriggers(), new GamePadButtons(Buttons.A | Buttons.B), new GamePadDPad());
        Assert.True(state.AreAnyButtonsPressed(Buttons.X | Buttons.B));
        Assert.False(state.AreAnyButtonsPressed(Buttons.X | Buttons.Y));
        Assert.False(state.AreAnyButtonsPressed(0));
    }
}
