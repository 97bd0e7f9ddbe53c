// Unity engine stand-in: ParticleSystem (a real particle list: emitted, aged by Time.time and removed when their lifetime ends), written from the game's callers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	// draws the particles of the ParticleSystem beside it (its material is set through renderer.material)
	public class ParticleSystemRenderer : Renderer
	{
	}

	[RequireComponent(typeof(ParticleSystemRenderer))]
	public class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position;
			public Vector3 velocity;
			public float rotation;
			public float angularVelocity;
			public float size;
			public Color color;
			public float lifetime;        // remaining
			public float startLifetime;
		}

		internal List<Particle> particles = new List<Particle>();
		bool playing, paused, awoken;
		float lastStamp = float.NaN;   // Time.time of the last simulation step
		float emitCarry;               // fraction of a particle owed by the emission rate

		public float duration { get; set; } = 5f;
		public bool loop { get; set; } = true;
		public bool playOnAwake { get; set; } = true;
		public float playbackSpeed { get; set; } = 1f;
		public float emissionRate { get; set; } = 10f;
		public bool enableEmission { get; set; } = true;
		public float startLifetime { get; set; } = 5f;
		public float startSpeed { get; set; } = 5f;
		public float startSize { get; set; } = 1f;
		public float startRotation { get; set; }
		public Color startColor { get; set; } = Color.white;
		public float gravityModifier { get; set; }
		public int maxParticles { get; set; } = 1000;
		public float time { get; set; }

		// brings the particles up to Time.time: ages and moves them, drops the dead ones, emits by the rate
		void Sync()
		{
			if (!awoken)
			{
				// play on awake: from the first time the system is looked at while its object is active
				awoken = true;
				if (playOnAwake && gameObject != null && gameObject.activeInHierarchy) playing = true;
			}
			float now = Time.time;
			if (float.IsNaN(lastStamp) || now < lastStamp) lastStamp = now;
			float dt = (now - lastStamp) * playbackSpeed;
			lastStamp = now;
			if (!paused && dt > 0f) Step(dt);
		}
		void Step(float dt)
		{
			for (int i = particles.Count - 1; i >= 0; i--)
			{
				Particle p = particles[i];
				if (!Age(ref p, dt)) particles.RemoveAt(i);
				else particles[i] = p;
			}
			if (!playing) return;
			float before = time;
			time += dt;
			float emitting = dt;
			if (!loop && time >= duration)
			{
				emitting = Math.Max(0f, duration - before);
				time = duration;
				playing = false;
			}
			if (!enableEmission || emissionRate <= 0f) return;
			// the k-th particle owed in this step was born (k - carry) / rate into it, and has aged since
			float carry = emitCarry;
			float total = carry + emissionRate * emitting;
			int n = (int)total;
			emitCarry = total - n;
			for (int k = 1; k <= n && particles.Count < maxParticles; k++)
			{
				Particle p = NewParticle();
				if (Age(ref p, dt - (k - carry) / emissionRate)) particles.Add(p);
			}
		}
		// false when the particle's lifetime ran out
		bool Age(ref Particle p, float dt)
		{
			if (dt <= 0f) return true;
			p.lifetime -= dt;
			if (p.lifetime <= 0f) return false;
			p.velocity += new Vector3(0f, -9.81f * gravityModifier * dt, 0f);
			p.position += p.velocity * dt;
			p.rotation += p.angularVelocity * dt;
			return true;
		}
		// a new particle at the system's origin, moving along its forward axis
		Particle NewParticle()
		{
			Particle p = new Particle();
			p.velocity = Vector3.forward * startSpeed;
			p.size = startSize;
			p.rotation = startRotation;
			p.color = startColor;
			p.lifetime = p.startLifetime = startLifetime;
			return p;
		}
		void Add(int count)
		{
			for (int i = 0; i < count && particles.Count < maxParticles; i++) particles.Add(NewParticle());
		}

		IEnumerable<ParticleSystem> Family(bool withChildren)
		{
			if (!withChildren) return new[] { this };
			return GetComponentsInChildren<ParticleSystem>(true);
		}

		public int particleCount { get { Sync(); return particles.Count; } }

		public void Play() { Play(true); }
		public void Play(bool withChildren)
		{
			foreach (ParticleSystem ps in Family(withChildren))
			{
				ps.Sync();
				if (!ps.playing) { ps.time = 0f; ps.emitCarry = 0f; }
				ps.playing = true;
				ps.paused = false;
			}
		}
		public void Clear() { Clear(true); }
		public void Clear(bool withChildren)
		{
			foreach (ParticleSystem ps in Family(withChildren)) { ps.Sync(); ps.particles.Clear(); }
		}
		public void Emit(int count)
		{
			Sync();
			Add(count);
		}
		// fast-forwards the system by t seconds and leaves it paused, as Unity does
		public void Simulate(float t) { Simulate(t, true, true); }
		public void Simulate(float t, bool withChildren, bool restart)
		{
			foreach (ParticleSystem ps in Family(withChildren))
			{
				ps.Sync();
				if (restart) { ps.particles.Clear(); ps.time = 0f; ps.emitCarry = 0f; }
				ps.playing = true;
				ps.paused = false;
				if (t > 0f) ps.Step(t);
				ps.paused = true;
			}
		}
		public bool IsAlive() { return IsAlive(true); }
		public bool IsAlive(bool withChildren)
		{
			foreach (ParticleSystem ps in Family(withChildren))
			{
				ps.Sync();
				if (ps.playing || ps.particles.Count > 0) return true;
			}
			return false;
		}

		// copies the live particles into the array; returns how many were copied
		public int GetParticles(Particle[] particles)
		{
			Sync();
			if (particles == null) return 0;
			int n = Math.Min(particles.Length, this.particles.Count);
			this.particles.CopyTo(0, particles, 0, n);
			return n;
		}
		// replaces the particles by the first size of the array (those without lifetime die at the next step)
		public void SetParticles(Particle[] particles, int size)
		{
			Sync();
			this.particles.Clear();
			if (particles == null) return;
			int n = Math.Min(Math.Min(size, particles.Length), maxParticles);
			for (int i = 0; i < n; i++) this.particles.Add(particles[i]);
		}
	}
}
