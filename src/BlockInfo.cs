using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Aldanex.Particles;

/// <summary>
/// Describes one kind of block. Two BlockInfo instances compare equal only when they share an id
/// and both are matchable.
/// </summary>
public class BlockInfo
{
    public bool available;
    public int weight;                      //Relative (to other blocks) size on a 0-100 scale

    //Private member variables
    private string textureFile;
    private int infoID;
    private static int idPool = 0;

    //Public get-only Member Variables
    public string name { get; protected set; }          //Name (or id) of the specific block
    public Texture2D image { get; protected set; }      //Visual representation of the block
    public bool matchable { get; protected set; }       //Can a match3 block be made from this piece

    //Simple Constructor
    public BlockInfo(string _textureFile, string _name, int _weight)
    {
        textureFile = _textureFile;
        name = _name;
        weight = _weight;

        // Each constructed instance takes the next id from a static counter, so ids are unique per
        // construction. Clones keep the id of their source.
        infoID = idPool++;
        matchable = true;
    }

    //Hide default constructor
    private BlockInfo() { }

    /// <summary>
    /// Called when this block piece is selected
    /// </summary>
    /// <param name="gameLevel"></param>
    /// <param name="piece"></param>
    /// <returns></returns>
    public virtual bool onSelect(Level gameLevel, Match3Piece piece)
    {
        return true;
    }

    public virtual void LoadContent(ContentManager content)
    {
        image = content.Load<Texture2D>(textureFile);
    }

    /// <summary>
    /// Shallow copies this object
    /// </summary>
    /// <returns></returns>
    public virtual BlockInfo Clone()
    {
        // MemberwiseClone already copies infoID. The clone shares the loaded texture with its
        // source.
        BlockInfo ret = (BlockInfo)this.MemberwiseClone();
        ret.infoID = this.infoID;
        return ret;
    }

    /// <summary>
    /// Equality ignores name and texture. It is true for the same reference (even a non-matchable
    /// one), false if either side is null, and otherwise needs an equal id and both sides
    /// matchable.
    /// </summary>
    public static bool operator ==(BlockInfo a, BlockInfo b)
    {
        if (System.Object.ReferenceEquals(a, b)) return true;

        if ((object)a == null || (object)b == null)
            return false;

        return (a.infoID == b.infoID && a.matchable == true && b.matchable == true);
    }

    public static bool operator !=(BlockInfo a, BlockInfo b)
    {
        // != is not always the negation of ==. One non-matchable instance compared with itself is
        // both == and !=.
        return (!(a == b) || ((object)a != null && (!a.matchable || !b.matchable)));
    }

}

/// <summary>
/// Bomb block. It never forms a match and clears its own cell when selected.
/// </summary>
public class BombBlockInfo : BlockInfo
{
    public BombBlockInfo(string _textureFile, string _name, int _weight) : base(_textureFile, _name, _weight) 
    { 
        matchable = false;
    }

    public override bool onSelect(Level gameLevel, Match3Piece piece)
    {
        // Removes the selected piece from the grid. The false return is the opposite of the base
        // class.
        gameLevel.killBlock(piece.gridX, piece.gridY);
        return false;
    }
}
