// Part of the Unity stand-in: sound is not played. AudioSource keeps what the scripts set and tells whether a clip
// is playing: from Play until Stop, or until a clip of known length has run out.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		// Host-facing (Unity makes clips from assets): a clip with a name and a length in seconds (0: unknown, never ends).
		public AudioClip(string name, float length) { this.name = name; this.length = length; }
		public float length { get; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f;
		bool playing;
		float played;

		public bool isPlaying { get { return playing; } }
		public void Play() { playing = clip != null; played = 0; }
		public void Stop() { playing = false; }

		internal override void EngineUpdate()
		{
			if (!playing) return;
			played += Time.deltaTime * pitch;
			if (clip != null && clip.length > 0 && played >= clip.length) playing = false;
		}
	}
}
