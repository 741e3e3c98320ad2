using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

/// <summary>
/// Object that stores and retrieves player information
/// </summary>
public class playerData
{
    public int volume;
    public int sound;

    /// <summary>
    /// Establish default values in constructor.
    /// </summary>
    public playerData()
    {
        volume = 70;
        sound = 70;
    }

    /// <summary>
    /// Called if storage device has been selected, saves player data to device.
    /// </summary>
    /// <returns></returns>
    public bool pushToFile()
    {
        // The container and file names here must match the ones pullFromFile loads from, or saved
        // settings are never found again.
        return M3Game.Game1.instance.playerSave.Save("SpacePopperData", "userData.xml", saveData);
    }

    /// <summary>
    /// Tries to pull in player data, if fails, loads defaults.
    /// </summary>
    /// <returns></returns>
    public bool pullFromFile()
    {
        // On a failed load the fields keep their current values, which are the constructor
        // defaults of 70 unless changed, and the audio manager is left untouched.
        if (!M3Game.Game1.instance.playerSave.Load("SpacePopperData", "userData.xml", loadData))
            return false;

        // The loaded values are pushed to the audio manager only after a successful load.
        Aldanex.Audio.Instance.Manager.musicVolume = volume;
        Aldanex.Audio.Instance.Manager.soundVolume = sound;

        return true;
    }

    /// <summary>
    /// Deserializes play data.
    /// </summary>
    /// <param name="stream"></param>
    protected void loadData(System.IO.Stream stream)
    {
        // XmlSerializer creates a separate playerData, running the constructor first, so any field
        // missing from the file keeps the default of 70 before being copied over.
        playerData data = (playerData)(new System.Xml.Serialization.XmlSerializer(typeof(playerData))).Deserialize(stream);
        if (data == null) return;

        this.volume = data.volume;
        this.sound = data.sound;
    }

    /// <summary>
    /// Serializes player data.
    /// </summary>
    /// <param name="stream"></param>
    protected void saveData(System.IO.Stream stream)
    {
        // The public fields volume and sound are what get written, so renaming them changes the
        // XML and older files will no longer map onto them.
        System.Xml.Serialization.XmlSerializer xr = new System.Xml.Serialization.XmlSerializer(typeof(playerData));
        xr.Serialize(stream, this);
    }
}
