/*
 * Builds a random maze level and runs its session. On Start it reads optional settings and
 * generates the layout. It then draws the walls and places the player, entrance, exit, clutter,
 * key and gold. Generation carves several random paths on a rows by columns grid, merges them,
 * then expands the result into mazeGrid at twice the resolution so corridors and walls get cells
 * of their own. Each placed object marks its cell in mazeGrid with a flag, and later placement
 * steps and pickups read those flags. Each frame, Update handles the instruction timer, pause
 * input and the end screens, which appear once EndGameCountdown sets gameOver.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Tilemaps;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using System;
using UnityEngine.Analytics;

public class MazeManager : MonoBehaviour
{
	public MainMenuManager menu;
	public bool gameOver = false;
	/// <summary>
	/// Seconds of scaled time that EndGameCountdown waits before setting gameOver.
	/// </summary>
	public float endGameDelay;
	public bool basiliskWon = false;
	public bool pause = false;
	public GameObject pauseScreen;
	public PauseButton pauseButton;

	AudioSource musicSource;
	public AudioClip mus_fade;
	public AudioClip mus_baschase;
	public AudioClip mus_lose;
	public AudioClip mus_win;

	public Sprite[] goldIconList;
	public Image goldIcon;
	public Text goldCounter;
	public int goldCollected;

	public GameObject hudInstr;
	public GameObject hudGameOver;
	public GameObject hudVictory;
	/// <summary>
	/// Seconds the instruction HUD stays up; Update counts it down with scaled time, so it freezes
	/// while paused.
	/// </summary>
	public float hudInstrTime = 0;

	public GameObject arrows;

	public Tile[] wallSprites;
	public Tilemap wallTilemap;
	public SpriteRenderer background;
	public float perCluttered;
	public SpriteRenderer clutterObj;
	public Sprite[] clutterSprites;
	public Player chosenCharacter;
	public Player player;
	public Basilisk basilisk;
	public GameObject entrance;
	public Exit exit;
	public Pickup key;

	/// <summary>
	/// Stays 3 unless a MazeSettings object overrides it; it scales the gold count through perGold
	/// and picks the PickGold tier.
	/// </summary>
	int difficulty = 3;
	public float perGold;
	/// <summary>
	/// Subtracted from difficulty * 0.1 in GetSettings to give perGold.
	/// </summary>
	public float perGoldMinus = 0;
	public Gold[] goldTypes;
	
	/// <summary>
	/// Extra cells added on every side of mazeGrid; logical cell (0,0) sits at mazeGrid[border,
	/// border].
	/// </summary>
	public int border = 0;
	public int rows;
	public int columns;
	/// <summary>
	/// World units per mazeGrid cell; a cell (x, y) is drawn at (x * squareSize, -y * squareSize),
	/// so y grows downward on screen.
	/// </summary>
	public float squareSize = 0.64f;
	/// <summary>
	/// Number of extra random path layers intersected into the second layer before it is merged
	/// into the first.
	/// </summary>
	public int pathGridRounds = 1;

	/// <summary>
	/// Expanded grid that the placement code, pickups and other objects read; its x index runs
	/// along Rows and its y index along Columns.
	/// </summary>
	public Maze mazeGrid;
	
	private void Awake()
	{
		musicSource = GetComponent<AudioSource>();
	}

	// Start is called before the first frame update
	void Start()
	{
		// Settings must be read first, because GenerateMaze sizes the maze and the gold count from
		// rows, columns and perGold.
		GetSettings();
		GenerateMaze();
	}

	private void GetSettings()
	{
		// Without a MazeSettings object, the inspector values and the default difficulty of 3 are
		// kept.
		MazeSettings settings = FindObjectOfType<MazeSettings>();
		if (settings != null)
		{
			chosenCharacter = settings.GetCharacter();
			rows = settings.GetMazeSize();
			// Mazes from settings are always square.
			columns = rows;

			basilisk.roamDelay = settings.GetBasSpeed();
			// Chasing steps 0.05 s faster than roaming; for example, a roam delay of 0.3 gives a
			// chase delay of 0.25.
			basilisk.chaseDelay = basilisk.roamDelay - 0.05f;
			basilisk.gazeSlowdown = settings.GetBasGaze();

			difficulty = settings.GetDifficultyRating();

			// For example, difficulty 5 with perGoldMinus 0.1 gives perGold 0.4, which is 40 gold
			// on a 10x10 maze.
			perGold = (float)(difficulty * 0.1 - perGoldMinus);
		}
	}

	private void Update()
	{
		// Counts the instruction timer down, then hides the HUD once it is still visible.
		if (hudInstrTime > 0)
		{
			hudInstrTime -= Time.deltaTime;
		}
		else if (hudInstr.activeInHierarchy)
		{
			hudInstr.SetActive(false);
		}
		
		if (Input.GetButtonDown("Pause") || Input.GetButtonDown("Cancel"))
		{
			// When the pause button is visible, the key press goes through its OnClick so the
			// button and the pause state stay in step; otherwise Pause is called directly.
			if (!pauseButton.gameObject.activeInHierarchy)
			{
				Pause();
			}
			else
			{
				pauseButton.OnClick();
			}
		}

		// Checking that neither screen is active makes this run once; basiliskWon picks defeat
		// over victory.
		if (gameOver && !hudGameOver.gameObject.activeInHierarchy && !hudVictory.gameObject.activeInHierarchy)
		{
			if (basiliskWon)
			{
				hudGameOver.gameObject.SetActive(true);
			}
			else
			{
				hudVictory.gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Produces the whole level in order: carve and merge the path layers, expand them into
	/// mazeGrid, draw walls, then place the player, exit, clutter, key and gold, each avoiding
	/// cells that earlier steps marked.
	/// </summary>
	private void GenerateMaze()
	{
		if (rows < 4 || columns < 4)
		{
			Debug.LogError("Invalid row or column number.");
		}

		int currX;
		int currY;
		Maze grid1;
		Maze grid2;

		//Create first set of paths
		grid1 = new Maze(rows, columns);
		currX = UnityEngine.Random.Range(0, rows - 1);
		currY = UnityEngine.Random.Range(0, columns - 1);

		CarvePaths(grid1, currX, currY);

		//Create second set of paths
		currX = UnityEngine.Random.Range(0, rows - 1);
		currY = UnityEngine.Random.Range(0, columns - 1);

		grid2 = new Maze(rows, columns);
		CarvePaths(grid2, currX, currY);

		//Create further sets of paths based on pathGridRounds
		for (int i = 0; i < pathGridRounds; i++)
		{
			currX = UnityEngine.Random.Range(0, rows - 1);
			currY = UnityEngine.Random.Range(0, columns - 1);

			Maze tempGrid = new Maze(rows, columns);
			CarvePaths(tempGrid, currX, currY);

			//Combine layers and store in grid2
			for (int x = 0; x < rows; x++)
			{
				for (int y = 0; y < columns; y++)
				{
					// Bitwise AND keeps only the openings that both layers share, so each extra
					// round can only remove openings from grid2.
					grid2[x, y].contents = grid2[x, y].contents & tempGrid[x, y].contents;
				}
			}
		}

		//Combine grid1 and grid2
		for (int x = 0; x < rows; x++)
		{
			for (int y = 0; y < columns; y++)
			{
				// Adding grid2's surviving openings to grid1's tree can create loops; more
				// pathGridRounds leave fewer such extra passages.
				grid1[x, y].Put(grid2[x, y].contents);
			}
		}

		// Each logical cell gets a cell, and so does each gap between neighbours; for example,
		// rows 10 and border 1 give 10 * 2 + 2 - 1 = 21.
		mazeGrid = new Maze(rows * 2 + border * 2 - 1, columns * 2 + border * 2 - 1);

		//Fill maze cell by cell
		for (int x = 0; x < rows; x++)
		{
			for (int y = 0; y < columns; y++)
			{
				MazeCell uniCell = grid1[x, y];
				// Logical cell (x, y) lands on even offsets; for example, x = 3 with border 1 maps
				// to column 7, and the odd cells between are the corridors or walls.
				mazeGrid[border + x * 2, border + y * 2].Put(uniCell.contents);

				if (uniCell.Contains(MazeValues.DIR_U))
				{
					// Opens the in-between cell as a straight corridor in both directions, so that
					// cell is not drawn as a wall.
					mazeGrid[border + x * 2, border + y * 2 - 1].Put(MazeValues.DIR_U + MazeValues.DIR_D);
				}

				if (uniCell.Contains(MazeValues.DIR_D))
				{
					mazeGrid[border + x * 2, border + y * 2 + 1].Put(MazeValues.DIR_U + MazeValues.DIR_D);
				}

				if (uniCell.Contains(MazeValues.DIR_R))
				{
					mazeGrid[border + x * 2 + 1, border + y * 2].Put(MazeValues.DIR_R + MazeValues.DIR_L);
				}

				if (uniCell.Contains(MazeValues.DIR_L))
				{
					mazeGrid[border + x * 2 - 1, border + y * 2].Put(MazeValues.DIR_R + MazeValues.DIR_L);
				}
			}
		}

		//Resize and move background to accomodate maze size and maze position.
		background.size = new Vector2(squareSize * mazeGrid.Rows, squareSize * mazeGrid.Columns);
		// Shifts the background so that cell (0,0)'s centre sits at the origin; for example, 21
		// cells at 0.64 give width 13.44 and x = 6.72 - 0.32 = 6.4.
		background.transform.SetPositionAndRotation(new Vector3(background.size.x / 2 - squareSize / 2, -background.size.y / 2 + squareSize / 2), Quaternion.identity);
		
		//Fill the maze grid with walls
		for (int x = 0; x < mazeGrid.Rows; x++)
		{
			for (int y = 0; y < mazeGrid.Columns; y++)
			{
				// Only closed cells get a tile, chosen from their neighbours; the tilemap y is
				// negated to match the world positions of objects.
				if (mazeGrid[x, y].Closed())
				{
					Tile choice = PickWall(x, y);
					wallTilemap.SetTile(new Vector3Int(x, -y, 0), choice);
				}
			}
		}
		Debug.Log("Finished creating maze");
		
		//Place Player
		int pCellX = 0;
		int pCellY = 0;
		// The first direction of a shuffled list picks the outer side where the player enters.
		MazeValues.ShuffleDirList();
		int pDir = MazeValues.dirList[0];

		while (true)
		{
			switch (pDir)
			{
				case MazeValues.DIR_U:
					// The player lands in the middle third of that side; for example, 21 rows give
					// Random.Range(7, 14), so x is 7 to 13.
					pCellX = UnityEngine.Random.Range(mazeGrid.Rows / 3, mazeGrid.Rows * 2 / 3);
					pCellY = border;
					break;

				case MazeValues.DIR_D:
					pCellX = UnityEngine.Random.Range(mazeGrid.Rows / 3, mazeGrid.Rows * 2 / 3);
					pCellY = mazeGrid.Columns - border - 1;
					break;

				case MazeValues.DIR_R:
					pCellX = mazeGrid.Rows - border - 1;
					pCellY = UnityEngine.Random.Range(mazeGrid.Columns / 3, mazeGrid.Columns * 2 / 3);
					break;

				case MazeValues.DIR_L:
					pCellX = border;
					pCellY = UnityEngine.Random.Range(mazeGrid.Columns / 3, mazeGrid.Columns * 2 / 3);
					break;
			}

			// Redraws until the chosen edge cell is open.
			if (!mazeGrid[pCellX, pCellY].Closed())
			{
				break;
			}
		}
		player = Instantiate(chosenCharacter, new Vector2(pCellX * squareSize, -pCellY * squareSize), Quaternion.identity, transform);
		player.cellX = pCellX;
		player.cellY = pCellY;
		mazeGrid[pCellX, pCellY].Put(MazeValues.DIR_Player);
		// The player starts facing away from the side it entered on, into the maze, and the
		// entrance sprite is rotated to match.
		player.startDir = MazeValues.GetReverseDirection(pDir);
		player.gameObject.SetActive(true);

		entrance.transform.SetPositionAndRotation(new Vector2(pCellX * squareSize, -pCellY * squareSize), Quaternion.Euler(0, 0, MazeValues.GetDirDegrees(player.startDir)));
		Debug.Log("Spawned player at " + pCellX + "x" + pCellY);

		//Place the exit
		int eCellX = 0;
		int eCellY = 0;
		int eDir;

		while(true)
		{
			// Reshuffles until the exit side differs from the player's side.
			MazeValues.ShuffleDirList();
			eDir = MazeValues.dirList[0];
			if (eDir != pDir)
			{
				break;
			}
		}
		

		while (true)
		{
			switch (eDir)
			{
				case MazeValues.DIR_U:
					// The integer Random.Range excludes its upper bound, so the exit stays within
					// the border band along that side.
					eCellX = UnityEngine.Random.Range(border, mazeGrid.Rows - border - 1);
					eCellY = border;
					break;

				case MazeValues.DIR_D:
					eCellX = UnityEngine.Random.Range(border, mazeGrid.Rows - border - 1);
					eCellY = mazeGrid.Columns - border - 1;
					break;

				case MazeValues.DIR_R:
					eCellX = mazeGrid.Rows - border - 1;
					eCellY = UnityEngine.Random.Range(border, mazeGrid.Columns - border - 1);
					break;

				case MazeValues.DIR_L:
					eCellX = border;
					eCellY = UnityEngine.Random.Range(border, mazeGrid.Columns - border - 1);
					break;
			}

			if (!mazeGrid[eCellX, eCellY].Closed())
			{
				break;
			}
		}
		exit.transform.SetPositionAndRotation(new Vector2(eCellX * squareSize, -eCellY * squareSize), Quaternion.identity);
		mazeGrid[eCellX, eCellY].Put(MazeValues.DIR_Exit);
		exit.cellX = eCellX;
		exit.cellY = eCellY;
		exit.side = eDir;
		exit.gameObject.SetActive(true);

		Debug.Log("Spawned exit at " + eCellX + "x" + eCellY);

		//Spawn clutter
		int clutterCount = (int)(rows * columns * perCluttered);

		for (int i = 0; i < clutterCount; i++)
		{
			int cellX = 0;
			int cellY = 0;

			while (true)
			{
				cellX = UnityEngine.Random.Range(border, mazeGrid.Rows - border - 1);
				cellY = UnityEngine.Random.Range(border, mazeGrid.Columns - border - 1);
				// Keeps drawing until it finds an open cell without clutter, so no two clutter
				// sprites share a cell.
				if (!mazeGrid[cellX, cellY].Closed() && !mazeGrid[cellX, cellY].Contains(MazeValues.DIR_Clutter))
				{
					break;
				}
			}
			SpriteRenderer cluttersprite = Instantiate(clutterObj, new Vector2(cellX * squareSize, -cellY * squareSize), Quaternion.identity, transform);
			cluttersprite.sprite = clutterSprites[UnityEngine.Random.Range(0, clutterSprites.Length)];
			// Random flips and an optional 90 degree turn vary how each clutter sprite looks.
			cluttersprite.flipX = UnityEngine.Random.value > 0.5f;
			cluttersprite.flipY = UnityEngine.Random.value > 0.5f;
			if (UnityEngine.Random.value > 0.5f)
			{
				cluttersprite.transform.rotation = Quaternion.Euler(0, 0, 90);
			}
			// Marks the cell so later clutter and gold skip it.
			mazeGrid[cellX, cellY].Put(MazeValues.DIR_Clutter);
		}

		//Place the key
		int kCellX = 0;
		int kCellY = 0;

		while (true)
		{
			// Keeps the key in the central fifth of the grid; for example, 21 rows give
			// Random.Range(8, 12), so x is 8 to 11.
			kCellX = UnityEngine.Random.Range(mazeGrid.Rows * 2 / 5, mazeGrid.Rows * 3 / 5);
			kCellY = UnityEngine.Random.Range(mazeGrid.Columns * 2 / 5, mazeGrid.Columns * 3 / 5);
			if (!mazeGrid[kCellX, kCellY].Closed())
			{
				break;
			}
		}
		key.transform.SetPositionAndRotation(new Vector2(kCellX * squareSize, -kCellY * squareSize), Quaternion.identity);
		key.cellX = kCellX;
		key.cellY = kCellY;
		mazeGrid[kCellX, kCellY].Put(MazeValues.DIR_Item);
		key.gameObject.SetActive(true);

		Debug.Log("Spawned key at " + kCellX + "x" + kCellY);

		// Uses the same logical-cell base as the clutter count, scaled by perGold from
		// GetSettings.
		int goldCount = (int)(rows * columns * perGold);

		for (int i = 0; i < goldCount; i++)
		{
			int gCellX = 0;
			int gCellY = 0;

			while (true)
			{
				gCellX = UnityEngine.Random.Range(border, mazeGrid.Rows - border - 1);
				gCellY = UnityEngine.Random.Range(border, mazeGrid.Columns - border - 1);
				// Combining contents with the mask gives the mask back only when contents has no
				// bit outside the four direction flags and the clutter flag, so gold skips the
				// player, exit, key and other gold.
				if (!mazeGrid[gCellX, gCellY].Closed() && (mazeGrid[gCellX, gCellY].contents | MazeValues.DIR_U | MazeValues.DIR_D | MazeValues.DIR_R | MazeValues.DIR_L | MazeValues.DIR_Clutter) == (MazeValues.DIR_U | MazeValues.DIR_D | MazeValues.DIR_R | MazeValues.DIR_L | MazeValues.DIR_Clutter))
				{
					break;
				}
			}
			Gold gold = PickGold();
			Gold goldObj = Instantiate(gold, new Vector2(gCellX * squareSize, -gCellY * squareSize), Quaternion.identity, transform);
			goldObj.cellX = gCellX;
			goldObj.cellY = gCellY;
			goldObj.gameObject.SetActive(true);
			// Marks the cell so later gold skips it and pickups can find it.
			mazeGrid[gCellX, gCellY].Put(MazeValues.DIR_Pickup);
		}

		Debug.Log("Done");
	}
	
	/// <summary>
	/// Carves one random tree of passages by depth-first search with an explicit stack, treating
	/// closed cells as unvisited. Bounds come from the rows and columns fields, so grid must be
	/// rows by columns.
	/// </summary>
	private void CarvePaths(Maze grid, int startX, int startY)
	{
		MazeCell currCell = grid[startX, startY];
		MazeCell prevCell;
		bool hasAdjUnvisitedCell = false;
		int adjDir = 0;

		Stack<MazeCell> cellStack = new Stack<MazeCell>();
		// A blank cell seeds the stack; popping it leaves the stack empty, which ends the loop.
		cellStack.Push(new MazeCell());

		do
		{
			prevCell = currCell;
			if (hasAdjUnvisitedCell)
			{
				// Opens the reverse direction on the cell just entered before scanning, so it is
				// no longer closed and is never entered again.
				grid[currCell.x, currCell.y].Put(adjDir);
			}
			hasAdjUnvisitedCell = false;

			// Shuffling makes each step try the four directions in a random order; the first
			// closed neighbour found is taken.
			MazeValues.ShuffleDirList();
			for (int i = 0; i < MazeValues.dirList.Length && !hasAdjUnvisitedCell; i++)
			{
				switch (MazeValues.dirList[i])
				{
					case MazeValues.DIR_U:
						// The edge check comes first so the neighbour lookup never uses index -1.
						if (currCell.y != 0 && grid[currCell.x, currCell.y - 1].Closed())
						{
							grid[currCell.x, currCell.y].Put(MazeValues.DIR_U);
							hasAdjUnvisitedCell = true;
							currCell = grid[currCell.x, currCell.y - 1];
							adjDir = MazeValues.DIR_D;
						}
						break;

					case MazeValues.DIR_D:
						if (currCell.y != columns - 1 && grid[currCell.x, currCell.y + 1].Closed())
						{
							grid[currCell.x, currCell.y].Put(MazeValues.DIR_D);
							hasAdjUnvisitedCell = true;
							currCell = grid[currCell.x, currCell.y + 1];
							adjDir = MazeValues.DIR_U;
						}
						break;

					case MazeValues.DIR_R:
						if (currCell.x != rows - 1 && grid[currCell.x + 1, currCell.y].Closed())
						{
							grid[currCell.x, currCell.y].Put(MazeValues.DIR_R);
							hasAdjUnvisitedCell = true;
							currCell = grid[currCell.x + 1, currCell.y];
							adjDir = MazeValues.DIR_L;
						}
						break;

					case MazeValues.DIR_L:
						if (currCell.x != 0 && grid[currCell.x - 1, currCell.y].Closed())
						{
							grid[currCell.x, currCell.y].Put(MazeValues.DIR_L);
							hasAdjUnvisitedCell = true;
							currCell = grid[currCell.x - 1, currCell.y];
							adjDir = MazeValues.DIR_R;
						}
						break;
				}
			}

			// After moving forward, the cell just left is pushed; at a dead end, the search
			// backtracks to the last pushed cell.
			if (hasAdjUnvisitedCell)
			{
				cellStack.Push(prevCell);
			}
			else
			{
				currCell = cellStack.Pop();
			}
		}

		while (cellStack.Count > 0);
	}

	/// <summary>
	/// Picks a wall tile from the 3x3 neighbourhood of a closed cell; open cells return null.
	/// </summary>
	private Tile PickWall(int cellX, int cellY)
	{
		if (!mazeGrid[cellX, cellY].Closed())
		{
			return null;
		}

		// First index is the y offset plus 1 and second the x offset plus 1, so row 0 is the row
		// above on screen and column 0 the left column.
		bool[,] nbGrid = new bool[3, 3];

		// Anything past the grid edge counts as wall, so walls along the rim match the same
		// patterns as inner ones.
		if (cellX == 0 || cellY == 0 || mazeGrid[cellX - 1, cellY - 1].Closed()) { nbGrid[0, 0] = true; }
		else { nbGrid[0, 0] = false; }

		if (cellY == 0 || mazeGrid[cellX, cellY - 1].Closed()) { nbGrid[0, 1] = true; }
		else { nbGrid[0, 1] = false; }

		if (cellX == mazeGrid.Rows - 1 || cellY == 0 || mazeGrid[cellX + 1, cellY - 1].Closed()) { nbGrid[0, 2] = true; }
		else { nbGrid[0, 2] = false; }

		if (cellX == 0 || mazeGrid[cellX - 1, cellY].Closed()) { nbGrid[1, 0] = true; }
		else { nbGrid[1, 0] = false; }

		nbGrid[1, 1] = true;

		if (cellX == mazeGrid.Rows - 1 || mazeGrid[cellX + 1, cellY].Closed()) { nbGrid[1, 2] = true; }
		else { nbGrid[1, 2] = false; }

		if (cellX == 0 || cellY == mazeGrid.Columns - 1 || mazeGrid[cellX - 1, cellY + 1].Closed()) { nbGrid[2, 0] = true; }
		else { nbGrid[2, 0] = false; }

		if (cellY == mazeGrid.Columns - 1 || mazeGrid[cellX, cellY + 1].Closed()) { nbGrid[2, 1] = true; }
		else { nbGrid[2, 1] = false; }

		if (cellX == mazeGrid.Rows - 1 || cellY == mazeGrid.Columns - 1 || mazeGrid[cellX + 1, cellY + 1].Closed()) { nbGrid[2, 2] = true; }
		else { nbGrid[2, 2] = false; }

		
		// Patterns are tested top to bottom and the first match wins. This group, indices 0 to 15,
		// has all four edge neighbours as walls, and the index adds 1 for an open top-left corner,
		// 2 for top-right, 4 for bottom-right and 8 for bottom-left. For example, top-right and
		// bottom-left open give 10.
		if (nbGrid[0, 0] && nbGrid[0, 1] && nbGrid[0, 2] &&
			nbGrid[1, 0] && nbGrid[1, 2] &&
			nbGrid[2, 0] && nbGrid[2, 1] && nbGrid[2, 2])
		{
			return wallSprites[0];
		}
		if (!nbGrid[0, 0] && nbGrid[0, 1] && nbGrid[0, 2] &&
			nbGrid[1, 0] && nbGrid[1, 2] &&
			nbGrid[2, 0] && nbGrid[2, 1] && nbGrid[2, 2])
		{
			return wallSprites[1];
		}
		if (nbGrid[0, 0] && nbGrid[0, 1] && !nbGrid[0, 2] &&
			nbGrid[1, 0] && nbGrid[1, 2] &&
			nbGrid[2, 0] && nbGrid[2, 1] && nbGrid[2, 2])

		{
			return wallSprites[2];
		}
		if (!nbGrid[0, 0] && nbGrid[0, 1] && !nbGrid[0, 2] &&
			nbGrid[1, 0] && nbGrid[1, 2] &&
			nbGrid[2, 0] && nbGrid[2, 1] && nbGrid[2, 2])
		{
			return wallSprites[3];
		}
		if (nbGrid[0, 0] && nbGrid[0, 1] && nbGrid[0, 2] &&
			nbGrid[1, 0] && nbGrid[1, 2] &&
			nbGrid[2, 0] && nbGrid[2, 1] && !nbGrid[2, 2])
		{
			return wallSprites[4];
		}
		if (!nbGrid[0, 0] && nbGrid[0, 1] && nbGrid[0, 2] &&
			nbGrid[1, 0] && nbGrid[1, 2] &&
			nbGrid[2, 0] && nbGrid[2, 1] && !nbGrid[2, 2])
		{
			return wallSprites[5];
		}
		if (nbGrid[0, 0] && nbGrid[0, 1] && !nbGrid[0, 2] &&
			nbGrid[1, 0] && nbGrid[1, 2] &&
			nbGrid[2, 0] && nbGrid[2, 1] && !nbGrid[2, 2])
		{
			return wallSprites[6];
		}
		if (!nbGrid[0, 0] && nbGrid[0, 1] && !nbGrid[0, 2] &&
			nbGrid[1, 0] && nbGrid[1, 2] &&
			nbGrid[2, 0] && nbGrid[2, 1] && !nbGrid[2, 2])

		{
			return wallSprites[7];
		}
		if (nbGrid[0, 0] && nbGrid[0, 1] && nbGrid[0, 2] &&
			nbGrid[1, 0] && nbGrid[1, 2] &&
			!nbGrid[2, 0] && nbGrid[2, 1] && nbGrid[2, 2])
		{
			return wallSprites[8];
		}
		if (!nbGrid[0, 0] && nbGrid[0, 1] && nbGrid[0, 2] &&
			nbGrid[1, 0] && nbGrid[1, 2] &&
			!nbGrid[2, 0] && nbGrid[2, 1] && nbGrid[2, 2])
		{
			return wallSprites[9];
		}
		if (nbGrid[0, 0] && nbGrid[0, 1] && !nbGrid[0, 2] &&
			nbGrid[1, 0] && nbGrid[1, 2] &&
			!nbGrid[2, 0] && nbGrid[2, 1] && nbGrid[2, 2])
		{
			return wallSprites[10];
		}
		if (!nbGrid[0, 0] && nbGrid[0, 1] && !nbGrid[0, 2] &&
			nbGrid[1, 0] && nbGrid[1, 2] &&
			!nbGrid[2, 0] && nbGrid[2, 1] && nbGrid[2, 2])
		{
			return wallSprites[11];
		}
		if (nbGrid[0, 0] && nbGrid[0, 1] && nbGrid[0, 2] &&
			nbGrid[1, 0] && nbGrid[1, 2] &&
			!nbGrid[2, 0] && nbGrid[2, 1] && !nbGrid[2, 2])
		{
			return wallSprites[12];
		}
		if (!nbGrid[0, 0] && nbGrid[0, 1] && nbGrid[0, 2] &&
			nbGrid[1, 0] && nbGrid[1, 2] &&
			!nbGrid[2, 0] && nbGrid[2, 1] && !nbGrid[2, 2])
		{
			return wallSprites[13];
		}
		if (nbGrid[0, 0] && nbGrid[0, 1] && !nbGrid[0, 2] &&
			nbGrid[1, 0] && nbGrid[1, 2] &&
			!nbGrid[2, 0] && nbGrid[2, 1] && !nbGrid[2, 2])
		{
			return wallSprites[14];
		}
		if (!nbGrid[0, 0] && nbGrid[0, 1] && !nbGrid[0, 2] &&
			nbGrid[1, 0] && nbGrid[1, 2] &&
			!nbGrid[2, 0] && nbGrid[2, 1] && !nbGrid[2, 2])

		{
			return wallSprites[15];
		}

		// Indices 16 to 27 cover one open edge, checking only the corners on the opposite side: 16
		// to 19 for an open left edge, 20 to 23 for top and 24 to 27 for right.
		if (nbGrid[0, 1] && nbGrid[0, 2] &&
			!nbGrid[1, 0] && nbGrid[1, 2] &&
			 nbGrid[2, 1] && nbGrid[2, 2])
		{
			return wallSprites[16];
		}
		if (nbGrid[0, 1] && !nbGrid[0, 2] &&
			!nbGrid[1, 0] && nbGrid[1, 2] &&
			nbGrid[2, 1] && nbGrid[2, 2])
		{
			return wallSprites[17];
		}
		if (nbGrid[0, 1] && nbGrid[0, 2] &&
			!nbGrid[1, 0] && nbGrid[1, 2] &&
			nbGrid[2, 1] && !nbGrid[2, 2])
		{
			return wallSprites[18];
		}
		if (nbGrid[0, 1] && !nbGrid[0, 2] &&
			!nbGrid[1, 0] && nbGrid[1, 2] &&
			nbGrid[2, 1] && !nbGrid[2, 2])
		{
			return wallSprites[19];
		}

		if (!nbGrid[0, 1] &&
			nbGrid[1, 0] && nbGrid[1, 2] &&
			nbGrid[2, 0] && nbGrid[2, 1] && nbGrid[2, 2])
		{
			return wallSprites[20];
		}
		if (!nbGrid[0, 1] &&
			nbGrid[1, 0] && nbGrid[1, 2] &&
			nbGrid[2, 0] && nbGrid[2, 1] && !nbGrid[2, 2])
		{
			return wallSprites[21];
		}
		if (!nbGrid[0, 1] &&
			nbGrid[1, 0] && nbGrid[1, 2] &&
			!nbGrid[2, 0] && nbGrid[2, 1] && nbGrid[2, 2])
		{
			return wallSprites[22];
		}
		if (!nbGrid[0, 1] &&
			nbGrid[1, 0] && nbGrid[1, 2] &&
			!nbGrid[2, 0] && nbGrid[2, 1] && !nbGrid[2, 2])
		{
			return wallSprites[23];
		}

		if (nbGrid[0, 0] && nbGrid[0, 1] && nbGrid[1, 0] &&
			!nbGrid[1, 2] &&
			nbGrid[2, 0] && nbGrid[2, 1])
		{
			return wallSprites[24];
		}
		if (nbGrid[0, 0] && nbGrid[0, 1] && nbGrid[1, 0] &&
			!nbGrid[1, 2] &&
			!nbGrid[2, 0] && nbGrid[2, 1])
		{
			return wallSprites[25];
		}
		if (!nbGrid[0, 0] && nbGrid[0, 1] && nbGrid[1, 0] &&
			!nbGrid[1, 2] &&
			nbGrid[2, 0] && nbGrid[2, 1])
		{
			return wallSprites[26];
		}
		if (!nbGrid[0, 0] && nbGrid[0, 1] && nbGrid[1, 0] &&
			!nbGrid[1, 2] &&
			!nbGrid[2, 0] && nbGrid[2, 1])
		{
			return wallSprites[27];
		}

		// 28 to 31 cover an open bottom edge, then 32 and 33 are straight vertical and horizontal
		// runs.
		if (nbGrid[0, 0] && nbGrid[0, 1] && nbGrid[0, 2] &&
			nbGrid[1, 0] && nbGrid[1, 2] &&
			 !nbGrid[2, 1])
		{
			return wallSprites[28];
		}
		if (!nbGrid[0, 0] && nbGrid[0, 1] && nbGrid[0, 2] &&
			nbGrid[1, 0] && nbGrid[1, 2] &&
			!nbGrid[2, 1])
		{
			return wallSprites[29];
		}
		if (nbGrid[0, 0] && nbGrid[0, 1] && !nbGrid[0, 2] &&
			nbGrid[1, 0] && nbGrid[1, 2] &&
			!nbGrid[2, 1])
		{
			return wallSprites[30];
		}
		if (!nbGrid[0, 0] && nbGrid[0, 1] && !nbGrid[0, 2] &&
			nbGrid[1, 0] && nbGrid[1, 2] &&
			!nbGrid[2, 1])
		{
			return wallSprites[31];
		}

		if (nbGrid[0, 1] &&
			!nbGrid[1, 0] && !nbGrid[1, 2] &&
			nbGrid[2, 1])
		{
			return wallSprites[32];
		}
		if (!nbGrid[0, 1] &&
			nbGrid[1, 0] && nbGrid[1, 2] &&
			!nbGrid[2, 1])
		{
			return wallSprites[33];
		}

		// 34 to 41 are L-shaped pieces with two adjacent walled edges, varied by whether the
		// corner between them is a wall.
		if (!nbGrid[0, 0] && !nbGrid[0, 1] && !nbGrid[0, 2] &&
			!nbGrid[1, 0] && nbGrid[1, 2] &&
			!nbGrid[2, 0] && nbGrid[2, 1] && nbGrid[2, 2])
		{
			return wallSprites[34];
		}
		if (!nbGrid[0, 0] && !nbGrid[0, 1] && !nbGrid[0, 2] &&
			!nbGrid[1, 0] && nbGrid[1, 2] &&
			!nbGrid[2, 0] && nbGrid[2, 1] && !nbGrid[2, 2])
		{
			return wallSprites[35];
		}
		if (!nbGrid[0, 0] && !nbGrid[0, 1] && !nbGrid[0, 2] &&
			nbGrid[1, 0] && !nbGrid[1, 2] &&
			nbGrid[2, 0] && nbGrid[2, 1] && !nbGrid[2, 2])
		{
			return wallSprites[36];
		}
		if (!nbGrid[0, 0] && !nbGrid[0, 1] && !nbGrid[0, 2] &&
			nbGrid[1, 0] && !nbGrid[1, 2] &&
			!nbGrid[2, 0] && nbGrid[2, 1] && !nbGrid[2, 2])
		{
			return wallSprites[37];
		}

		if (nbGrid[0, 0] && nbGrid[0, 1] && !nbGrid[0, 2] &&
			nbGrid[1, 0] && !nbGrid[1, 2] &&
			!nbGrid[2, 0] && !nbGrid[2, 1] && !nbGrid[2, 2])
		{
			return wallSprites[38];
		}
		if (!nbGrid[0, 0] && nbGrid[0, 1] && !nbGrid[0, 2] &&
			nbGrid[1, 0] && !nbGrid[1, 2] &&
			!nbGrid[2, 0] && !nbGrid[2, 1] && !nbGrid[2, 2])
		{
			return wallSprites[39];
		}
		if (!nbGrid[0, 0] && nbGrid[0, 1] && nbGrid[0, 2] &&
			!nbGrid[1, 0] && nbGrid[1, 2] &&
			!nbGrid[2, 0] && !nbGrid[2, 1] && !nbGrid[2, 2])
		{
			return wallSprites[40];
		}
		if (!nbGrid[0, 0] && nbGrid[0, 1] && !nbGrid[0, 2] &&
			!nbGrid[1, 0] && nbGrid[1, 2] &&
			!nbGrid[2, 0] && !nbGrid[2, 1] && !nbGrid[2, 2])
		{
			return wallSprites[41];
		}

		// 42 to 45 are wall ends joined by only one edge neighbour.
		if (!nbGrid[0, 0] && !nbGrid[0, 1] && !nbGrid[0, 2] &&
			!nbGrid[1, 0] && !nbGrid[1, 2] &&
			 !nbGrid[2, 0] && nbGrid[2, 1] && !nbGrid[2, 2])
		{
			return wallSprites[42];
		}
		if (!nbGrid[0, 0] && !nbGrid[0, 1] && !nbGrid[0, 2] &&
			!nbGrid[1, 0] && nbGrid[1, 2] &&
			!nbGrid[2, 0] && !nbGrid[2, 1] && !nbGrid[2, 2])
		{
			return wallSprites[43];
		}
		if (!nbGrid[0, 0] && nbGrid[0, 1] && !nbGrid[0, 2] &&
			!nbGrid[1, 0] && !nbGrid[1, 2] &&
			!nbGrid[2, 0] && !nbGrid[2, 1] && !nbGrid[2, 2])
		{
			return wallSprites[44];
		}
		if (!nbGrid[0, 0] && !nbGrid[0, 1] && !nbGrid[0, 2] &&
			nbGrid[1, 0] && !nbGrid[1, 2] &&
			!nbGrid[2, 0] && !nbGrid[2, 1] && !nbGrid[2, 2])
		{
			return wallSprites[45];
		}
		// Any other layout uses index 46, so wallSprites needs 47 entries.
		return wallSprites[46];
	}

	/// <summary>
	/// Chooses a gold prefab by difficulty tier. Above 6: 5% index 4, then 15% each for 3, 2 and 1,
	/// and 50% for 0. Above 4: 10% for 3, 15% for 2, 15% for 1 and 60% for 0. Otherwise: 20% for 2,
	/// 10% for 1 and 70% for 0.
	/// </summary>
	private Gold PickGold()
	{
		float r = UnityEngine.Random.value;
		if (difficulty > 6)
		{
			if (r < 0.05f) return goldTypes[4];
			else if (r < 0.20f) return goldTypes[3]; 
			else if (r < 0.35f) return goldTypes[2];
			else if (r < 0.50f) return goldTypes[1];
			else return goldTypes[0];
		}
		else if (difficulty > 4)
		{
			if (r < 0.10f) return goldTypes[3]; 
			else if (r < 0.25f) return goldTypes[2];
			else if (r < 0.40f) return goldTypes[1]; 
			else return goldTypes[0];
		}
		else
		{
			if (r < 0.20f) return goldTypes[2];
			else if (r < 0.30f) return goldTypes[1]; 
			else return goldTypes[0]; 
		}
	}

	/// <summary>
	/// Adds the value, updates the counter and steps the icon at 2500, 5000, 7500 and 10000; for
	/// example, 7600 shows goldIconList[2], and totals below 2500 keep the current icon.
	/// </summary>
	public void CollectGold(int value)
	{
		goldCollected += value;
		goldCounter.text = goldCollected.ToString();

		if (goldCollected >=10000)
		{
			goldIcon.sprite = goldIconList[3];
		}
		else if (goldCollected >= 7500)
		{
			goldIcon.sprite = goldIconList[2];
		}
		else if (goldCollected >= 5000)
		{
			goldIcon.sprite = goldIconList[1];
		}
		else if (goldCollected >= 2500)
		{
			goldIcon.sprite = goldIconList[0];
		}
	}

	/// <summary>
	/// Fade, lose and win clips play once; only the chase clip loops.
	/// </summary>
	public void FadeMusic()
	{
		musicSource.clip = mus_fade;
		musicSource.loop = false;
		musicSource.Play();
	}

	public void ChaseMusic()
	{
		musicSource.clip = mus_baschase;
		musicSource.loop = true;
		musicSource.Play();
	}

	public void LoseMusic()
	{
		musicSource.clip = mus_lose;
		musicSource.loop = false;
		musicSource.Play();
	}

	public void WinMusic()
	{
		musicSource.clip = mus_win;
		musicSource.loop = false;
		musicSource.Play();
	}

	/// <summary>
	/// Ignored after the game ends. Otherwise it toggles the pause screen and stops scaled time,
	/// which also freezes the instruction timer and EndGameCountdown.
	/// </summary>
	public void Pause()
	{
		if (gameOver)
		{
			return;
		}

		pause = !pause;
		pauseScreen.SetActive(pause);
		if (pause)
		{
			Time.timeScale = 0;
		}
		else
		{
			Time.timeScale = 1;
		}
	}

	/// <summary>
	/// Restores normal time first so a paused game does not carry a frozen timeScale into the next
	/// scene or maze.
	/// </summary>
	public void EndMaze(bool playAgain = false)
	{
		Time.timeScale = 1;

		// Without a menu, this either reloads the Maze scene or loads the first build scene.
		if (menu == null)
		{
			if (playAgain)
			{
				SceneManager.LoadScene("Maze");
			}
			else
			{
				SceneManager.LoadScene(0);
			}
		}
		else
		{
			// Leaving before the game ends sends a LevelQuit analytics event with the current
			// results.
			if (!gameOver)
			{
				Dictionary<string, object> customAnalyticData = GetResultsDictionary();
				Debug.Log("Sent LevelQuit analytic event: " + AnalyticsEvent.LevelQuit(0, customAnalyticData));
			}
			menu.gameObject.SetActive(true);
			if (playAgain)
			{
				menu.StartMaze();
			}
			else
			{
				menu.ResetMenu();
			}

			// Objects spawned under this transform, such as the player, clutter and gold, are
			// destroyed with it.
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Adds the time, steps and gold to the settings dictionary; it expects a MazeSettings object
	/// in the scene.
	/// </summary>
	public Dictionary<string,object> GetResultsDictionary()
	{
		MazeSettings settings = FindObjectOfType<MazeSettings>();
		Dictionary<string, object> customAnalyticData = settings.GetSettingsDictionary();

		// Whole seconds become m:ss; for example, 125 s gives "2" and "5", padded to "2:05".
		int time = (int)player.timeTaken;
		string minutes = (time / 60).ToString();
		string seconds = (time % 60).ToString();
		if (seconds.Length == 1)
		{
			seconds = "0" + seconds;
		}
		string timeStr = minutes + ":" + seconds;

		customAnalyticData.Add("Time", timeStr);
		customAnalyticData.Add("Steps", player.stepsTaken);
		customAnalyticData.Add("Gold", goldCollected);
		return customAnalyticData;
	}

	/// <summary>
	/// Coroutine that waits endGameDelay seconds of scaled time, so it stalls while paused, and
	/// then lets Update show the end screen.
	/// </summary>
	public IEnumerator EndGameCountdown()
	{
		var countdown = endGameDelay;
		while (countdown > 0)
		{
			countdown -= Time.deltaTime;
			yield return null;
		}
		gameOver = true;
	}
}
