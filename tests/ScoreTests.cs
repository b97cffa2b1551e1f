/*
 * Checks scores in two ways. Some tests play a fresh GameHost, whose PlayerPrefs file is saved and
 * read back between starts. Others drive a HighScoreList on its own to test adding, ranking, aging
 * and renaming of entries.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The score HUD, high-score lists, save and load, and the menus around them.
public class ScoreTests
{
	[Fact]
	public void FinishedLevelScoreIsShownInMyBestScores()
	{
		GameHost host = Play.Start();
		int score = Play.FinishLevel(host, 1);
		Play.Click(host, "Scores");
		Assert.Equal("1.1 - My Best Scores", Play.Text(host, "Scores/Header"));
		Assert.Equal("1. Me " + score, host.Screen()["scores list"]);
		Play.Click(host, "Next List");
		Assert.Equal("1.1 - Friends Top", Play.Text(host, "Scores/Header"));
		// Play.Start logs out of FB, so the friends list asks for a login instead.
		Assert.Equal("Log in to see your friends' scores!", Play.Text(host, "Scores/Login Info"));
	}

	[Fact]
	public void TargetsMoveFromMedalToMedalAndShowTheAchievement()
	{
		GameHost host = Play.Start();
		SmashLevelDefinition level = host.scene.gameManager.phases[0].levels[0];
		// The medal thresholds are lowered before the level starts, so a single kill passes bronze
		// while silver stays out of reach.
		level.bronzeScore = 5;
		level.silverScore = 50;
		Play.Level(host, 1);
		Assert.True(Play.Until(host, () => Play.Text(host, "HUD/Target") != null, 3));
		Assert.Contains("Bronze", Play.Text(host, "HUD/Target"));
		Play.TapEnemy(host);
		Assert.True(Play.Until(host, () => Play.Text(host, "HUD/Achievement") != null, 3));
		Assert.Equal("Got Bronze Star!!!", Play.Text(host, "HUD/Achievement"));
		Assert.True(Play.Until(host, () => Play.Text(host, "HUD/Target") != null, 6));
		Assert.Contains("Silver", Play.Text(host, "HUD/Target"));
		Assert.Equal(50f, host.scene.gameManager.scoreScript.GetTargetScore());
	}

	[Fact]
	public void SecondStartHasListsConfigAndCurrentLevelBack()
	{
		// Both starts share this prefs path, so the second start reads what the first one saved.
		string prefs = Path.Combine(Path.GetTempPath(), "mzs-test-" + Guid.NewGuid().ToString("N") + ".json");
		GameHost host = Play.Start(prefs: prefs);
		host.scene.gameManager.phases[0].levels[2].timeLimit = 12;
		int score = Play.FinishLevel(host, 3);
		string playerId = host.scene.gameManager.PlayerId;

		host = Play.Start(prefs: prefs);
		GameManager gm = host.scene.gameManager;
		Assert.Equal(2, gm.gameStartCount);
		Assert.Equal(playerId, gm.PlayerId);
		Assert.Equal(2, gm.GetCurrentLevelNumber());
		Assert.Equal(score, gm.GetPlayersBestScoreCurrentLevel());
		Assert.Equal(1, gm.GetPlayersWeeklyHighScoreList(0, 2).Count);
	}

	[Fact]
	public void BadDateInPrefsIsLoggedAndSkipped()
	{
		string prefs = Path.Combine(Path.GetTempPath(), "mzs-test-" + Guid.NewGuid().ToString("N") + ".json");
		// A hand-made prefs file with two all-time entries in list 0: the first has a date that
		// cannot be parsed, the second a well-formed one.
		File.WriteAllText(prefs, "{\"ints\":{\"ListEntry.0.alltime.score0\":50,\"ListEntry.0.alltime.score1\":40},\"floats\":{},\"strings\":{\"PrefsVersion\":\"1\","
			+ "\"HSList.0.alltime.name\":\"graveyard-1.alltime\",\"ListEntry.0.alltime.id0\":\"a\",\"ListEntry.0.alltime.name0\":\"A\",\"ListEntry.0.alltime.ptime0\":\"yesterday\","
			+ "\"ListEntry.0.alltime.id1\":\"b\",\"ListEntry.0.alltime.name1\":\"B\",\"ListEntry.0.alltime.ptime1\":\"2026-01-02T03:04:05\"}}");
		GameHost host = Play.Start(prefs: prefs);
		Assert.Contains("Error: SaveLoad::LoadListFromPrefs - could not parse DateTime from yesterday", Host.log);
		HighScoreList list = host.scene.gameManager.GetPlayersHighScoreList(0, 0);
		Assert.Equal(1, list.Count);
		Assert.Equal("B", list.GetName(0));
	}

	[Fact]
	public void WindowsSlideInAndOutAndGameInfoNamesTheVersion()
	{
		GameHost host = Play.Start(lite: true);
		WindowController info = host.scene.gameManager.gameInfoWindow;
		Assert.True(host.Click("Info"));
		host.Run(0.1f);
		// After 0.1 s the window is still partway through its slide, above y 1. By 0.6 s it rests
		// at its target.
		Assert.True(info.transform.localPosition.y > 1);
		host.Run(0.5f);
		Assert.Equal(info.activatedTargetPosition, info.transform.localPosition);
		Assert.Equal("Magical Zombie Smasher Lite 1.0", Play.Text(host, "Game Info/Header"));
		Play.Click(host, "Close Info");
		Assert.False(info.gameObject.activeSelf);
		Assert.Equal("window Main Menu", host.Screen().Keys.Where(key => key.StartsWith("window")).Single());
	}

	static HighScoreList List(HighScoreList.HighScoreListType type)
	{
		HighScoreList list = new GameObject("List").AddComponent<HighScoreList>();
		list.ListType = type;
		return list;
	}

	[Fact]
	public void RankingListKeepsEachPlayersBestWithinMaxEntries()
	{
		HighScoreList list = List(HighScoreList.HighScoreListType.RankingList);
		list.MaxEntries = 3;
		// Add gives the index where the entry lands, or null when it does not get in.
		Assert.Equal(0, list.Add("a", "A", 10));
		// A ranking list keeps one entry per player, so a worse 5 is refused and a better 20
		// replaces the 10.
		Assert.Null(list.Add("a", "A", 5));
		Assert.Equal(0, list.Add("a", "A", 20));
		Assert.Equal(1, list.Count);
		list.Add("b", "B", 15);
		list.Add("c", "C", 12);
		// With a 20, b 15 and c 12 filling the three places, 11 is too low. 13 takes index 2 and
		// pushes c out.
		Assert.Null(list.Add("d", "D", 11));
		Assert.Equal(2, list.Add("d", "D", 13));
		Assert.Equal(new[] { "a", "b", "d" }, list.GetEntries().ConvertAll(e => e.playerId));

		HighScoreList scores = List(HighScoreList.HighScoreListType.HighScoresList);
		scores.Add("a", "A", 10);
		scores.Add("a", "A", 5);
		Assert.Equal(2, scores.Count);
	}

	[Fact]
	public void OldScoresAreDroppedByMaxScoreKeepDays()
	{
		HighScoreList list = List(HighScoreList.HighScoreListType.HighScoresList);
		list.Add("c", "C", DateTime.Today.AddDays(-11), 50);
		list.MaxScoreKeepDays = 10;
		// Setting the limit drops the 11-day-old entry that is already in the list.
		Assert.Equal(0, list.Count);
		list.Add("a", "A", DateTime.Today.AddDays(-9), 30);
		list.Add("b", "B", DateTime.Today.AddDays(-2), 20);
		Assert.Null(list.Add("c", "C", DateTime.Today.AddDays(-11), 50));
		list.MaxScoreKeepDays = 7;
		// Tightening the limit to 7 days drops a, which was added 9 days back.
		Assert.Equal(new[] { "b" }, list.GetEntries().ConvertAll(e => e.playerId));
	}

	[Fact]
	public void BestScoreNextBetterAndIdentityChange()
	{
		HighScoreList list = List(HighScoreList.HighScoreListType.HighScoresList);
		list.MaxEntries = 2;
		list.Add("a", "A", 30);
		Assert.True(list.IsPlayersBestScore("b", 1));
		list.Add("b", "B", 20);
		Assert.True(list.IsPlayersBestScore("b", 25));
		Assert.False(list.IsPlayersBestScore("a", 25));
		// c's 10 is below both entries of the full two-entry list, so it would not get in.
		Assert.False(list.IsPlayersBestScore("c", 10));
		Assert.Equal("a", list.GetNextBetter(25).playerId);
		// No entry is strictly above 30, the top score.
		Assert.Null(list.GetNextBetter(30));
		// This returns 1 for the single entry changed from b. The second call finds no b left and
		// returns 0.
		Assert.Equal(1, list.ChangePlayerIdentity("b", "fb-1", "Bea"));
		Assert.Equal("Bea", list.GetName(1));
		Assert.Equal(0, list.ChangePlayerIdentity("b", null, "X"));
	}
}
