/*
 * Runs one match-three board of 13 by 8 cells: it fills the board from a block generator, takes
 * pad input to move a cursor and swap two neighbouring pieces, finds runs of three or more, scores
 * them and refills columns from a row of reserve pieces. The intended call order is construction,
 * then loadContent (which reads the cell mask), then init, then update and draw once per frame.
 * Each update rebuilds the collision and game grids from the piece list, resolves finished swaps,
 * removes dead pieces and, once pieces stop moving, checks for matches and lists the moves still
 * possible. When no move is left, a one-second countdown rebuilds the whole board. Per-cell state
 * (masked, frozen) lives in levelData, while pieces carry their own grid position and flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.IO;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;
using Aldanex;
using ProjectMercury;
using ProjectMercury.Renderers;
using Aldanex.Particles;
using Aldanex.GUI;
using Aldanex.Input;
using Aldanex.Gamestate;

public class Level
{
    // Dimensions of the game board
    public int LEVEL_WIDTH {get; protected set;}
    public int LEVEL_HEIGHT{get; protected set;}

    // Offsets for displaying blocks.
    public int LevelOffsetX{get; set;}
    public int LevelOffsetY {get; set;}
    public int LevelPiecesOffsetY {get; set;}

    // Icons 4 power Ups
    private PowerUpList powerUps;

    private BlockList allBlocks;

    private BlockGenerator blockGen;

    /// <summary>
    /// Rebuilt empty at the start of each update's piece pass; pieces claim cells through
    /// setCollisionGrid, and the first claim on a cell wins.
    /// </summary>
    private Match3Piece[,] collisionGrid;
    /// <summary>
    /// Replaced with an empty array each frame just before the pieces update, so any cell read
    /// later in the frame holds only what was written during that frame's piece updates.
    /// </summary>
    private Match3Piece[,] gameGrid;
    /// <summary>
    /// Per-cell mask and frozen flags, filled with defaults in the constructor and replaced by
    /// loadLevelData.
    /// </summary>
    private blockInfo[,] levelData;
    /// <summary>
    /// One waiting piece per column, parked at gridY -1 above the board until it moves down and
    /// joins gamePieces.
    /// </summary>
    private Match3Piece[] reserves;
    private List<Match3Piece> gamePieces;

    // For the automated hint system
    class gameMove
    {
        public direction dir;
        public int x;
        public int y;
        
        public gameMove(int _x, int _y,direction _dir)
        {
            x = _x;
            y = _y;
            dir = _dir;
        }
    }
    private List<gameMove> possibleMoves;

    private hint theHint;

    public bool isBusy {get; protected set;}
    public int levelNumber {
        get {return levelInfo.levelNumber;}
    }
    public int targetScore {
        get {return levelInfo.targetScore;}
    }
    private int hintTimer;
    private int baseHintTime;
    /// <summary>
    /// Runs found by the last match check; a run can appear several times, once for each of its
    /// pieces that was checked.
    /// </summary>
    private List<List<Match3Piece>> currentRuns;
    public int currentScore{get; protected set;}

    private decalManager decals;
    private SpriteFont decalFont;
    public bool levelComplete;
    /// <summary>
    /// Forces a full match check and move scan on the next update even if no piece asked for one;
    /// set on init and after a board refresh.
    /// </summary>
    private bool forceCheck;
    /// <summary>
    /// Milliseconds left before the board is rebuilt; -1 means no refresh is pending.
    /// </summary>
    private int levelCountdown;

    private Cursor cursor;
    private int cursorX {
        get { return cursor.posX; }
        set { cursor.posX = value; }
    }
    private int cursorY
    {
        get { return cursor.posY; }
        set { cursor.posY = value; }
    }
    public bool drawCursor
    {
        get { return cursor.visible; }
        set { cursor.visible = value; }
    }
    
    private Match3Piece selected;

    // Resources
    private Texture2D underlay;
    private Texture2D underlayHigh;
    private Texture2D forceField;

    /// <summary>
    /// Counts settled frames before A is accepted again; see the input block in update.
    /// </summary>
    private int hackInputCountdown;
    IInputManagerService input;

    public LevelInfo levelInfo{get; protected set;}
    private MintGame mainGame;

    // Stencil states for draw: the first pass writes 1 under each board tile with colour writes
    // off, the second draws only where the stencil equals 1.
    static readonly BlendState noColorWrite = new BlendState { ColorWriteChannels = ColorWriteChannels.None };
    static readonly DepthStencilState stencilWrite = new DepthStencilState { DepthBufferEnable = false, StencilEnable = true, StencilFunction = CompareFunction.Always, StencilPass = StencilOperation.Replace, ReferenceStencil = 1 };
    static readonly DepthStencilState stencilTest = new DepthStencilState { DepthBufferEnable = false, StencilEnable = true, StencilFunction = CompareFunction.Equal, ReferenceStencil = 1 };

    /// <summary>
    /// The grid sizes are fixed here, and every array below is sized from them, so they must be set
    /// first.
    /// </summary>
    public Level(MintGame game, LevelInfo info)
    {
        this.mainGame = game;
        this.levelInfo = info;
        LEVEL_WIDTH = 13;
        LEVEL_HEIGHT = 8;

        collisionGrid = new Match3Piece[LEVEL_WIDTH,LEVEL_HEIGHT];
        gameGrid = new Match3Piece[LEVEL_WIDTH,LEVEL_HEIGHT];
        levelData = new blockInfo[LEVEL_WIDTH, LEVEL_HEIGHT];
        for (int x = 0; x < LEVEL_WIDTH; x++)
        {
            for (int y = 0; y < LEVEL_HEIGHT; y++)
            {
                levelData[x, y] = new blockInfo();
            }
        }
        reserves = new Match3Piece[LEVEL_WIDTH];
        gamePieces = new List<Match3Piece>();
        // Seeded from the level info, so the pieces produced depend on randSeed.
        blockGen = new BlockGenerator(levelInfo.randSeed);
        powerUps = new PowerUpList();
        allBlocks = new BlockList();

        blockGen.updateAvailableBlocks("normal",allBlocks);
        blockGen.updateAvailableBlocks("powers",powerUps);

        LevelOffsetX = 100;
        LevelOffsetY = 80;
        cursor = new Cursor(this);

        // The first sheen sweep starts after 10000 ms.
        this.nextSheenMove = 10000;
        decals = new decalManager();

        currentScore = 0;
        levelComplete = false;
        possibleMoves = new List<gameMove>();

        levelCountdown = -1;
        theHint = new hint();
        // The hint appears after 10 seconds without a scoring match.
        this.baseHintTime = 10000;
        this.hintTimer = baseHintTime;
    }
    
    public void clear(){
        for (int x = 0; x < LEVEL_WIDTH; x++)
        {
            for (int y = 0; y < LEVEL_HEIGHT; y++)
            {
                collisionGrid[x, y] = null;
                gameGrid[x, y] = null;
            }
            reserves[x] = null;
        }
        gamePieces.Clear();
        decals.Clear();
        allBlocks.clear();
        currentRuns.Clear();

        gamePieces = null;
        decals = null;
        allBlocks = null;
        currentRuns = null;
        selected = null;
    }

    /// <summary>
    /// Kills every unmasked piece, deals a fresh board and forces a check so the new board is
    /// scanned for matches and moves on the next update.
    /// </summary>
    private void refreshBoard(){
        levelCountdown = -1;
        killAll();
        buildBoard();
        forceCheck = true;
    }

    /// <summary>
    /// Only plays the particle effect; the pieces stay in gamePieces.
    /// </summary>
    public void preKillBlocks()
    {
        foreach (Match3Piece p in gamePieces)
        {
            if (!isMasked(p.gridX, p.gridY))
            {
                p.ejectParticles(this);           
            }
        }
    }

    /// <summary>
    /// Scans the 3x3 square centred on the given cell; cells off the board match no piece. Pieces
    /// are collected first and removed after the loop, because removing from gamePieces while
    /// enumerating it would throw.
    /// </summary>
    public void killBlock(int gridX, int gridY)
    {
        // A power up has been triggered
        List<Match3Piece> removeList = new List<Match3Piece>();
        for (int x = gridX - 1; x < gridX + 2; x++)
        {
            for (int y = gridY - 1; y < gridY + 2; y++)
            {
                foreach (Match3Piece p in gamePieces)
                {
                    // Everything in the 3x3 grid around the power up is beamed
                    if (!isMasked(p.gridX, p.gridY))
                    {
                        if (p.gridX == x && p.gridY == y)
                        {
                            p.die(this);
                            removeList.Add(p);
                        }
                    }
                }
            }
        }
        foreach (Match3Piece p in removeList)
        {
            gamePieces.Remove(p);
        }
    }

    /// <summary>
    /// Kills every unmasked piece on the given row, removing them after the scan for the same
    /// enumeration reason as killBlock.
    /// </summary>
    public void killRow(int row)
    {
        List<Match3Piece> removeList = new List<Match3Piece>();
        foreach (Match3Piece p in gamePieces)
        {
            if (!isMasked(p.gridX, p.gridY))
            {
                if (p.gridY == row)
                {
                    removeList.Add(p);
                    p.die(this);
                }
            }
        }
        foreach (Match3Piece p in removeList)
        {
            gamePieces.Remove(p);
        }
    }

    // The level got to big for the board, give the player another chance.
    public void killAll()
    {
        // Masked pieces are not sent through die, but the Clear below drops them from the list as
        // well.
        foreach (Match3Piece p in gamePieces)
        {
            if (!isMasked(p.gridX, p.gridY))
            {
                p.die(this);
            }
        }
        gamePieces.Clear();
    }

    // Fill the board
    private void buildBoard()
    {
        // Deals the board in 3x3 chunks at columns 0, 3, 6, 9, 12 and rows 0, 3, 6, so 15 chunks
        // in all; the chunk at column 12 keeps only its first column and the chunks at row 6 keep
        // only two rows.
        for (int cx = 0; cx < LEVEL_WIDTH; cx += 3)
        {
            for (int cy = 0; cy < LEVEL_HEIGHT; cy += 3)
            {
                Match3Piece[,] p = (blockGen.generateRandom3x3());

                // Only copy the parts of the 3x3 that fit on the board
                for (int a = 0; a < 3; a++)
                {
                    for (int b = 0; b < 3; b++)
                    {
                        if (a + cx < LEVEL_WIDTH && b + cy < LEVEL_HEIGHT)
                        {
                            p[a, b].gridX = cx + a;
                            p[a, b].gridY = cy + b;
                            gamePieces.Add(p[a,b]);
                        }
                    }
                }
            }
        }

        // Make the reservers
        for (int i = 0; i < LEVEL_WIDTH; i++)
        {
            reserves[i] = blockGen.generateRandom();
            reserves[i].gridX = i;
            reserves[i].gridY = -1;
        }
    }

    /// <summary>
    /// Must run after loadContent: the fallback start cell below reads levelData, which loadContent
    /// fills from the mask file.
    /// </summary>
    public void init()
    {
        // The input service is fetched here rather than in the constructor, so update cannot run
        // before init.
        input = (IInputManagerService)mainGame.Services.GetService(typeof(IInputManagerService));
        buildBoard();
        cursorX = levelInfo.startX;
        cursorY = levelInfo.startY;

        // A start X of -1 means no start cell was given, so the cursor goes to the first unmasked
        // cell found scanning column by column.
        if (cursorX == -1)
        {
            cursorX = firstUnmaskedX();
            cursorY = firstUnmaskedY();
        }
        cursor.visible = true;
        forceCheck = true;
    }

    #region Level Data Accessors.
    public void unFreeze(int x, int y)
    {
        if (x < 0 || x >= LEVEL_WIDTH || y < 0 || y >= LEVEL_HEIGHT)
        {
            return;
        }
        levelData[x,y].frozen = false;
    }

    /// <summary>
    /// Cells off the board count as not frozen.
    /// </summary>
    public bool isFrozen(int x, int y)
    {
        if (x < 0 || x >= LEVEL_WIDTH || y < 0 || y >= LEVEL_HEIGHT)
        {
            return false;
        }
        return levelData[x, y].frozen;
    }

    /// <summary>
    /// Cells off the board count as masked, so callers can probe neighbours past the edge without
    /// their own bounds checks.
    /// </summary>
    public bool isMasked(int x, int y)
    {
        if (x < 0 || x >= LEVEL_WIDTH || y < 0 || y >= LEVEL_HEIGHT)
        {
            return true;
        }
        return !levelData[x, y].unmasked;
    }

    /// <summary>
    /// Scans columns left to right and each column top to bottom; it uses the same order as
    /// firstUnmaskedY, so the two return the coordinates of the same cell. With no unmasked cell
    /// both return 0.
    /// </summary>
    public int firstUnmaskedX()
    {
        for (int i = 0; i < LEVEL_WIDTH; i++)
        {
            for (int j = 0; j < LEVEL_HEIGHT; j++)
            {
                if (isMasked(i, j) == false)
                {
                    return i;
                }
            }
        }
        return 0;
    }

    public int firstUnmaskedY()
    {
        for (int i = 0; i < LEVEL_WIDTH; i++)
        {
            for (int j = 0; j < LEVEL_HEIGHT; j++)
            {
                if (isMasked(i, j) == false)
                {
                    return j;
                }
            }
        }
        return 0;
    }
    #endregion

    /// <summary>
    /// The file holds a flat blockInfo array in row order, read from under the Content folder with
    /// backslashes turned into forward slashes; it needs at least 13 x 8 = 104 entries.
    /// </summary>
    public bool loadLevelData(string fileName)
    {
        XmlSerializer x = new XmlSerializer(typeof(blockInfo[]));
        TextReader reader = new StreamReader(Path.Combine("Content", fileName.Replace('\\', '/')));
        blockInfo[] newLevelData = (blockInfo[])x.Deserialize(reader);
        reader.Close();

        for (int i = 0; i < LEVEL_WIDTH; i++)
        {
            for (int j = 0; j < LEVEL_HEIGHT; j++)
            {
                // Row-major index: cell (2, 1) comes from entry 1 * 13 + 2 = 15.
                levelData[i, j] = newLevelData[j * LEVEL_WIDTH + i];
            }
        }
        return true;
    }

    public void loadContent(ContentManager content)
    {
        // Load the assets that will be used in the Level
        powerUps.LoadContent(content);
        allBlocks.LoadContent(content);

        underlay = content.Load<Texture2D>("Match3/Tiles/underlays/orange");
        underlayHigh = content.Load<Texture2D>("Match3/Tiles/underlays/orangeHigh");
        forceField = content.Load<Texture2D>("Match3/Tiles/overlay/forceField");
        decalFont = content.Load<SpriteFont>("Shared/Fonts/ScoreYellow");

        // Set up the UI elements
        cursor.loadContent(content);
        // The mask is loaded here, so init must follow this call.
        loadLevelData(levelInfo.maskFile);
        theHint.LoadContent(content);
    }

    // Random check functions
    public bool isValidCoords(int x, int y)
    {
        if (x < 0 || x >= LEVEL_WIDTH || y < 0 || y >= LEVEL_HEIGHT)
        {
            return false;
        }
        return true;
    }

    // The same as a get game grid, but no match if its frozen or masked
    public Match3Piece getSelectableGameGrid(int x, int y)
    {
        Match3Piece p = getGameGrid(x, y);
        if (!isFrozen(x, y) && !isMasked(x, y))
        {
            return p;
        }
        return null;
    }

    public Match3Piece getGameGrid(int x, int y)
    {
        if (!isValidCoords(x, y))
        {
            return null;
        }
        return gameGrid[x, y];
    }
    public bool setGameGrid(int x, int y,Match3Piece nPiece)
    {
        if (!isValidCoords(x, y))
        {
            return false;
        }
        gameGrid[x, y] = nPiece;
        return true;
    }

    /// <summary>
    /// True only for an on-board cell that no piece has claimed in the collision grid this frame.
    /// </summary>
    public bool passable(int x, int y)
    {
        if (!isValidCoords(x, y))
        {
            return false;
        }
        if (collisionGrid[x, y] != null)
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Returns false off the board or when the cell is already claimed, leaving the first claimer
    /// in place.
    /// </summary>
    public bool setCollisionGrid(int x, int y, Match3Piece nPiece)
    {
        if (!isValidCoords(x, y))
        {
            return false;
        }
        // Piece there already
        if (collisionGrid[x, y] != null)
        {
            return false;
        }
        collisionGrid[x, y] = nPiece;
        return true;
    }

    /// <summary>
    /// Called when A is pressed with a piece already selected. Pressing on the selected piece
    /// deselects it, pressing on a cell that is not a direct neighbour moves the selection there,
    /// and pressing on a neighbour starts the swap.
    /// </summary>
    protected void doSwap()
    {
        if (selected == null)
        {
            return;
        }
        if (selected.gridX == cursorX && selected.gridY == cursorY)
        {
            // Swap to the same place
            selected.highlighted = false;
            selected = null;
            return;
        }
        // Manhattan distance above 1 means the cursor is not directly beside the selection
        // (diagonals give 2), so the selection moves instead.
        if (Math.Abs(selected.gridX - cursorX) + Math.Abs(selected.gridY - cursorY) > 1)
        {
            selected.highlighted = false;
            selected = gameGrid[cursorX, cursorY];
            selected.highlighted = true;
            Aldanex.Audio.Instance.Manager.playSound("blockSelect");
            return;
        }
        // Swap 
        gameGrid[cursorX, cursorY].moveTo(selected.gridX, selected.gridY, false);
        selected.moveTo(cursorX, cursorY, false);
        selected.highlighted = false;
        gameGrid[cursorX, cursorY].highlighted = false;
        selected = null;
    }

    /// <summary>
    /// Walks one step at a time in a single direction from (x, y), adding each piece whose data
    /// equals info, and stops at the board edge, a masked or empty cell or a different piece type.
    /// The start cell is included, so a lone piece yields a list of one.
    /// </summary>
    private List<Match3Piece> checkRun(direction dir, List<Match3Piece> found, BlockInfo info, int x, int y)
    {
        if (found == null)
        {
            found = new List<Match3Piece>();
        }
        // Out of bounds
        if (x < 0 || x >= LEVEL_WIDTH || y < 0 || y >= LEVEL_HEIGHT)
        {
            return found;
        }

        // masked
        if (isMasked(x,y))
        {
            return found;
        }

        // is empty
        if (gameGrid[x, y] == null)
        {
            return found;
        }

        // Not same color
        if (gameGrid[x, y].data != info)
        {
            return found;
        }

        // Add if not already found
        if (!found.Contains(gameGrid[x, y]))
        {
            found.Add(gameGrid[x, y]);
        }

        switch (dir)
        {
            case direction.up:
                checkRun(dir, found, info, x, y - 1);
                break;
            case direction.down:
                checkRun(dir, found, info, x, y + 1);
                break;
            case direction.left:
                checkRun(dir, found, info, x - 1, y);
                break;
            case direction.right:
                checkRun(dir, found, info, x + 1, y);
                break;
        }
        return found;
    }

    /// <summary>
    /// Counts the run through the piece in each axis. With matching pieces at y = 2, 3, 4 and
    /// cPiece at y = 3, the up walk gives 3 and 2 and the down walk adds 4, so the vertical count
    /// is 3 and the run is recorded. Each recorded run's pieces are marked through kill.
    /// </summary>
    private bool checkPieceForMatch(Match3Piece cPiece)
    {
        if (cPiece == null)
        {
            return false;
        }
        List<Match3Piece> verticalCap = new List<Match3Piece>();
        checkRun(direction.up, verticalCap, cPiece.data, cPiece.gridX, cPiece.gridY);
        checkRun(direction.down, verticalCap, cPiece.data, cPiece.gridX, cPiece.gridY);

        List<Match3Piece> horizontalCap = new List<Match3Piece>();
        checkRun(direction.left, horizontalCap, cPiece.data, cPiece.gridX, cPiece.gridY);
        checkRun(direction.right, horizontalCap, cPiece.data, cPiece.gridX, cPiece.gridY);

        if (verticalCap.Count >= 3 || horizontalCap.Count >=3)
        {
            if (verticalCap.Count >= 3)
            {
                currentRuns.Add(verticalCap);
                foreach (Match3Piece p in verticalCap)
                {
                    p.kill();
                }
            }
            if (horizontalCap.Count >= 3)
            {
                currentRuns.Add(horizontalCap);
                foreach (Match3Piece p in horizontalCap)
                {
                    p.kill();
                }
            }
            return true;
        }
        else
        {
            return false;
        }
    }

    // Post Move Phase
    private void processPostMove(Match3Piece cPiece)
    {
        // Swap back if no match
        bool didNotMatch = true;
        currentRuns = new List<List<Match3Piece>>();
        checkGridForMatches();
        if (currentRuns.Count != 0)
        {
            didNotMatch = false;
        }
        if (didNotMatch)
        {
            cPiece.moveTo(cPiece.oldGridX, cPiece.oldGridY, true);
            cPiece.checkValidMove = false;
            cPiece = gameGrid[cPiece.oldGridX, cPiece.oldGridY];
            cPiece.moveTo(cPiece.oldGridX, cPiece.oldGridY, true);
            cPiece.checkValidMove = false;
        }
        else
        {
            // Change the game grid to match the fall, loop back to main!
            cPiece.checkValidMove = false;
            cPiece = gameGrid[cPiece.oldGridX, cPiece.oldGridY];
            cPiece.checkValidMove = false;
            processScores();
        }
    }

    // Major Phase 2
    protected void checkGridForMatches()
    {
        currentRuns = new List<List<Match3Piece>>();
        for (int x = 0; x < LEVEL_WIDTH; x++)
        {
            for (int y = 0; y < LEVEL_HEIGHT; y++)
            {
                if (gameGrid[x, y] != null)
                {
                    checkPieceForMatch(gameGrid[x, y]);
                    gameGrid[x, y].checkForMatches = false;
                }
            }
        }
    }

    // There are a few possible moves that aren't caught by original check
    // This is they
    private void checkForSwap(int x, int y, Match3Piece cPiece, direction invalidDir, List<gameMove> possibleMoves)
    {
        if (getSelectableGameGrid(x, y) == null)
        {
            return;
        }
        if (cPiece == getSelectableGameGrid(x, y - 1))
        {
            if (invalidDir != direction.up)
            {
                possibleMoves.Add(new gameMove(x, y, direction.up));
            }
        }
        if (cPiece == getSelectableGameGrid(x, y + 1))
        {
            if (invalidDir != direction.down)
            {
                possibleMoves.Add(new gameMove(x, y, direction.down));
            }
        }
        if (cPiece == getSelectableGameGrid(x - 1, y))
        {
            if (invalidDir != direction.left)
            {
                possibleMoves.Add(new gameMove(x, y, direction.left));
            }
        }
        if (cPiece == getSelectableGameGrid(x + 1, y))
        {
            if (invalidDir != direction.right)
            {
                possibleMoves.Add(new gameMove(x, y, direction.right));
            }
        }
    }

    // figure out what moves are possible and add them to the list, deployed after every match
    private void getValidMoves()
    {
       possibleMoves.Clear();

        for (int x = 0; x < LEVEL_WIDTH; x++)
        {
            for (int y = 0; y < LEVEL_HEIGHT; y++)
            {
                Match3Piece cPiece = getSelectableGameGrid(x, y);
                if (cPiece == null)
                {
                    continue;
                }

                // Standard matches for 3 in a row
                if (cPiece == getSelectableGameGrid(x + 1, y))
                {
                    checkForSwap(x + 2, y, cPiece, direction.left, possibleMoves);
                    checkForSwap(x - 1, y, cPiece, direction.right, possibleMoves);
                }
                if (cPiece == getSelectableGameGrid(x, y + 1))
                {
                    checkForSwap(x, y + 2, cPiece, direction.up, possibleMoves);
                    checkForSwap(x, y - 1, cPiece, direction.down, possibleMoves);
                }

                // Other edge cases with a gap in the middle
                if (cPiece == getSelectableGameGrid(x + 2, y))
                {
                    if (cPiece == getSelectableGameGrid(x + 1, y - 1))
                    {
                        possibleMoves.Add(new gameMove(x + 1, y, direction.up));
                    }
                    if (cPiece == getSelectableGameGrid(x + 1, y + 1))
                    {
                        possibleMoves.Add(new gameMove(x + 1, y, direction.down));
                    }
                }
                // Same gap case turned vertical: pieces at y and y+2 with a match left or right of
                // y+1.
                if (cPiece == getSelectableGameGrid(x, y + 2))
                {
                    if (cPiece == getSelectableGameGrid(x + 1, y + 1))
                    {
                        possibleMoves.Add(new gameMove(x, y + 1, direction.right));
                    }
                    if (cPiece == getSelectableGameGrid(x - 1, y + 1))
                    {
                        possibleMoves.Add(new gameMove(x, y + 1, direction.left));
                    }
                }
            }
        }
    }

    private int nextSheenMove;
    private int currentSheenX;
    private bool drawSheen;
    /// <summary>
    /// Runs a diagonal shine across the pieces. After a 10000 ms wait it starts at -10 and steps
    /// one diagonal every 60 ms (20 ms for the first step); when it reaches LEVEL_WIDTH the sweep
    /// ends and the next one waits 30000 ms.
    /// </summary>
    protected void updateSheen(GameTime gameTime)
    {
        nextSheenMove -= gameTime.ElapsedGameTime.Milliseconds;
        if (!drawSheen)
        {
            if (nextSheenMove <= 0)
            {
                this.drawSheen = true;
                this.nextSheenMove = 20;
                this.currentSheenX = -10;
            }
        }
        else{
            if (nextSheenMove <= 0)
            {
                this.nextSheenMove = 60;
                this.currentSheenX += 1;
                if (this.currentSheenX == LEVEL_WIDTH)
                {
                    this.drawSheen = false;
                    this.nextSheenMove = 30000;
                }
            }
        }
    }
    public void updateEffects(GameTime gameTime){
        Aldanex.Particles.Instance.Manager.Update(gameTime, "m3level");
        this.cursor.update(gameTime);
        this.theHint.update(gameTime);
        updateSheen(gameTime);
        decals.update(gameTime);
    }


    /// <summary>
    /// One frame of game logic. isBusy starts false and is set whenever anything is dying, moving,
    /// waiting to be checked or settling, so callers can tell when the board is idle.
    /// </summary>
    public void update(GameTime gameTime)
    {
        isBusy = false;

        // The countdown runs only when set from -1 to a positive value by the no-moves branch
        // below; the board is rebuilt once it drops below zero.
        if (levelCountdown > -1)
        {
            levelCountdown -= gameTime.ElapsedGameTime.Milliseconds;
            if (levelCountdown < 0)
            {
                refreshBoard();
            }
        }

        // Handle the Post move stage
        foreach (Match3Piece p in gamePieces)
        {
            if (p.checkValidMove)
            {
                if (!isMasked(p.gridX, p.gridY))
                {
                    isBusy = true;
                    processPostMove(p);
                }
            }
        }

        // The collision grid is rebuilt each frame from where the pieces place themselves.
        collisionGrid = new Match3Piece[LEVEL_WIDTH, LEVEL_HEIGHT];

        // Figure out if anything is moving or doesn't conform to logic
        bool everythingDone = true;
        bool somethingToCheck = false;
        bool somethingMoving = false;
        {
            List<Match3Piece> removeList = new List<Match3Piece>();
            foreach (Match3Piece p in gamePieces){
                p.placeCollisionData(this);
                if (p.dying)
                {
                    everythingDone = false;
                    isBusy = true;
                    // A piece is counted as dying until it reports dead; only then is it removed
                    // and its dieScore added. Score stops counting once the level is complete.
                    if (p.dead)
                    {
                        removeList.Add(p);
                        if (!levelComplete)
                        {
                            currentScore += p.dieScore;
                        }
                    }
                }
                if (p.moving)
                {
                    everythingDone = false;
                    isBusy = true;
                    somethingMoving = true;
                }
                if (p.checkForMatches)
                {
                    isBusy = true;
                    somethingToCheck = true;
                }
            }

            foreach (Match3Piece p in removeList)
            {
                collisionGrid[p.gridX, p.gridY] = null;
                gamePieces.Remove(p);
            }

            gameGrid = new Match3Piece[LEVEL_WIDTH,LEVEL_HEIGHT];
            foreach (Match3Piece p in gamePieces)
            {
                p.update(gameTime.ElapsedGameTime.Milliseconds, this);
            }



            // Do the check if there is something too check and nothing is moving
            if ((somethingToCheck && !somethingMoving) || forceCheck){
                forceCheck = false;
                everythingDone = false;
                isBusy = true;
                checkGridForMatches();
                processScores();
                getValidMoves();
                // No move left anywhere: show a banner for 2000 ms and rebuild the board after
                // 1000 ms.
                if (possibleMoves.Count == 0)
                {
                    decals.Add(new ScaleTextDecal(decalFont, new Vector2(640, 360), 2.5f, 2000, 0, "REFRESHING LEVEL"));
                    levelCountdown = 1000;
                }
            }
            
            {				
                // Reserve logic
                if (!this.levelComplete)
                {
                    for (int i = 0; i < LEVEL_WIDTH; i++)
                    {
                        reserves[i].update(gameTime.ElapsedGameTime.Milliseconds, this);						
				
                        // A reserve that has moved onto the board joins the live pieces and a
                        // fresh reserve takes its place at row -1 in that column.
                        if (reserves[i].gridY > -1)
                        {
                            gamePieces.Add(reserves[i]);
                            reserves[i] = blockGen.generateRandom();
                            reserves[i].gridX = i;
                            reserves[i].gridY = -1;
                        }
                    }
                }

                hintTimer -= gameTime.ElapsedGameTime.Milliseconds;
                // The hint shows the first move found, only once the timer has run out and no hint
                // is already showing.
                if (hintTimer <= 0 && theHint.cDir == direction.none && possibleMoves.Count > 0)
                {
                    hintTimer = 0;
                    theHint.cDir = possibleMoves[0].dir;
                    theHint.gridX = possibleMoves[0].x;
                    theHint.gridY = possibleMoves[0].y;
                }
                // Y zeroes the timer; the hint check above has already run this frame, so the hint
                // appears on the next frame.
                if (input.playerInputs[LogicalGamerIndex.One].buttonHit(Buttons.Y))
                {
                    hintTimer = 0;
                }

                input.playerInputs[LogicalGamerIndex.One].buttonHit(Buttons.Back);

                if (input.playerInputs[LogicalGamerIndex.One].buttonHit(Buttons.DPadLeft) && cursorX > 0 &&
                    !isMasked(cursorX - 1, cursorY))
                {
                    cursorX -= 1;
                }
                if (input.playerInputs[LogicalGamerIndex.One].buttonHit(Buttons.DPadRight) && cursorX < LEVEL_WIDTH - 1 && 
                    !isMasked(cursorX + 1, cursorY))
                {
                    cursorX += 1;
                }
                if (input.playerInputs[LogicalGamerIndex.One].buttonHit(Buttons.DPadUp) && cursorY > 0 && 
                    !isMasked(cursorX, cursorY - 1))
                {
                    cursorY -= 1;
                }
                if (input.playerInputs[LogicalGamerIndex.One].buttonHit(Buttons.DPadDown) && cursorY < LEVEL_HEIGHT - 1 && 
                    !isMasked(cursorX, cursorY+1))
                {
                    cursorY += 1;
                }
                if (input.playerInputs[LogicalGamerIndex.One].buttonHit(Buttons.B))
                {
                    if (selected != null)
                    {
                        selected.highlighted = false;
                        selected = null;
                    }
                }
                // hackInputCountdown is reset to 2 on every unsettled frame and counts down on
                // settled ones, so A is accepted only from the third settled frame in a row (2 to
                // 1, 1 to 0, 0 to -1).
                if (everythingDone)
                {
                    // A kludge that stops swap events from firing continuously
                    hackInputCountdown--;
                    if (hackInputCountdown < 0)
                    {
                        isBusy = false;
                        if (input.playerInputs[LogicalGamerIndex.One].buttonHit(Buttons.A) && 
                                gameGrid[cursorX, cursorY] != null && !isFrozen(cursorX, cursorY) && 
                                gameGrid[cursorX, cursorY].selectable)
                        {
                            if (selected == null)
                            {
                                // trying select a tile
                                if (gameGrid[cursorX, cursorY].select(this))
                                {
                                    selected = gameGrid[cursorX, cursorY];
                                    selected.highlighted = true;
                                    Aldanex.Audio.Instance.Manager.playSound("blockSelect");
                                }
                            }
                            else
                            {
                                doSwap();
                            }
                        }
                    }
                    else
                    {
                        isBusy = true;
                    }
                }
                else
                {
                    hackInputCountdown = 2;
                }
                this.updateEffects(gameTime);
            }
        }
    }


    /// <summary>
    /// Scores the runs in currentRuns. Run i is dropped when any later run holds only pieces also
    /// in run i, so of the identical copies of a run found from each of its pieces only the last is
    /// kept. For example, a row of three found from all three pieces gives three lists, and the
    /// first two are dropped.
    /// </summary>
    public void processScores(){
        // Score and deployment!
        // First add all cascades together
        List<List<Match3Piece>> combinedRuns = new List<List<Match3Piece>>();
        List<Match3Piece> alreadyCombined = new List<Match3Piece>();
        for (int i = 0; i < currentRuns.Count; i++)
        {
            // Already part of something else?
            bool added = false;
            for (int j = i + 1; j < currentRuns.Count; j++)
            {
                bool dupe = true;
                foreach (Match3Piece p in currentRuns[j])
                {
                    if (!currentRuns[i].Contains(p))
                    {
                        dupe = false;
                    }
                    alreadyCombined.Add(p);
                }
                if (dupe)
                {
                    added = true;
                }
            }
            if (!added)
            {
                combinedRuns.Add(currentRuns[i]);
            }
        }

        // Now go though and generate score and power ups
        int combineScore = 0;
        // Any scoring run restarts the hint timer and hides the current hint.
        if (combinedRuns.Count != 0)
        {
            this.hintTimer = this.baseHintTime;
            this.theHint.cDir = direction.none;
        }
        // Each run beyond the first adds 50 to every piece's score, so three runs at once add 100
        // per piece.
        if (combinedRuns.Count > 1)
        {
            combineScore += ((combinedRuns.Count - 1) * 50);
        }
        foreach (List<Match3Piece> r in combinedRuns)
        {
            foreach (Match3Piece p in r)
            {
                // Each piece scores 100 plus 20 for every piece past the third in its run, plus
                // the cascade bonus. A run of 5 with two combined runs gives 100 + 40 + 50 = 190
                // per piece.
                p.dieScore = ((r.Count - 3) * 20 + combineScore) + 100;
                // The score pops up over the piece and drifts upward; the 32.5 pixel shift is
                // applied to the piece's position plus the level offset.
                decals.Add(new TextDecal(decalFont, new Vector2(p.xPosition + LevelOffsetX + 32.5f, p.yPosition + LevelOffsetY), new Vector2(0f, -30f), 1000, 100, p.dieScore.ToString()));
            }
        }
    }

    /// <summary>
    /// Draws in stencil passes: first the board tiles write 1 into the stencil with colour writes
    /// off, then underlays, highlights, pieces, reserves and force fields are drawn only where the
    /// stencil is 1. The sheen, hint, cursor, particles and decals are drawn last, on top.
    /// </summary>
    public void draw(SpriteBatch spriteBatch)
    {
        GraphicsDevice graphics = mainGame.GraphicsDevice;
        // The stencil must start at 0 each frame, or cells marked last frame would still pass the
        // test.
        graphics.Clear(ClearOptions.Stencil, Color.Black, 0, 0);

        spriteBatch.Begin(SpriteSortMode.Deferred, noColorWrite, null, stencilWrite, null);
        for (int x = 0; x < LEVEL_WIDTH; x++ )
        {
            for (int y = 0; y < LEVEL_HEIGHT; y++)
            {
                Match3Piece.DrawPiece(spriteBatch, this, underlay, x, y, 0, LevelPiecesOffsetY, true);
            }
        }
        spriteBatch.End();
        spriteBatch.Begin(SpriteSortMode.Deferred, null, null, stencilTest, null);


        for (int x = 0; x < LEVEL_WIDTH; x++)
        {
            for (int y = 0; y < LEVEL_HEIGHT; y++)
            {
                Match3Piece.DrawPiece(spriteBatch, this, underlay, x, y, 0, LevelPiecesOffsetY);
            }
        }
        foreach (Match3Piece p in gamePieces)
        {
            if (p.highlighted)
            {
                Match3Piece.DrawPiece(spriteBatch, this, underlayHigh, p.gridX, p.gridY);
            }
            p.Draw(spriteBatch, this, null);
        }
        for (int i = 0; i < LEVEL_WIDTH; i++)
        {
            reserves[i].Draw(spriteBatch, this, null);
        }
        for (int x = 0; x < LEVEL_WIDTH; x++)
        {
            for (int y = 0; y < LEVEL_HEIGHT; y++)
            {
                if (isFrozen(x,y))
                {
                    Match3Piece.DrawOverPiece(spriteBatch, this, forceField, x, y, 0, LevelPiecesOffsetY);
                }
            }
        }
        spriteBatch.End();

        if (drawSheen)
        {
            spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.Additive, null, stencilTest, null);
            foreach (Match3Piece p in gamePieces)
            {
                // Pieces on one diagonal are drawn a second time additively; the diagonal is the
                // cells whose gridX + gridY equals currentSheenX + 13, so the sweep moves one
                // diagonal per sheen step.
                if (p.gridX + p.gridY == currentSheenX + LEVEL_WIDTH)
                {
                    p.Draw(spriteBatch, this, null);
                }
            }
            spriteBatch.End();
        }

        theHint.draw(spriteBatch, this);
        cursor.draw(spriteBatch);

        Aldanex.Particles.Instance.Manager.Draw("m3level");

        decals.draw(spriteBatch);
    }
}
