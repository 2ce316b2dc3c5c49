// Part of the Unity stand-in: no clips are sampled. Animation keeps named states (made on first use); the playing
// state's time advances by deltaTime x speed each frame, and states never end by themselves.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationState
	{
		public float speed = 1f, time;
		internal bool playing;
	}

	public class Animation : Behaviour
	{
		Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

		public AnimationState this[string name]
		{
			get
			{
				if (!states.TryGetValue(name, out AnimationState s)) states[name] = s = new AnimationState();
				return s;
			}
		}

		public bool IsPlaying(string name) { return states.TryGetValue(name, out AnimationState s) && s.playing; }

		// As in Unity, the other states stop and rewind; the named one keeps its time if it was already playing.
		public bool Play(string animation)
		{
			AnimationState target = this[animation];
			foreach (AnimationState s in states.Values) if (s != target) { s.playing = false; s.time = 0; }
			target.playing = true;
			return true;
		}
		public void CrossFade(string animation, float fadeLength) { Play(animation); }

		internal override void EngineUpdate()
		{
			foreach (AnimationState s in states.Values) if (s.playing) s.time += Time.deltaTime * s.speed;
		}

		// A copy starts with fresh states, as Unity's (states are not serialized).
		internal override void CopyFrom(Component source) { base.CopyFrom(source); states = new Dictionary<string, AnimationState>(); }
	}
}
