// Builds the scenes in code, as Unity's scene files and inspector values would, with placeholder
// art: blank sprites, tiles and clips with names, and skeletons whose animations last half a second
// unless their name says otherwise ("Name:seconds/Event@time").
using System.Globalization;
using System.Linq;
using Spine;
using Spine.Unity;
using Spine.Unity.Examples;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

public static class Scenes
{
	/// <summary>
	/// Same order as the direction flags up, down, right, left and as the words MazeValues.DirName
	/// gives, so Move_ plus one of these names an animation that Basilisk.ChangeAnimation asks for.
	/// </summary>
	static readonly string[] Dirs = { "Up", "Down", "Right", "Left" };
	/// <summary>
	/// One player is built per skin, in this order. The character names, the select sprite and the
	/// win screen use the same three in the same order, so index 0 is the knight everywhere.
	/// </summary>
	static readonly string[] Skins = { "knight", "witch", "bard" };
	/// <summary>
	/// Only the first call to Register adds the scenes; later calls return at once, so no scene is
	/// added twice.
	/// </summary>
	static bool registered;

	// The options panel and its sliders (music, sfx, vo) of the menu scene, for the start's clicks.
	public static OptionsMenuManager options;
	// The shots that the SpineExamples' model has fired, as its view would draw each one.
	public static int shots;

	public static void Register()
	{
		if (registered) return;
		registered = true;
		SceneManager.AddScene("Menu", BuildMenu);
		SceneManager.AddScene("Maze", () =>
		{
			MainCamera();
			// Each load of the Maze scene builds a new prefab with new players and places a copy
			// of it.
			Object.Instantiate(BuildMaze(Players()));
		});
		SceneManager.AddScene("Basics", () =>
		{
			MainCamera();
			var basics = Add<Basics>("Basics");
			basics.cubeA = Add<Transform>("CubeA");
			basics.cubeB = Add<Transform>("CubeB");
			basics.cubeB.position = new Vector3(2, 0);
		});
		SceneManager.AddScene("Sequences", () =>
		{
			MainCamera();
			Add<Sequences>("Sequences").target = Add<Transform>("Target");
		});
		SceneManager.AddScene("SpineExamples", () =>
		{
			var model = Add<SpineboyBeginnerModel>("Spineboy");
			// Reset on every load, then raised once for each shot the model fires.
			shots = 0;
			model.ShootEvent += () => shots++;
			model.gameObject.AddComponent<DraggableTransform>();
			model.gameObject.AddComponent<SpineboyBeginnerInput>().model = model;
			var follow = MainCamera().gameObject.AddComponent<ConstrainedCamera>();
			follow.target = model.transform;
			follow.offset = new Vector3(0, 1, -10);
			follow.min = new Vector3(-5, 0, -10);
			follow.max = new Vector3(5, 3, -10);
		});
	}

