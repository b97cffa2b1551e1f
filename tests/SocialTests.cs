/*
 * Tests the player-facing online features end to end through a simulated game host: Facebook login
 * from a temporary JSON file, invites and rewards in the lite version, the lite level lock and
 * purchase, ad calls, and score upload and download against a local score server. Each test starts
 * its own host through Play.Start, passing the Facebook file path and score server URL when
 * needed. It then drives the menus by button name and checks both GameManager state and on-screen
 * text. Tests that start a server or change the current culture undo that in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Online scores, the lite version, Facebook and ads.
public class SocialTests
{
	static string FacebookFile(string id, string name, string friendId, string friendName, bool installed)
	{
		// A GUID in the name gives each call its own file in the temp folder, so tests never read
		// each other's data.
		string path = Path.Combine(Path.GetTempPath(), "mzs-fb-" + Guid.NewGuid().ToString("N") + ".json");
		// A null friendId writes an empty friends array; otherwise one friend is written with
		// installed as a JSON true or false literal.
		File.WriteAllText(path, "{\"user\":{\"id\":\"" + id + "\",\"name\":\"" + name + "\"},\"friends\":[" + (friendId == null ? "" : "{\"id\":\"" + friendId + "\",\"name\":\"" + friendName + "\",\"installed\":" + (installed ? "true" : "false") + "}") + "]}");
		return path;
	}

	static int FinishLevel(GameHost host)
	{
		// Returns the score from Play.FinishLevel and then goes back to the menu, so callers start
		// from the main menu again.
		int score = Play.FinishLevel(host, 1);
		Play.Click(host, "Back to Menu");
		return score;
	}

	static GameHost LoggedIn(string facebookFile, string scoreServerUrl)
	{
		GameHost host = Play.Start(facebookFile: facebookFile, scoreServerUrl: scoreServerUrl);
		Play.Click(host, "Facebook");
		return host;
	}

	[Fact]
	public void LoginChangesMyEntriesIdentityAndGetsFriends()
	{
		GameHost host = Play.Start(facebookFile: FacebookFile("100", "Alice", "200", "Bob", true));
		// The level is finished before login, so the entry checked below must have been moved to
		// the logged-in identity rather than created by it.
		int score = FinishLevel(host);
		Assert.Equal("Play Alone", Play.Text(host, "Main Menu/Play/Label"));
		Play.Click(host, "Facebook");
		GameManager gm = host.scene.gameManager;
		Assert.True(gm.IsPlayerLoggedInFB());
		Assert.Equal("Play", Play.Text(host, "Main Menu/Play/Label"));
		Assert.DoesNotContain("Facebook", host.Screen()["buttons"]);
		HighScoreListEntry mine = gm.GetPlayersHighScoreList(0, 0).GetEntry(0);
		Assert.Equal("100", mine.playerId);
		Assert.Equal("Alice", mine.playerName);
		Assert.Equal(score, (int)mine.score);
		Assert.Equal("Bob", gm.GetFriend("200").name);
		Play.Click(host, "Settings");
		Assert.Contains("Log Out", host.Screen()["buttons"]);
	}

	[Fact]
	public void LoginWithoutTheFileShowsConnectionFailed()
	{
		GameHost host = Play.Start();
		Play.Click(host, "Facebook");
		Assert.Equal(GameManager.SOMEStatus.connectFailed, host.scene.gameManager.GetCurrentSOMEStatus());
		Assert.Equal("Facebook Connection Failed.", Play.Text(host, "Facebook Status/Status Message/Message"));
		host.Run(5);
		Assert.Null(Play.Text(host, "Facebook Status/Status Message/Message"));
	}

	[Fact]
	public void InvitedFriendWhoJoinedUnlocksLevelsAndGivesASword()
	{
		string file = FacebookFile("100", "Alice", "200", "Bob", false);
		GameHost host = Play.Start(lite: true, facebookFile: file);
		GameManager gm = host.scene.gameManager;
		Play.Click(host, "Facebook");
		Play.Click(host, "Play");
		Play.Click(host, "Level 1.4");
		Play.Click(host, "Level Scores");
		Play.Click(host, "Invite Friends");
		Assert.Equal(new[] { "200" }, gm.pendingInvites.Keys);

		// The only "false" in this file is Bob's installed flag, so this replace marks Bob as
		// having installed the game.
		File.WriteAllText(file, File.ReadAllText(file).Replace("false", "true"));
		Play.Click(host, "Close Scores");
		Play.Click(host, "Back");
		Play.Click(host, "Settings");
		// Logging out and back in makes the game read the file again and notice that the invited
		// friend has joined.
		Play.Click(host, "Log Out");
		Play.Click(host, "Close Settings");
		Play.Click(host, "Facebook");
		Assert.Empty(gm.pendingInvites);
		Assert.Equal(1, gm.localRewardPoints);
		Assert.StartsWith("Bob started playing after getting your invite! You got access to 1 new levels", Play.Text(host, "Friend Joined/Info"));
		Assert.False(gm.IsCurrentLevelLockedByLiteVersion());

		// the promised sword comes at the next level start, once, and stays while unused
		Play.Click(host, "Close Friend Info");
		Play.FinishLevel(host, 1);
		// The reward point is not stored as new here, because it was already handed out as the
		// sword when the level started.
		Assert.Equal(0, PlayerPrefs.GetInt("NewRewardPoints"));
		Play.Click(host, "Play Again");
		Assert.Equal("Sword Spell(Clone)", host.Screen()["buttons"]);
		Assert.Null(Play.Text(host, "Sword Collection/Count"));

		// a saved invite that is gone is not saved again
		gm.pendingInvites["300"] = new List<string> { "r" };
		SaveLoad.SaveConfig();
		gm.pendingInvites.Clear();
		SaveLoad.SaveConfig();
		Assert.False(PlayerPrefs.HasKey("PendingInvite.0.playerId"));
	}

	[Fact]
	public void LevelPastTheFreeOnesStaysLockedUntilPaid()
	{
		GameHost host = Play.Start(lite: true);
		GameManager gm = host.scene.gameManager;
		Play.Click(host, "Play");
		Play.Click(host, "Level 1.4");
		Assert.True(gm.IsCurrentLevelLockedByLiteVersion());
		Play.Click(host, "Buy Level");
		Assert.True(gm.isLiteVersion);
		Assert.Equal("Back, Buy Level, Level Scores", host.Screen()["buttons"]);

		// Until billing reports paid, pressing Buy Level leaves the level locked and the buttons
		// unchanged.
		Billing.SetPaidForTest(true);
		Play.Click(host, "Buy Level");
		Assert.False(gm.IsCurrentLevelLockedByLiteVersion());
		Assert.Equal("Back, Level Scores, Play Level", host.Screen()["buttons"]);
		Assert.Equal("Thank you!", Play.Text(host, "Facebook Status/Status Message/Message"));
	}

	[Fact]
	public void AdsShowInMenusHideInPlayAndFillTheScreenAfterALevel()
	{
		AndroidJavaObject.calls.Clear();
		FinishLevel(Play.Start(lite: true));
		// Each recorded call is split on dots and opening parentheses, and its fifth segment is
		// compared with names such as ShowAd.
		Assert.Equal(new[] { "<init>", "ShowAd", "HideAd", "ShowAd", "ShowFullscreenAd" }, AndroidJavaObject.calls.ConvertAll(call => call.Split('.', '(')[4]));

		AndroidJavaObject.calls.Clear();
		FinishLevel(Play.Start());
		// The full version must make no Android ad calls at all.
		Assert.Empty(AndroidJavaObject.calls);
	}

	[Fact]
	public void ScoresReachTheServerAndComeBackAsFriendsAndWorldLists()
	{
		ScoreServer server = new ScoreServer(0);
		server.Start();
		CultureInfo culture = CultureInfo.CurrentCulture;
		try
		{
			// Carol has no friends, so she should appear in Bob's global list but not in his
			// friends list.
			int carol = FinishLevel(LoggedIn(FacebookFile("300", "Carol", null, null, false), server.Url));
			GameHost alice = LoggedIn(FacebookFile("100", "Alice", "200", "Bob", true), server.Url);
			int aliceScore = FinishLevel(alice);
			// The cast to int matches the stored score against the integer that FinishLevel
			// returned.
			Assert.Equal(aliceScore, (int)alice.scene.gameManager.GetGlobalHighScoreList(0, 0).GetHighestScore("100"));

			GameHost bob = LoggedIn(FacebookFile("200", "Bob", "100", "Alice", true), server.Url);
			GameManager gm = bob.scene.gameManager;
			Assert.Equal(new[] { "Alice" }, gm.GetFriendHighScoreList(0, 0).GetEntries().ConvertAll(e => e.playerName));
			// The entries are sorted as strings so the check does not depend on the order the
			// server returns them in.
			Assert.Equal(new[] { "Alice " + aliceScore, "Carol " + carol }, gm.GetGlobalHighScoreList(0, 0).GetEntries().ConvertAll(e => e.playerName + " " + e.score).OrderBy(e => e));
			Play.Click(bob, "Play");
			Play.Click(bob, "Level 1.1");
			Play.Click(bob, "Level Scores");
			Assert.Equal("1.1 - Friends Top", Play.Text(bob, "Scores/Header"));
			Assert.Equal("1. Alice " + aliceScore, bob.Screen()["scores list"]);
			Play.Click(bob, "Close Scores");
			// With the bronze score raised, the test then expects the HUD target for this level to
			// show Alice within 5 seconds.
			gm.phases[0].levels[0].bronzeScore = 1000;
			Play.Click(bob, "Play Level");
			Assert.True(Play.Until(bob, () => (Play.Text(bob, "HUD/Target") ?? "").Contains("Alice"), 5));

			// a fractional score on a comma-decimal device, fetched with no filters
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			// de-DE writes 12.5 as "12,5", so this upload and fetch check that a fractional score
			// survives the round trip whatever the device culture.
			Assert.Null(SelsarenScoresApi.Instance.UpdateScore("1.1 half", "200", 12.5f, null).GetWWWRequest().error);
			Assert.Contains(SelsarenScoresApi.Instance.GetScores(null).GetScores(), s => s.scoreType == "1.1 half" && s.score == 12.5f);
		}
		finally
		{
			// The culture is restored even when an assertion fails, so later tests keep the
			// original number format.
			CultureInfo.CurrentCulture = culture;
			server.Stop();
		}
	}

	[Fact]
	public void IgnoredOrUnreachableFetchLeavesListsAndLogs()
	{
		// The server uses a different key, so its replies should be rejected with a checksum
		// warning.
		ScoreServer server = new ScoreServer(0, "otherkey");
		server.Start();
		try
		{
			// The second case points at port 9 on the loopback address, where the connection is
			// expected to be refused.
			foreach (string[] expected in new[] { new[] { server.Url, "bad checksum" }, new[] { "http://127.0.0.1:9/scores.php", "Connection refused" } })
			{
				GameHost host = Play.Start(facebookFile: FacebookFile("100", "Alice", null, null, false), scoreServerUrl: expected[0]);
				HighScoreList global = host.scene.gameManager.GetGlobalHighScoreList(0, 0);
				global.Add("400", "Dan", 77);
				Play.Click(host, "Facebook");
				// Dan, added before login, is still the only entry, so a rejected or failed fetch
				// does not change the existing list.
				Assert.Equal("Dan", global.GetName(0));
				Assert.Equal(1, global.Count);
				Assert.Contains(Host.log, line => line.StartsWith("Warning: ") && line.Contains(expected[1]));
			}
		}
		finally
		{
			server.Stop();
		}
	}
}
