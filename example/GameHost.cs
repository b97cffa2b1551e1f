// The host: it plays Unity's part for the game's scripts. It builds the scene (GameScene), runs the
// frame loop at a fixed step, turns typed commands into touches and button presses, and prints what
// the screen shows. Tests drive the game through the same class.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// Start-up options for the host; the defaults set on these fields stand when neither the
/// environment nor the command line supplies a value.
/// </summary>
public class HostSettings
{
	public string playerPrefsPath = "MagicalZombieSmasher.prefs.json";
	public string facebookFile;
	public string scoreServerUrl = "http://127.0.0.1:8642/scores.php";
	public bool lite;
	public int seed = 1;

	// settings from the environment, then the command line (--prefs, --facebook, --score-server, --lite, --seed)
	public static HostSettings FromCommandLine(string[] args)
	{
		HostSettings settings = new HostSettings();
		// Environment variables are read first and the argument loop below then overwrites them,
		// so a command-line flag wins over the environment; seed has no environment variable and
		// stays 1 unless --seed is given.
		settings.playerPrefsPath = Environment.GetEnvironmentVariable("MZS_PLAYERPREFS") ?? settings.playerPrefsPath;
		settings.facebookFile = Environment.GetEnvironmentVariable("FACEBOOK_STANDIN_FILE");
		settings.scoreServerUrl = Environment.GetEnvironmentVariable("SCORE_SERVER_URL") ?? settings.scoreServerUrl;
		// Only the exact value "1" turns lite on; any other value, or an unset variable, leaves it
		// off.
		settings.lite = Environment.GetEnvironmentVariable("MZS_LITE") == "1";
		for (int i = 0; i < args.Length; i++)
		{
			// A flag that takes a value consumes the next argument with i++ so that argument is
			// not read as a flag; arguments matching no case are skipped.
			string value = i + 1 < args.Length ? args[i + 1] : null;
			switch (args[i])
			{
				case "--prefs": settings.playerPrefsPath = value; i++; break;
				case "--facebook": settings.facebookFile = value; i++; break;
				case "--score-server": settings.scoreServerUrl = value; i++; break;
				case "--seed": settings.seed = int.Parse(value); i++; break;
				case "--lite": settings.lite = true; break;
			}
		}
		return settings;
	}
}

public class GameHost
{
	/// <summary>
	/// One fixed step of 1/30 s, used for every Host.Step call and as each touch's deltaTime.
	/// </summary>
	public const float FrameTime = 1.0f / 30.0f;
	public GameScene scene;
	/// <summary>
	/// What the last Changes call reported, keyed as Screen builds its keys; it starts empty, so
	/// the first Changes lists everything on screen.
	/// </summary>
	private Dictionary<string, string> shown = new Dictionary<string, string>();
	/// <summary>
	/// Enemy numbers in first-seen order; entries are never removed, so a number is not reused
	/// after its enemy goes.
	/// </summary>
	private Dictionary<SmashEnemy, int> enemyNumbers = new Dictionary<SmashEnemy, int>();

	public GameHost(HostSettings settings)
	{
		Host.Reset();
		Host.SetScreen(1280, 720, 0);
		Host.playerPrefsPath = settings.playerPrefsPath;
		Host.resourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
		FB.settingsPath = settings.facebookFile;
		// The seed is set before the scene is built, so random draws from construction on start
		// from it.
		UnityEngine.Random.seed = settings.seed;
		scene = new GameScene(settings);
		// One second of frames lets the scene start up before the first command arrives.
		Run(1.0f);
	}

	public void Run(float seconds)
	{
		// The 0.0001 margin absorbs float drift from summing FrameTime: Run(1.0f) stops after 30
		// steps even if the sum lands just below 1, where it would otherwise take a 31st.
		for (float t = 0; t < seconds - 0.0001f; t += FrameTime)
		{
			Host.Step(FrameTime);
		}
	}

	private static Touch MakeTouch(TouchPhase phase, Vector2 position, Vector2 delta, int tapCount)
	{
		Touch touch = new Touch();
		touch.fingerId = 0;
		touch.phase = phase;
		touch.position = position;
		touch.rawPosition = position;
		touch.deltaPosition = delta;
		touch.deltaTime = FrameTime;
		touch.tapCount = tapCount;
		return touch;
	}

