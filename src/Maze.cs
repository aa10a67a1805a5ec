/// <summary>
/// A grid of cells indexed [x, y]. Rows is the x extent and Columns the y extent.
/// </summary>
public class Maze
{
	MazeCell[,] cells;

	public Maze(int rows, int columns)
	{
		cells = new MazeCell[rows, columns];
		for (int x = 0; x < rows; x++)
		{
			for (int y = 0; y < columns; y++)
			{
				cells[x, y] = new MazeCell(x, y);
			}
		}
	}

	public MazeCell this[int x, int y]
	{
		get { return cells[x, y]; }
	}

	public int Rows
	{
		get { return cells.GetLength(0); }
	}

	public int Columns
	{
		get { return cells.GetLength(1); }
	}
}
