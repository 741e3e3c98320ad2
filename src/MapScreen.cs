/*
 * A level-select screen showing levels two per row in a vertically scrolling grid, with two rows
 * visible at once. selX is the column, selY is the visible row and yOffset counts the rows
 * scrolled past. Moving beyond the visible rows starts a slide: slideY advances 10 pixels per
 * update until a full row height, then yOffset is committed. Holding the d-pad repeats scrolling
 * after a delay. A starts the selected level if it is unlocked, and B returns to the title screen.
 * draw clips the thumbnail grid with a scissor rectangle.
 */
using Microsoft.Xna.Framework;
using Aldanex.Gamestate;
using Aldanex.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Aldanex.Interface.Transitions;
using M3Game;
class MapScreen : GameScreen {
    /// <summary>
    /// Row spacing in pixels, which is also the distance one slide covers.
    /// </summary>
    const int vDiff = 230;
    Texture2D treasureMap;
    Texture2D noThumb;
    Texture2D levelLocked;
    Texture2D levelSelect;
    SpriteFont levelFont;
    SpriteFont titleFont;
    int yOffset;
    int selX,selY;
    int slideY;
    int slideDir;
    bool sliding;
    int slideDelay;
    /// <summary>
    /// In XNA, ScissorRectangle only clips when the rasterizer state has scissor testing enabled.
    /// </summary>
    static readonly RasterizerState scissorOn = new RasterizerState { ScissorTestEnable = true };
    public MapScreen(MintGame game) :base(game) {
        selX = 0;
        selY = 0;
        yOffset = 0;
    }
    public override void loadContent() {
        base.loadContent();
        treasureMap = content.Load<Texture2D>("Match3/Backs/space");
        levelLocked = content.Load<Texture2D>(@"Match3\Screens\LevelSelect\levelLocked");
        levelSelect = content.Load<Texture2D>(@"Match3\Screens\LevelSelect\levelSelect");
        noThumb = content.Load<Texture2D>(@"Match3\Screens\LevelSelect\previewUnavailable");
        levelFont = content.Load<SpriteFont>(@"Shared\Fonts\MainYellow");
        titleFont = content.Load<SpriteFont>(@"Shared\Fonts\largeFont");
    }
    public override void init() {
        base.init();
    }
    /// <summary>
    /// Each time the screen is shown, the cursor and scroll go back to the top-left level.
    /// </summary>
    public override void onShow() {
        base.onShow();
        selX = 0;
        selY = 0;
        yOffset = 0;
        slideY = 0;
        sliding = false;
        slideDelay = 0;
    }
    /// <summary>
    /// This only starts the slide; update moves it and commits yOffset.
    /// </summary>
    private void slideGrid(int direction) {
        slideDir = direction;
        sliding = true;
        Aldanex.Audio.Instance.Manager.playSound("menuSelect", 100);
    }
    public override void update(GameTime gameTime) {
        base.update(gameTime);
        if (!this.mainGame.paused) {
            // This check runs before the sliding test, so B works even mid-slide.
            if (input.playerInputs[LogicalGamerIndex.One].buttonHit(Buttons.B)) {
                changeScreen("titlescreen", null);
            }
            if (sliding) {
                // With vDiff at 230, a slide takes 23 updates. Abs covers upward slides, where
                // slideY goes negative.
                slideY+=slideDir*10;
                if (System.Math.Abs(slideY) >= vDiff) {
                    sliding = false;
                    slideY = 0;
                    // Committing yOffset while resetting slideY to 0 leaves the drawn rows in the
                    // same place, since draw subtracts yOffset*vDiff + slideY.
                    yOffset+=slideDir;
                }
            } else {
                if (input.playerInputs[LogicalGamerIndex.One].buttonHit(Buttons.B)) {
                    this.mainGame.changeScreen("titlescreen", null);
                }
                if (input.playerInputs[LogicalGamerIndex.One].buttonHit(Buttons.A)) {
                    // The grid row is yOffset + selY, and each row holds two levels. For example,
                    // yOffset 3, selY 1 and selX 1 give 6 + 2 + 1 = 9.
                    LevelInfo l = Game1.instance.gameLevels[yOffset*2+(selY*2)+selX];
                    if (l.unlocked) {
                        Aldanex.Audio.Instance.Manager.playSound("menuClick", 100);
                        GameScreen m3Screen = this.mainGame.getScreen("m3game");
                        // The game screen's content is loaded on first use, before the level index
                        // is set and the screen changes.
                        if (!m3Screen.isLoaded) {
                            m3Screen.loadContent();
                        }
                        Game1.instance.gameLevels.currentLevelIndex = yOffset*2+(selY*2)+selX;
                        this.mainGame.changeScreen("m3game", null);
                    }
                }
                // selX only ever takes the values 0 and 1.
                if (input.playerInputs[LogicalGamerIndex.One].buttonHit(Buttons.DPadRight) && selX==0) {
                    selX++;
                    Aldanex.Audio.Instance.Manager.playSound("menuSelect", 100);
                }
                if (input.playerInputs[LogicalGamerIndex.One].buttonHit(Buttons.DPadLeft) && selX == 1) {
                    selX--;
                    Aldanex.Audio.Instance.Manager.playSound("menuSelect", 100);
                }
                // From the bottom row, up moves the cursor; from the top row, it scrolls if rows
                // are hidden above. Resetting slideDelay restarts the hold-to-repeat timer.
                if (input.playerInputs[LogicalGamerIndex.One].buttonHit(Buttons.DPadUp)) {
                    slideDelay = 0;
                    if (selY == 1) {
                        selY = 0;
                        Aldanex.Audio.Instance.Manager.playSound("menuSelect", 100);
                    } else {
                        if (yOffset > 0) {
                            slideGrid(-1);
                        }
                    }
                }
                if (input.playerInputs[LogicalGamerIndex.One].buttonHit(Buttons.DPadDown)) {
                    slideDelay = 0;
                    if (selY == 0) {
                        selY = 1;
                        Aldanex.Audio.Instance.Manager.playSound("menuSelect", 100);
                    } else {
                        // The highest yOffset is levelCount/2 - 2, which keeps two full rows
                        // visible. For 10 levels there are 5 rows, so the maximum is 3, showing
                        // rows 3 and 4.
                        if (yOffset < Game1.instance.gameLevels.levelCount / 2 - 2) {
                            slideGrid(1);
                        }
                    }
                }
                // While held, slideDelay gains 2 and then loses 1 at the end of the update, a net
                // gain of 1 per update. After about 40 updates it reaches 40 and each further
                // update starts a slide. slideDelay stays near 40 between slides because this
                // block is skipped while sliding.
                if (input.playerInputs[LogicalGamerIndex.One].buttonDown(Buttons.DPadUp) && selY==0) {
                    if (!sliding && slideDelay < 40) {
                        slideDelay+=2;
                    } else {
                        if (yOffset > 0) {
                            slideGrid(-1);
                        }
                    }
                }
                if (input.playerInputs[LogicalGamerIndex.One].buttonDown(Buttons.DPadDown) && selY == 1) {
                    if (!sliding && slideDelay < 40) {
                        slideDelay+=2;
                    } else {
                        if (yOffset < Game1.instance.gameLevels.levelCount / 2 - 2) {
                            slideGrid(1);
                        }
                    }
                }
                // Counts slideDelay back down toward 0 on every non-sliding update.
                if (slideDelay == 0) {
                    slideDelay = 0;
                } else slideDelay--;
            }
        }
    }
    public override void draw() {
        base.draw();
        spriteBatch.Begin();
        spriteBatch.Draw(treasureMap, new Rectangle(0, 0, MintGame.SCREENW, MintGame.SCREENH), Color.White);
        spriteBatch.End();
        // The current scissor rectangle is saved and restored once the clipped batch ends.
        Rectangle scrissor = this.mainGame.GraphicsDevice.ScissorRectangle;
        // The clip area is x 200–1100 and y 130–590, so thumbnails sliding past the two visible
        // rows are cut off.
        this.mainGame.GraphicsDevice.ScissorRectangle = new Rectangle(200, 130, 900, 460);
        spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, scissorOn);
        for (int i = 0; i < 2; i++) {
            // Every row is drawn, and the scissor hides those outside the window. With an odd
            // levelCount, integer division leaves out the last level.
            for (int j = 0; j < Game1.instance.gameLevels.levelCount/2; j++) {
                LevelInfo l = Game1.instance.gameLevels[j*2+i];
                Texture2D tex = l.levelThumb;
                int xPos = 215+i*500;
                // For example, j = 4, yOffset 3 and slideY 0 give 140 + 920 − 690 = 370, the
                // second visible row.
                int yPos = 130 + 10 + j * vDiff - (yOffset*vDiff) - slideY;
                if (l.unlocked) {
                    if (tex != null) {
                        spriteBatch.Draw(tex, new Rectangle(xPos, yPos, 350, 215), Color.White);
                    } else {
                        spriteBatch.Draw(noThumb, new Rectangle(xPos, yPos, 350, 215), Color.White);
                    }
                } else {
                    spriteBatch.Draw(levelLocked, new Rectangle(xPos, yPos, 350, 215), Color.White);
                }
            }
        }
        //draw the selection
        //update the text
        LevelInfo sel = Game1.instance.gameLevels[yOffset * 2 + (selY * 2) + selX];
        // Falls back to "Level" plus the level number when the name is null or empty.
        string title = sel.levelName != null && sel.levelName != "" ? sel.levelName : "Level " + sel.levelNumber;
        // The highlight uses only selX and selY, so it stays in its slot while the thumbnails
        // slide beneath it.
        spriteBatch.Draw(levelSelect, new Rectangle(215 + selX * 500, 130 + 10 + selY * vDiff, 350, 215), Color.White);
        spriteBatch.End();
        this.mainGame.GraphicsDevice.ScissorRectangle = scrissor;
        spriteBatch.Begin();
        // Both strings are centered horizontally on x = 640 by subtracting half their measured
        // width.
        spriteBatch.DrawString(titleFont, "LEVEL SELECT", new Vector2(640 - titleFont.MeasureString("LEVEL SELECT").X / 2, 50), Color.White);
        spriteBatch.DrawString(levelFont, title, new Vector2(640 - levelFont.MeasureString(title).X / 2, 620), Color.White);
        spriteBatch.End();
    }
}
