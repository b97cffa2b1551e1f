/*
 * Draws a short-lived, jittering lightning bolt from a random point near the top of the scene to
 * the target of the SmashEffect on its root object. Start emits a fixed set of particles once,
 * stops emission and keeps them. Update moves those particles every frame along the line with
 * Perlin noise, and the object destroys itself after a random delay.
 */
using UnityEngine;

public class LightningBolt : MonoBehaviour 
{
	public Vector3 target = Vector3.zero;
	
	public int  zigs = 100;
	public float speed = 1.0f;
	public float scale = 5.0f;
	
	public float destroyMinTime = 0.1f;
	public float destroyMaxTime = 0.2f;
	
	public Light startLight;
	public Light endLight;
	public Transform screenUpperLeft;
	public Transform screenUpperRight;
	
    Perlin noise;
    float oneOverZigs;

    ParticleSystem.Particle[] particles;
	int particleCount;

    void Start () 
	{
		SmashEffect effect = transform.root.gameObject.GetComponent<SmashEffect>();
		if (effect)
		{
			if (effect.target)
			{
				target = effect.target.transform.position;
			}
			else
			{
				target = effect.transform.position;
				Debug.LogError("LightningBolt::Start - " + effect.gameObject.name + " had null target!");
			}
		}
		else
		{
			Debug.LogError("LightningBolt::Start - could not find SmashEffect from root gameobject!");
		}

		// The start point has x between 1 and 12 at height 12, in world space.
		transform.position = new Vector3(Random.Range(1.0f, 12.0f), 12, 0);

		oneOverZigs = 1.0f / zigs;
		particleSystem.Emit(zigs);
		particleSystem.enableEmission = false;
		particles = new ParticleSystem.Particle[particleSystem.particleCount + 1];

		particleCount = particleSystem.GetParticles(particles);
		
		Invoke("Destroy", Random.Range(destroyMinTime, destroyMaxTime));
    }

	void Destroy()
	{
		Destroy(gameObject);	
	}
	
    void Update () 
	{
		if (noise == null) 
		{
			noise = new Perlin();
		}

		float timex = Time.time * speed * 0.1365143f;
		float timey = Time.time * speed * 1.21688f;
		float timez = Time.time * speed * 2.5564f;

		for (int i = 0; i < particleCount; i++)
		{
			// Particle i sits at fraction i/zigs of the way to the target, and its noise offset
			// scales by that same fraction, so the start stays fixed and the jitter grows toward
			// the far end. With zigs 100 and scale 5, particle 50 sits halfway with an offset of
			// 2.5 times the noise value.
			Vector3 position = Vector3.Lerp(transform.position, target, oneOverZigs * i);

			Vector3 offset = new Vector3(noise.Noise(timex + position.x, timex + position.y, timex + position.z),
								noise.Noise(timey + position.x, timey + position.y, timey + position.z),
								noise.Noise(timez + position.x, timez + position.y, timez + position.z));
			position += (offset * scale * (i * oneOverZigs));

			particles[i].position = position;
		}

		particleSystem.SetParticles(particles, particleCount);
    }
}
