/*
 * Checks maze generation and player movement in the maze scene. CheckMaze tests a generated maze
 * against its size and gold density: closed border, tiles matching closed cells, every open cell
 * reachable from the player, entrance and exit on different sides, key near the centre, and gold
 * on distinct free cells. The other tests check wall tile choice for a fixed seed, hops by keys,
 * on-screen arrows and touch, and how a touch position maps to a direction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Tilemaps;
using Xunit;

public class MazeTests : GameTest
{
	[Fact]
	public void MazeIsGeneratedFromTheSettings()
	{
		Load("Maze");
		// The maze scene on its own uses size 5 with gold density 0.3.
		CheckMaze(Find<MazeManager>(), 5, 0.3f);

		Menu();
		// Two size clicks and the other choices give a size 10 maze, 21 cells square, with density
		// 0.8 and the witch character.
		Run("click next", "click size", "click size", "click speed", "click gaze", "click gaze");
		var maze = StartFromMenu();
		CheckMaze(maze, 10, 0.8f);
		Assert.Equal("witch", maze.player.GetComponentInChildren<Spine.Unity.SkeletonAnimation>().Skeleton.skin);
		Assert.Equal(0.4f, maze.basilisk.roamDelay);
		Assert.Equal(0.35f, maze.basilisk.chaseDelay, 5);
		Assert.Equal(0.2f, maze.basilisk.gazeSlowdown);
	}

	static void CheckMaze(MazeManager maze, int size, float perGold)
	{
		var grid = maze.mazeGrid;
		// Size 5 gives an 11 by 11 grid, with cells alternating with the walls between them plus
		// the border.
		int n = size * 2 + 1;
		Assert.Equal(n, grid.Rows);
		Assert.Equal(n, grid.Columns);
		// Cells are 0.64 units wide, so an 11-cell grid has a background 7.04 units wide.
		Assert.Equal(n * 0.64f, maze.background.size.x, 3);
		var open = new List<(int x, int y)>();
		for (int x = 0; x < n; x++)
			for (int y = 0; y < n; y++)
			{
				bool border = x == 0 || y == 0 || x == n - 1 || y == n - 1;
				Assert.True(!border || grid[x, y].Closed());
				// Tilemap rows run downward, so grid row y maps to tile row -y.
				Assert.Equal(grid[x, y].Closed(), maze.wallTilemap.GetTile(new Vector3Int(x, -y, 0)) != null);
				if (!grid[x, y].Closed()) open.Add((x, y));
			}

		var player = maze.player;
		var reached = new HashSet<(int, int)> { (player.cellX, player.cellY) };
		var queue = new Queue<(int x, int y)>(reached);
		// Flood fill from the player. Its count equals the open cell count only if every open cell
		// is connected.
		while (queue.Count > 0)
		{
			var (x, y) = queue.Dequeue();
			foreach (var next in new[] { (x + 1, y), (x - 1, y), (x, y + 1), (x, y - 1) })
				if (!grid[next.Item1, next.Item2].Closed() && reached.Add(next)) queue.Enqueue(next);
		}
		Assert.Equal(open.Count, reached.Count);

		// Finds the entrance side from the start cell: top row 1 is side 1, bottom row n - 2 is
		// side 2, right column n - 2 is side 4, and otherwise side 8.
		int side = player.cellY == 1 ? 1 : player.cellY == n - 2 ? 2 : player.cellX == n - 2 ? 4 : 8;
		int along = side <= 2 ? player.cellX : player.cellY;
		Assert.True(side <= 2 || player.cellX == 1 || player.cellX == n - 2);
		// The start lies in the middle third of its side; for n = 11 that is 3 to 6.
		Assert.InRange(along, n / 3, n * 2 / 3 - 1);
		Assert.Equal(MazeValues.GetReverseDirection(side), player.startDir);
		Assert.Equal(MazeValues.GetDirDegrees(player.startDir), maze.entrance.transform.rotation.eulerAngles.z);
		var exit = maze.exit;
		Assert.NotEqual(side, exit.side);
		// The exit sits on the inner row or column of its own side: row 1 for side 1, row n - 2
		// for side 2, column n - 2 for side 4, and column 1 otherwise.
		Assert.Equal(exit.side <= 2 ? (exit.side == 1 ? 1 : n - 2) : (exit.side == 4 ? n - 2 : 1), exit.side <= 2 ? exit.cellY : exit.cellX);
		// For n = 11 the key must be in columns and rows 4 to 5.
		Assert.InRange(maze.key.cellX, n * 2 / 5, n * 3 / 5 - 1);
		Assert.InRange(maze.key.cellY, n * 2 / 5, n * 3 / 5 - 1);

		var gold = UnityEngine.Object.FindObjectsOfType<Gold>();
		// The gold count is size squared times density, truncated: 5 * 5 * 0.3 = 7.5 gives 7, and
		// 10 * 10 * 0.8 gives 80.
		Assert.Equal((int)(size * size * perGold), gold.Length);
		var taken = new HashSet<(int, int)> { (player.cellX, player.cellY), (exit.cellX, exit.cellY), (maze.key.cellX, maze.key.cellY) };
		// Adding each gold cell to the taken set fails on a cell shared with another gold, the
		// start, the exit or the key.
		Assert.All(gold, g => Assert.True(taken.Add((g.cellX, g.cellY))));
	}

	[Fact]
	public void WallTilesFollowTheirNeighbours()
	{
		// Seed 1 replaces the constructor's seed, giving a layout that has the border joins and
		// the pillar searched for below.
		UnityEngine.Random.InitState(1);
		Load("Maze");
		var maze = Find<MazeManager>();
		var grid = maze.mazeGrid;
		Tile TileAt(int x, int y) => maze.wallTilemap.GetTile(new Vector3Int(x, -y, 0));
		// The corner has walls all round but for the cell inside it.
		Assert.Same(maze.wallSprites[4], TileAt(0, 0));
		// Where a wall meets the border between two open cells, the border tile has open corners inside.
		int n = grid.Rows;
		// Each tuple holds an inner cell next to the border, the border cell beside it, and the
		// sprite index expected there when the inner cell is closed. The top, bottom, left and
		// right borders each expect their own index.
		var joins = Enumerable.Range(1, n - 2).SelectMany(i => new[] { (i, 1, i, 0, 12), (i, n - 2, i, n - 1, 3), (1, i, 0, i, 6), (n - 2, i, n - 1, i, 9) })
			.Where(j => grid[j.Item1, j.Item2].Closed()).ToList();
		Assert.NotEmpty(joins);
		Assert.All(joins, j => Assert.Same(maze.wallSprites[j.Item5], TileAt(j.Item3, j.Item4)));
		// A pillar with a wall only above it ends that wall.
		var end = Enumerable.Range(0, grid.Rows * grid.Columns).Select(i => (x: i % grid.Rows, y: i / grid.Rows))
			.First(c => c.x % 2 == 0 && c.y % 2 == 0 && c.x > 0 && c.y > 0 && c.x < grid.Rows - 1 && c.y < grid.Columns - 1
				&& grid[c.x, c.y - 1].Closed() && !grid[c.x, c.y + 1].Closed() && !grid[c.x - 1, c.y].Closed() && !grid[c.x + 1, c.y].Closed());
		// The pillar is the first match in a row-by-row scan of interior cells with both
		// coordinates even, a closed cell above it, and open cells below, left and right.
		Assert.Same(maze.wallSprites[44], TileAt(end.x, end.y));
	}

	[Fact]
	public void PlayerHopsByKeysArrowsAndTouch()
	{
		Load("Maze");
		var maze = Find<MazeManager>();
		var player = maze.player;
		var grid = maze.mazeGrid;
		Run("wait 0.1");
		// Hopping toward the first closed direction must leave the player in place and count no
		// step.
		int wall = new[] { 1, 2, 4, 8 }.First(d => Next(grid, player, d).Closed());
		int x = player.cellX, y = player.cellY;
		Hop(player, wall);
		Assert.Equal((x, y), (player.cellX, player.cellY));
		Assert.Equal(0, player.stepsTaken);

		int dir = new[] { 1, 2, 4, 8 }.First(d => !Next(grid, player, d).Closed());
		var audio = player.GetComponent<AudioSource>();
		Hop(player, dir);
		Assert.NotEqual((x, y), (player.cellX, player.cellY));
		Assert.True(grid[player.cellX, player.cellY].Contains(MazeValues.DIR_Player));
		Assert.False(grid[x, y].Contains(MazeValues.DIR_Player));
		// Compared as strings, so the check uses Vector3's rounded formatting rather than exact
		// floats.
		Assert.Equal(new Vector3(player.cellX * 0.64f, -player.cellY * 0.64f).ToString(), player.transform.position.ToString());
		Assert.Equal(1, player.stepsTaken);
		Assert.Equal("StepRight", audio.lastOneShot.name);
		Assert.StartsWith("Hop_RightFoot_", player.GetComponentInChildren<Spine.Unity.SkeletonAnimation>().state.GetCurrent(0).Animation.Name);

		int back = MazeValues.GetReverseDirection(dir);
		// Clicking the on-screen arrow for the reverse direction hops back, and the second step
		// plays the other foot's sound.
		Run("click " + MazeValues.DirName(back).ToLower(), "wait 0.3");
		Assert.Equal((x, y), (player.cellX, player.cellY));
		Assert.Equal("StepLeft", audio.lastOneShot.name);

		Camera.main.transform.position = player.transform.position;
		// With the camera on the player, the screen centre is the player, and a point 300 px
		// toward dir asks for a hop that way.
		Input.mousePosition = new Vector3(960 + (dir == 4 ? 300 : dir == 8 ? -300 : 0), 540 + (dir == 1 ? 300 : dir == 2 ? -300 : 0));
		Run("hold Submit", "wait 0.3", "release Submit");
		Assert.Equal(3, player.stepsTaken);
		Assert.True(player.timeTaken > 0.5f);
	}

	[Fact]
	public void TouchPicksTheSectorAroundThePlayerAndArrowsOnlyKnowFourDirections()
	{
		Load("Maze");
		Run("wait 0.1");
		var player = Find<Player>();
		Camera.main.transform.position = player.transform.position;
		Input.SetButton("Submit", true);
		int Touch(float x, float y)
		{
			Input.mousePosition = new Vector3(960 + x, 540 + y);
			return player.TouchNDrag();
		}
		// Points lying mostly along one axis map to that axis's direction. A point 20 px off in
		// both axes gives 0, as does any point once Submit is released.
		Assert.Equal(4, Touch(300, 150));
		Assert.Equal(1, Touch(-150, 300));
		Assert.Equal(8, Touch(-300, -150));
		Assert.Equal(2, Touch(150, -300));
		Assert.Equal(0, Touch(20, 20));
		Input.SetButton("Submit", false);
		Assert.Equal(0, Touch(300, 0));

		// Values other than the four directions do not start movement, and StopMoving stops only
		// the direction that is moving.
		foreach (int wrong in new[] { 3, 16 }) player.StartMoving(wrong);
		Assert.False(player.moving);
		player.StartMoving(8);
		player.StopMoving(4);
		Assert.True(player.moving);
		player.StopMoving(8);
		Assert.False(player.moving);
	}
}
