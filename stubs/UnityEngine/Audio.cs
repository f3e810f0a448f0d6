// Stand-in for the engine's sound API: clips with a length, sources that play for that long, mixers with exposed parameters.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		AudioClip () { }

		public float length { get; private set; }

		public static AudioClip Create (string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public bool mute;
		public bool playOnAwake = true;
		[SerializeField] float volumeValue = 1f;
		bool playing;
		float playEnd;
		float oneShotEnd = float.NegativeInfinity;

		internal static event Action<AudioSource, AudioClip> Played;

		public float volume { get { return volumeValue; } set { volumeValue = Mathf.Clamp01(value); } }

		public bool isPlaying
		{
			get
			{
				if (playing && !loop && Time.time >= playEnd - 1e-6f) playing = false;
				return playing || Time.time < oneShotEnd - 1e-6f;
			}
		}

		public void Play ()
		{
			if (clip == null || !isActiveAndEnabled) return;
			playing = true;
			playEnd = Time.time + clip.length;
			Played?.Invoke(this, clip);
		}

		public void Stop () { playing = false; oneShotEnd = float.NegativeInfinity; }

		public void PlayOneShot (AudioClip clip) { PlayOneShot(clip, 1f); }

		/// <summary>
		/// This stub ignores volumeScale, whereas Unity scales the one-shot's loudness by it.
		/// </summary>
		public void PlayOneShot (AudioClip clip, float volumeScale)
		{
			if (clip == null || !isActiveAndEnabled) return;
			oneShotEnd = Mathf.Max(oneShotEnd, Time.time + clip.length);
			Played?.Invoke(this, clip);
		}

		internal override void OnEngineEnable () { if (playOnAwake) Play(); }
		internal override void OnEngineDisable () { Stop(); }
		internal override void EngineUpdate () { _ = isPlaying; }
		internal override void OnCloned () { Stop(); }
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		readonly Dictionary<string, float> exposed = new Dictionary<string, float>();

		/// <summary>
		/// Here every exposed value starts at 0, whereas in Unity an exposed parameter starts at
		/// the value stored in the mixer asset.
		/// </summary>
		public AudioMixer (params string[] exposedNames) { foreach (string n in exposedNames) exposed[n] = 0f; }

		public bool SetFloat (string name, float value)
		{
			if (!exposed.ContainsKey(name)) return false;
			exposed[name] = value;
			return true;
		}

		public bool GetFloat (string name, out float value) { return exposed.TryGetValue(name, out value); }
	}
}
