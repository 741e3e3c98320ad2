/*
 * Game screen that runs a match-three level from intro to completion. A state field steps each
 * update through stages: the side panels slide in, the board drops past its resting offset and
 * rises back, then play runs. After play come a short delay, clearing the board row by row,
 * sliding board and panels away, and pushing the dialog that leads on. The "startnextlevel"
 * message resets and prepares the next level, restarting the cycle. Nothing advances while
 * mainGame.paused is set, which the dialogs here set on every update.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Aldanex.GUI;
using Aldanex.Gamestate;
using Match3Game.GUI;

class Match3 : GameScreen
{
    /// <summary>
    /// Recreated by prepareLevel from the level list's current level; LevelOffsetY positions the
    /// board vertically.
    /// </summary>
    Level gameLevel;

    Texture2D levelPanel;
    Texture2D fuelPanel;
    
    AvatarPictureBox avatar;
    FuelGauge fuelGauge;
    /// <summary>
    /// Top-left of the score panel; prepareLevel parks it at X 1445 and slidePanels brings it to
    /// 955.
    /// </summary>
    Vector2 panelPos;
    decalManager screenDecals;

    SpriteFont completeFont;
    SpriteFont mainFont;

    public int currentLevel;
    levelsInfo levels;
    StarBack starField;
    /// <summary>
    /// Stages of one level; the board only accepts play in playing, and the other stages just
    /// animate.
    /// </summary>
    enum currentState { nothing,
                        guiShowing, 
                        slidingDown,
                        slidingUp, // slide the level up
                        preplay,
                        playing,
                        preDie,
                        piecesDying,
                        boardClearing,
                        guiClearing,
                        endOfLevel};

    /// <summary>
    /// Row passed next to gameLevel.killRow while pieces die; starts at -1 and stops at
    /// LEVEL_HEIGHT + 4.
    /// </summary>
    int killRow;
    /// <summary>
    /// Milliseconds until the next row is killed; reset to 150 after each kill.
    /// </summary>
    int nextKill;
    /// <summary>
    /// Millisecond countdown for the preplay stage.
    /// </summary>
    int preplayertimer;


    /// <summary>
    /// Millisecond countdown in preDie; it starts at 0, so preDie moves on in the first update with
    /// nonzero elapsed time.
    /// </summary>
    int dieTrans;
    currentState screenSate;

    /// <summary>
    /// When true the score target never ends the level and the gauge is replaced by an "Infinite
    /// Mode" label.
    /// </summary>
    public bool infiniteMode;

    public Match3(MintGame game)
        : base (game)
    {
        // Levels come from the game's shared level list.
        levels = M3Game.Game1.instance.gameLevels;
        avatar = new AvatarPictureBox(new Vector2(150, 190));
        fuelGauge = new FuelGauge();
        screenDecals = new decalManager();
        currentLevel = 0;
        starField = new StarBack();
        
    }
    public override void loadContent()
    {
        base.loadContent();

        // Later calls return here, so content and the infiniteMode default are set only on the
        // first load.
        if(isLoaded == true)
            return;

        completeFont = content.Load<SpriteFont>("Shared\\Fonts\\largeFont");
        mainFont = content.Load<SpriteFont>("Shared\\Fonts\\MainYellow");

        backDrop = content.Load<Texture2D>("Match3/Backs/spacePlain");

        fuelPanel = content.Load<Texture2D>("Match3/Backs/fuelPanel");
        levelPanel = content.Load<Texture2D>("Match3/Backs/levelPanel");

        fuelGauge.loadContent(content);
        starField.loadContent(content);

        // Needs the fonts and content above, so it runs after them.
        prepareLevel();



        isLoaded = true;

        infiniteMode = true;
    }

    /// <summary>
    /// Clears this screen's particle group and resets the gauge size, maximum and progress. Its
    /// positions are overridden by prepareLevel, which follows reset at both call sites here.
    /// </summary>
    public void reset()
    {
        Aldanex.Particles.Instance.Manager.Clear("m3level");
        fuelGauge.position = new Vector2(145, 615);
        fuelGauge.gaugeSize = new Vector2(750, 30);
        // Only a starting value; while playing, maxVal is replaced by the level's target score
        // every update.
        fuelGauge.maxVal = 30000;
        fuelGauge.progress = 0;

        panelPos = new Vector2(965, 80);

    }

    /// <summary>
    /// Builds a fresh Level for the current index and parks the board 620 above its place and the
    /// panels off-screen. It then sets guiShowing so update slides everything in.
    /// </summary>
    public void prepareLevel()
    {
        gameLevel = new Level(mainGame, M3Game.Game1.instance.gameLevels.currentLevel);

        gameLevel.loadContent(content);
        gameLevel.init();

        gameLevel.LevelOffsetY = -620;

        fuelGauge.position = new Vector2(-780, 615);
        panelPos.X = 1445;

        screenSate = currentState.guiShowing;

        screenDecals.Clear();
    }

    public override void onShow()
    {
        base.onShow();

        avatar.loadContent(mainGame.GraphicsDevice);

        // Crossfades the music to "sea" over 1000 ms.
        Aldanex.Audio.Instance.Manager.changeMusic("sea", 1000);
        reset();
        prepareLevel();
    }

    public override void onHide()
    {
        base.onHide();
    }


    protected override void processMessage(string message)
    {
        base.processMessage(message);

        switch (message)
        {
            case "donegame":
                changeScreen("titlescreen", null);
                break;

            case "donenag":
                 // Trial players get a purchase prompt whose "ok" returns to the title screen; a
                 // purchased game goes on to the level-complete dialog.
                 if (Guide.IsTrialMode)
                        pushDialog(new OkDialog("You need to purchase the game to continue onto the remaining levels"), this);
                 else
                        pushDialog("levelComplete");
                break;

            case "ok":
                changeScreen("titlescreen", null);
                break;

            // Sent by LevelCompleteDialog after it slides out.
            case "startnextlevel":
                reset();
                prepareLevel();
                screenSate = currentState.guiShowing;
                break;

            case "returntomenu":
                break;


        }
    }
    /// <summary>
    /// Moves gauge and panel one step and returns true when the slide is finished. Sliding in, from
    /// -780 the gauge reaches 180 on its 24th step and snaps to 145 on the 25th. The panel from
    /// 1445 reaches 945 on the 25th and snaps to 955 on the 26th call, which returns true.
    /// </summary>
    private bool slidePanels(bool slideOut)
    {
        if (slideOut)
        {
            fuelGauge.position += new Vector2(-40, 0);
            panelPos.X += 20;
            // Sliding out from 145 at 40 per call, the gauge drops below -1780 on the 49th call.
            if (fuelGauge.position.X < -1780)
                return true;
        }
        else
        {
            if(fuelGauge.position.X < 145)
                fuelGauge.position += new Vector2(40, 0);  
            else
                fuelGauge.position = new Vector2(145, 615);
            if(panelPos.X > 955)
                panelPos.X -= 20;
            else
                panelPos.X = 955;
            // Exact equality works only because both values are snapped above.
            if (fuelGauge.position.X == 145 && panelPos.X == 955)
                return true;
        }
        return false;

    }

    public override void update(GameTime gameTime)
    {
        base.update(gameTime);

        float time;
        // Frame time in seconds, so the board slides below move at a fixed speed rather than a
        // fixed step per frame.
        time = (float)(gameTime.ElapsedGameTime.Milliseconds) / 1000f;
        
        // Start from logical player one opens the pause dialog unless the game is already paused.
        if (input.playerInputs[Aldanex.Input.LogicalGamerIndex.One].buttonHit(Buttons.Start))
            if (mainGame.paused == false)
                pushDialog("pause");

        // Avatar, decals and stars below freeze along with the stage logic while paused.
        if (mainGame.paused == false)
        {
            switch (screenSate)
            {
                case currentState.guiShowing:
                    gameLevel.updateEffects(gameTime);
                    if (slidePanels(false) == true)
                        screenSate = currentState.slidingDown;
                    break;
                case currentState.slidingDown:
                    gameLevel.updateEffects(gameTime);
                    // Drops 700 px/s, e.g. 11 px at 16 ms per frame, until it passes 100 and is
                    // snapped back to 100.
                    gameLevel.LevelOffsetY = gameLevel.LevelOffsetY > 100 ? 100 : gameLevel.LevelOffsetY + (int)(700 * time);
                    if (gameLevel.LevelOffsetY == 100)
                    {
                        // The panels are already in place, so this call only re-snaps them and
                        // returns true.
                        if (slidePanels(false) == true)
                            screenSate = currentState.slidingUp;
                    }
                    break;
                // slide up
                case currentState.slidingUp:
                    gameLevel.updateEffects(gameTime);
                    // Rises 680 px/s, dips below 80 and snaps back, giving a small bounce from 100
                    // to 80.
                    gameLevel.LevelOffsetY = gameLevel.LevelOffsetY < 80 ? 80 : gameLevel.LevelOffsetY - (int)(680 * time);
                    if (gameLevel.LevelOffsetY == 80)
                    {
                        preplayertimer = 2000;
                        // Shows a 2000 ms "Play!!" decal and starts play at once.
                        screenDecals.Add(new ScaleTextDecal(completeFont, new Vector2(640, 360), 1.5f, preplayertimer, 0, "Play!!"));
                        screenSate = currentState.playing;
                    }
                    break;
                case currentState.preplay:
                    // Counts preplayertimer down, then switches to playing with a 1000 ms "Go"
                    // decal.
                    preplayertimer -= gameTime.ElapsedGameTime.Milliseconds;
                    if(preplayertimer <= 0)
                    {
                        screenSate = currentState.playing;
                        screenDecals.Add(new ScaleTextDecal(completeFont, new Vector2(640, 360), 1.5f, 1000, 0, "Go"));
                    }
                    break;
                case currentState.playing:
                    gameLevel.update(gameTime);
                    // The gauge shows the current score against the level's target.
                    fuelGauge.maxVal = gameLevel.targetScore;
                    fuelGauge.progress = gameLevel.currentScore;
                    fuelGauge.update(gameTime);

                    // The level ends only when the target is met and the level reports it is not
                    // busy; in infinite mode play just continues.
                    if(gameLevel.currentScore >= gameLevel.targetScore && gameLevel.isBusy == false)
                    {
                        if (this.infiniteMode == false)
                        {
                            screenSate = currentState.preDie;

                            // Zero makes preDie finish on its first update with time elapsed.
                            dieTrans = 0;
                            gameLevel.drawCursor = false;
                          
                            nextKill = 0;
                            // Starting at -1 with nextKill 0 makes the first kill happen on the
                            // first piecesDying update.
                            killRow = -1;

                            // After the increment, currentLevel names the next level, which is
                            // unlocked here; guiClearing later compares this index with levelCount
                            // to detect the end of the game.
                            M3Game.Game1.instance.gameLevels.currentLevelIndex++;
                            if (M3Game.Game1.instance.gameLevels.currentLevel != null)
                                M3Game.Game1.instance.gameLevels.currentLevel.unlocked = true;
                        }
                    }
                    break;
                case currentState.preDie:
                    gameLevel.updateEffects(gameTime);
                    dieTrans -= gameTime.ElapsedGameTime.Milliseconds;
                    if (dieTrans < 0)
                    {
                        screenDecals.Add(new ScaleTextDecal(completeFont,new Vector2(640, 360),2.5f,2000,0, "Level Complete"));
                        avatar.playWin();
                        screenSate = currentState.piecesDying;
                    }
                    break;
                case currentState.piecesDying:
                    gameLevel.updateEffects(gameTime);
                    
                    nextKill -= gameTime.ElapsedGameTime.Milliseconds;
                    // Rows -1 through LEVEL_HEIGHT + 3 are passed to killRow 150 ms apart,
                    // LEVEL_HEIGHT + 5 calls in all.
                    if (nextKill <= 0)
                    {
                        gameLevel.killRow(killRow);
                        nextKill = 150;
                        killRow++;

                    }

                    // Equality holds because killRow rises by exactly one per kill.
                    if (killRow == gameLevel.LEVEL_HEIGHT + 4)
                    {
                        screenSate = currentState.boardClearing;
                    }

                    break;
                case currentState.boardClearing:
                    gameLevel.updateEffects(gameTime);
                   
                    // Falls 15 px per update, not scaled by time; from 80 it reaches 725 on the
                    // 43rd step and snaps to 720 on the 44th.
                    gameLevel.LevelOffsetY = gameLevel.LevelOffsetY > 720 ? 720 : gameLevel.LevelOffsetY + 15;

                    if (gameLevel.LevelOffsetY == 720)
                        screenSate = currentState.guiClearing;
                    break;
                case currentState.guiClearing:
                    gameLevel.updateEffects(gameTime);
                    // Board and panels have left the screen; exactly one follow-up dialog is
                    // pushed.
                    if (slidePanels(true) == true)
                    {
                        // Checks run in order. The last level always ends the game. A purchased
                        // game always goes on. A trial game at index 6 gets the nag, and other
                        // trial levels go on.
                        if (M3Game.Game1.instance.gameLevels.levelCount == M3Game.Game1.instance.gameLevels.currentLevelIndex)
                        {
                            pushDialog("gamecomplete", this);
                        }
                        else if (!Guide.IsTrialMode)
                        {
                            pushDialog("levelComplete");
                        }
                        else if (M3Game.Game1.instance.gameLevels.currentLevelIndex == 6)
                        {
                            // The nag answers with "donenag", handled in processMessage.
                            MintGame.instance.pushDialog("nag", this);
                        }
                        else
                        {
                            pushDialog("levelComplete");
                        }

                        // Stays here until "startnextlevel" arrives from the level-complete
                        // dialog.
                        screenSate = currentState.endOfLevel;
                    }
                    break;
                case currentState.endOfLevel:
                    break;
            }

            avatar.update(gameTime);
            screenDecals.update(gameTime);
            starField.update(gameTime);
        }
    }

    public override void draw()
    {
        // Called before the base screen draws; its renderOutput, once non-null, is drawn inside
        // the panel.
        avatar.render();
        base.draw();

        // Drawn back to front: stars, board, panel, gauge or label, then decals on top.
        starField.draw(spriteBatch);
        gameLevel.draw(spriteBatch);



        spriteBatch.Begin();
        
        spriteBatch.Draw(levelPanel, panelPos, Color.White);
        if(avatar.renderOutput != null)
            spriteBatch.Draw(avatar.renderOutput, new Rectangle((int)panelPos.X + 40, 165, 150, 190), Color.White);


        // The score is centered at a fixed offset inside the sliding panel.
        textUtil.drawTextCentered(spriteBatch, mainFont, gameLevel.currentScore.ToString(), panelPos + new Vector2(115, 45), true, true);

        spriteBatch.End();

        // Infinite mode has no target to fill, so a label replaces the gauge at the gauge's
        // position.
        if(infiniteMode == false)
            fuelGauge.draw(spriteBatch);
        else
        {
            spriteBatch.Begin();
            spriteBatch.DrawString(mainFont, "Infinite Mode", fuelGauge.position + new Vector2(200, 0), Color.White);
            spriteBatch.End();
        }

        // Decals are drawn last so banners such as "Level Complete" sit above everything.
        screenDecals.draw(spriteBatch);
        
    }

};
