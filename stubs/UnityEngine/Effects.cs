// Stand-in for Unity's Renderer, MeshRenderer, TrailRenderer, Light, AudioSource, AudioClip and ParticleSystem (the engine is not on this machine): nothing is drawn or heard.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;

		// starts invisible; set by the frame loop (see Host.Step)
		[field: NonSerialized] public bool isVisible { get; internal set; }
	}

	public class MeshRenderer : Renderer { }

	public class TrailRenderer : Renderer
	{
		public float time { get; set; } = 5f;
	}

	public class Light : Behaviour
	{
		public float intensity { get; set; } = 1f;
		public float range { get; set; } = 10f;
	}

	public class AudioClip : Object
	{
		public float length { get; set; }

		// stand-in only: Unity loads clips from assets
		public AudioClip(string name, float length)
		{
			this.name = name;
			this.length = length;
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		[NonSerialized] float playingUntil = -1f;

		// playing from Play until Stop or the clip's end
		public bool isPlaying { get { return playingUntil >= 0f && Time.time < playingUntil; } }
		public void Play() { playingUntil = clip == null ? -1f : Time.time + clip.length; }
		public void Stop() { playingUntil = -1f; }
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}

	public class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position { get; set; }
			public Vector3 velocity { get; set; }
			public float lifetime { get; set; }
			public float startLifetime { get; set; }
		}

		readonly List<Particle> particles = new List<Particle>();
		[NonSerialized] float toEmit;

		public bool enableEmission { get; set; } = true;
		public float emissionRate { get; set; } = 10f;
		public float startLifetime { get; set; } = 5f;
		public bool isPlaying { get; private set; } = true;
		public int particleCount { get { return particles.Count; } }

		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public void Clear() { particles.Clear(); }

		// new particles at the system's position, at rest
		public void Emit(int count)
		{
			for (int i = 0; i < count; i++)
				particles.Add(new Particle { position = transform.position, lifetime = startLifetime, startLifetime = startLifetime });
		}

		public int GetParticles(Particle[] target)
		{
			int n = Math.Min(target.Length, particles.Count);
			particles.CopyTo(0, target, 0, n);
			return n;
		}

		public void SetParticles(Particle[] source, int size)
		{
			particles.Clear();
			for (int i = 0; i < size && i < source.Length; i++) particles.Add(source[i]);
		}

		// particles move by their velocity and die at the end of their lifetime; a playing system emits emissionRate a second
		internal static void Simulate(float dt)
		{
			foreach (ParticleSystem ps in Host.Live<ParticleSystem>())
			{
				for (int i = ps.particles.Count - 1; i >= 0; i--)
				{
					Particle p = ps.particles[i];
					p.lifetime -= dt;
					p.position += p.velocity * dt;
					if (p.lifetime <= 0f) ps.particles.RemoveAt(i);
					else ps.particles[i] = p;
				}
				if (!ps.isPlaying || !ps.enableEmission) continue;
				ps.toEmit += ps.emissionRate * dt;
				int n = (int)ps.toEmit;
				ps.toEmit -= n;
				ps.Emit(n);
			}
		}
	}
}
