// Stand-in for the Unity engine: Animation, the legacy player of named clips. Nothing is posed:
// a clip counts as playing from Play until its length has passed (in Time.time).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class Animation : Behaviour
	{
		Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
		AnimationClip playing;
		float playStart;

		internal override void InitClone(GameObject go)
		{
			base.InitClone(go);
			clips = new Dictionary<string, AnimationClip>(clips);
		}

		public bool isPlaying
		{
			get { return playing != null && isActiveAndEnabled && Time.time - playStart < playing.length; }
		}

		public AnimationClip GetClip(string name)
		{
			AnimationClip clip;
			return clips.TryGetValue(name, out clip) ? clip : null;
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			clips[newName] = clip;
		}

		public void RemoveClip(AnimationClip clip)
		{
			foreach (string name in clips.Where(entry => entry.Value == clip).Select(entry => entry.Key).ToList())
				clips.Remove(name);
			if (playing == clip)
				playing = null;
		}

		public bool Play(string animation)
		{
			AnimationClip clip = GetClip(animation);
			if (clip == null || !isActiveAndEnabled)
				return false;
			playing = clip;
			playStart = Time.time;
			return true;
		}

		/// <summary>Applies the current pose at once: nothing to apply here.</summary>
		public void Sample()
		{
		}
	}
}
