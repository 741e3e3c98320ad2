/*
 * Keeps one merged list of level progress records and moves it between the levels table and the
 * save file. pullFromLevelsInfo and loadData add or merge records into the list, and
 * pushToLevelsInfo copies completion back into the levels. pushToFile and pullFromFile serialize
 * the list as XML through the player save storage. Merges only ever set completed.
 */
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Serialization;
using EasyStorage;
using M3Game;

public class saveInfoCombiner
{
    private List<levelSaveInfo> saveInfo;

    public saveInfoCombiner()
    {
        saveInfo = new List<levelSaveInfo>();  
    }

    /// <summary>
    /// For each level, every held record with its number is merged into the level's own record.
    /// </summary>
    public void pushToLevelsInfo(levelsInfo info)
    {
        foreach (LevelInfo inf in info.lLevels)
        {
            foreach (levelSaveInfo sInf in saveInfo)
            {
                if (sInf.isSame(inf.saveInfo))
                {
                    inf.saveInfo.mergeWith(sInf);
                }
            }

        }
    }
    public void pullFromLevelsInfo(levelsInfo info)
    {
        List<levelSaveInfo> newInfos = new List<levelSaveInfo>();
        bool foundOne;
        //add any levels from the level info that don't occur here
        foreach (LevelInfo inf in info.lLevels)
        {
            foundOne = false;
            foreach (levelSaveInfo sInf in saveInfo)
            {
                if (sInf.isSame(inf.saveInfo))
                {
                    sInf.mergeWith(inf.saveInfo);
                    foundOne = true;
                }
            }
            // The level's own record object is added, not a copy, so it stays shared with the
            // level. New records are collected first because adding to saveInfo inside its foreach
            // would throw.
            if ((!foundOne) && (inf.saveInfo != null)) newInfos.Add(inf.saveInfo);

        }
        foreach (levelSaveInfo nInf in newInfos)
        {
            saveInfo.Add(nInf);
        }
    }
    public bool pushToFile()
    {
        return M3Game.Game1.instance.playerSave.Save("SpacePopperData", "levelData.xml", new FileAction(saveData));
    }
    public bool pullFromFile()
    {
        return M3Game.Game1.instance.playerSave.Load("SpacePopperData", "levelData.xml", new FileAction(loadData));
    }     

    protected void loadData(Stream stream)
    {
        List<levelSaveInfo> nSaveInfo;

        XmlSerializer serializer = new XmlSerializer(typeof(List<levelSaveInfo>));
        nSaveInfo = (List<levelSaveInfo>)serializer.Deserialize(stream);

        if (nSaveInfo != null)
        {
            //We have loaded, now merge them with what we already have.

            List<levelSaveInfo> newInfos = new List<levelSaveInfo>();
            bool  foundOne;
                        
            foreach( levelSaveInfo inf in nSaveInfo )
            {
                foundOne = false;
                foreach (levelSaveInfo sInf in saveInfo)
                {
                    // Loaded records are merged the same way as in pullFromLevelsInfo, and records
                    // already held are never removed.
                    if (sInf.isSame(inf))
                    {
                        sInf.mergeWith(inf);
                        foundOne = true;
                    }
                }
                if ((!foundOne) && (inf != null)) newInfos.Add(inf);

            }
            foreach (levelSaveInfo nInf in newInfos)
            {
                saveInfo.Add(nInf);
            }
        }

    }
    protected void saveData(Stream stream)
    {
        XmlSerializer serializer = new XmlSerializer(typeof(List<levelSaveInfo>));
        // Writes the public fields levelNumber and completed of every held record.
        serializer.Serialize(stream, saveInfo);
    }
}
