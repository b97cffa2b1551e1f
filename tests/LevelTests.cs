/*
 * Each test starts a fresh GameHost, enters a level through the menus with the Play helpers, and
 * checks how that level's mode ends it: endless, limited kills, limited time, friends to save, or
 * failure.
 */
using UnityEngine;
using Xunit;

// Playing a level, its modes and its end.
public class LevelTests
{
	[Fact]
	public void TapOnZombieSmashesItAndScores()
	{
		GameHost host = Play.Start();
		Play.Level(host, 1);
		SmashEnemy zombie = Play.TapEnemy(host);
		// This uses == rather than Assert.Null because Unity's Object operator makes a destroyed
		// object equal null even though the reference is still held.
		Assert.True(zombie == null);
		host.Run(1);
		Assert.Equal(1, host.scene.gameManager.smasher.GetCurrentGameKills());
		Assert.Matches("^1[12] pts$", Play.Text(host, "HUD/Score"));
	}

	[Fact]
	public void EndlessLevelEndsWhenZombieCatchesWizard()
	{
		GameHost host = Play.Start();
		Play.Level(host, 1);
		Play.TapEnemy(host);
		GameManager gm = host.scene.gameManager;
		// In the endless level the run only ends when a zombie reaches the wizard, which may take
		// up to 40 s.
		Assert.True(Play.Until(host, () => gm.levelCompletedWindow.gameObject.activeSelf, 40));
		host.Run(4);
		Assert.True(gm.smasher.isGone);
		Assert.Equal("Score: " + gm.GetCurrentLevelResultScore(), Play.Text(host, "Level Completed/My Score"));
		Assert.Equal("Bronze at 30", Play.Text(host, "Level Completed/Bronze Score"));
		Assert.True(gm.levelCompletedWindow.nextLevelButton.activeSelf);
		Assert.Empty(gm.activeEnemies);
	}

	[Fact]
	public void LimitedEnemiesLevelEndsAtItsKills()
	{
		GameHost host = Play.Start();
		Play.Level(host, 2);
		GameManager gm = host.scene.gameManager;
		// Level 1.2 ends after five kills, so five taps bring it to its end.
		for (int i = 0; i < 5; i++)
		{
			Play.TapEnemy(host);
		}
		host.Run(1);
		Assert.False(gm.IsGameOn());
		Assert.True(gm.smasher.finishEffect.activeSelf);
		Assert.True(Play.Until(host, () => gm.levelCompletedWindow.gameObject.activeSelf, 10));
		Assert.Equal(gm.smasher.GetCurrentGameScore(), gm.GetCurrentLevelResultScore());
		Assert.True(gm.GetCurrentLevelResultScore() > 50);
	}

	[Fact]
	public void LimitedTimeLevelEndsAtItsTime()
	{
		GameHost host = Play.Start();
		GameManager gm = host.scene.gameManager;
		// levels[2] is level 1.3. Its limit is cut to 12 s before the level starts, which keeps
		// the test short.
		gm.phases[0].levels[2].timeLimit = 12;
		Play.Level(host, 3);
		Play.TapEnemy(host);
		Assert.True(Play.Until(host, () => !gm.IsGameOn(), 15));
		// The 0.1 s margin on each side allows the game to stop on a frame step rather than at
		// exactly 12 s.
		Assert.InRange(gm.ElapsedGameTime(), 11.9f, 12.1f);
		Assert.True(gm.smasher.finishEffect.activeSelf);
		Assert.True(Play.Until(host, () => gm.levelCompletedWindow.gameObject.activeSelf, 10));
		Assert.True(gm.GetCurrentLevelResultScore() > 0);
	}

	[Fact]
	public void LimitedFriendsLevelEndsWhenFriendsAreSaved()
	{
		GameHost host = Play.Start();
		Play.Level(host, 4);
		GameManager gm = host.scene.gameManager;
		// No tap is made here: the two friends of level 1.4 get saved on their own within 30 s,
		// and that ends the level.
		Assert.True(Play.Until(host, () => !gm.IsGameOn(), 30));
		Assert.Equal(2, gm.GetSavedFriends());
		Assert.Equal("0 friends to save", Play.Text(host, "HUD/Level Target/Text"));
		Assert.True(Play.Until(host, () => gm.levelCompletedWindow.gameObject.activeSelf, 10));
		Assert.True(gm.GetCurrentLevelResultScore() > 0);
	}

	[Fact]
	public void KilledFriendOrCaughtWizardFailsLimitedLevel()
	{
		GameHost host = Play.Start();
		Play.Level(host, 4);
		GameManager gm = host.scene.gameManager;
		// Tapping a friend instead of a zombie fails the level.
		Play.TapEnemy(host, true);
		Assert.True(Play.Until(host, () => gm.levelCompletedWindow.gameObject.activeSelf, 10));
		Assert.True(gm.smasher.friendKilledEffect.activeSelf);
		host.Run(3);
		Assert.Equal("Failed", Play.Text(host, "Level Completed/My Score"));

		Play.Click(host, "Back to Menu");
		// The same GameManager is reused for level 1.2. No zombie is tapped, so one escapes to the
		// wizard and the level fails with a score of 0.
		Play.Level(host, 2);
		Assert.True(Play.Until(host, () => !gm.IsGameOn(), 30));
		Assert.True(gm.smasher.escapeEffect.activeSelf);
		Assert.True(Play.Until(host, () => gm.levelCompletedWindow.gameObject.activeSelf, 10));
		host.Run(3);
		Assert.Equal(0, gm.GetCurrentLevelResultScore());
		Assert.Equal("Failed", Play.Text(host, "Level Completed/My Score"));
	}
}
