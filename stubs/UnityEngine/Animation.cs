// Stand-in for Unity's Animation, AnimationState, AnimationClip, AnimationBlendMode and Animator (the engine is not on this machine): nothing is animated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AnimationBlendMode { Blend = 0, Additive = 1 }

	public class AnimationClip : Object { }

	public class AnimationState
	{
		internal readonly List<Transform> mixingTransforms = new List<Transform>();

		public string name { get; set; }
		public AnimationClip clip { get; internal set; }
		public bool enabled { get; set; }
		public float speed { get; set; } = 1f;
		public float weight { get; set; }
		public int layer { get; set; }
		public AnimationBlendMode blendMode { get; set; }

		public void AddMixingTransform(Transform mix) { AddMixingTransform(mix, true); }
		public void AddMixingTransform(Transform mix, bool recursive) { mixingTransforms.Add(mix); }
	}

	public class Animation : Behaviour
	{
		// the clips are copied with the object; each object makes its own states from them
		List<AnimationClip> clips = new List<AnimationClip>();
		List<string> clipNames = new List<string>();
		[NonSerialized] Dictionary<string, AnimationState> states;

		public AnimationClip clip { get; set; }

		Dictionary<string, AnimationState> States()
		{
			if (states != null) return states;
			states = new Dictionary<string, AnimationState>();
			for (int i = 0; i < clips.Count; i++) states[clipNames[i]] = new AnimationState { name = clipNames[i], clip = clips[i] };
			return states;
		}

		public AnimationState this[string name]
		{
			get
			{
				AnimationState s;
				return name != null && States().TryGetValue(name, out s) ? s : null;
			}
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			States();
			clips.Add(clip);
			clipNames.Add(newName);
			states[newName] = new AnimationState { name = newName, clip = clip };
			if (this.clip == null) this.clip = clip;
		}

		// plays the state and stops the others of its layer
		public bool Play(string animation)
		{
			AnimationState s = this[animation];
			if (s == null) return false;
			foreach (AnimationState other in States().Values)
				if (other.layer == s.layer) other.enabled = false;
			s.enabled = true;
			return true;
		}

		public bool Play()
		{
			foreach (AnimationState s in States().Values)
				if (s.clip == clip) return Play(s.name);
			return false;
		}
	}

	public class Animator : Behaviour { }
}
