/// <summary>
/// A pickup worth value. Collecting it takes it off its cell and adds it to the maze's counter.
/// </summary>
public class Gold : Pickup
{
	public int value;

	protected override void Update()
	{
		if (!collected && mazeGrid[cellX, cellY].Contains(MazeValues.DIR_Player))
		{
			mazeGrid[cellX, cellY].Remove(MazeValues.DIR_Pickup);
			GetComponentInParent<MazeManager>().CollectGold(value);
		}
		base.Update();
	}
}