	static void BuildMenu()
	{
		MainCamera();
		// One mixer, shared by the options panel and the logo.
		var mixer = new AudioMixer { name = "Mixer" };
		var players = Players();

		var settings = Add<MazeSettings>("Settings");
		settings.characters = players;
		// Each settings array has three entries, matching the three sprites of its Sprites call
		// below (Size0 to Size2 and so on).
		settings.mazeSizes = new[] { 5, 7, 10 };
		settings.basSpeeds = new[] { 0.5f, 0.4f, 0.3f };
		settings.basGazes = new[] { 0f, 0.1f, 0.2f };
		settings.img_mazeSizes = Sprites("Size", 3);
		settings.img_basSpeeds = Sprites("Speed", 3);
		settings.img_basGazes = Sprites("Gaze", 3);

		var menu = Add<MainMenuManager>("MainMenu");
		// The menu starts inactive; the logo below holds it as mainMenu.
		menu.gameObject.SetActive(false);
		menu.gameObject.AddComponent<QuitGame>();
		var transitions = menu.gameObject.AddComponent<MenuTransitions_MainMenu>();
		transitions.slideFromBottom = Panel("BottomPanel", menu.transform);
		transitions.slideFromTop = Panel("TopPanel", menu.transform);
		// The bottom panel rests at -300 when shown and -700 when hidden, and the top panel
		// mirrors it at 300 and 700.
		transitions.bottomYAppear = -300;
		transitions.bottomYDisappear = -700;
		transitions.topYAppear = 300;
		transitions.topYDisappear = 700;
		transitions.slideTime = 0.5f;
		transitions.fadeTime = 0.5f;
		transitions.fadeText = new[] { Label("Title", transitions.slideFromTop, "The Maze"), Label("StartLabel", transitions.slideFromBottom, "Start") };

		menu.mazeSettings = settings;
		menu.gfx_basilisk = Graphic("BasiliskGraphic", menu.transform, "Intro", Skeleton("Intro/bas_intro_over@0.4", "Idle", "Idle_Blink", "Idle_Tongue", "StartGame/bas_outro_over@0.4"));
		menu.noBasIdleCyclesBeforeAnim = 3;
		menu.basIdleAnims = new[] { "Idle_Blink", "Idle_Tongue" };
		menu.gfx_logo = Graphic("LogoGraphic", menu.transform, "Appear", Skeleton("Appear", "Disappear"));
		menu.gfx_logo.freeze = true;

		var select = Graphic("CharSelect", transitions.slideFromBottom, null, Skeleton("Idle", "StartGame", "Disappear_arrow_l", "Disappear_arrow_r", "Appear_arrow_l", "Appear_arrow_r"));
		select.initialSkinName = Skins[0];
		// One CharSelectSprite serves both the menu and the settings.
		menu.gfx_charselect = settings.spr_character = select.gameObject.AddComponent<CharSelectSprite>();
		settings.spr_character.skins = Skins;
		settings.spr_character.charNames = new[] { "Knight", "Witch", "Bard" };
		settings.spr_character.charName = Label("CharName", transitions.slideFromBottom, "Knight");
		settings.img_mazeSize = Icon("MazeSize", transitions.slideFromBottom, settings.img_mazeSizes[0]);
		settings.img_basSpeed = Icon("BasSpeed", transitions.slideFromBottom, settings.img_basSpeeds[0]);
		settings.img_basGaze = Icon("BasGaze", transitions.slideFromBottom, settings.img_basGazes[0]);
		menu.loading = Add<Transform>("Loading", menu.transform).gameObject;
		menu.loading.SetActive(false);
		menu.quitButton = Add<Transform>("QuitButton", menu.transform).gameObject;
		// The menu's maze prefab uses the same players array as settings.characters.
		menu.mazeObj = BuildMaze(players);

		options = Add<OptionsMenuManager>("Options");
		options.mixer = mixer;
		options.musicSlider = Add<Slider>("MusicSlider", options.transform);
		options.sfxSlider = Add<Slider>("SFXSlider", options.transform);
		options.voSlider = Add<Slider>("VOSlider", options.transform);
		// Stays hidden until the start's options click activates it.
		options.gameObject.SetActive(false);

		var logo = Add<DRANODORLogo>("DranodorLogo");
		logo.gameObject.AddComponent<AudioSource>().clip = Art<AudioClip>("LogoSound");
		logo.mixer = mixer;
		logo.mainMenu = menu.gameObject;
		logo.sfx_skip = Art<AudioClip>("SkipSound");
		// Gives a 3 s Intro with CanSkip at 0.5 s and CannotSkip at 2.5 s, plus a 0.5 s Skip. The
		// graphic starts on Intro.
		Graphic("LogoAnimation", logo.transform, "Intro", Skeleton("Intro:3/CanSkip@0.5/CannotSkip@2.5", "Skip"));
	}

