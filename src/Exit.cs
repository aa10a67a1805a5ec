using UnityEngine;

/// <summary>
/// The way out. MazeManager places it on an edge; side is that edge's direction.
/// </summary>
public class Exit : MonoBehaviour
{
	public int cellX;
	public int cellY;
	public int side;
}
