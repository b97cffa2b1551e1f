/*
 * Flickers and fades a child light for each smash effect, and tracks live effects so DestroyAll
 * can remove them. Effects whose maximum light time exceeds one second count as long-lasting. At
 * most three such lights run at once, and any later one starts with its light and this component
 * disabled. The shared counter drops when a long light finishes or when its effect is destroyed
 * while still lit.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class SmashEffect : MonoBehaviour
{
	public float lightIntensityStartMin = 2.00f;
	public float lightIntensityStartMax = 4.00f;
	public float lightAnimationTimeMin = 0.1f;
	public float lightAnimationTimeMax = 0.2f;
	public float frameIntensityFactorMin = 0.5f;
	public float frameIntensityFactorMax = 1.5f;
	public GameObject target;

	float lightIntensityStart = 0.0f;
	float lightAnimationTime = 0.0f;
	float lightAnimationStartTime = 0.0f;
	Light managedLight;
	bool hasLightOn = false;
	static int longLastingLightsOn = 0;
	static List<SmashEffect> activeEffects = new List<SmashEffect>();
	public ParticleSystem constantPosParticleSystem;
	public Vector3 constantParticleSystemPos;

	public static void DestroyAll()
	{
		foreach (SmashEffect effect in activeEffects)
		{
			Destroy(effect.gameObject);
		}
	}

	void Start()
	{
		activeEffects.Add(this);
		if (gameObject.GetComponentInChildren<Light>())
		{
			managedLight = gameObject.GetComponentInChildren<Light>();
			if (lightAnimationTimeMax > 1.0f)
			{
				if (longLastingLightsOn >= 3)
				{
					managedLight.enabled = false;
					hasLightOn = false;
					managedLight = null;
					enabled = false;
					return;
				}
				else
				{
					longLastingLightsOn++;
				}
			}
			
			lightIntensityStart = UnityEngine.Random.Range(lightIntensityStartMin, lightIntensityStartMax);
			lightAnimationTime = UnityEngine.Random.Range(lightAnimationTimeMin, lightAnimationTimeMax);
			lightAnimationStartTime = Time.time;
			if (constantPosParticleSystem != null)
			{
				constantPosParticleSystem.gameObject.transform.position = constantParticleSystemPos;
			}
			hasLightOn = true;
		}
	}

	void Update()
	{
		// While paused, sound stops and the light is left as it is.
		if (Time.timeScale == 0f)
		{
			audio.Stop();
			return;
		}

		if (managedLight != null)
		{
			float timeDelta = Time.time - lightAnimationStartTime; 
			if (timeDelta > lightAnimationTime)
			{
				managedLight.intensity = 0;
				managedLight.enabled = false;
				managedLight = null;
				hasLightOn = false;
				if (lightAnimationTimeMax > 1.0f)
				{
					longLastingLightsOn--;
				}
				return;
			}
			
			// Linear fade to zero with a random per-frame flicker. With a start of 3 and a
			// duration of 0.2, at 0.1 seconds this gives 1.5, then scaled to 0.75 to 2.25.
			float intensity = Mathf.Lerp(lightIntensityStart, 0, timeDelta / lightAnimationTime);
			intensity *= UnityEngine.Random.Range(frameIntensityFactorMin, frameIntensityFactorMax);
			managedLight.intensity = intensity;
		}
	}

	void OnDestroy()
	{
		// Only a light that is still on holds a slot in the shared count.
		if (hasLightOn && lightAnimationTimeMax > 1.0f)
		{
			longLastingLightsOn--;
		}
		activeEffects.Remove(this);
	}
}
