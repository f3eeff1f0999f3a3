// Stand-in for the Unity engine (UnityEngine): the legacy ParticleEmitter. Nothing is drawn; it counts the particles that
// emission makes and their energy (lifetime) uses up, and keeps its settings. Not the real engine.
using System.Collections.Generic;

namespace UnityEngine
{
	public class ParticleEmitter : Component
	{
		public bool enabled = true, emit = true;
		public float minSize = 0.1f, maxSize = 0.1f, minEnergy = 3f, maxEnergy = 3f, minEmission = 50f, maxEmission = 50f;
		public float angularVelocity, rndAngularVelocity;
		public Vector3 worldVelocity, localVelocity, rndVelocity;
		List<float> energies = new List<float>();
		float owed;
		System.Random rnd = new System.Random(0);

		float Between(float a, float b) { return a + (b - a) * (float)rnd.NextDouble(); }
		public int particleCount { get { return energies.Count; } }
		/// <summary>Emits as many particles as the emission settings give for one second.</summary>
		public void Emit() { Emit(Mathf.RoundToInt(Between(minEmission, maxEmission))); }
		public void Emit(int count) { for (int i = 0; i < count; i++) energies.Add(Between(minEnergy, maxEnergy)); }

		internal override void EngineUpdate()
		{
			if (!enabled) return;
			float dt = Time.deltaTime;
			for (int i = energies.Count - 1; i >= 0; i--) if ((energies[i] -= dt) <= 0f) energies.RemoveAt(i);
			if (!emit) { owed = 0f; return; }
			owed += Between(minEmission, maxEmission) * dt;
			int n = (int)owed;
			owed -= n;
			Emit(n);
		}
		internal override void AfterClone() { energies = new List<float>(energies); rnd = new System.Random(0); }
	}
}