	// The maze prefab, with everything MazeManager names.
	static MazeManager BuildMaze(Player[] players)
	{
		var maze = Add<MazeManager>("Maze");
		maze.gameObject.AddComponent<AudioSource>();
		maze.mus_fade = Art<AudioClip>("FadeMusic");
		maze.mus_baschase = Art<AudioClip>("ChaseMusic");
		maze.mus_lose = Art<AudioClip>("LoseMusic");
		maze.mus_win = Art<AudioClip>("WinMusic");
		maze.endGameDelay = 1;

		maze.pauseScreen = Add<Transform>("PauseScreen", maze.transform).gameObject;
		Add<Transform>("ResumeButton", maze.pauseScreen.transform);
		Add<Transform>("QuitButton", maze.pauseScreen.transform);
		maze.pauseScreen.SetActive(false);
		maze.pauseButton = Add<PauseButton>("PauseButton", maze.transform);
		maze.pauseButton.pauseSprite = Art<Sprite>("PauseIcon");
		maze.pauseButton.playSprite = Art<Sprite>("PlayIcon");
		// The button's image starts on the pause sprite.
		maze.pauseButton.gameObject.AddComponent<Image>().sprite = maze.pauseButton.pauseSprite;
		// Four tier icons, GoldTier0 to GoldTier3.
		maze.goldIconList = Sprites("GoldTier", 4);
		maze.goldIcon = Icon("GoldIcon", maze.transform, Art<Sprite>("GoldIcon"));
		maze.goldCounter = Label("GoldCounter", maze.transform, "0");
		maze.hudInstr = Label("Instructions", maze.transform, "Find the key, then the exit").gameObject;
		maze.hudInstrTime = 5;
		maze.arrows = Add<Transform>("Arrows", maze.transform).gameObject;

		// Each results screen gets a graphic, a sliding menu and empty labels. The lose screen's
		// graphic has no starting animation, while the win screen's starts on FadeIn.
		var lose = Results<LoseScreenManager>("LoseScreen", maze, null, Skeleton("Appear", "Idle", "Idle_Blink", "Idle_Tongue", "Disappear_Retry", "Disappear_ToMenu"));
		lose.noBasIdleCyclesBeforeAnim = 3;
		lose.basIdleAnims = new[] { "Idle_Blink", "Idle_Tongue" };
		maze.hudGameOver = lose.gameObject;
		var win = Results<WinScreenManager>("WinScreen", maze, "FadeIn", Skeleton("FadeIn", "FadeOut", "BasiliskIdle", "CharacterIdle"));
		win.characters = Skins;
		maze.hudVictory = win.gameObject;

		// Forty-seven wall tiles, Wall0 to Wall46.
		maze.wallSprites = Enumerable.Range(0, 47).Select(i => Art<Tile>("Wall" + i)).ToArray();
		maze.wallTilemap = Add<Tilemap>("Walls", maze.transform);
		maze.background = Add<SpriteRenderer>("Background", maze.transform);
		maze.perCluttered = 0.05f;
		maze.clutterObj = Prefab(Add<SpriteRenderer>("Clutter"));
		maze.clutterSprites = Sprites("Clutter", 3);
		// Defaults to the first player, the one with the knight skin.
		maze.chosenCharacter = players[0];
		maze.entrance = Add<SpriteRenderer>("Entrance", maze.transform).gameObject;
		maze.exit = Add<Exit>("Exit", maze.transform);
		maze.exit.gameObject.SetActive(false);
		maze.key = Item<Pickup>("Key", maze.transform);

		maze.basilisk = Add<Basilisk>("Basilisk", maze.transform);
		maze.basilisk.gameObject.AddComponent<AudioSource>();
		// The basilisk's skeleton holds only Move_Up, Move_Down, Move_Right and Move_Left, which
		// are the names its ChangeAnimation builds.
		Add<SkeletonAnimation>("BasiliskSprite", maze.basilisk.transform).skeletonData = Skeleton(Dirs.Select(d => "Move_" + d).ToArray());
		// While it sees the player, the basilisk hops every 0.45 s instead of 0.5 s and adds 0.1 s
		// to the player's moveDelay, so the player's 0.25 s becomes 0.35 s. The 0.1 s is taken off
		// again when sight is lost.
		maze.basilisk.roamDelay = 0.5f;
		maze.basilisk.chaseDelay = 0.45f;
		maze.basilisk.gazeSlowdown = 0.1f;
		maze.basilisk.gameObject.SetActive(false);

		// Five gold prefabs, each an inactive Gold named Gold with no parent, worth 100, 250, 500,
		// 1000 and 2500.
		maze.goldTypes = new[] { 100, 250, 500, 1000, 2500 }.Select(v =>
		{
			var gold = Item<Gold>("Gold", null);
			gold.value = v;
			return Prefab(gold);
		}).ToArray();
		maze.perGold = 0.3f;
		maze.border = 1;
		maze.rows = maze.columns = 5;
		maze.squareSize = 0.64f;
		// The maze object itself becomes the prefab and is returned.
		return Prefab(maze);
	}