	// one finger: down, moving over 0.3 seconds unless it stays, up
	public static void TouchPath(Vector2 from, Vector2 to, int tapCount)
	{
		// A tap stays in place and gets no Moved frames, 2 frames in all; a swipe gets 9 Moved
		// frames, 11 in all.
		int steps = from == to ? 0 : 9;
		Host.mousePosition = from;
		Host.SetTouches(MakeTouch(TouchPhase.Began, from, Vector2.zero, tapCount));
		Host.Step(FrameTime);
		for (int i = 1; i <= steps; i++)
		{
			// Each Moved frame advances one ninth of the way: from (100, 300) to (190, 300) it
			// moves 10 pixels a frame and reaches 190 on the ninth, before Ended is sent at the
			// end point.
			Vector2 delta = (to - from) / steps;
			Host.mousePosition = from + delta * i;
			Host.SetTouches(MakeTouch(TouchPhase.Moved, from + delta * i, delta, tapCount));
			Host.Step(FrameTime);
		}
		Host.SetTouches(MakeTouch(TouchPhase.Ended, to, Vector2.zero, tapCount));
		Host.Step(FrameTime);
		Host.SetTouches();
	}

	public void Tap(float x, float y)
	{
		TouchPath(new Vector2(x, y), new Vector2(x, y), 1);
	}

	public void Swipe(float x1, float y1, float x2, float y2)
	{
		TouchPath(new Vector2(x1, y1), new Vector2(x2, y2), 0);
	}

	public bool Click(string name)
	{
		// Clicks the first enabled item with an exact name match; later items with the same name
		// are left alone, and false means no enabled match was found.
		foreach (tk2dUIItem item in UnityEngine.Object.FindObjectsOfType(typeof(tk2dUIItem)))
		{
			if (item.name == name && item.enabled)
			{
				item.SimulateClick();
				return true;
			}
		}
		return false;
	}

