/*
 * A grid-bound pickup that takes the manager's mazeGrid when it wakes, then each frame checks its
 * cell for the player flag and, on the first hit, plays a sound and hides itself.
 */
using UnityEngine;

public class Pickup : MonoBehaviour
{
	public bool collected;
	public int cellX;
	public int cellY;
	protected int id;
	protected Maze mazeGrid;
	SpriteRenderer sprite;
	AudioSource sfx;
	public ParticleSystem sparkles;

	protected virtual void Awake()
	{
		MazeManager manager = GetComponentInParent<MazeManager>();
		mazeGrid = manager.mazeGrid;
		sprite = GetComponent<SpriteRenderer>();
		sfx = GetComponent<AudioSource>();
	}

	protected virtual void Update()
	{
		if (!collected && mazeGrid[cellX, cellY].Contains(MazeValues.DIR_Player))
		{
			sfx.Play();
			sprite.enabled = false;
			sparkles.Stop();
			collected = true;
		}
	}
}
