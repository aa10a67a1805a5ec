/*
 * Checks play in the maze: collecting gold and the key, gold icon tiers, the basilisk's appearance
 * and chase, fading light, winning at the exit, pausing, and the lose and win screens with the
 * analytics events each sends. Maze loads the maze scene alone and raises the basilisk hop count
 * to 1000 so walks are not interrupted; tests that need the basilisk use the base HopAfterFade
 * instead. Games started from the menu return to it at the end, while the maze scene alone reloads
 * itself or opens the menu scene.
 */
using System.Linq;
using Spine.Unity;
using UnityEngine;
using Xunit;

public class PlayTests : GameTest
{
	static MazeManager Maze()
	{
		Load("Maze");
		var maze = Find<MazeManager>();
		maze.player.hopsToBasilisk = 1000;
		return maze;
	}

	/// <summary>
	/// Reads the current track 0 animation from a UI skeleton if the component has one, and
	/// otherwise from a world skeleton.
	/// </summary>
	static string Animation(Component c) => c.GetComponentInChildren<SkeletonGraphic>()?.AnimationState.GetCurrent(0).Animation.Name
		?? c.GetComponentInChildren<SkeletonAnimation>().state.GetCurrent(0).Animation.Name;

	static string Music(MazeManager maze) => maze.GetComponent<AudioSource>().clip?.name;

	[Fact]
	public void KeyAndGoldAreCollectedOnce()
	{
		var maze = Maze();
		var player = maze.player;
		var golds = Object.FindObjectsOfType<Gold>();
		// Walks to the most valuable gold. Gold passed on the way may also be collected, so the
		// total is checked against all collected gold.
		var gold = golds.OrderBy(g => g.value).Last();
		Walk(gold.cellX, gold.cellY);
		Run("wait 0.5");
		Assert.True(gold.collected);
		Assert.Equal(golds.Where(g => g.collected).Sum(g => g.value), maze.goldCollected);
		Assert.Equal(maze.goldCollected.ToString(), maze.goldCounter.text);
		Assert.False(maze.mazeGrid[gold.cellX, gold.cellY].Contains(MazeValues.DIR_Pickup));
		Assert.False(gold.sparkles.isPlaying);

		var (x, y) = CellOf<Pickup>();
		Walk(x, y);
		Run("wait 0.1");
		// Taking the key puts it in the player's hand, starts its particles, hides the key sprite
		// and clears the cell's item mark.
		Assert.True(player.hasKey);
		Assert.Equal("Key", player.GetComponentInChildren<SkeletonAnimation>().skeleton.attachments["Hand"]);
		Assert.True(player.GetComponentInChildren<ParticleSystem>().isPlaying);
		Assert.False(maze.key.GetComponent<SpriteRenderer>().enabled);
		Assert.False(maze.mazeGrid[x, y].Contains(MazeValues.DIR_Item));
	}

	[Fact]
	public void GoldIconChangesAtItsTiers()
	{
		var maze = Maze();
		// 2499 stays below the first tier. Adding 1 and then 2500 three times brings the total to
		// 2500, 5000, 7500 and 10000, reaching tiers 0 to 3.
		maze.CollectGold(2499);
		Assert.Equal("GoldIcon", maze.goldIcon.sprite.name);
		foreach (var (value, tier) in new[] { (1, 0), (2500, 1), (2500, 2), (2500, 3) })
		{
			maze.CollectGold(value);
			Assert.Equal("GoldTier" + tier, maze.goldIcon.sprite.name);
		}
		maze.goldCollected = 0;
		// Collecting 10000 at once goes straight to tier 3, so the tier follows the total rather
		// than stepping once per call.
		maze.CollectGold(10000);
		Assert.Equal("GoldTier3", maze.goldIcon.sprite.name);
	}

