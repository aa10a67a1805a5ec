/*
 * Checks the menu scene: the logo intro and its one-time skip, the timed entry of the panels and
 * the basilisk's idles, the settings choices and their lock, saving and restoring settings between
 * runs, the options volumes, and starting or quitting. Timed checks use waits counted from the
 * load frame. Two tests run the program's entry point with console input redirected through Start
 * and Console, so commands come from the given text and printed lines can be inspected.
 */
using System;
using System.IO;
using System.Linq;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
	[Fact]
	public void LogoAppliesVolumesAndSkipsOnceInsideItsWindow()
	{
		// Volumes are stored from 0 to 1 and become mixer decibels as 20 * log10(value): 0.5 gives
		// about -6.02 dB.
		PlayerPrefs.SetFloat("musVol", 0.5f);
		Load("Menu");
		var logo = Find<DRANODORLogo>();
		var graphic = logo.GetComponentInChildren<SkeletonGraphic>();
		logo.mixer.GetFloat("musVol", out float db);
		Assert.Equal(20 * Math.Log10(0.5), db, 3);
		Assert.False(logo.mixer.GetFloat("sfxVol", out _));

		// A press right after loading comes too early and leaves the intro playing.
		Run("press Submit");
		Assert.Equal("Intro", graphic.AnimationState.GetCurrent(0).Animation.Name);
		Run("wait 0.5", "press Submit");
		var skip = graphic.AnimationState.GetCurrent(0);
		Assert.Equal("Skip", skip.Animation.Name);
		Assert.Equal("SkipSound", logo.GetComponent<AudioSource>().clip.name);
		Assert.True(logo.GetComponent<AudioSource>().isPlaying);
		// A further skip press keeps the same track entry, so the skip happens once.
		Run("press Submit");
		Assert.Same(skip, graphic.AnimationState.GetCurrent(0));

		Run("wait 0.5");
		// Unity's equality reports a destroyed object as null, so this checks that the logo was
		// removed.
		Assert.True(logo == null);
		Assert.NotNull(Find<MainMenuManager>());
	}

	[Fact]
	public void MenuShowsItsButtonsOnceTheBasiliskHasUnfrozenTheLogo()
	{
		Load("Menu");
		// At 3.05 s the panels are still off screen and the logo is frozen. By 3.45 s the logo has
		// unfrozen, and by 4.55 s the panels have slid in.
		Run("wait 3.05");
		var menu = Find<MainMenuManager>();
		var panels = menu.GetComponent<MenuTransitions_MainMenu>();
		Assert.Equal(-700, panels.slideFromBottom.localPosition.y);
		Assert.Equal(0, panels.fadeText[0].color.a);
		Assert.False(menu.quitButton.activeSelf);
		Assert.True(menu.gfx_logo.freeze);

		Run("wait 0.4");
		Assert.False(menu.gfx_logo.freeze);
		Run("wait 1.1");
		Assert.Equal(-300, panels.slideFromBottom.localPosition.y);
		Assert.Equal(300, panels.slideFromTop.localPosition.y);
		Assert.Equal(1, panels.fadeText[1].color.a);

		Assert.Equal("Idle", menu.gfx_basilisk.AnimationState.GetCurrent(0).Animation.Name);
		// Within 2.5 s the basilisk switches to one of its idle variations, then returns to Idle
		// within a second.
		Assert.True(Until(() => menu.basIdleAnims.Contains(menu.gfx_basilisk.AnimationState.GetCurrent(0).Animation.Name), 2.5f));
		Assert.True(Until(() => menu.gfx_basilisk.AnimationState.GetCurrent(0).Animation.Name == "Idle", 1));
	}

	[Fact]
	public void SettingsSwapCharactersAndCycleWithTheirIcons()
	{
		var menu = Menu();
		var settings = menu.mazeSettings;
		var select = menu.gfx_charselect;
		Run("click next");
		Assert.Equal("Disappear_arrow_r", select.sprite.AnimationState.GetCurrent(0).Animation.Name);
		Assert.Equal("Witch", select.charName.text);
		Assert.Equal("knight", select.sprite.Skeleton.skin);
		// The second click comes during the first transition. After half a second the new
		// character has appeared.
		Run("click next", "wait 0.5");
		Assert.Equal("Appear_arrow_r", select.sprite.AnimationState.GetCurrent(0).Animation.Name);
		Assert.Equal("witch", select.sprite.Skeleton.skin);
		Assert.Equal("Witch", select.charName.text);
		Run("click next");
		Assert.Equal(1, settings.GetCharacterNo());
		Run("wait 0.5", "click prev", "wait 1", "click prev", "wait 1");
		Assert.Equal("bard", select.sprite.Skeleton.skin);
		Assert.Equal("Bard", select.charName.text);

		Run("click size", "click speed", "click speed", "click gaze");
		Assert.Equal("Size1", settings.img_mazeSize.sprite.name);
		Assert.Equal(7, settings.GetMazeSize());
		Assert.Equal(0.3f, settings.GetBasSpeed());
		Assert.Equal(0.1f, settings.GetBasGaze());
		// The rating for these choices is 7.
		Assert.Equal(3 + 1 + 2 + 1, settings.GetDifficultyRating());
		Run("click size", "click size");
		Assert.Equal("Size0", settings.img_mazeSize.sprite.name);

		// Once the settings are locked, clicks and SetCharacter leave the size, character and gaze
		// as they were.
		settings.Lock();
		Run("click size", "click next", "click gaze");
		settings.SetCharacter(0);
		Assert.Equal("Size0", settings.img_mazeSize.sprite.name);
		Assert.Equal(2, settings.GetCharacterNo());
		Assert.Equal("Gaze1", settings.img_basGaze.sprite.name);
	}

	[Fact]
	public void SettingsChosenForAGameComeBackOnTheNextStart()
	{
		// The first run picks the bard, a larger maze and gaze 1, then starts a game. The second
		// run only waits for the menu, so its settings must come from what the first run saved.
		Start("wait 4.6\nclick prev\nwait 1\nclick size\nclick gaze\nclick start\nwait 1\n");
		Start("wait 4.6\n");
		var settings = Find<MazeSettings>();
		Assert.Equal(2, settings.GetCharacterNo());
		Assert.Equal("Bard", settings.spr_character.charName.text);
		Assert.Equal("Size1", settings.img_mazeSize.sprite.name);
		Assert.Equal("Gaze1", settings.img_basGaze.sprite.name);
		Assert.Equal("Speed0", settings.img_basSpeed.sprite.name);
	}

	/// <summary>
	/// Runs the program's entry point as a whole, reading commands from the given text.
	/// </summary>
	static string Start(string input) => Console(input, () => Program.Main(new string[0]));

	// What the action prints, with the input given to it.
	static string Console(string input, Action act)
	{
		var output = new StringWriter();
		var (stdin, stdout) = (System.Console.In, System.Console.Out);
		System.Console.SetIn(new StringReader(input));
		System.Console.SetOut(output);
		// Restoring in finally puts the real console back even if the action throws.
		try { act(); }
		finally
		{
			System.Console.SetIn(stdin);
			System.Console.SetOut(stdout);
		}
		return output.ToString();
	}

	[Fact]
	public void OptionsRestoreAndSetTheVolumes()
	{
		PlayerPrefs.SetFloat("sfxVol", 0.5f);
		Menu();
		Run("click options", "wait 0.1");
		var options = Scenes.options;
		Assert.Equal(0.5f, options.sfxSlider.value);
		// The constructor deleted all prefs, so only the stored sfx volume has a value and music
		// reads 0.
		Assert.Equal(0, options.musicSlider.value);
		// Output is captured because the privacy button prints the URL it opens.
		var output = Console("", () => Run("click music 0.25", "click privacy", "click close"));
		options.mixer.GetFloat("musVol", out float db);
		Assert.Equal(20 * Math.Log10(0.25), db, 3);
		Run("click vo 0");
		options.mixer.GetFloat("voVol", out db);
		// A volume of 0 maps to -80 dB instead of log10(0).
		Assert.Equal(-80, db, 3);
		Assert.Equal(0.25f, PlayerPrefs.GetFloat("musVol"));
		Assert.Contains("OPEN URL: https://www.studio.example/privacy-policy", output);
		Assert.False(options.gameObject.activeSelf);
		// The new music volume is also written to the prefs file on disk.
		Assert.Contains("musVol=0.25", File.ReadAllText(Environment.GetEnvironmentVariable("PLAYERPREFS_FILE")));
	}

	[Fact]
	public void StartingAGameSavesTheSettingsAndHandsTheMenuToTheMaze()
	{
		var menu = Menu();
		var panels = menu.GetComponent<MenuTransitions_MainMenu>();
		Run("click next", "wait 1", "click start");
		// Starting a game plays the start animations and saves the character choice at once.
		Assert.Equal("StartGame", menu.gfx_basilisk.AnimationState.GetCurrent(0).Animation.Name);
		Assert.Equal("Disappear", menu.gfx_logo.AnimationState.GetCurrent(0).Animation.Name);
		Assert.Equal(1, PlayerPrefs.GetInt("Character"));
		// A size click during the start transition has no effect.
		Run("click size");
		Assert.Equal("Size0", menu.mazeSettings.img_mazeSize.sprite.name);
		Run("wait 0.3");
		// The maze appears between 0.3 s and 0.5 s after the click.
		Assert.Null(Find<MazeManager>());
		Run("wait 0.2");
		Assert.Equal(-700, panels.slideFromBottom.localPosition.y);
		var maze = Find<MazeManager>();
		Assert.Same(menu, maze.menu);
		Assert.False(menu.gameObject.activeSelf);
		// Exactly one analytics event, LevelStart, is sent, carrying the character's name and the
		// maze size.
		var start = Assert.Single(UnityEngine.Analytics.AnalyticsEvent.sent);
		Assert.Equal("LevelStart", start.Key);
		Assert.Equal("Witch", start.Value["Character"]);
		Assert.Equal(1, start.Value["Maze Size"]);
	}

	[Fact]
	public void CancelOrTheQuitButtonQuits()
	{
		int quits = 0;
		Action quit = () => quits++;
		Application.quitting += quit;
		Menu();
		Run("press Cancel", "click quit");
		// The handler is removed before asserting, so it cannot count quits in later tests.
		Application.quitting -= quit;
		// The Cancel press and the quit button each quit once.
		Assert.Equal(2, quits);
	}
}
