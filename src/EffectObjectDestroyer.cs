/*
 * Gives an effect object a timed lifetime. At Start it can schedule child particle systems to stop
 * after stopEffectsTime, and it always schedules destruction after destroyTime. A shorter stop
 * time lets existing particles fade out before the object is removed.
 */
using UnityEngine;

public class EffectObjectDestroyer : MonoBehaviour {
	public float destroyTime;
	public float stopEffectsTime;
	
	private void Start()
	{
		if (stopEffectsTime > 0)
		{
			Invoke("StopEffects", stopEffectsTime);
		}

		Invoke("DestroyGameObject", destroyTime);
	}
	
	private void StopEffects()
	{
		ParticleSystem[] particleSystems = GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem particle in particleSystems)
		{
			particle.Stop();
		}
	}
	
	private void DestroyGameObject()
	{
		Destroy(gameObject);
	}
	
	private void Update()
	{
		
	}
	
}
