using UnityEngine;

/// <summary>
/// Appears ahead of the player once the light has faded. It chases while it sees the player (same
/// row or column, nothing closed between) and its gaze slows the player; otherwise it roams, keeping
/// its way and turning at random where the corridor turns or ends.
/// </summary>
public class Basilisk : GridHopper
{
	public float roamDelay;
	public float chaseDelay;
	public float gazeSlowdown;
	public int forwardDir;

	bool hunting = true;
	bool gazing;

	protected override void Awake()
	{
		base.Awake();

		id = MazeValues.DIR_Basilisk;
	}

	void Update()
	{
		if (mazeObj.pause || !hunting)
		{
			return;
		}

		Player player = mazeObj.player;
		if (player.cellX == cellX && player.cellY == cellY)
		{
			hunting = false;
			mazeObj.basiliskWon = true;
			return;
		}

		int sightDir = LookFor(player);
		if ((sightDir != 0) != gazing)
		{
			gazing = sightDir != 0;
			player.moveDelay += gazing ? gazeSlowdown : -gazeSlowdown;
		}

		moveDelay = gazing ? chaseDelay : roamDelay;
		if (!CheckMoveDelayOver())
		{
			return;
		}

		if (gazing)
		{
			Hop(sightDir);
		}
		else if (!Hop(forwardDir))
		{
			Turn();
		}
	}

	void Turn()
	{
		int back = MazeValues.GetReverseDirection(forwardDir);
		MazeValues.ShuffleDirList();
		foreach (int dir in MazeValues.dirList)
		{
			if (dir != back && Hop(dir))
			{
				return;
			}
		}
		Hop(back);
	}

	/// <summary>
	/// The direction toward the player when only open cells lie between, else 0.
	/// </summary>
	int LookFor(Player player)
	{
		int dir;
		if (player.cellX == cellX)
		{
			dir = player.cellY < cellY ? MazeValues.DIR_U : MazeValues.DIR_D;
		}
		else if (player.cellY == cellY)
		{
			dir = player.cellX > cellX ? MazeValues.DIR_R : MazeValues.DIR_L;
		}
		else
		{
			return 0;
		}

		int x = cellX;
		int y = cellY;
		while (x != player.cellX || y != player.cellY)
		{
			x += dir == MazeValues.DIR_R ? 1 : dir == MazeValues.DIR_L ? -1 : 0;
			y += dir == MazeValues.DIR_D ? 1 : dir == MazeValues.DIR_U ? -1 : 0;
			if (mazeGrid[x, y].Closed())
			{
				return 0;
			}
		}
		return dir;
	}

	/// <summary>
	/// Moves straight to the cell and faces dir.
	/// </summary>
	public void Teleport(int x, int y, int dir)
	{
		MoveTo(x, y);
		ChangeAnimation(dir);
	}

	public void PlayerEscaped()
	{
		hunting = false;
	}

	protected override void ChangeAnimation(int dir)
	{
		forwardDir = dir;
		sprite.state.SetAnimation(0, "Move_" + MazeValues.DirName(dir), true);
	}
}