	[Fact]
	public void BasiliskAppearsAheadChasesAndCatchesThePlayer()
	{
		var maze = Maze();
		var player = maze.player;
		var basilisk = maze.basilisk;
		int dir = HopAfterFade(maze, 1);
		Assert.True(player.spawnedBasilisk);
		Assert.Equal(MazeValues.GetReverseDirection(dir), basilisk.forwardDir);
		// With distance 1 the basilisk appears in the cell the last hop pointed to, facing back
		// toward the player.
		Assert.Same(Next(maze.mazeGrid, player, dir), maze.mazeGrid[basilisk.cellX, basilisk.cellY]);
		Assert.Equal("ChaseMusic", Music(maze));
		Run("wait " + Frame);
		// One frame after the chase begins, the player moves at 0.35 and the basilisk at its chase
		// delay.
		Assert.Equal(0.35f, player.moveDelay, 5);
		Assert.Equal(basilisk.chaseDelay, basilisk.moveDelay);

		Assert.True(Until(() => maze.hudGameOver.activeSelf));
		Assert.Equal((player.cellX, player.cellY), (basilisk.cellX, basilisk.cellY));
		Assert.False(player.alive);
		// The death animation is named after the direction the basilisk faces.
		Assert.Equal("Ate_" + MazeValues.DirName(basilisk.forwardDir), Animation(player));
		Assert.Equal("LoseMusic", Music(maze));
		Assert.False(maze.hudVictory.activeSelf);
	}

	[Fact]
	public void LightFadesButAWallAheadKeepsTheBasiliskAway()
	{
		var maze = Maze();
		var player = maze.player;
		// A spawn distance of 50 with at most 6 hops leaves the light faded without the basilisk
		// appearing.
		HopAfterFade(maze, 50, 6);
		Assert.Equal("FadeMusic", Music(maze));
		Assert.Equal("LightFadeOut", player.src_light.clip.name);
		Assert.Equal(player.fadedLight, player.lightSource.localScale.x);
		Assert.False(player.spawnedBasilisk);
		Assert.False(maze.basilisk.gameObject.activeSelf);
	}

	[Fact]
	public void WithTheKeyTheExitWinsTheGame()
	{
		var maze = Maze();
		var player = maze.player;
		Walk(maze.exit.cellX, maze.exit.cellY);
		// Reaching the exit without the key neither ends the game nor starts the escape.
		Run("wait 1.5");
		Assert.False(player.hasKey);
		Assert.False(player.escaping || maze.gameOver);

		Walk(maze.key.cellX, maze.key.cellY);
		Walk(maze.exit.cellX, maze.exit.cellY);
		Run("wait 0.1");
		Assert.True(player.escaping);
		Assert.Null(player.GetComponentInChildren<SkeletonAnimation>().skeleton.attachments["Hand"]);
		Assert.True(Until(() => Animation(player).StartsWith("Escape_")));
		// The escape animation's name holds the foot used and the exit's side.
		Assert.Equal("Escape_" + (player.leftFoot ? "Left" : "Right") + "Foot_" + MazeValues.DirName(maze.exit.side), Animation(player));
		Assert.True(Until(() => Music(maze) == "WinMusic"));
		Assert.True(Until(() => maze.hudVictory.activeSelf));
		Assert.False(maze.hudGameOver.activeSelf);
	}

	[Fact]
	public void PauseTogglesTimeTheScreenAndTheIcon()
	{
		var maze = Maze();
		var icon = maze.pauseButton.GetComponent<UnityEngine.UI.Image>();
		Run("wait 0.5", "press Pause");
		// Elapsed play time is read once the pause is on, and it must not change while the time
		// scale is 0.
		float time = maze.player.timeTaken;
		Run("wait 0.5");
		Assert.True(maze.pause && maze.pauseScreen.activeSelf);
		Assert.Equal(0, Time.timeScale);
		Assert.Equal("PlayIcon", icon.sprite.name);
		Assert.Equal(time, maze.player.timeTaken);
		// Cancel unpauses, as the pause key does.
		Run("press Cancel");
		Assert.False(maze.pause || maze.pauseScreen.activeSelf);
		Assert.Equal("PauseIcon", icon.sprite.name);
		Run("click pause", "click resume");
		Assert.Equal(1, Time.timeScale);
		Assert.True(maze.hudInstr.activeSelf);
		// The instructions shown after resuming are hidden within 4.6 s.
		Run("wait 4.6");
		Assert.False(maze.hudInstr.activeSelf);
	}

	[Fact]
	public void NothingPausesAfterTheGameAndLeavingThenSendsNoQuitEvent()
	{
		Menu();
		var maze = StartFromMenu();
		Run("click pause", "click leave", "wait 0.1");
		// Leaving through the pause menu sends LevelQuit and removes the maze.
		Assert.Equal(new[] { "LevelStart", "LevelQuit" }, Events());
		Assert.True(maze == null);
		Assert.Equal(1, Time.timeScale);

		maze = StartFromMenu();
		// With the game marked over, the pause key does nothing and leaving sends no further quit
		// event.
		maze.gameOver = true;
		Run("press Pause", "click leave");
		Assert.False(maze.pause);
		Assert.Equal(new[] { "LevelStart", "LevelQuit", "LevelStart" }, Events());
	}

