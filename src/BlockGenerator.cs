/*
 * Produces random match-three pieces from weighted block sets held under named groups.
 * updateAvailableBlocks replaces or removes a group and rebuilds one flat list in which each block
 * appears as many times as its weight, so picking a uniform index gives a weighted pick.
 * generateRandom returns one piece. generateRandom3x3 builds a 3x3 grid: it optionally seeds a
 * pattern of one matchable block, fills the other cells while avoiding equal orthogonal
 * neighbours, then flips and rotates the grid at random. All randomness comes from one seeded
 * Random, so the same seed and call order repeat the same results.
 */
using Aldanex.Gamestate;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

public class BlockGenerator {
    Random rndElement;
    List<BlockInfo> availableBlocks;
    Dictionary<string, List<BlockInfo>> allBlocks;
    public BlockGenerator(int randSeed) {
        rndElement = new Random(randSeed);
        allBlocks = new Dictionary<string, List<BlockInfo>>();
        availableBlocks = new List<BlockInfo>();
    }
    /// <summary>
    /// A block of weight 3 is added three times; a weight of 0 or less adds it not at all.
    /// </summary>
    private void buildAvailList() {
        availableBlocks.Clear();
        foreach(List<BlockInfo> group in allBlocks.Values) {
            foreach (BlockInfo i in group) {
                for(int x=0;x<i.weight;x++) {
                    availableBlocks.Add(i);
                }
            }
        }
    }
    public void updateAvailableBlocks(string group, BlockList nBlocks) {
        if (!allBlocks.ContainsKey(group)) {
            allBlocks[group] = new List<BlockInfo>();
        }
        // Passing null removes the whole group; anything else replaces its block list.
        if (nBlocks == null) {
            allBlocks.Remove(group);
        } else {
            allBlocks[group] = nBlocks.blocks;
        }
        buildAvailList();
    }
    public Match3Piece generateRandom() {
        // Returns null when no blocks are loaded.
        if (availableBlocks.Count == 0) {
            return null;
        }
        int rnd = rndElement.Next(0, availableBlocks.Count);
        // Each piece gets its own clone of the chosen BlockInfo.
        return new Match3Piece(availableBlocks.ElementAt(rnd).Clone());
    }
    /// <summary>
    /// Returns false if any in-bounds orthogonal neighbour already holds data equal (by ==) to
    /// cBlock. Empty cells and cells outside the 3x3 grid are ignored.
    /// </summary>
    protected bool checkSiblings3x3(BlockInfo cBlock, int x, int y, Match3Piece[,] block) {
        if (x - 1 >= 0 && block[x - 1, y] != null && block[x - 1, y].data == cBlock) {
            return false;
        }
        if (x + 1 < 3 && block[x + 1, y] != null && block[x + 1, y].data == cBlock) {
            return false;
        }
        if (y - 1 >= 0 && block[x, y - 1] != null && block[x, y - 1].data == cBlock) {
            return false;
        }
        if (y + 1 < 3 && block[x, y + 1] != null && block[x, y + 1].data == cBlock) {
            return false;
        }
        return true;
    }
    /// <summary>
    /// m90 is the number of quarter turns; 0 leaves the grid unchanged. temp is written in full on
    /// each pass before being copied back.
    /// </summary>
    public void rotate3x3(int m90, Match3Piece[,] newBlock) {
        Match3Piece[,] temp = new Match3Piece[3,3];
        for(int j=0;j<m90;j++) {
            for (int x = 0; x < 3; x++) {
                for (int y = 0; y < 3; y++) {
                    // Each pass turns the grid a quarter: cell [x,y] goes to [2-y,x]; m90 sets how
                    // many passes run.
                    temp[2 - y, x] = newBlock[x, y];
                }
            }
            for (int x = 0; x < 3; x++) {
                for (int y = 0; y < 3; y++) {
                    newBlock[x, y] = temp[x, y];
                }
            }
        }
    }
    /// <summary>
    /// Horizontal flips swap columns 0 and 2; otherwise rows 0 and 2 are swapped. Going through
    /// temp keeps cells from being overwritten mid-copy.
    /// </summary>
    public void flip3x3(bool horiz, Match3Piece[,] newBlock) {
        Match3Piece[,] temp = new Match3Piece[3,3];
        if (horiz) {
            for (int x = 0; x < 3; x++) {
                for (int y = 0; y < 3; y++) {
                    temp[x,y] = newBlock[2-x,y];
                }
            }
        } else {
            for (int x = 0; x < 3; x++) {
                for (int y = 0; y < 3; y++) {
                    temp[x,y] = newBlock[x,2-y];
                }
            }
        }
        for (int x = 0; x < 3; x++) {
            for (int y = 0; y < 3; y++) {
                newBlock[x, y] = temp[x, y];
            }
        }
    }
    public void randomize3x3(Match3Piece[,] newBlock) {
        if (rndElement.Next(0, 2) == 1) flip3x3(true,newBlock);
        if (rndElement.Next(0, 2) == 1) flip3x3(false,newBlock);
        // Rotates by 0, 1 or 2 quarter turns.
        rotate3x3(rndElement.Next(0,3), newBlock);
    }
    public Match3Piece[,] generateRandom3x3() {
        //first make a random piece.
        BlockInfo n;
        // Draws again until a matchable block comes up; the draw is weighted like every other
        // pick.
        do {
            n = availableBlocks.ElementAt(rndElement.Next(0, availableBlocks.Count));
        } while (!n.matchable);
        // type is 0, 1 or 2. Type 0 seeds nothing, so the grid is filled entirely at random.
        return generateRandom3x3(rndElement.Next(0,3), n);
    }

    public Match3Piece[,] generateRandom3x3(int type, BlockInfo nBlock) {
        Match3Piece[,] newBlock = new Match3Piece[3, 3];
        if (nBlock != null) {
            // Type 1 puts the block at (0,0), (1,1) and (2,0); moving the middle one to (1,0)
            // would line up three in row 0.
            if (type == 1) {
                newBlock[0, 0] = new Match3Piece(nBlock.Clone());
                newBlock[1, 1] = new Match3Piece(nBlock.Clone());
                newBlock[2, 0] = new Match3Piece(nBlock.Clone());
            } else if (type == 2) {
                // Type 2 uses (0,0), (1,1) and (2,1); moving (0,0) to (0,1) would line up three in
                // row 1.
                newBlock[0, 0] = new Match3Piece(nBlock.Clone());
                newBlock[1, 1] = new Match3Piece(nBlock.Clone());
                newBlock[2, 1] = new Match3Piece(nBlock.Clone());
            }
        }
        //fill the blank areas in with random tiles (that aren't the same as their neighbours)
        for (int x = 0; x < 3; x++) {
            for (int y = 0; y < 3; y++) {
                if (newBlock[x, y] == null) {
                    BlockInfo n = availableBlocks.ElementAt(rndElement.Next(0, availableBlocks.Count));
                    while (!checkSiblings3x3(n, x, y, newBlock)) {
                        n = availableBlocks.ElementAt(rndElement.Next(0, availableBlocks.Count));
                    }
                    newBlock[x, y] = new Match3Piece(n.Clone());
                }
            }
        }
        randomize3x3(newBlock);
        return newBlock;
    }
    /// <summary>
    /// Returns a clone of the first block with this name, searched in the weighted list. An unknown
    /// name throws.
    /// </summary>
    public Match3Piece createNew(string name) {
        foreach (BlockInfo n in availableBlocks) {
            if (n.name == name) {
                return new Match3Piece(n.Clone());
            }
        }
        throw new InvalidOperationException("Block does not exist in list");
    }
}
