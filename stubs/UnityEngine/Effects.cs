// Stand-in for the engine's particle systems and animators: a system plays for its duration, an animator keeps parameters and a state name.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public struct MainModule
		{
			readonly ParticleSystem system;

			internal MainModule (ParticleSystem system) { this.system = system; }

			public float duration { get { return system.durationValue; } set { system.durationValue = value; } }
			public bool loop { get { return system.loopValue; } set { system.loopValue = value; } }
			public bool playOnAwake { get { return system.playOnAwakeValue; } set { system.playOnAwakeValue = value; } }
			public Color startColor { get { return system.startColor; } set { system.startColor = value; } }
		}

		[SerializeField] float durationValue = 1f;
		[SerializeField] bool loopValue;
		[SerializeField] bool playOnAwakeValue = true;
		public Color startColor = Color.white;
		bool playing;
		float playEnd;

		public MainModule main { get { return new MainModule(this); } }

		/// <summary>
		/// Unlike Unity, where a system counts as playing until its last particle dies, a
		/// non-looping system here stops playing as soon as its duration has passed.
		/// </summary>
		public bool isPlaying
		{
			get
			{
				if (playing && !loopValue && Time.time >= playEnd - 1e-6f) playing = false;
				return playing;
			}
		}

		public void Play ()
		{
			if (!gameObject.activeInHierarchy) return;
			playing = true;
			playEnd = Time.time + durationValue;
		}

		public void Stop () { playing = false; }

		internal override void OnEngineEnable () { if (playOnAwakeValue) Play(); }
		internal override void OnEngineDisable () { Stop(); }
		internal override void EngineUpdate () { _ = isPlaying; }
		internal override void OnCloned () { Stop(); }
	}

	public enum AnimatorCullingMode { AlwaysAnimate = 0, CullUpdateTransforms = 1, CullCompletely = 2 }

	public struct AnimatorStateInfo
	{
		readonly string state;

		internal AnimatorStateInfo (string state) { this.state = state; }

		public bool IsName (string name) { return !string.IsNullOrEmpty(state) && (name == state || name == "Base Layer." + state); }
	}

	public class Animator : Behaviour
	{
		public AnimatorCullingMode cullingMode;
		public float speed = 1f;
		internal string state = "";
		internal readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
		// Host rule run every frame while enabled: returns the next state name (null keeps the state).
		internal Func<Animator, string> rule = null;

		public void SetBool (string name, bool value) { parameters[name] = value ? 1f : 0f; }
		public bool GetBool (string name) { return Get(name) != 0f; }
		public void SetFloat (string name, float value) { parameters[name] = value; }
		public float GetFloat (string name) { return Get(name); }
		public void SetInteger (string name, int value) { parameters[name] = value; }
		public int GetInteger (string name) { return (int)Get(name); }
		public void SetTrigger (string name) { parameters[name] = 1f; }

		float Get (string name) { float v; return parameters.TryGetValue(name, out v) ? v : 0f; }

		// A trigger stays set until a host rule takes it.
		internal bool TakeTrigger (string name) { bool set = Get(name) != 0f; parameters.Remove(name); return set; }

		public void Play (string stateName) { state = stateName ?? ""; }

		/// <summary>
		/// This stub ignores the layer index, so every layer reports the one state name; Unity
		/// returns the state of the layer asked for.
		/// </summary>
		public AnimatorStateInfo GetCurrentAnimatorStateInfo (int layerIndex) { return new AnimatorStateInfo(state); }

		internal override void EngineUpdate () { if (rule != null) state = rule(this) ?? state; }
	}

	public class ParticleSystemRenderer : Renderer { }
}
