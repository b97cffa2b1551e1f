/*
 * Tests in-level spell play inside a simulated game host: containers that fly to their collection,
 * sword swipes, flung spells, wind, distributed strikes, self-playing tutorials, and how touch
 * paths are read as gestures. Most tests start a level, obtain a container through Collect and
 * then use it by clicking or swiping. Time moves forward only through host.Run or Play.Until, so
 * every check about movement or kills follows one of those calls.
 */
using UnityEngine;
using Xunit;

// Sword swipes, spell containers, wind, tutorials and gestures.
public class SpellTests
{
	/// <summary>
	/// Drops a container of the given collection and waits up to 5 seconds for it to arrive. The
	/// first arrival becomes the collection's representative; later ones raise Count instead.
	/// Returns the representative either way.
	/// </summary>
	static SmashContainer Collect(GameHost host, int collection)
	{
		GameManager gm = host.scene.gameManager;
		SmashContainerCollection target = gm.smashContainerCollections[collection];
		int count = target.Count;
		bool first = target.representative == null;
		gm.OnSmashContainerDropped(new Vector3(-2, 0, 0), target.containerPrefab);
		Assert.True(Play.Until(host, () => first ? target.representative != null : target.Count > count, 5));
		return target.representative;
	}

	[Fact]
	public void DroppedContainersHoverToTheirCollectionAndCount()
	{
		GameHost host = Play.Start();
		Play.Level(host, 1);
		SmashContainer first = Collect(host, 1);
		Assert.Equal(host.scene.gameManager.smashContainerCollections[1].transform, first.transform.parent);
		Collect(host, 1);
		// a container eases off from where it dropped, several units away
		SmashContainerCollection swords = host.scene.gameManager.smashContainerCollections[1];
		SmashContainer dropped = host.scene.gameManager.OnSmashContainerDropped(new Vector3(-2, 0, 0), swords.containerPrefab);
		float distance = (dropped.transform.position - swords.transform.position).magnitude;
		host.Run(0.1f);
		// After 0.1 seconds the container has covered less than 5% of the distance, which shows
		// that it eases away instead of jumping.
		Assert.True((dropped.transform.position - swords.transform.position).magnitude > distance * 0.95f);
		Assert.True(Play.Until(host, () => swords.Count == 2, 5));
		// Three containers arrived in all; the first became the representative and the other two
		// make up Count, while the label shows all three.
		Assert.Equal("3", Play.Text(host, "Sword Collection/Count"));
	}

	[Fact]
	public void SwordSwipeKillsZombiesAlongItsLine()
	{
		GameHost host = Play.Start();
		Play.Level(host, 1);
		SmashContainer sword = Collect(host, 1);
		// The second zombie must have moved more than 50 pixels onto the screen so that a
		// full-width swipe can reach both zombies.
		Assert.True(Play.Until(host, () => host.scene.gameManager.activeEnemies.Count >= 2 && Play.ScreenPoint(host.scene.gameManager.activeEnemies[1]).x > 50, 20));
		Play.Click(host, sword.name);
		// Clicking the sword should register exactly one swipe handler; zero is used when no input
		// controller is found.
		Assert.Equal(1, Object.FindObjectOfType(typeof(GameInputController)) is GameInputController input ? input.CountSwipeHandlers() : 0);
		Vector3 at = Play.ScreenPoint(host.scene.gameManager.activeEnemies[0]);
		// A horizontal swipe across the screen at the first zombie's height passes through both
		// zombies.
		host.Swipe(0, at.y, 1000, at.y);
		host.Run(0.3f);
		Assert.Equal("2 x Combo!", Play.Text(host, "HUD/Combo/Text"));
		Assert.Equal(2, host.scene.gameManager.smasher.GetCurrentGameKills());
	}

	[Fact]
	public void FlungSpellSmashesTheZombieItHits()
	{
		GameHost host = Play.Start();
		Play.Level(host, 1);
		SmashContainer spell = Collect(host, 0);
		SmashEnemy zombie = Play.Enemy(host, 300, 20);
		Vector3 from = Camera.main.WorldToScreenPoint(spell.GetComponentInChildren<FlingController>().transform.position);
		Vector3 to = Play.ScreenPoint(zombie);
		// The swipe covers only a third of the way toward the zombie, so the fling has to carry
		// the spell the rest of the way.
		host.Swipe(from.x, from.y, from.x - (from.x - to.x) / 3, from.y - (from.y - to.y) / 3);
		host.Run(2);
		Assert.True(zombie == null);
		Assert.True(spell == null);
	}

	[Fact]
	public void WindSpellPushesZombiesBackWhileItBlows()
	{
		GameHost host = Play.Start();
		Play.Level(host, 1);
		SmashContainer wind = Collect(host, 2);
		SmashEnemy zombie = Play.Enemy(host, 100, 20);
		Play.Click(host, wind.name);
		float x = zombie.transform.position.x;
		host.Run(1);
		Assert.True(zombie.transform.position.x < x);
		host.Run(4);
		// Five seconds after casting, the wind has stopped, and over the next second the zombie
		// should move forward again.
		Assert.Equal(0f, host.scene.gameManager.GetCurrentWindStrength());
		x = zombie.transform.position.x;
		host.Run(1);
		Assert.True(zombie.transform.position.x > x);
	}

	[Fact]
	public void DistributedStrikesHitZombiesInRangeAtTheirRate()
	{
		GameHost host = Play.Start();
		Play.Level(host, 1);
		SmashContainer wind = Collect(host, 2);
		Smash smash = wind.containedSmash;
		smash.distributedStrikesAddTime = 0.3f;
		// Equal minimum and maximum probability, a 30-unit range and 1000 damage make a strike in
		// range kill the zombie.
		smash.distributedStrikeMinProbability = smash.distributedStrikeMaxProbability = 6;
		smash.distributedStrikeMaxDistance = 30;
		smash.distributedStrikeProbabilityDampening = smash.continuousDamageDampening;
		smash.minDirectDamage = smash.maxDirectDamage = 1000;
		SmashEnemy zombie = Play.Enemy(host, 100, 20);
		Play.Click(host, wind.name);
		// No time passes between the click and this check, so the kill must happen during the
		// click itself.
		Assert.True(zombie == null);
	}

	[Theory]
	[InlineData(5)]
	[InlineData(6)]
	public void TutorialPlaysItselfAndKills(int level)
	{
		GameHost host = Play.Start();
		Play.Level(host, level);
		Assert.True(Play.Until(host, () => host.scene.gameManager.smasher.GetCurrentGameKills() > 0, 30));
	}

	[Fact]
	public void TouchMovingPastTheMillimetreLimitIsAMoveNotATap()
	{
		Host.Reset();
		TouchScreenGestureReader reader = new GameObject("Reader").AddComponent<TouchScreenGestureReader>();
		int taps = 0, moves = 0;
		reader.RegisterTapHandler((finger, count, gesture) => taps++);
		reader.RegisterMoveHandler((finger, gesture) => moves++);
		Host.Step(0.1f);
		// A 10-pixel drag stays within the limit and counts as a single tap with no move.
		GameHost.TouchPath(new Vector2(100, 100), new Vector2(110, 100), 1);
		Assert.Equal(1, taps);
		Assert.Equal(0, moves);
		// A 200-pixel drag passes the limit, so it counts as several moves and adds no tap.
		GameHost.TouchPath(new Vector2(100, 100), new Vector2(300, 100), 0);
		Assert.Equal(1, taps);
		Assert.True(moves > 1);
	}
}
