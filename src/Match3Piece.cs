using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using Aldanex.Components;

/// <summary>
/// One board block. Its grid position changes only when a move step completes; in between, xOffset
/// and yOffset carry the pixel progress of the animation.
/// </summary>
public class Match3Piece
{
    /// <summary>
    /// The available ways a piece can move
    /// </summary>
    protected enum moveType
    {
        none,
        slowTowards,
        returnLast,
        pong, //slowtowards in both directions forever
        fall, //slowtowards 1 down with no sticky surface basically
        morefall, //fall moretimes if continue to fall
        dipping
    }

    const int fallThresh = 0;

    #region Properties and Operators

    private int _gridX;
    private int _gridY;
    /// <summary>
    /// accessor for piece's grid x, used when placing pieces after a move or a die
    /// </summary>
    public int gridX
    {
        get { return _gridX; }
        // Setting either coordinate also records the previous value, so oldGridX and oldGridY
        // always hold the position from just before the most recent assignment.
        set { oldGridX = gridX; _gridX = value; }
    }
    /// <summary>
    /// accessor for piece's grid y, used when placing pieces after a move or a die
    /// </summary>
    public int gridY
    {
        get { return _gridY; }
        set { oldGridY = gridY; _gridY = value; }
    }
    /// <summary>
    /// actual location of the piece for drawing purposes, based on Level offsets
    /// not grid spaces, used when animating a move
    /// </summary>
    public float xPosition
    {
        get
        {
            // The offset is truncated to int before being multiplied by the direction, so partial
            // pixels never show up. For example, gridX 2 with offset 30.7 and xMove 1 gives
            // 2*65+30 = 160.
            return (gridX * BLOCK_SIZE + (int)xOffset*xMove);
        }
    }
    /// <summary>
    /// actual location of the piece for drawing purposes, based on Level offsets
    /// not grid spaces, used when animating a move
    /// </summary>
    public float yPosition
    {
        get
        {
            return (gridY * BLOCK_SIZE + (int)yOffset * yMove);
        }
    }

    public static bool operator ==(Match3Piece a, Match3Piece b)
    {
        // This equality compares only the BlockInfo kind, so two different pieces of the same kind
        // compare equal. Matching depends on that. Use ReferenceEquals to test for the identical
        // piece.
        if (object.ReferenceEquals(a, b))
        {
            return true;
        }
        // The casts to object keep these null checks from calling this operator again and
        // recursing.
        if (((object)a == null) || ((object)b == null))
        {
            return false;
        }

        return a.data == b.data;
    }

    public static bool operator !=(Match3Piece a, Match3Piece b)
    {
        return !(a == b);
    }
    #endregion
    #region Mutable state
    /// <summary>
    /// Is this piece dead? If true, it is ready to be cleaned up
    /// from the board
    /// </summary>
    public bool dead
    {
        get;
        protected set;
    }
    /// <summary>
    /// Is the piece in death animation, if so we must wait until it has completed
    /// to destroy the piece
    /// </summary>
    public bool dying
    {
        get;
        protected set;
    }
    public bool moving
    {
        get;
        protected set;
    }

    public int oldGridX { get; protected set; }
    public int oldGridY { get; protected set; }
    #endregion

    #region Variable State
    /// <summary>
    /// Kind of piece, defined by what behaviours and sprites are attached
    /// </summary>
    public BlockInfo data
    {
        get;
        protected set;
    }
    /// <summary>
    /// Indicates that the move should be checked for validity after it completes
    /// </summary>
    public bool checkValidMove
    {
        get;
        set;
    }
    /// <summary>
    /// Indicates that this blcok should be checked for a match after its move is finished
    /// </summary>
    public bool checkForMatches
    {
        get;
        set;
    }

