// Stand-in for the engine's video API: a clip with a length, a player that prepares and plays it for length / playbackSpeed.
using System;

namespace UnityEngine.Video
{
	public class VideoClip : Object
	{
		public VideoClip (string name, double length) { this.name = name; this.length = length; }

		public double length { get; set; }
	}

	public class VideoPlayer : Behaviour
	{
		public VideoClip clip;
		public float playbackSpeed = 1f;
		public bool isLooping;
		VideoClip preparedClip;
		bool playing;
		float playEnd;

		internal static event Action<VideoPlayer, VideoClip> Played;

		public bool isPrepared { get { return clip != null && preparedClip == clip; } }

		public bool isPlaying
		{
			get
			{
				if (playing && !isLooping && Time.time >= playEnd - 1e-6f) playing = false;
				return playing;
			}
		}

		/// <summary>
		/// Prepares at once in this stub; in Unity preparation is asynchronous and isPrepared turns
		/// true later.
		/// </summary>
		public void Prepare () { if (clip != null) preparedClip = clip; }

		public void Play ()
		{
			if (clip == null || !isActiveAndEnabled) return;
			preparedClip = clip;
			playing = true;
			playEnd = playbackSpeed > 0 ? Time.time + (float)(clip.length / playbackSpeed) : float.PositiveInfinity;
			Played?.Invoke(this, clip);
		}

		public void Stop () { playing = false; preparedClip = null; }

		internal override void OnEngineDisable () { Stop(); }
		internal override void EngineUpdate () { _ = isPlaying; }
		internal override void OnCloned () { Stop(); }
	}
}
