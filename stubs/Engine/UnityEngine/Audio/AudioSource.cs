// Stand-in for Unity's audio components: keep the clip and settings and whether it plays; no sound is made.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public bool preloadAudioData { get; set; }
		public bool LoadAudioData() { return true; }
		public bool UnloadAudioData() { return true; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public float time { get; set; }

		/// <summary>True from Play until Stop.</summary>
		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = true; time = 0f; }
		public void Stop() { isPlaying = false; time = 0f; }
	}

	public class AudioListener : Behaviour { }

	public class AudioReverbFilter : Behaviour { }
}
