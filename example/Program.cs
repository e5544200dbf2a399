// The host's part that Unity plays: builds in code what the game's scene would hold, then runs its frames from
// the touches typed on the command line and prints the screen as text.
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
	/// <summary>
	/// Ground boxes get this layer, and the hero's WhatIsGround mask is 1 &lt;&lt; 8 = 256, so
	/// ground checks only hit while both use the same number.
	/// </summary>
	private const int GroundLayer = 8;

	/// <summary>
	/// Frames run since the last BuildScene; it paces the wall clock and caps the idle run at 3600,
	/// which is 60 seconds at 60 frames a second.
	/// </summary>
	private static int _frames;

	/// <summary>
	/// Stays null when tests call Act without Main, so their frames run as fast as possible.
	/// </summary>
	private static Stopwatch _clock;

	public static int Main(string[] args)
	{
		// A level of digits or infinite, followed by words that are counts or one of the six
		// action names, passes; anything else, such as 1 jump, prints the usage and returns 2
		// before a scene is built.
		if (args.Length == 0 || !Regex.IsMatch(args[0], "^([0-9]+|infinite)$") || !args.Skip(1).All(a => Regex.IsMatch(a, "^([0-9]+|tap|right|left|up|down|shot)$")))
		{
			Console.Error.WriteLine("usage: LEVEL [ACTION...]  LEVEL: a level number or infinite; ACTION: N (frames with no finger), tap, right, left, up, down or shot");
			return 2;
		}
		BuildScene(args[0]);
		_clock = Stopwatch.StartNew();
		foreach (string action in args.Skip(1).TakeWhile(a => !Over()))
		{
			Act(action);
		}
		// Then idle frames run until the game ends, but no further than 3600 frames counted from
		// the build.
		while (!Over() && _frames < 3600)
		{
			Act("1");
		}
		GameManagerScript manager = GameManagerScript.Instance;
		Vector3 hero = CharacterScript.Instance.transform.position;
		Console.WriteLine("Coins " + manager.CoinsText.text + ", lives " + manager.LivesText.text + ", indicator " + CoinsIndicatorScript.Instance.CoinsImg.Count(i => i.enabled) + " of 5 lit");
		Console.WriteLine("Hero at x " + hero.x.ToString("0.0") + ", y " + hero.y.ToString("0.0"));
		if (manager.GameoverPanel.gameObject.activeSelf)
		{
			Console.WriteLine(string.Join(", ", PanelTexts.Select(f => f.Name + " " + ((Text)f.GetValue(manager.GameoverPanel)).text)));
		}
		Console.WriteLine("Open levels: " + string.Join(" ", Enumerable.Range(1, LevelsInfo.LevelsCount).Where(LevelsInfo.IsOpen)));
		return 0;
	}

	/// <summary>
	/// Every public Text field of the panel type; BuildScene fills this same list, so a new Text
	/// field is created and printed with no other edits.
	/// </summary>
	private static FieldInfo[] PanelTexts => typeof(GameoverPanelScript).GetFields().Where(f => f.FieldType == typeof(Text)).ToArray();

	private static bool Over()
	{
		// GameMenu.Instance stays null until the first frame runs its Awake, and the implicit bool
		// check handles that case.
		return GameMenu.Instance && GameMenu.Instance.state == GameMenu.State.Complete;
	}

	/// <summary>
	/// Each word is one frame, except a number N, which runs N frames with no touch, so 0 runs
	/// none; a word that is neither makes int.Parse throw.
	/// </summary>
	public static void Act(string action)
	{
		// A swipe is a single Moved touch with a 20-unit delta along one axis, and a tap is a
		// touch that Ends at once.
		Touch touch = new Touch { phase = TouchPhase.Moved };
		switch (action)
		{
		case "tap":
			touch.phase = TouchPhase.Ended;
			break;
		case "right":
			touch.deltaPosition = new Vector2(20f, 0f);
			break;
		case "left":
			touch.deltaPosition = new Vector2(-20f, 0f);
			break;
		case "up":
			touch.deltaPosition = new Vector2(0f, 20f);
			break;
		case "down":
			touch.deltaPosition = new Vector2(0f, -20f);
			break;
		case "shot":
			// LeftShift is held for this frame only, since the next Frame call sets keyDown again.
			Frame(new Touch[0], KeyCode.LeftShift);
			return;
		default:
			for (int i = int.Parse(action); i > 0; i--)
			{
				Frame(new Touch[0], KeyCode.None);
			}
			return;
		}
		Frame(new Touch[] { touch }, KeyCode.None);
	}

	private static void Frame(Touch[] touches, KeyCode key)
	{
		Input.touches = touches;
		Input.keyDown = key;
		// Waits until the clock reaches frames/60 seconds; for example, frame 120 starts no sooner
		// than 2 s after Main started the clock.
		while (_clock != null && _clock.Elapsed.TotalSeconds < _frames / 60.0)
		{
			Thread.Sleep(1);
		}
		_frames++;
		Engine.Frame();
	}

	public static void BuildScene(string level)
	{
		// Marks every old object as destroyed, so references kept from an earlier scene test
		// false.
		Engine.Clear();
		_frames = 0;
		MApplication.instance.profile.IsInfinite = level == "infinite";
		LevelsInfo.CurrentLevel = (level == "infinite") ? 1 : int.Parse(level);
		GameObject camera = Make("Main Camera", null, 0f, 0f);
		camera.transform.position = new Vector3(0f, 0f, -10f);
		camera.AddComponent<Camera>();
		camera.AddComponent<Rigidbody2D>().gravityScale = 0f;
		GameObject hero = Make("Hero", null, 0f, 0f);
		hero.tag = "Player";
		hero.AddComponent<Animator>();
		hero.AddComponent<Rigidbody2D>();
		hero.AddComponent<Collider2D>();
		CharacterScript character = hero.AddComponent<CharacterScript>();
		character.GroundCheck = Make("GroundCheck", hero.transform, 0f, -0.5f).transform;
		character.WhatIsGround = new LayerMask { value = 1 << GroundLayer };
		CoinsIndicatorScript indicator = Make<CoinsIndicatorScript>("CoinsIndicator", camera.transform, -6f, 4f);
		indicator.CoinsImg = Enumerable.Range(0, 5).Select(i => Make<Image>("CoinImage", indicator.transform, i, 0f)).ToArray();
		GameMenu menu = Make<GameMenu>("GameMenu", null, 0f, 0f);
		menu.gamePanel = Make("GamePanel", null, 0f, 0f);
		menu.pausePanel = Make("PausePanel", null, 0f, 0f);
		menu.pausePanel.SetActive(false);
		Make<AdsManager>("AdsManager", null, 0f, 0f);
		GameManagerScript manager = Make<GameManagerScript>("GameManager", null, 0f, 0f);
		manager.CoinsText = Make<Text>("CoinsText", menu.gamePanel.transform, 0f, 0f);
		manager.LivesText = Make<Text>("LivesText", menu.gamePanel.transform, 0f, 0f);
		// Each public MSound field gets its own object named after the field; the stub AudioSource
		// logs that name, so plays show up as lines such as JumpSnd.
		foreach (FieldInfo sound in typeof(GameManagerScript).GetFields().Where(f => f.FieldType == typeof(MSound)))
		{
			GameObject source = Make(sound.Name, null, 0f, 0f);
			source.AddComponent<AudioSource>();
			sound.SetValue(manager, source.AddComponent<MSound>());
		}
		manager.GameoverPanel = Make<GameoverPanelScript>("GameoverPanel", null, 0f, 0f);
		manager.GameoverPanel.gameObject.AddComponent<Animator>();
		manager.GameoverPanel.gameObject.SetActive(false);
		foreach (FieldInfo text in PanelTexts)
		{
			text.SetValue(manager.GameoverPanel, Make<Text>(text.Name, manager.GameoverPanel.transform, 0f, 0f));
		}
		GameObject prefabs = Make("Prefabs", null, 0f, 0f);
		// Inactive, so the template parts under it neither run nor collide; only copies made with
		// Instantiate, which get no parent, can be active.
		prefabs.SetActive(false);
		manager.LevelPartPrefabs = new UnityEngine.Object[] { LevelPart(prefabs.transform, 0f), LevelPart(prefabs.transform, 0.5f) };
		DynamicBackScript back = Make<DynamicBackScript>("Back", null, 0f, 0f);
		back.LinkedBack = Make<DynamicBackScript>("Back", null, 0f, 0f);
		back.LinkedBack.LinkedBack = back;
		foreach (DynamicBackScript piece in new[] { back, back.LinkedBack })
		{
			piece.gameObject.AddComponent<Renderer>();
			piece.Speed = 0.2f;
		}
	}

	/// <summary>
	/// One 24-wide part centred on its origin: ground from -12 to 5 and from 8 to 12 with its top
	/// at -1.19, a death box in the 5 to 8 gap below, a checkpoint on the far ground, three coins
	/// and a block.
	/// </summary>
	private static GameObject LevelPart(Transform prefabs, float coinsShift)
	{
		GameObject part = Make("LevelPart", prefabs, 0f, 0f);
		part.AddComponent<LevelPartScript>().Width = 24f;
		Box("Ground", part.transform, -3.5f, -1.69f, 17f, 1f).gameObject.layer = GroundLayer;
		Box("Ground", part.transform, 10f, -1.69f, 4f, 1f).gameObject.layer = GroundLayer;
		Box("Death", part.transform, 6.5f, -4.69f, 3f, 1f).gameObject.tag = "Death";
		Collider2D checkpoint = Box("Checkpoint", part.transform, 10f, 0.81f, 1f, 4f);
		checkpoint.isTrigger = true;
		checkpoint.gameObject.AddComponent<Animator>();
		checkpoint.gameObject.AddComponent<CheckpointScript>();
		for (int i = 0; i < 3; i++)
		{
			// Coins sit at x -2, -1 and 0 with no shift, or at -1.5, -0.5 and 0.5 with a shift of
			// 0.5, floating 0.25 above the ground top.
			Collider2D coin = Box("Coin", part.transform, coinsShift - 2f + i, -0.69f, 0.5f, 0.5f);
			coin.isTrigger = true;
			coin.gameObject.tag = "Coin";
		}
		GameObject blocks = Make<InteractiveBlocksContainerScript>("Blocks", part.transform, 0f, 0f).gameObject;
		Collider2D block = Box("Block", blocks.transform, 2f, -0.19f, 1f, 2f);
		block.isTrigger = true;
		block.gameObject.tag = "InteractiveBlock";
		return part;
	}

	private static Collider2D Box(string name, Transform parent, float x, float y, float width, float height)
	{
		Collider2D box = Make<Collider2D>(name, parent, x, y);
		box.size = new Vector2(width, height);
		return box;
	}

	private static T Make<T>(string name, Transform parent, float x, float y) where T : Component, new()
	{
		return Make(name, parent, x, y).AddComponent<T>();
	}

	private static GameObject Make(string name, Transform parent, float x, float y)
	{
		GameObject gameObject = new GameObject(name);
		gameObject.transform.parent = parent;
		gameObject.transform.localPosition = new Vector3(x, y, 0f);
		return gameObject;
	}
}
