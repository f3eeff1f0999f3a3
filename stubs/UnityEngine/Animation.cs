// Stand-in for the Unity engine (UnityEngine): the legacy Animation component, AnimationState, AnimationClip,
// their enums, and the Animator (which holds its parameters). States keep time, weight and fades; nothing is drawn. Not the real engine.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Imitates Unity's legacy Animation and Animator without sampling any pose. An Animation keeps
	/// its AnimationStates, and EngineUpdate advances each enabled state's time and fade weight,
	/// stopping a state whose mode is Once at its end. The Animator only stores the values that
	/// scripts set and has no state machine, so its speed and layer weights change nothing.
	/// </summary>
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum AnimationBlendMode { Blend = 0, Additive = 1 }

	public class AnimationClip : Object
	{
		/// <summary>Length in seconds (hosts and tests set it).</summary>
		public float length;
		public WrapMode wrapMode;
	}

	public class AnimationState
	{
		internal Animation owner;
		internal float fadeTarget, fadeRate;
		internal bool fading, stopWhenFaded;
		internal List<Transform> mixing = new List<Transform>();
		public string name;
		public AnimationClip clip;
		public float speed = 1f, weight, time;
		public bool enabled;
		public WrapMode wrapMode;
		public int layer;
		public AnimationBlendMode blendMode;

		public float length { get { return clip != null ? clip.length : 0f; } }
		public void AddMixingTransform(Transform mix) { if (mix != null && !mixing.Contains(mix)) mixing.Add(mix); }

		internal void Stop() { enabled = false; fading = false; time = 0f; weight = 0f; }
		internal void FadeTo(float target, float length, bool stop)
		{
			fadeTarget = target; stopWhenFaded = stop;
			if (length <= 0f) { weight = target; fading = false; if (stop && target <= 0f) Stop(); return; }
			fadeRate = 1f / length; fading = true;
		}
		internal WrapMode Mode
		{
			get
			{
				var m = wrapMode != WrapMode.Default ? wrapMode : owner != null ? owner.wrapMode : WrapMode.Default;
				return m == WrapMode.Default ? WrapMode.Once : m;
			}
		}
		internal void Advance(float dt)
		{
			if (!enabled) return;
			time += dt * speed;
			if (fading)
			{
				weight = Mathf.MoveTowards(weight, fadeTarget, fadeRate * dt);
				if (weight == fadeTarget) { fading = false; if (stopWhenFaded && weight <= 0f) { Stop(); return; } }
			}
			if (Mode == WrapMode.Once && (speed >= 0f ? time >= length : time <= 0f)) Stop();
		}
		internal AnimationState Copy(Animation to)
		{
			var s = (AnimationState)MemberwiseClone();
			s.owner = to;
			s.mixing = mixing.ConvertAll(t => Engine.CloneOf(t));
			return s;
		}
	}

	public class Animation : Behaviour
	{
		List<AnimationState> states = new List<AnimationState>();
		bool autoStarted;
		public AnimationClip clip;
		public bool playAutomatically = true;
		public WrapMode wrapMode;

		public AnimationState this[string name]
		{
			get
			{
				AddDefault();
				foreach (var s in states) if (s.name == name) return s;
				return null;
			}
		}
		void AddDefault()
		{
			if (clip == null) return;
			foreach (var s in states) if (s.clip == clip) return;
			AddClip(clip, clip.name);
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip == null) return;
			states.RemoveAll(s => s.name == newName);
			states.Add(new AnimationState { owner = this, name = newName, clip = clip, wrapMode = clip.wrapMode });
		}

		public bool isPlaying { get { foreach (var s in states) if (s.enabled) return true; return false; } }
		public bool IsPlaying(string name) { var s = this[name]; return s != null && s.enabled; }

		public bool Play() { return clip != null && Play(clip.name); }
		/// <summary>Plays the state at full weight and stops the others of its layer.</summary>
		public bool Play(string animation)
		{
			var st = this[animation];
			if (st == null) return false;
			foreach (var s in states) if (s != st && s.layer == st.layer) s.Stop();
			st.enabled = true;
			st.FadeTo(1f, 0f, false);
			return true;
		}

		/// <summary>Fades the state in over fadeLength and the others of its layer out; those stop when faded.</summary>
		public void CrossFade(string animation, float fadeLength)
		{
			var st = this[animation];
			if (st == null) return;
			foreach (var s in states) if (s != st && s.enabled && s.layer == st.layer) s.FadeTo(0f, fadeLength, true);
			st.enabled = true;
			st.FadeTo(1f, fadeLength, false);
		}

		public void Stop() { foreach (var s in states) s.Stop(); }
		public void Stop(string name) { var s = this[name]; if (s != null) s.Stop(); }

		internal override void EngineUpdate()
		{
			if (!autoStarted) { autoStarted = true; if (playAutomatically && clip != null && !isPlaying) Play(); }
			foreach (var s in states.ToArray()) s.Advance(Time.deltaTime);
		}
		internal override void AfterClone() { states = states.ConvertAll(s => s.Copy(this)); }
	}

	/// <summary>Holds the parameters, layer weights and speed that scripts give it; a float set with a damp time eases toward its value.</summary>
	public class Animator : Behaviour
	{
		Dictionary<string, float> floats = new Dictionary<string, float>();
		Dictionary<string, int> ints = new Dictionary<string, int>();
		Dictionary<string, bool> bools = new Dictionary<string, bool>();
		Dictionary<int, float> layerWeights = new Dictionary<int, float>();
		public float speed = 1f;

		public void SetFloat(string name, float value) { floats[name] = value; }
		public void SetFloat(string name, float value, float dampTime, float deltaTime)
		{
			float cur = GetFloat(name);
			floats[name] = dampTime > 0f ? Mathf.Lerp(cur, value, deltaTime / dampTime) : value;
		}
		public float GetFloat(string name) { float v; return floats.TryGetValue(name, out v) ? v : 0f; }
		public void SetInteger(string name, int value) { ints[name] = value; }
		public void SetBool(string name, bool value) { bools[name] = value; }
		/// <summary>
		/// In this stub a trigger is a bool that stays true. In Unity, a transition that uses a
		/// trigger resets it.
		/// </summary>
		public void SetTrigger(string name) { bools[name] = true; }
		public void SetLayerWeight(int layerIndex, float weight) { layerWeights[layerIndex] = weight; }

		internal override void AfterClone()
		{
			floats = new Dictionary<string, float>(floats); ints = new Dictionary<string, int>(ints);
			bools = new Dictionary<string, bool>(bools); layerWeights = new Dictionary<int, float>(layerWeights);
		}
	}
}