	static Player[] Players() => Skins.Select(skin =>
	{
		var player = Add<Player>("Player");
		player.gameObject.AddComponent<AudioSource>();
		// Each direction gets Idle, Ate, a hop for each foot, and an escape for each foot that
		// carries an Escaped event at 0.4 s. For Up that gives Idle_Up, Ate_Up, Hop_LeftFoot_Up,
		// Escape_LeftFoot_Up and the RightFoot pair, so 24 animations in all.
		var data = Skeleton(Dirs.SelectMany(d => new[] { "Idle_" + d, "Ate_" + d }
			.Concat(new[] { "Left", "Right" }.SelectMany(f => new[] { "Hop_" + f + "Foot_" + d, "Escape_" + f + "Foot_" + d + "/Escaped@0.4" }))).ToArray());
		// The Hand slot is the one keySlot names below.
		data.slots.Add("Hand");
		var sprite = Add<SkeletonAnimation>("PlayerSprite", player.transform);
		sprite.skeletonData = data;
		sprite.initialSkinName = skin;
		player.lightSource = Add<Transform>("Light", player.transform);
		// The light starts at zero scale.
		player.lightSource.localScale = new Vector3(0, 0, 0);
		player.src_light = player.lightSource.gameObject.AddComponent<AudioSource>();
		Add<ParticleSystem>("Sparkles", player.transform);
		player.minTouchNDragDist = 0.5f;
		player.moveDelay = 0.25f;
		player.hopsToBasilisk = 10;
		player.basiliskSpawnDis = 3;
		player.sfx_light_fadeout = Art<AudioClip>("LightFadeOut");
		player.sfx_light_fadein = Art<AudioClip>("LightFadeIn");
		player.vol_light = player.vol_steps = 1;
		player.normalLight = 1;
		player.fadedLight = 0.3f;
		player.fadeTime = 1;
		player.keySlot = "Hand";
		player.keyImage = "Key";
		player.escapeDelay = 0.1f;
		player.sfx_StepLeft = Art<AudioClip>("StepLeft");
		player.sfx_StepRight = Art<AudioClip>("StepRight");
		// Each player is left inactive and made a prefab.
		player.gameObject.SetActive(false);
		return Prefab(player);
	}).ToArray();

	/// <summary>
	/// The new() constraint is needed because Add may create the component.
	/// </summary>
	static T Results<T>(string name, MazeManager maze, string start, SkeletonData data) where T : ResultsScreenManager, new()
	{
		var screen = Add<T>(name, maze.transform);
		Graphic(name + "Graphic", screen.transform, start, data);
		screen.menuTransform = Panel(name + "Menu", screen.transform);
		screen.menuAppear = 0;
		// The results menu sits at 0 when shown and at -600 when hidden, and moves between them
		// over 0.5 s.
		screen.menuDisappear = -600;
		screen.menuMoveTime = 0.5f;
		// The icons and labels start empty.
		screen.mazeSizeIcon = Icon("MazeSizeIcon", screen.menuTransform, null);
		screen.basSpeedIcon = Icon("BasSpeedIcon", screen.menuTransform, null);
		screen.basGazeIcon = Icon("BasGazeIcon", screen.menuTransform, null);
		screen.timeText = Label("Time", screen.menuTransform, "");
		screen.stepsText = Label("Steps", screen.menuTransform, "");
		screen.goldText = Label("Gold", screen.menuTransform, "");
		screen.totalGoldText = Label("TotalGold", screen.menuTransform, "");
		screen.gameObject.SetActive(false);
		return screen;
	}

