/*
 * Holds the fixed table of puzzle levels and the per-level progress record that gets saved. Each
 * LevelInfo carries layout data and owns a levelSaveInfo keyed by level number. levelsInfo looks
 * levels up by number rather than by array position, and loads preview thumbnails for those levels
 * that have one. The save records are what saveInfoCombiner merges with the file.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

public class LevelInfo
{
    /// <summary>
    /// Starting position on the board; it stays -1 when a level does not set it, as the level 9
    /// entry does not.
    /// </summary>
    public int startX;
    public int startY;

    public int randSeed;
    public String maskFile;
    public int targetScore;

    public Texture2D levelThumb;

    public string levelName;

    private int _levelNumber;

    public LevelInfo()
    {
        saveInfo = new levelSaveInfo();
        startX = -1;
        startY = -1;
    }

    /// <summary>
    /// Created in the constructor, so the levelNumber and unlocked setters used in object
    /// initializers have a record to write to.
    /// </summary>
    public levelSaveInfo saveInfo
    {
        get;
        protected set;
    }

    public int levelNumber
    {
        get { return _levelNumber; }
        // Mirrors the number into the save record, which is how saved progress is matched back to
        // this level.
        set { _levelNumber = value; saveInfo.levelNumber = value; }
    }

    /// <summary>
    /// Reads and writes the save record's completed flag, so this value is what gets persisted and
    /// merged.
    /// </summary>
    public bool unlocked
    {
        get { return saveInfo.completed; }
        set { saveInfo.completed = value;  }
    }


}
/// <summary>
/// Three per-block flags with no behavior of their own.
/// </summary>
public class blockInfo
{
    public bool unmasked;
    public bool frozen;
    public bool painted;

    public blockInfo() { }
    
}


public class levelSaveInfo
{
    public int levelNumber;
    public bool completed;

    /// <summary>
    /// Records match on level number alone; a null argument is never a match.
    /// </summary>
    public bool isSame(levelSaveInfo comp)
    {
        if (comp == null) return false;
        if (comp.levelNumber == levelNumber) return true;
        return false;
    }

    /// <summary>
    /// Merging only ever sets completed and never clears it, so progress from either side survives.
    /// nInfo must not be null.
    /// </summary>
    public void mergeWith(levelSaveInfo nInfo)
    {
        if (nInfo.completed) completed = true;
    }


    public levelSaveInfo() { }


}


public class levelsInfo
{
    /// <summary>
    /// Array order is not level order; lookups go through levelNumber.
    /// </summary>
    LevelInfo[] _levels;
  
    public int currentLevelIndex;
    public LevelInfo[] lLevels
    {
        get { return _levels; }
        protected set { _levels = value; }
    }
    /// <summary>
    /// The index is zero-based and maps to levelNumber index+1 by linear search: this[0] returns
    /// the entry numbered 1, the fifth in the array. The getter returns null when no entry matches;
    /// the setter replaces every slot whose number matches and does nothing otherwise.
    /// </summary>
    public LevelInfo this[int index]
    {
        get
        {
            foreach( LevelInfo inf in _levels )
            {
                if (inf.levelNumber == index + 1) return inf;
            }
            return null;
        }
        set
        {
            int i = 0;
            foreach (LevelInfo inf in _levels)
            {
                if (inf.levelNumber == index + 1) _levels[i] = value;
                i++;
            }
        }
    }

    public int levelCount
    {
        get { return _levels.Length; }
    }

    /// <summary>
    /// currentLevelIndex is zero-based like the indexer, so 0 gives level 1 and an unmatched index
    /// gives null.
    /// </summary>
    public LevelInfo currentLevel
    {
        get { return this[currentLevelIndex]; }
    }

    public levelsInfo()
    {
        // Eighteen entries numbered 1 to 18, each once, so indexes 0 to 17 all resolve. Levels 1
        // and 9 start with completed set. Some mask files are shared, such as saucer for levels 4
        // and 6 and falc for 13 and 18.
        _levels = new LevelInfo[] { 
           
            new LevelInfo() {
                levelNumber =10,
                randSeed = 1,
                maskFile = @"Match3\Levels\invader.xml",
                targetScore = 35000,
                startX = 6,
                startY = 4,
            },
            new LevelInfo() {
                levelNumber = 5,
                randSeed = 2,
                maskFile = @"Match3\Levels\x.xml",
                targetScore = 13000,
                startX = 6, 
                startY = 3,
            },
           
            new LevelInfo() {
                levelNumber = 3,
                randSeed = 3,
                maskFile = @"Match3\Levels\invaderbase.xml",
                targetScore = 8000,
                startX = 6, 
                startY = 3,
            },
        
            new LevelInfo() { 
                levelNumber = 4,
                randSeed = 4,
                maskFile = @"Match3\Levels\saucer.xml",
                targetScore = 10000,
                startX = 6, 
                startY = 3,
            },
            new LevelInfo() { 
                levelNumber = 1,
                randSeed = 5,
                maskFile = @"Match3\Levels\ship.xml", 
                targetScore = 5000,
                startX = 6, 
                startY = 4,
                unlocked = true
            },
            new LevelInfo() { 
                levelNumber = 2,
                randSeed = 6,
                maskFile = @"Match3\Levels\ship2.xml", 
                targetScore = 6000,
                startX = 6, 
                startY = 3,
            },       
           new LevelInfo() {
                levelNumber = 11,
                randSeed = 7,
                maskFile = @"Match3\Levels\alienHard.xml",
                targetScore = 39000,
                startX = 6, 
                startY = 4,
            },
           new LevelInfo() {
                levelNumber = 12,
                randSeed = 8,
                maskFile = @"Match3\Levels\boxFroz.xml",
                targetScore = 45000,
                startX = 6, 
                startY = 1,
            },

            new LevelInfo() {
                levelNumber = 13,
                randSeed = 9,
                maskFile = @"Match3\Levels\falc.xml",
                targetScore = 50000,
                startX = 5, 
                startY = 3,
            },
            new LevelInfo() {
                levelNumber = 14,
                randSeed = 10,
                maskFile = @"Match3\Levels\moon.xml",
                targetScore = 56000,
                startX = 5, 
                startY = 4,
            },
             new LevelInfo() {
                levelNumber = 15,
                randSeed = 6,
                maskFile = @"Match3\Levels\moonHard.xml",
                targetScore = 62000,
                startX = 5, 
                startY = 4,
            },
           
             new LevelInfo() {
                levelNumber = 7,
                randSeed = 4,
                maskFile = @"Match3\Levels\ring.xml",
                targetScore = 20000,
                startX = 6, 
                startY = 2,
            },
             new LevelInfo() {
                levelNumber = 16,
                randSeed = 5,
                maskFile = @"Match3\Levels\ringHard.xml",
                targetScore = 69000,
                startX = 6, 
                startY = 2,
            },
             
             new LevelInfo() { 
                levelNumber = 6,
                randSeed = 6,
                maskFile = @"Match3\Levels\saucer.xml",
                targetScore = 15000,
                startX = 6, 
                startY = 3,
            },
            
              new LevelInfo() { 
                levelNumber = 8,
                randSeed = 7,
                maskFile = @"Match3\Levels\ufo.xml", 
                targetScore = 24000,
                startX = 6, 
                startY = 3,
            },

           new LevelInfo() { 
                levelNumber = 17,
                randSeed = 8,
                maskFile = @"Match3\Levels\ufoHard.xml", 
                targetScore = 80000,
                startX = 6, 
                startY = 2,
            },
            new LevelInfo() {
                levelNumber = 18,
                randSeed = 9,
                maskFile = @"Match3\Levels\falc.xml",
                targetScore = 90000,
                startX = 5, 
                startY = 3,
            },  
             new LevelInfo() {
                levelNumber = 9,
                randSeed = 8,
                maskFile = @"Match3\Levels\dartShip.xml", 
                targetScore = 28000,
                unlocked = true
            }
        };
    }
    public void loadContent(ContentManager content)
    {
        foreach (LevelInfo li in _levels)
        {
            // Checks for the built asset on disk first, relative to the working directory, with
            // backslashes turned into slashes: ship.xml gives
            // Content/Match3/Levels/ship.xml_preview.xnb. Levels without a preview keep a null
            // thumbnail.
            if (System.IO.File.Exists(("Content/" + li.maskFile + "_preview.xnb").Replace('\\', '/')))
            {
                li.levelThumb = content.Load<Texture2D>(li.maskFile + "_preview");
            }
        }
    }

}
