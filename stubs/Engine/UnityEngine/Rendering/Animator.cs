// Stand-in for Unity's Animator and legacy Animation: keep the parameters set and the state played; nothing animates.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		internal AnimatorStateInfo(int hash) { shortNameHash = hash; }

		public int shortNameHash { get; }
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<int, int> states = new Dictionary<int, int>();
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

		/// <summary>A fixed hash of the name (FNV-1a), the same on every run.</summary>
		public static int StringToHash(string name)
		{
			unchecked
			{
				uint hash = 2166136261;
				foreach (char c in name) hash = (hash ^ c) * 16777619;
				return (int)hash;
			}
		}

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			states[layer < 0 ? 0 : layer] = StringToHash(stateName);
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			int hash;
			states.TryGetValue(layerIndex, out hash);
			return new AnimatorStateInfo(hash);
		}

		public void SetBool(string name, bool value) { parameters[name] = value; }
		public void SetFloat(string name, float value) { parameters[name] = value; }
		public void SetTrigger(string name) { parameters[name] = true; }

		/// <summary>Leaves recorder playback, which this stand-in never enters.</summary>
		public void StopPlayback() { }
	}

	public class AnimationClip : Object
	{
		public float length { get; set; }
	}

	public class Animation : Behaviour
	{
		public AnimationClip clip { get; set; }
		public bool isPlaying { get; private set; }

		public bool Play()
		{
			isPlaying = clip != null;
			return isPlaying;
		}

		/// <summary>Back to the clip's start, which nothing here keeps.</summary>
		public void Rewind() { }
	}
}