	[Fact]
	public void LoseScreenShowsTheResultsAndRetries()
	{
		var menu = Menu();
		Run("click size");
		var maze = StartFromMenu();
		LoseToBasilisk(maze);
		// Set after the loss but before the screen fills its fields, so 125.7 s shows as 2:05 with
		// the fraction dropped.
		maze.player.timeTaken = 125.7f;
		var lose = maze.hudGameOver.GetComponent<LoseScreenManager>();
		Run("wait 0.1");
		Assert.Equal("Appear", Animation(lose));
		Assert.Equal("2:05", lose.timeText.text);
		Assert.Equal(maze.player.stepsTaken.ToString(), lose.stepsText.text);
		Assert.Equal(maze.goldCollected.ToString(), lose.goldText.text);
		Assert.Equal("Size1", lose.mazeSizeIcon.sprite.name);
		Assert.Equal(new[] { "LevelStart", "LevelFail" }, Events());
		// The fail event carries the same formatted time.
		Assert.Equal("2:05", AnalyticsTime());
		Run("wait 1");
		Assert.Equal(0, lose.menuTransform.localPosition.y);
		Assert.True(Until(() => lose.basIdleAnims.Contains(Animation(lose)), 3));

		// Retry replaces the maze under the same menu, and a third event is recorded.
		Run("click retry", "wait 0.6");
		var next = Find<MazeManager>();
		Assert.True(maze == null);
		Assert.Same(menu, next.menu);
		Assert.False(menu.gameObject.activeSelf);
		Assert.Equal(3, Events().Length);
	}

	static object AnalyticsTime() => UnityEngine.Analytics.AnalyticsEvent.sent.Last().Value["Time"];

	[Fact]
	public void WinScreenShowsTheCharacterAndReturnsToTheMenu()
	{
		var menu = Menu();
		Run("click next", "wait 1");
		var maze = StartFromMenu();
		// Raised here because this maze came from the menu, not from Maze().
		maze.player.hopsToBasilisk = 1000;
		Walk(maze.key.cellX, maze.key.cellY);
		Walk(maze.exit.cellX, maze.exit.cellY);
		Assert.True(Until(() => maze.hudVictory.activeSelf));
		var win = maze.hudVictory.GetComponent<WinScreenManager>();
		Run("wait 0.1");
		Assert.Equal("witch", win.GetComponentInChildren<SkeletonGraphic>().Skeleton.skin);
		Assert.Equal("FadeIn", Animation(win));
		// The results menu starts 600 units below and slides to 0 within a second.
		Assert.Equal(-600, win.menuTransform.localPosition.y);
		Assert.Equal(maze.player.stepsTaken.ToString(), win.stepsText.text);
		Assert.Equal(new[] { "LevelStart", "LevelComplete" }, Events());
		Run("wait 1");
		Assert.Equal(0, win.menuTransform.localPosition.y);

		// Returning to the menu fades the screen out, removes the maze and shows the menu again,
		// whose size button still works.
		Run("click menu");
		Assert.Equal("FadeOut", Animation(win));
		Run("wait 0.6");
		Assert.True(maze == null);
		Assert.True(menu.gameObject.activeSelf);
		Run("click size");
		Assert.Equal("Size1", menu.mazeSettings.img_mazeSize.sprite.name);
	}

	[Fact]
	public void MazeSceneOnItsOwnReloadsItselfOrOpensTheMenu()
	{
		var maze = Maze();
		// Without a menu, the maze uses the default 11 by 11 grid.
		Assert.Null(maze.menu);
		Assert.Equal(11, maze.mazeGrid.Rows);
		LoseToBasilisk(maze);
		Run("wait 1", "click retry", "wait 0.6");
		Assert.True(maze == null);
		Assert.NotNull(Find<MazeManager>());
		// A maze started without the menu sends no analytics events, even on loss and retry.
		Assert.Empty(Events());
		Run("click leave", "wait 0.1");
		// Leaving a maze that has no menu opens the menu scene, where the logo is found.
		Assert.NotNull(Find<DRANODORLogo>());
	}
}
