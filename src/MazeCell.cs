/// <summary>
/// One cell of a maze grid and the flags it holds (see MazeValues).
/// </summary>
public class MazeCell
{
	public int x;
	public int y;
	public int contents;

	public MazeCell()
	{
	}

	public MazeCell(int x, int y)
	{
		this.x = x;
		this.y = y;
	}

	public void Put(int flags)
	{
		contents |= flags;
	}

	public void Remove(int flags)
	{
		contents &= ~flags;
	}

	public bool Contains(int flags)
	{
		return (contents & flags) == flags;
	}

	/// <summary>
	/// No passage leads through the cell: a wall in the final grid, an unvisited cell while carving.
	/// </summary>
	public bool Closed()
	{
		return (contents & (MazeValues.DIR_U | MazeValues.DIR_D | MazeValues.DIR_R | MazeValues.DIR_L)) == 0;
	}
}