	// A pickup, inactive, with its sprite, sound and playing sparkles.
	static T Item<T>(string name, Transform parent) where T : Pickup, new()
	{
		var item = Add<T>(name, parent);
		item.gameObject.AddComponent<SpriteRenderer>();
		item.gameObject.AddComponent<AudioSource>().clip = Art<AudioClip>(name + "Sound");
		item.sparkles = Add<ParticleSystem>("Sparkles", item.transform);
		// The sparkles are marked as playing from the start.
		item.sparkles.isPlaying = true;
		item.gameObject.SetActive(false);
		return item;
	}

	static Camera MainCamera()
	{
		var camera = Add<Camera>("Main Camera");
		camera.transform.position = new Vector3(0, 0, -10);
		return camera;
	}

	/// <summary>
	/// Looks for the component first, so asking for one the new object already carries, such as its
	/// Transform, returns that one instead of adding a second. A null parent leaves the object at
	/// the root.
	/// </summary>
	static T Add<T>(string name, Transform parent = null) where T : Component, new()
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent);
		return go.GetComponent<T>() ?? go.AddComponent<T>();
	}

	static T Prefab<T>(T component) where T : Component
	{
		Engine.Prefab(component.gameObject);
		return component;
	}

	static RectTransform Panel(string name, Transform parent)
	{
		// The RectTransform is passed to the constructor, so transform is that RectTransform and
		// the cast holds.
		var panel = (RectTransform)new GameObject(name, typeof(RectTransform)).transform;
		panel.SetParent(parent);
		return panel;
	}

	static Text Label(string name, Transform parent, string text)
	{
		var label = Add<Text>(name, parent);
		label.text = text;
		return label;
	}

	static Image Icon(string name, Transform parent, Sprite sprite)
	{
		var icon = Add<Image>(name, parent);
		icon.sprite = sprite;
		return icon;
	}

	static SkeletonGraphic Graphic(string name, Transform parent, string start, SkeletonData data)
	{
		var graphic = Add<SkeletonGraphic>(name, parent);
		graphic.skeletonData = data;
		graphic.startingAnimation = start;
		return graphic;
	}

	/// <summary>
	/// An art object holds nothing but its name, which is what Show prints for sprites and clips.
	/// </summary>
	static T Art<T>(string name) where T : Object, new() => new T { name = name };

	static Sprite[] Sprites(string name, int count) => Enumerable.Range(0, count).Select(i => Art<Sprite>(name + i)).ToArray();

	/// <summary>
	/// Every skeleton gets all three skins.
	/// </summary>
	static SkeletonData Skeleton(params string[] animations)
	{
		var data = new SkeletonData { skins = Skins.ToList() };
		foreach (var spec in animations)
		{
			var parts = spec.Split('/');
			var head = parts[0].Split(':');
			// The duration is half a second when the head gives no time.
			var animation = new Spine.Animation { name = head[0], duration = head.Length > 1 ? float.Parse(head[1], CultureInfo.InvariantCulture) : 0.5f };
			foreach (var e in parts.Skip(1).Select(p => p.Split('@')))
				animation.events.Add(new Spine.Event(float.Parse(e[1], CultureInfo.InvariantCulture), new EventData { name = e[0] }));
			data.animations.Add(animation);
		}
		return data;
	}
}
