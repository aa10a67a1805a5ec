// The start: it does the engine's part of Unity's player. It builds the scene named by the first
// argument (else scene 0, the menu), then reads typed commands, one a line, running frames of 1/60 s
// while it waits, until input ends or the game quits; the prefs are saved either way.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Spine.Unity;
using Spine.Unity.Examples;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
	/// <summary>
	/// Length of one frame in seconds. Wait turns a time into whole frames by rounding, so wait 0.5
	/// runs 30 frames, wait 0.01 runs one (0.6 rounds up) and wait 0.005 runs none (0.3 rounds
	/// down).
	/// </summary>
	const float Step = 1f / 60;
	/// <summary>
	/// Indexed in the order of the direction flags, so 1 &lt;&lt; index gives 1 for up, 2 for down,
	/// 4 for right and 8 for left, the values of MazeValues.DIR_U through DIR_L.
	/// </summary>
	static readonly string[] Arrows = { "up", "down", "right", "left" };
	/// <summary>
	/// Set from Application.quitting. It ends both the command loop and any wait under way, so no
	/// frame runs after the game has quit.
	/// </summary>
	static bool quit;
	/// <summary>
	/// A stop left by an arrow click, run once the command after the click has finished.
	/// </summary>
	static Action release;

	public static void Main(string[] args)
	{
		Scenes.Register();
		quit = false;
		// Subscribed before the first scene loads, so a quit raised during that load already stops
		// the loop.
		Application.quitting += Quit;
		if (args.Length > 0) SceneManager.LoadScene(args[0]);
		else SceneManager.LoadScene(0);
		Engine.Frame(Step);
		string line;
		while (!quit && (line = Console.ReadLine()) != null) Execute(line);
		Application.quitting -= Quit;
		// When the loop ended because input ran out, the game is quit here, so it still passes
		// through Application.Quit.
		if (!quit) Application.Quit();
	}

	static void Quit() => quit = true;

	public static void Execute(string line)
	{
		// Empty entries are dropped, so a blank or all-space line yields no words, FirstOrDefault
		// gives null and the line does nothing.
		var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		// The pending stop is taken and cleared before this command runs, so a click in this
		// command can leave a new one while the old one fires at the end. For example, click up
		// then wait 1 starts the player moving up, runs 60 frames with it still moving, then calls
		// StopMoving(1).
		var held = release;
		release = null;
		switch (words.FirstOrDefault())
		{
			case null: break;
			case "wait": Wait(Number(words[1])); break;
			case "press":
				Input.SetButton(words[1], true);
				// The button is down for exactly one frame.
				Wait(Step);
				Input.SetButton(words[1], false);
				break;
			// Stays down across commands until a release names the same button.
			case "hold": Input.SetButton(words[1], true); break;
			case "release": Input.SetButton(words[1], false); break;
			case "axis": Input.SetAxis(words[1], Number(words[2])); break;
			case "mouse": Input.mousePosition = new Vector3(Number(words[1]), Number(words[2])); break;
			// The optional value is used only by the three sliders; every other button ignores it.
			case "click": Click(words[1], words.Length > 2 ? Number(words[2]) : 0); break;
			case "show": Show(); break;
			default: Console.WriteLine("Unknown command: " + line); break;
		}
		held?.Invoke();
	}

	/// <summary>
	/// The invariant culture makes a decimal point parse the same under any locale.
	/// </summary>
	static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

	static void Wait(float seconds)
	{
		// Stops early if the game quits during the wait.
		for (int i = 0; i < Math.Round(seconds / Step) && !quit; i++) Engine.Frame(Step);
	}

	/// <summary>
	/// The first object of that type found, or null when the scene has none.
	/// </summary>
	static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

	// Calls what the scene's button of that name would call.
	static void Click(string name, float value)
	{
		// Only the menu scene sets this panel, which Scenes keeps in a static field.
		var options = Scenes.options;
		int arrow = Array.IndexOf(Arrows, name);
		if (arrow >= 0)
		{
			var player = Find<Player>();
			// Starts the move now and leaves the matching stop for the next command, so the arrow
			// acts like a button held down for that command's length.
			player.StartMoving(1 << arrow);
			release = () => player.StopMoving(1 << arrow);
			return;
		}
		switch (name)
		{
			case "next": Find<MazeSettings>().NextCharacter(); break;
			case "prev": Find<MazeSettings>().PrevCharacter(); break;
			case "size": Find<MazeSettings>().ChangeMazeSize(); break;
			case "speed": Find<MazeSettings>().ChangeBasSpeed(); break;
			case "gaze": Find<MazeSettings>().ChangeBasGaze(); break;
			case "start": Find<MainMenuManager>().StartOutro(); break;
			case "options": options.gameObject.SetActive(true); break;
			case "music":
				// The slider takes the value first and is then handed to the options' handler.
				options.musicSlider.value = value;
				options.SetMusicVolume(options.musicSlider);
				break;
			case "sfx":
				options.sfxSlider.value = value;
				options.SetSFXVolume(options.sfxSlider);
				break;
			case "vo":
				options.voSlider.value = value;
				options.SetVOVolume(options.voSlider);
				break;
			case "privacy": options.OpenPrivacyPolicy(); break;
			case "close": options.Close(); break;
			case "quit": Find<QuitGame>().QuitButton(); break;
			case "pause":
			// Pause and resume both go to the same button's OnClick.
			case "resume": Find<PauseButton>().OnClick(); break;
			case "leave": Find<MazeManager>().EndMaze(); break;
			case "retry": Find<ResultsScreenManager>().PlayAgain(); break;
			case "menu": Find<ResultsScreenManager>().QuitToMenu(); break;
			default: Console.WriteLine("No button " + name); break;
		}
	}

	// The screen: the maze, a character a cell (# wall, . open, or the first letter of what stands on
	// it), then the mixer's levels, and every active object with its position and what it shows.
	static void Show()
	{
		var maze = Find<MazeManager>();
		if (maze != null && maze.mazeGrid != null)
		{
			// Only hoppers, exits and uncollected pickups mark a cell. OrderBy is stable and puts
			// false before true, so hoppers come last, and the LastOrDefault below picks a player
			// or basilisk over an exit or pickup on the same cell.
			var marks = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>()
				.Where(b => b is GridHopper || b is Exit || b is Pickup p && !p.collected).OrderBy(b => b is GridHopper).ToList();
			// Each printed line is one y (Columns is the y extent) and each character one x. Cell
			// (x, y) is looked for at (x * squareSize, -y * squareSize), where GridHopper.MoveTo
			// puts it; with squareSize 0.64, cell (2, 3) is at (1.28, -1.92).
			for (int y = 0; y < maze.mazeGrid.Columns; y++)
			{
				var row = new StringBuilder();
				for (int x = 0; x < maze.mazeGrid.Rows; x++)
				{
					// The 0.01 tolerance absorbs float error in the multiplied positions.
					var on = marks.LastOrDefault(m => Math.Abs(m.transform.position.x - x * maze.squareSize) < 0.01f && Math.Abs(m.transform.position.y + y * maze.squareSize) < 0.01f);
					// The letter is the first character of the object's name, for example B for
					// Basilisk or G for Gold. A cell with no mark shows # when the wall tilemap
					// has a tile at (x, -y), and a dot otherwise.
					row.Append(on != null ? on.name[0] : maze.wallTilemap.GetTile(new Vector3Int(x, -y, 0)) != null ? '#' : '.');
				}
				Console.WriteLine(row);
			}
		}
		var options = Scenes.options;
		if (options != null)
			Console.WriteLine("Mixer " + string.Join(", ", new[] { "musVol", "sfxVol", "voVol" }.Select(level =>
			{
				// The success flag of GetFloat is ignored. A level prints with at most two
				// decimals, so -3.456 prints as -3.46 and -80 as -80.
				options.mixer.GetFloat(level, out var db);
				return level + " " + db.ToString("0.##", CultureInfo.InvariantCulture) + " dB";
			})));
		foreach (var go in UnityEngine.Object.FindObjectsOfType<GameObject>())
		{
			var shows = new List<string>();
			var text = go.GetComponent<Text>();
			var image = go.GetComponent<Image>();
			var skeleton = go.GetComponent<SkeletonComponent>();
			var audio = go.GetComponent<AudioSource>();
			var slider = go.GetComponent<Slider>();
			var model = go.GetComponent<SpineboyBeginnerModel>();
			// Rotation and scale are listed only when they differ from zero angles and unit scale.
			var turn = go.transform.rotation.eulerAngles;
			var scale = go.transform.localScale;
			if (turn.x != 0 || turn.y != 0 || turn.z != 0) shows.Add("rotation " + turn);
			if (scale.x != 1 || scale.y != 1 || scale.z != 1) shows.Add("scale " + scale);
			// Alpha is appended only when the text is not fully opaque.
			if (text != null) shows.Add("text \"" + text.text + "\"" + (text.color.a != 1 ? " alpha " + text.color.a.ToString("0.##", CultureInfo.InvariantCulture) : ""));
			if (image != null) shows.Add("image " + image.sprite?.name);
			// Lists track 0's current animation, then the skin when one is set, then every slot
			// that holds an attachment, as slot=attachment.
			if (skeleton != null && skeleton.AnimationState != null)
				shows.Add("animation " + skeleton.AnimationState.GetCurrent(0)?.Animation.Name + (skeleton.Skeleton.skin != null ? " skin " + skeleton.Skeleton.skin : "")
					+ string.Concat(skeleton.Skeleton.attachments.Where(a => a.Value != null).Select(a => " " + a.Key + "=" + a.Value)));
			if (audio != null && audio.isPlaying) shows.Add("playing " + audio.clip?.name);
			// The last clip played as a one-shot is listed whether or not it is still sounding.
			if (audio != null && audio.lastOneShot != null) shows.Add("one-shot " + audio.lastOneShot.name);
			if (slider != null) shows.Add("value " + slider.value.ToString(CultureInfo.InvariantCulture));
			// The shot count is the one Scenes keeps for the SpineExamples scene.
			if (model != null) shows.Add((model.facingLeft ? "facing left" : "facing right") + (model.running ? " running" : "") + (model.jumping ? " jumping" : "") + " shots " + Scenes.shots);
			Console.WriteLine(go.name + " " + go.transform.position + " " + string.Join(", ", shows));
		}
	}
}
