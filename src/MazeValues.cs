using UnityEngine;

/// <summary>
/// The flags a maze cell can hold. The four directions are the passages; the rest mark what stands
/// on the cell. Up is toward lower y.
/// </summary>
public static class MazeValues
{
	public const int DIR_U = 1;
	public const int DIR_D = 2;
	public const int DIR_R = 4;
	public const int DIR_L = 8;
	public const int DIR_Exit = 16;
	public const int DIR_Basilisk = 32;
	public const int DIR_Player = 64;
	public const int DIR_Item = 128;
	public const int DIR_Clutter = 256;
	public const int DIR_Pickup = 512;

	public static int[] dirList = { DIR_U, DIR_D, DIR_R, DIR_L };

	public static void ShuffleDirList()
	{
		for (int i = dirList.Length - 1; i > 0; i--)
		{
			int j = Random.Range(0, i + 1);
			int temp = dirList[i];
			dirList[i] = dirList[j];
			dirList[j] = temp;
		}
	}

	public static int GetReverseDirection(int dir)
	{
		switch (dir)
		{
			case DIR_U: return DIR_D;
			case DIR_D: return DIR_U;
			case DIR_R: return DIR_L;
			case DIR_L: return DIR_R;
		}
		return 0;
	}

	/// <summary>
	/// The z rotation that turns something drawn facing up toward dir.
	/// </summary>
	public static float GetDirDegrees(int dir)
	{
		switch (dir)
		{
			case DIR_L: return 90;
			case DIR_D: return 180;
			case DIR_R: return 270;
		}
		return 0;
	}

	/// <summary>
	/// The word for dir in animation names, such as Idle_Left.
	/// </summary>
	public static string DirName(int dir)
	{
		switch (dir)
		{
			case DIR_U: return "Up";
			case DIR_D: return "Down";
			case DIR_R: return "Right";
			case DIR_L: return "Left";
		}
		return "";
	}
}