	// runs one typed command and answers what changed on the screen
	public string Command(string line)
	{
		// Empty entries are dropped, so runs of spaces collapse; a click name is rejoined with
		// single spaces.
		string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
		{
			// A blank line returns before Changes, so the last reported state is kept.
			return string.Empty;
		}
		try
		{
			switch (words[0])
			{
				// Each input is followed by one second of frames so that window moves, 0.3 s in
				// the scene, finish before the changes are read.
				case "tap": Tap(Number(words[1]), Number(words[2])); Run(1.0f); break;
				case "swipe": Swipe(Number(words[1]), Number(words[2]), Number(words[3]), Number(words[4])); Run(1.0f); break;
				case "click":
					string name = string.Join(" ", words.Skip(1));
					if (!Click(name))
					{
						return "no button '" + name + "' on the screen\n";
					}
					Run(1.0f);
					break;
				case "wait": Run(Number(words[1])); break;
				default: return "commands: tap X Y | swipe X1 Y1 X2 Y2 | click NAME | wait SECONDS | quit\n";
			}
		}
		catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException)
		{
			// A missing argument surfaces as IndexOutOfRangeException and an unparsable number as
			// FormatException; any other exception propagates.
			return "bad command: " + line + "\n";
		}
		return Changes();
	}

	private static float Number(string word)
	{
		// Invariant culture makes "0.5" parse the same whatever the machine's locale.
		return float.Parse(word, CultureInfo.InvariantCulture);
	}

	private static string ScreenPosition(Vector3 world)
	{
		Vector3 screen = Camera.main.WorldToScreenPoint(world);
		// Rounded to whole pixels: the wizard at world (6, -1.5), with 72 pixels per unit on a
		// view 10 units high centred at 0, reads "at 1072 252".
		return "at " + Mathf.RoundToInt(screen.x) + " " + Mathf.RoundToInt(screen.y);
	}

	private static string PathOf(Transform transform)
	{
		// Builds the path from the root down, such as "Levels/Level 1.3/Name", so same-named texts
		// under different parents get distinct keys.
		return transform.parent == null ? transform.name : PathOf(transform.parent) + "/" + transform.name;
	}

	// what the screen shows now, one entry a thing
	public Dictionary<string, string> Screen()
	{
		Dictionary<string, string> screen = new Dictionary<string, string>();
		foreach (WindowController window in UnityEngine.Object.FindObjectsOfType(typeof(WindowController)))
		{
			screen["window " + window.name] = "open";
		}
		foreach (tk2dTextMesh text in UnityEngine.Object.FindObjectsOfType(typeof(tk2dTextMesh)))
		{
			// Texts of high-score entries are left out here and reported together as the scores
			// list below.
			if (!string.IsNullOrEmpty(text.text) && text.transform.parent?.GetComponent<MenuHighScoreListEntry>() == null)
			{
				screen["text " + PathOf(text.transform)] = text.text.Replace("\n", " / ");
			}
		}
		List<string> rows = new List<string>();
		foreach (MenuHighScoreListEntry entry in UnityEngine.Object.FindObjectsOfType(typeof(MenuHighScoreListEntry)))
		{
			rows.Add(entry.rankingText.text + " " + entry.nameText.text + " " + entry.scoreText.text);
		}
		if (rows.Count > 0)
		{
			// Ordinal sorting keeps the joined list the same whatever order the objects are found
			// in.
			rows.Sort(string.CompareOrdinal);
			screen["scores list"] = string.Join(", ", rows);
		}
		foreach (LevelInfoWindowController info in UnityEngine.Object.FindObjectsOfType(typeof(LevelInfoWindowController)))
		{
			GameObject[] medals = { info.bronzeMedal, info.silverMedal, info.goldMedal, info.personalBestBadge };
			// Lists active medals in the order bronze, silver, gold, personal best; a window
			// showing none gets no entry.
			string shownMedals = string.Join(", ", medals.Where(medal => medal.activeSelf).Select(medal => medal.name));
			if (shownMedals.Length > 0)
			{
				screen["medals " + info.name] = shownMedals;
			}
		}
		List<string> buttons = new List<string>();
		foreach (tk2dUIItem item in UnityEngine.Object.FindObjectsOfType(typeof(tk2dUIItem)))
		{
			// Enemies and the spell's fling item carry a tk2dUIItem in this scene, so they are
			// excluded to leave only buttons.
			if (item.enabled && item.GetComponent<SmashEnemy>() == null && item.GetComponent<FlingController>() == null)
			{
				buttons.Add(item.name);
			}
		}
		buttons.Sort(string.CompareOrdinal);
		if (buttons.Count > 0)
		{
			screen["buttons"] = string.Join(", ", buttons);
		}
		foreach (SmashEnemy enemy in UnityEngine.Object.FindObjectsOfType(typeof(SmashEnemy)))
		{
			if (!enemyNumbers.ContainsKey(enemy))
			{
				// A new enemy gets one more than the count so far: two zombies seen first become 1
				// and 2, and a friend seen next becomes "friend 3", because zombies and friends
				// share one sequence.
				enemyNumbers[enemy] = enemyNumbers.Count + 1;
			}
			BoxCollider2D box = enemy.GetComponent<BoxCollider2D>();
			// The reported point is the centre of the 2D collider, not the object's origin.
			screen[(enemy.isFriend ? "friend " : "zombie ") + enemyNumbers[enemy]] = ScreenPosition(enemy.transform.position + (Vector3)box.center);
		}
		foreach (SmashContainer container in UnityEngine.Object.FindObjectsOfType(typeof(SmashContainer)))
		{
			FlingController fling = container.GetComponentInChildren<FlingController>();
			// A container with a fling item is reported where that item is, since it is the part
			// that gets dragged.
			screen["container " + container.name] = ScreenPosition(fling != null ? fling.transform.position : container.transform.position);
		}
		foreach (MeshRenderer hand in UnityEngine.Object.FindObjectsOfType(typeof(MeshRenderer)))
		{
			if (hand.enabled && hand.transform.parent?.GetComponent<LevelStartPlayerTip>() != null)
			{
				screen["tutorial " + hand.name] = ScreenPosition(hand.transform.position);
			}
		}
		Smasher smasher = scene.gameManager.smasher;
		screen["wizard"] = smasher.isGone ? "gone" : ScreenPosition(smasher.transform.position);
		return screen;
	}

	// the screen's changes since the last call
	public string Changes()
	{
		Dictionary<string, string> screen = Screen();
		List<string> lines = new List<string>();
		foreach (KeyValuePair<string, string> thing in screen)
		{
			string before;
			// A key is reported when it is new or when its value differs from the last report.
			if (!shown.TryGetValue(thing.Key, out before) || before != thing.Value)
			{
				lines.Add(thing.Key + ": " + thing.Value);
			}
		}
		foreach (string key in shown.Keys)
		{
			if (!screen.ContainsKey(key))
			{
				// Keys missing now are reported as closed for windows and as gone for everything
				// else.
				lines.Add(key + ": " + (key.StartsWith("window") ? "closed" : "gone"));
			}
		}
		// The new screen replaces the old one, so the next call compares against this one.
		shown = screen;
		lines.Sort(string.CompareOrdinal);
		// No change gives an empty string; otherwise each line ends in a newline.
		return lines.Count == 0 ? string.Empty : string.Join("\n", lines) + "\n";
	}
}
