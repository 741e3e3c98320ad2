/*
 * Holds the tile types, each with an availability flag. The constructor builds the list through
 * the virtual createBlocks, which subclasses override to supply a different set, and that method
 * marks every entry available. setAvailable and setUnavailable first reset every entry and then
 * match entries by name, and a null list counts as naming no entries. LoadContent loads each
 * entry's content.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;

public class BlockList
{
	public List<BlockInfo> blocks
	{
		get;
		protected set;
	}

	public BlockList()
	{
		blocks = new List<BlockInfo>();

		// The virtual call runs a subclass's override before that subclass's own constructor body.
		createBlocks();
	}

	protected virtual void createBlocks()
	{
		blocks.Add(new BlockInfo("Match3/Tiles/overlay/ast", "first", 100));
		blocks.Add(new BlockInfo("Match3/Tiles/overlay/earth", "second", 100));
		blocks.Add(new BlockInfo("Match3/Tiles/overlay/greenDisk", "third", 100));
		blocks.Add(new BlockInfo("Match3/Tiles/overlay/sun", "fifth", 100));
		blocks.Add(new BlockInfo("Match3/Tiles/overlay/blue", "sixth", 100));

		setAllAvailable();
	}

	/// <summary>
	/// Passing ["first"] leaves only the ast tile available, and names that match no entry are
	/// ignored.
	/// </summary>
	public void setAvailable(List<string> available)
	{
		foreach (BlockInfo bi in blocks)
		{
			bi.available = false;

			if (available != null)
				foreach (string name in available)
				{
					if (bi.name == name)
					{
						bi.available = true;
					}
				}
		}
	}

	public void setUnavailable(List<string> unavailable)
	{
		foreach (BlockInfo bi in blocks)
		{
			bi.available = true;

			if (unavailable != null)
				foreach (string name in unavailable)
				{
					if (bi.name == name)
					{
						bi.available = false;
					}
				}
		}
	}

	public void setAllAvailable()
	{
		setUnavailable(null);
	}

	public void setAllUnavailable()
	{
		setAvailable(null);
	}

	/// <summary>
	/// After clear, blocks is null, so any later call on this list throws NullReferenceException.
	/// </summary>
	public void clear()
	{
		blocks.Clear();
		blocks = null;
	}

	public void LoadContent(ContentManager content)
	{

		foreach (BlockInfo bi in blocks)
		{
			bi.LoadContent(content);
		}
	}
}
