using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the example's host with a fresh PlayerPrefs file and plays through it as a user would.
public static class Play
{
	/// <summary>
	/// Each call gets its own new prefs file unless a path is given. Passing the same path to a
	/// second Start loads what the first one saved. By default the score server is localhost port
	/// 9, where nothing answers, so online calls fail.
	/// </summary>
	public static GameHost Start(bool lite = false, string facebookFile = null, string scoreServerUrl = "http://127.0.0.1:9/scores.php", string prefs = null)
	{
		HostSettings settings = new HostSettings();
		settings.playerPrefsPath = prefs ?? Path.Combine(Path.GetTempPath(), "mzs-test-" + Guid.NewGuid().ToString("N") + ".json");
		settings.lite = lite;
		settings.facebookFile = facebookFile;
		settings.scoreServerUrl = scoreServerUrl;
		// Billing and FB keep state across hosts, so they are reset before the host is built.
		// Otherwise one test's purchase or login would carry into the next.
		Billing.Reset();
		FB.Logout();
		return new GameHost(settings);
	}

	public static void Click(GameHost host, string button)
	{
		Assert.True(host.Click(button), "no button " + button);
		// One second after each click gives a window time to slide fully in.
		host.Run(1);
	}

	public static void Level(GameHost host, int number)
	{
		Click(host, "Play");
		Click(host, "Level 1." + number);
		Click(host, "Play Level");
	}

	// plays a level, kills a zombie and waits for the results window
	public static int FinishLevel(GameHost host, int level)
	{
		GameManager gm = host.scene.gameManager;
		Level(host, level);
		TapEnemy(host);
		// Up to 40 seconds, so the remaining zombies can reach the wizard and end an endless
		// level.
		Assert.True(Until(host, () => gm.levelCompletedWindow.gameObject.activeSelf, 40));
		host.Run(3);
		return gm.GetCurrentLevelResultScore();
	}

	public static bool Until(GameHost host, Func<bool> condition, float seconds)
	{
		// Steps one frame at a time until the condition holds or the time is used up. With zero
		// seconds it checks once without stepping.
		for (float t = 0; t < seconds && !condition(); t += GameHost.FrameTime)
		{
			Host.Step(GameHost.FrameTime);
		}
		return condition();
	}

	public static Vector3 ScreenPoint(Component thing)
	{
		BoxCollider2D box = thing.GetComponent<BoxCollider2D>();
		// Aims at the collider's centre when there is one, not at the pivot.
		return Camera.main.WorldToScreenPoint(thing.transform.position + (box != null ? (Vector3)box.center : Vector3.zero));
	}

	// waits for a zombie (or a friend) on the screen past minScreenX
	public static SmashEnemy Enemy(GameHost host, float minScreenX, float seconds, bool friend = false)
	{
		SmashEnemy target = null;
		// Takes the first match in activeEnemies order.
		Assert.True(Until(host, () => (target = host.scene.gameManager.activeEnemies.Find(e => e.isFriend == friend && ScreenPoint(e).x > minScreenX)) != null, seconds));
		return target;
	}

	// waits for a zombie (or a friend) well on the screen and taps it
	public static SmashEnemy TapEnemy(GameHost host, bool friend = false)
	{
		SmashEnemy target = Enemy(host, 100, 30, friend);
		Vector3 at = ScreenPoint(target);
		host.Tap(at.x, at.y);
		host.Run(0.5f);
		return target;
	}

	public static string Text(GameHost host, string path)
	{
		string text;
		// Screen keys for text are "text " plus the object path. Null means that text is not on
		// screen.
		return host.Screen().TryGetValue("text " + path, out text) ? text : null;
	}
}
