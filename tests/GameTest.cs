/*
 * Shared base for the game's tests. Its constructor resets the static state that scenes read (the
 * prefs file and its contents, input, time scale, recorded analytics events, random seed,
 * direction list and tween engine), so each test starts alike. Parallel test runs are off for the
 * assembly because all tests share that engine state. Load, Run and Until advance time in 1/60 s
 * frames. Menu and StartFromMenu build on them to reach a running maze. Walk, Hop and HopAfterFade
 * move the player by holding keys until its cell changes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Drives the start's scenes through the engine's frames and the start's typed commands.
public abstract class GameTest
{
	protected const float Frame = 1f / 60;
	/// <summary>
	/// Indexed by direction value: 1 Up, 2 Down, 4 Right, 8 Left. The other indexes hold empty
	/// names.
	/// </summary>
	static readonly string[] Keys = { "", "Up", "Down", "", "Right", "", "", "", "Left" };

	protected GameTest()
	{
		Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.Combine(Path.GetTempPath(), "maze-test-prefs"));
		Scenes.Register();
		PlayerPrefs.DeleteAll();
		Input.ResetInputAxes();
		Time.timeScale = 1;
		AnalyticsEvent.sent.Clear();
		// A fixed seed makes generated mazes repeat from run to run.
		UnityEngine.Random.InitState(7);
		MazeValues.dirList = new[] { 1, 2, 4, 8 };
		DG.Tweening.DOTween.Init();
	}

	protected static void Load(string scene)
	{
		SceneManager.LoadScene(scene);
		// One frame after loading lets the new scene's objects start before tests look them up.
		Engine.Frame(Frame);
	}

	protected static void Run(params string[] commands)
	{
		foreach (var c in commands) Program.Execute(c);
	}

	protected static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

	// Runs frames until the condition holds, for at most the given seconds.
	protected static bool Until(Func<bool> condition, float seconds = 10)
	{
		// Ten seconds is 600 frames. The condition is checked before each frame and once more for
		// the result, so false means it never held within the limit.
		for (int i = 0; i < seconds / Frame && !condition(); i++) Engine.Frame(Frame);
		return condition();
	}

	protected static string[] Events() => AnalyticsEvent.sent.Select(e => e.Key).ToArray();

	// The menu with its panels in, after the logo.
	protected static MainMenuManager Menu()
	{
		Load("Menu");
		Run("wait 4.6");
		return Find<MainMenuManager>();
	}

	// Starts a game from the menu and waits for its maze.
	protected static MazeManager StartFromMenu()
	{
		Run("click start");
		Assert.True(Until(() => Find<Player>() != null));
		return Find<MazeManager>();
	}

	protected static void Hop(Player player, int dir)
	{
		int x = player.cellX, y = player.cellY;
		Input.SetButton(Keys[dir], true);
		// A blocked hop leaves the cell unchanged, so this returns after 2 s (120 frames) without
		// moving.
		Until(() => player.cellX != x || player.cellY != y, 2);
		Input.SetButton(Keys[dir], false);
	}

	// Hops the player along a shortest path through the open cells.
	protected static void Walk(int x, int y)
	{
		var player = Find<Player>();
		var grid = Find<MazeManager>().mazeGrid;
		// Breadth-first search outward from the target. Each reached cell stores the cell it was
		// reached from and the direction that hops toward it, so following entries from the player
		// traces a shortest path. Only open cells are expanded, which relies on the closed border
		// to keep indexes in range. A player cell the search never reached throws on lookup.
		var from = new Dictionary<(int, int), (int, int, int)>();
		var queue = new Queue<(int, int)>(new[] { (x, y) });
		while (queue.Count > 0)
		{
			var (cx, cy) = queue.Dequeue();
			foreach (var (dx, dy, dir) in new[] { (0, 1, 1), (0, -1, 2), (-1, 0, 4), (1, 0, 8) })
				if (!grid[cx + dx, cy + dy].Closed() && !from.ContainsKey((cx + dx, cy + dy)) && (cx + dx, cy + dy) != (x, y))
				{
					from[(cx + dx, cy + dy)] = (cx, cy, dir);
					queue.Enqueue((cx + dx, cy + dy));
				}
		}
		while (player.alive && (player.cellX, player.cellY) != (x, y)) Hop(player, from[(player.cellX, player.cellY)].Item3);
	}

	protected static (int x, int y) CellOf<T>() where T : Pickup
	{
		var item = Find<T>();
		return (item.cellX, item.cellY);
	}

	/// <summary>
	/// Direction 4 steps x + 1, 8 steps x - 1, 2 steps y + 1 and 1 steps y - 1.
	/// </summary>
	protected static MazeCell Next(Maze grid, Player player, int dir)
		=> grid[player.cellX + (dir == 4 ? 1 : dir == 8 ? -1 : 0), player.cellY + (dir == 2 ? 1 : dir == 1 ? -1 : 0)];

	// Hops about until the basilisk appears the given distance ahead; answers the last hop's direction.
	protected static int HopAfterFade(MazeManager maze, int distance, int hops = 40)
	{
		var player = maze.player;
		player.hopsToBasilisk = 1;
		player.basiliskSpawnDis = distance;
		// Waits for the light to be at full size before the first hop.
		Assert.True(Until(() => player.lightSource.localScale.x == player.normalLight));
		int dir = 0;
		for (int i = 0; i < hops && !player.spawnedBasilisk; i++)
		{
			if (i > 0) Until(() => player.lightSource.localScale.x == player.fadedLight, 2);
			// Tries directions in an order rotated by the hop index and takes the first open one:
			// hop 0 tries 1, 2, 4, 8 and hop 1 tries 2, 4, 8, 1. If no direction is open, First
			// throws.
			dir = Enumerable.Range(i, 4).Select(k => 1 << k % 4).First(d => !Next(maze.mazeGrid, player, d).Closed());
			Hop(player, dir);
		}
		return dir;
	}

	protected static void LoseToBasilisk(MazeManager maze)
	{
		HopAfterFade(maze, 1);
		// Distance 1 makes the basilisk appear beside the player; the wait for the game-over
		// screen lasts up to 10 s.
		Assert.True(Until(() => maze.hudGameOver.activeSelf));
	}
}
