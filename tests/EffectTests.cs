/*
 * Drives a fresh GameHost to check what a kill spawns and how it is cleaned up, how the
 * title-screen pumpkin hangs and swings in a gust, and how names are made ASCII.
 */
using UnityEngine;
using Xunit;

// Effects, animation and text for the fonts.
public class EffectTests
{
	[Fact]
	public void KillShowsLightningDropsBodyPartsAndCleansUp()
	{
		GameHost host = Play.Start();
		Play.Level(host, 1);
		SmashEnemy zombie = Play.Enemy(host, 500, 20);
		Assert.InRange(zombie.animation["walk"].speed, 1.0f, 1.3f);
		Vector3 at = Play.ScreenPoint(zombie);
		host.Tap(at.x, at.y);
		LightningBolt bolt = null;
		// The lambda sets bolt while it searches, so the next lines check the bolt that was found;
		// it must appear within 1 s of the tap.
		Assert.True(Play.Until(host, () => (bolt = Object.FindObjectOfType(typeof(LightningBolt)) as LightningBolt) != null, 1));
		Assert.Equal(zombie.transform.position, bolt.target);
		host.Run(0.2f);
		SmashDroppedBodypart arm = Object.FindObjectOfType(typeof(SmashDroppedBodypart)) as SmashDroppedBodypart;
		Assert.Equal(-2.5f, arm.minYPosition);
		EffectEnabler death = Object.FindObjectOfType(typeof(EffectEnabler)) as EffectEnabler;
		// Either live particles or playing sound is enough to show that the death effect started.
		Assert.True(death.GetComponent<ParticleSystem>().particleCount > 0 || death.GetComponent<AudioSource>().isPlaying);
		host.Run(6);
		Assert.Null(Object.FindObjectOfType(typeof(LightningBolt)));
		Assert.Null(Object.FindObjectOfType(typeof(SmashDroppedBodypart)));
		Assert.Null(Object.FindObjectOfType(typeof(EffectEnabler)));
	}

	[Fact]
	public void PumpkinHangsOnTheBackgroundAndSwingsInTheWind()
	{
		GameHost host = Play.Start();
		HangingPumpkinController pumpkin = Object.FindObjectOfType(typeof(HangingPumpkinController)) as HangingPumpkinController;
		BackgroundPictureLoader background = pumpkin.backgroundPictureLoader;
		Assert.NotNull(background.bgImage);
		Assert.True(pumpkin.renderer.enabled);
		// The last argument counts decimal places, so x must equal the background's x plus 5.4
		// once both are rounded to one decimal.
		Assert.Equal(background.transform.position.x + 5.4f, pumpkin.transform.position.x, 1);
		// DeltaAngle maps eulerAngles.z into -180..180, so a lean of 350 degrees reads as -10 and
		// the check at 563 is not thrown off by wrap-around.
		float calm = Mathf.DeltaAngle(0, pumpkin.transform.eulerAngles.z);
		host.scene.gameManager.StartWindGust();
		host.Run(2);
		Assert.True(Mathf.DeltaAngle(0, pumpkin.transform.eulerAngles.z) < calm - 20);
	}

	[Fact]
	public void UnicodeNamesBecomeAscii()
	{
		Assert.Equal("Zoe Muller", InternationalizationHelper.ConvertUnicodeToAscii("Zoë Müller"));
		Assert.Equal("Bjrn", InternationalizationHelper.ConvertUnicodeToAscii("Bjørn", true));
		Assert.Null(InternationalizationHelper.ConvertUnicodeToAscii(null));
	}
}
