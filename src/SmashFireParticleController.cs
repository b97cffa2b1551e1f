/*
 * Each LateUpdate copies the particles out, pushes their x velocity by the current wind and writes
 * them back. Each particle slot has a random speed factor so particles drift unevenly. Below
 * minimumControlWindSpeed the particles are left untouched.
 */
using System;
using UnityEngine;

public class SmashFireParticleController : MonoBehaviour
{
	public float controlWeightFactor = 1.0f;
	public bool directlyFollowWind = false;
	public float minimumControlWindSpeed = 0.0f;
	public float minParticleSpeedFactor = 0.9f;
	public float maxParticleSpeedFactor = 1.1f;
	float[] speedFactors = null;
	float speedFactorsCount = 0;

	void LateUpdate()
	{
		// Shuriken only allows editing particles by copying them out and back in.
		ParticleSystem.Particle[] particles = new ParticleSystem.Particle[particleSystem.particleCount + 1];
		int particleCount = particleSystem.GetParticles(particles);

		// Lazy initialization of speed factors
		if (speedFactorsCount < particleCount)
		{
			// The factor array is rebuilt when more particles exist than factors. Its size is the
			// larger of rate × lifetime + 10 and twice the count. For example, rate 20 and
			// lifetime 2 give 50, and with 30 particles that becomes max(50, 60) = 60.
			int limit = Mathf.Max((int)(particleSystem.emissionRate * particleSystem.startLifetime + 10.0f), 2 * particleCount);
			speedFactors = new float[limit];
			speedFactorsCount = limit;
			for (int i = 0; i < speedFactorsCount; i++)
			{
				speedFactors[i] = UnityEngine.Random.Range(minParticleSpeedFactor, maxParticleSpeedFactor);
			}
		}

		float windStrength = GameManager.Instance.GetCurrentWindStrength();

		if (windStrength < minimumControlWindSpeed) return;

		for (int i = 0; i < particleCount; i++)
		{
			Vector3 currentVelocity = particles[i].velocity;
			// Direct mode sets the x velocity outright. Otherwise the wind acts as an acceleration
			// per second, scaled by deltaTime.
			if (directlyFollowWind)
			{
				currentVelocity.x = -windStrength * controlWeightFactor * speedFactors[i];
			}
			else
			{
				currentVelocity.x -= windStrength * Time.deltaTime * controlWeightFactor * speedFactors[i];
			}
			particles[i].velocity = currentVelocity;
		}
		particleSystem.SetParticles(particles, particleCount);
	}
}
