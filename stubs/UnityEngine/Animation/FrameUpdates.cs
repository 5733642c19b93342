// Stand-in for the Unity engine: the once-a-frame update of the built-in animated components
// (Animator, ParticleSystem), run at the end of each frame of the player loop.
using System.Collections.Generic;

namespace UnityEngine
{
	internal interface IFrameUpdated
	{
		void FrameUpdate();
	}

	internal static class FrameUpdates
	{
		static readonly List<Component> components = new List<Component>();

		internal static void Add(Component component)
		{
			components.Add(component);
			// EngineLoop.Reset forgets every listener, so the hook is set again on each addition.
			EngineLoop.OnFrameEnd -= Run;
			EngineLoop.OnFrameEnd += Run;
		}

		static void Run()
		{
			components.RemoveAll(c => c.isDestroyed);
			foreach (Component c in components.ToArray())
				if (!c.isDestroyed)
					((IFrameUpdated)c).FrameUpdate();
		}
	}
}
