/*
 * Each time the object is enabled, restarts every child particle system and audio source and plays
 * one random clip through this object's own AudioSource. It can also schedule the object to switch
 * itself off after a delay. The emission methods turn child particle emission on or off without
 * stopping the systems, so particles already alive keep moving.
 */
using UnityEngine;

public class EffectEnabler : MonoBehaviour {
	public float effectObjectDeactivateTime;
	
	public AudioClip[] randomPlayClips;
	
	private void OnEnable()
	{
		ParticleSystem[] particleSystems = gameObject.GetComponentsInChildren<ParticleSystem>();
		AudioSource[] audioSources = gameObject.GetComponentsInChildren<AudioSource>();
		
		if (particleSystems != null)
		{
			foreach (ParticleSystem effect in particleSystems)
			{
				// Clearing before Play discards particles left over from the previous activation,
				// so a pooled or reused object starts fresh.
				effect.Clear();
				effect.Play();
			}
		}
		if (audioSources != null)
		{
			foreach (AudioSource source in audioSources)
			{
				source.Stop();
				source.Play();
			}
		}
		
		// A time of zero or less leaves the object active until something else disables it.
		if (effectObjectDeactivateTime > 0)
		{
			Invoke("DisableGameObject", effectObjectDeactivateTime);
		}
		
		if (audio && randomPlayClips != null && randomPlayClips.Length > 0)
		{
			// With integer arguments the upper bound is excluded, so the index runs from 0 to
			// Length-1.
			audio.PlayOneShot(randomPlayClips[Random.Range(0, randomPlayClips.Length)]);
		}
	}
	
	public void DisableParticleEmission()
	{
		ParticleSystem[] particleSystems = GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem particle in particleSystems)
		{
			particle.enableEmission = false;
		}
	}
	
	public void EnableParticleEmission()
	{
		ParticleSystem[] particleSystems = GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem particle in particleSystems)
		{
			particle.enableEmission = true;
		}
	}
	
	private void DisableGameObject()
	{
		gameObject.SetActive(false);
	}
}
