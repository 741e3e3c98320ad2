/// <summary>
/// Same as the tile list it extends, but with a single dynamite bomb entry, all of it built by
/// overriding createBlocks.
/// </summary>
public class PowerUpList : BlockList
{
	public PowerUpList() : base()
	{
	}

	protected override void createBlocks()
	{
		blocks.Add(new BombBlockInfo("Match3/Tiles/overlay/dynamite", "first", 2));

		setAllAvailable();
	}
}
