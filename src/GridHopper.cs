using UnityEngine;
using Spine.Unity;

/// <summary>
/// Something that hops from cell to cell on the maze grid, carrying its id flag with it and waiting
/// moveDelay seconds of game time between hops.
/// </summary>
public abstract class GridHopper : MonoBehaviour
{
	public int cellX;
	public int cellY;
	public float moveDelay;

	protected int id;
	protected MazeManager mazeObj;
	protected Maze mazeGrid;
	protected SkeletonAnimation sprite;
	AudioSource sfxSource;
	float lastHopTime = float.NegativeInfinity;

	protected virtual void Awake()
	{
		mazeObj = GetComponentInParent<MazeManager>();
		mazeGrid = mazeObj.mazeGrid;
		sprite = GetComponentInChildren<SkeletonAnimation>();
		sfxSource = GetComponent<AudioSource>();
	}

	protected virtual void Start()
	{
	}

	protected bool CheckMoveDelayOver()
	{
		return Time.time - lastHopTime >= moveDelay;
	}

	/// <summary>
	/// Moves one cell in dir unless that cell is closed.
	/// </summary>
	protected bool Hop(int dir)
	{
		int x = cellX;
		int y = cellY;
		switch (dir)
		{
			case MazeValues.DIR_U: y--; break;
			case MazeValues.DIR_D: y++; break;
			case MazeValues.DIR_R: x++; break;
			case MazeValues.DIR_L: x--; break;
			default: return false;
		}

		if (mazeGrid[x, y].Closed())
		{
			return false;
		}

		MoveTo(x, y);
		ChangeAnimation(dir);
		lastHopTime = Time.time;
		return true;
	}

	/// <summary>
	/// Carries the id flag to the cell and stands on it.
	/// </summary>
	protected void MoveTo(int x, int y)
	{
		mazeGrid[cellX, cellY].Remove(id);
		cellX = x;
		cellY = y;
		mazeGrid[cellX, cellY].Put(id);
		transform.position = new Vector2(cellX * mazeObj.squareSize, -cellY * mazeObj.squareSize);
	}

	protected abstract void ChangeAnimation(int dir);

	protected void PlaySFX(AudioClip clip, bool oneShot, float volume)
	{
		PlaySFX(clip, oneShot, volume, sfxSource);
	}

	/// <summary>
	/// A one-shot plays over what the source is playing; otherwise the clip replaces it.
	/// </summary>
	protected void PlaySFX(AudioClip clip, bool oneShot, float volume, AudioSource source)
	{
		if (oneShot)
		{
			source.PlayOneShot(clip, volume);
		}
		else
		{
			source.clip = clip;
			source.volume = volume;
			source.Play();
		}
	}
}