    /// <summary>
    /// Should the block pulse
    /// </summary>
    public bool highlighted
    {
        get;
        set;
    }
    /// <summary>
    /// if this block be selected for movement
    /// </summary>
    public bool selectable
    {
        get;
        protected set;
    }
    #endregion
    #region Constant state
    /// <summary>
    /// Size of each block in pixels
    /// </summary>
    public const int BLOCK_SIZE = 65;
    #endregion
    public Match3Piece(BlockInfo info)
    {
        if (info == null)
        {
            throw new InvalidOperationException("Cannot create block with null data");
        }
        data = info;
        highlighted = false;
        selectable = true;
        movement = moveType.none;
    }
    #region Movement state
    moveType movement;
    /// <summary>
    /// relative x and y movement for the piece, should be (1,0) or (0,1)
    /// </summary>
    int xMove, yMove;
    /// <summary>
    /// Pixels currently travelled along one axis, clamped by block size
    /// </summary>
    float xOffset, yOffset;
    #endregion
    #region Particle state
    /// <summary>
    /// Handle to any pending particle sfx
    /// </summary>
    particleEffectInstance particleInstance;
    #endregion
    /// <summary>
    /// Called before particle system runs, writes block to the game though the callback
    /// </summary>
    /// <param name="game"></param>
    public void placeCollisionData(Level game)
    {
        if ( movement == moveType.fall)
        {
            // A falling piece claims its collision cell only while timeFalling is negative.
            // dropDown sets it to 0, so this branch is reached only if timeFalling is set below
            // zero elsewhere.
            if (timeFalling < 0)
            {
                game.setCollisionGrid(gridX, gridY, this);
            }
            return;
        }
        game.setCollisionGrid(gridX, gridY, this);
    }
    /// <summary>
    /// resets block
    /// </summary>
    public void ressurect()
    {
    }
    /// <summary>
    /// Dies, kicking off death animation and such
    /// </summary>
    public void kill()
    {
        dying = true;
    }
    /// <summary>
    /// Perform low level selection response, default calls game object.
    /// </summary>
    /// <param name="game"></param>
    public bool select(Level gameLevel)
    {
        return data.onSelect(gameLevel, this);
    }
    /// <summary>
    /// Move to new grid location, wither with a return, or not
    /// </summary>
    /// <param name="newX"></param>
    /// <param name="newY"></param>
    /// <param name="returnLast"></param>
    public void moveTo(int newX, int newY, bool returnLast)
    {
        // The deltas are expected to be unit steps such as (1,0) or (0,-1). Both the position math
        // and the end-of-move grid update rely on that.
        xMove = newX - gridX;
        yMove = newY - gridY;

        // Both move kinds lock selection until update sees moveType.none again.
        movement = returnLast ? moveType.returnLast : moveType.slowTowards;
        selectable = false;
    }
    /// <summary>
    /// Rain like motion
    /// </summary>
    public void dropDown()
    {
        xMove = 0;
        yMove = 1;
        // A timeFalling of 0 makes the first fall update move right away. A negative value would
        // hold the piece in place for that many milliseconds first.
        timeFalling = 0; //IMMEDIATELY
        movement = moveType.fall;
        selectable = false;
    }
    /// <summary>
    /// Implements movement, returns whether we are done
    /// </summary>
    /// <param name="speed"></param>
    /// <returns></returns>
    protected bool doMove(float speed, int destOff, int deltaT)
    { 
        moving = true;
        //time fraction times frame time times speed.. chained scalar multiple of time.
        float delta = BLOCK_SIZE*speed/1000f * deltaT;
        // The offsets only ever grow, because Abs is applied to the direction. The sign comes back
        // in when the offset is multiplied by xMove or yMove at draw time.
        xOffset += delta * Math.Abs(xMove);
        yOffset += delta * Math.Abs(yMove);
        // Completion is checked against the sum of both axes. Since only one axis moves at a time,
        // this amounts to one full block, 65 pixels.
        if (Math.Abs(xOffset) + Math.Abs(yOffset) >= destOff)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// The piece is currently falling
    /// </summary>
    int timeFalling;
    /// <summary>
    /// Update with behavior, the bread and butter of the game
    /// </summary>
    /// <param name="deltaT"></param>
    /// <param name="gameOld"></param>
    public void update(int deltaT, Level game)
    {
        switch (movement)
        {
            case moveType.returnLast:
                if (doMove(5, BLOCK_SIZE, deltaT))
                {
                    // The grid cell is committed only at the end of the move. The offsets must
                    // then be zeroed, or the piece would be drawn one block too far.
                    gridX += xMove;
                    gridY += yMove;
                    movement = moveType.none;

                    // This is the only difference from slowTowards. A swap that is being reverted
                    // does not ask for another validity check, which avoids an endless swap-back
                    // loop.
                    checkValidMove = false;
                    xOffset = yOffset = 0;
                }
                break;
            case moveType.slowTowards:
                if (doMove(5, BLOCK_SIZE, deltaT))
                {
                    gridX += xMove;
                    gridY += yMove;
                    movement = moveType.none;

                    checkValidMove = true;
                    xOffset = yOffset = 0;
                }
                break;
            case moveType.fall:
                timeFalling += deltaT;
                // Falling runs at twice the swap speed, 10 blocks per second. While the wait is
                // still negative, doMove is called with speed 0 so the piece stays in place but is
                // still marked as moving.
                if (timeFalling >= 0)
                {
                    if (doMove(10, BLOCK_SIZE, deltaT))
                    {
                        gridX += xMove;
                        gridY += yMove;
                        movement = moveType.morefall;

                        xOffset = yOffset = 0;
                    }
                }
                else
                {
                    doMove(0, BLOCK_SIZE, deltaT);
                }
                break;
            case moveType.morefall:
                // morefall decides whether to keep falling one more cell or to land. Landing
                // happens only once the cell below is no longer passable.
                if (game.passable(gridX, gridY + 1))
                {
                    movement = moveType.fall;
                }
                else
                {
                    //Invalidation of board state
                    checkForMatches = true;
                    checkValidMove = false;
                    movement = moveType.dipping;
                    dipAngle = 0;
                    //play sfx
                    Aldanex.Audio.Instance.Manager.playSound("blockLand", 120);
                }
                break;
            case moveType.dipping:
                // At 2 degrees per millisecond the half sine reaches 180 in 90 ms. The sine curve
                // lifts the draw offset by up to 10 pixels.
                dipAngle += 2 * deltaT; //2 degrees per ms

                if (dipAngle >= 180)
                {
                    movement = moveType.none;
                    yOffset = 0;
                }
                else
                {
                    // This constant is close to pi/180, converting degrees to radians.
                    double radians = 0.017222222f * dipAngle;
                    yOffset = (float)Math.Sin(radians) * 10;
                }
                break;
            case moveType.none:
                // Only an idle piece becomes selectable again, and only an idle piece can start a
                // new fall when the cell below opens up.
                selectable = true;
                moving = false;
                if (game.passable(gridX, gridY + 1))
                {
                    dropDown();
                }
                break;
        }
        // The piece writes itself into the game grid every frame, after any position change made
        // above. This keeps the level's grid in step with the piece's current cell.
        game.setGameGrid(gridX, gridY, this);
        //Handle dying
        if (dying)
        {
            dieDelay += deltaT;
            // die sets dead, but dying stays true. As long as update keeps being called, die would
            // run again every frame, replaying the sound and adding the particle instance again.
            if (dieDelay > 50)
            {
                game.unFreeze(gridX, gridY);
                die(game);
            }
        }
        //Handle highlighting
        if (highlighted)
        {
            // If pulseD is 0, the pulse has not started yet and begins growing at 15 pixels per
            // second. The sign flips at 0 and at 5 so the highlight shrinks and grows in turn.
            if (pulseD == 0)
            {
                pulseD = 15;
            }
            pulseVal += pulseD * ((float)deltaT / 1000f);
            if (pulseVal >= 5 || pulseVal <= 0)
            {
                //Reverse animation
                pulseD = -pulseD;
            }
        }
        else
        {
            pulseVal = 0;
        }
    }
    #region Death/behavior animation state
    /// <summary>
    /// Established after death starts
    /// </summary>
    public int dieScore;
    /// <summary>
    /// used to implement blink
    /// </summary>
    int dieDelay;
    #endregion
    public void ejectParticles(Level game)
    {
        // The extra 32 pixels put the effect near the centre of the 65-pixel block.
        particleInstance = Aldanex.Particles.Instance.Manager.createEffect("explode", new Vector2(gridX * BLOCK_SIZE + game.LevelOffsetX+32, gridY * BLOCK_SIZE + game.LevelOffsetY+32), 50);
    }
    /// <summary>
    /// The piece has completed its animation and is now properly dead and subject to deletion
    /// </summary>
    /// <param name="game"></param>
    public void die(Level game)
    {
        dead = true;
        Aldanex.Audio.Instance.Manager.playSound("blockPop", 100);
        // Particles created earlier by ejectParticles are kept. Otherwise they are created here,
        // so a popping piece always hands an instance to the manager.
        if (particleInstance == null)
        {
            ejectParticles(game);
        }
        Aldanex.Particles.Instance.Manager.addInstance(particleInstance, "m3level");
    }
    #region Pulsing animation state
    /// <summary>
    /// Currently how far we are along the pulse cycle, stored instead of just calculated
    /// because our drawing is reentrant,.,
    /// </summary>
    float pulseVal;
    /// <summary>
    /// delta applied to pulseVal each invocation, used to reverse animation
    /// </summary>
    float pulseD;
    #endregion
    /// <summary>
    /// Stored angle for dip animation, in degrees
    /// </summary>
    int dipAngle;
    #region static interfaces

    public static Rectangle getRect(Level game, int gridX, int gridY, int offX, int offY)
    {
        return new Rectangle(gridX * BLOCK_SIZE + game.LevelOffsetX + offX, gridY * BLOCK_SIZE + game.LevelOffsetY + offY, BLOCK_SIZE, BLOCK_SIZE);
    }
    /// <summary>
    /// Draws a standalone game piece of type type at the grid spot
    /// </summary>
    /// <param name="spriteBatch"></param>
    /// <param name="gridX"></param>
    /// <param name="gridY"></param>
    public static void DrawPiece(SpriteBatch spriteBatch, Level game, Texture2D image, int gridX, int gridY)
    {
        DrawPiece(spriteBatch, game, image, gridX, gridY, 0, 0, false);
    }
    /// <summary>
    /// Offsets the rendering of a piece by a amount, for moving/waggling the blocks around
    /// </summary>
    /// <param name="spriteBatch"></param>
    /// <param name="game"></param>
    /// <param name="type"></param>
    /// <param name="gridX"></param>
    /// <param name="gridY"></param>
    /// <param name="xOff"></param>
    /// <param name="yOff"></param>
    public static void DrawPiece(SpriteBatch spriteBatch, Level game, Texture2D image, int gridX, int gridY, int xOff, int yOff)
    {
        DrawPiece(spriteBatch, game, image, gridX, gridY, xOff, yOff, false);
    }
    /// <summary>
    /// Draws an offset piece, in a grid pos, with an optional mask that prevents rendering if a spot is filled.
    /// </summary>
    /// <param name="spriteBatch"></param>
    /// <param name="game"></param>
    /// <param name="type"></param>
    /// <param name="gridX"></param>
    /// <param name="gridY"></param>
    /// <param name="xOff"></param>
    /// <param name="yOff"></param>
    /// <param name="checkMask"></param>
    public static void DrawPiece(SpriteBatch spriteBatch, Level game, Texture2D image, int gridX, int gridY, int xOff, int yOff, bool checkMask)
    {
        // A masked cell is skipped only when checkMask is set. Otherwise the mask is ignored.
        if (game.isMasked(gridX, gridY))
        {
            if (checkMask)
            {
                return;
            }
        }
        // Blocks are drawn at layer depth 0.5. DrawOverPiece uses 0, so overlays sort in front
        // only when the batch sorts by depth.
        spriteBatch.Draw(image, new Rectangle(gridX * BLOCK_SIZE + game.LevelOffsetX + xOff, gridY * BLOCK_SIZE + game.LevelOffsetY + yOff, BLOCK_SIZE, BLOCK_SIZE), null, Color.White, 0f, Vector2.Zero, SpriteEffects.None, 0.5f);
    }
    /// <summary>
    /// Draws an piece above connections.
    /// </summary>
    /// <param name="spriteBatch"></param>
    /// <param name="game"></param>
    /// <param name="type"></param>
    /// <param name="gridX"></param>
    /// <param name="gridY"></param>
    /// <param name="xOff"></param>
    /// <param name="yOff"></param>
    /// <param name="checkMask"></param>
    public static void DrawOverPiece(SpriteBatch spriteBatch, Level game, Texture2D image, int gridX, int gridY, int xOff, int yOff)
    {
        spriteBatch.Draw(image, new Rectangle(gridX * BLOCK_SIZE + game.LevelOffsetX + xOff, gridY * BLOCK_SIZE + game.LevelOffsetY + yOff, BLOCK_SIZE, BLOCK_SIZE), null, Color.White, 0f, Vector2.Zero, SpriteEffects.None, 0f);
    }
    #endregion
    /// <summary>
    /// Draws the block at its current location and state. an optional underlay and other possible additions.
    /// </summary>
    /// <param name="spriteBatch"></param>
    /// <param name="game"></param>
    /// <param name="underlay">a provided texture to use under the block like an arrow pointer or a frame highlighting
    /// occurs with no visual manipulation like rotation</param>
    public void Draw(SpriteBatch spriteBatch, Level game, Texture2D underlay)
    {
        // Pieces above the board, at negative gridY, are hidden when the top cell in their column
        // is masked.
        if (gridY < 0 && game.isMasked(gridX, 0))
        {
            return;
        }

        if (underlay != null)
        {
            spriteBatch.Draw(underlay, new Rectangle(gridX * BLOCK_SIZE + game.LevelOffsetX + (int)xOffset*xMove, gridY * BLOCK_SIZE + game.LevelOffsetY + (int)yOffset*yMove, BLOCK_SIZE, BLOCK_SIZE), null, Color.White, 0f, Vector2.Zero, SpriteEffects.None, 0.5f);
        }

        if (data.image == null)
        {
            return;
        }

        if (highlighted)
        {
            // The pulse shrinks the rectangle by pulseVal on every side, so the pulsing piece
            // stays centred. With pulseVal 5, the block is drawn at 55x55 with a 5-pixel inset.
            spriteBatch.Draw(data.image, new Rectangle(gridX * BLOCK_SIZE + game.LevelOffsetX + (int)xOffset*xMove + (int)pulseVal, gridY * BLOCK_SIZE + game.LevelOffsetY + (int)yOffset*yMove + (int)pulseVal, BLOCK_SIZE - 2*(int)pulseVal, BLOCK_SIZE - 2*(int)pulseVal), null, Color.White, 0f, Vector2.Zero, SpriteEffects.None, 0.2f);
        }
        else if (dying && dieDelay % 200 <100 ) 
        {
            spriteBatch.Draw(data.image, new Rectangle(gridX * BLOCK_SIZE + game.LevelOffsetX + (int)xOffset*xMove + 5, gridY * BLOCK_SIZE + game.LevelOffsetY + (int)yOffset*yMove+ 5, 64 - 9, 64 - 9), null, Color.White, 0f, Vector2.Zero, SpriteEffects.None, 0.2f);
        }
        else
        {
            spriteBatch.Draw(data.image, new Rectangle(gridX * BLOCK_SIZE + game.LevelOffsetX + (int)xOffset*xMove, gridY * BLOCK_SIZE + game.LevelOffsetY + (int)yOffset*yMove, BLOCK_SIZE, BLOCK_SIZE), null, Color.White, 0f, Vector2.Zero, SpriteEffects.None, 0.2f);
        }
    }
}
