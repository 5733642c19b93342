// Stand-in for the Unity engine: the yield instructions that coroutines wait on.
using System;
using System.Collections;

namespace UnityEngine
{
	/// <summary>
	/// The plain instructions carry only data that EngineLoop reads when it decides to resume. The
	/// custom ones answer keepWaiting themselves, as in Unity.
	/// </summary>
	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal System.Collections.Generic.Stack<IEnumerator> stack = new System.Collections.Generic.Stack<IEnumerator>();
		internal object waitingOn;
		internal float resumeTime;
		internal int yieldFrame;
		internal bool finished;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current
		{
			get { return null; }
		}

		public bool MoveNext()
		{
			return keepWaiting;
		}

		public void Reset()
		{
		}
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		readonly float waitUntil;

		public WaitForSecondsRealtime(float time)
		{
			waitUntil = Time.realtimeSinceStartup + time;
		}

		public override bool keepWaiting
		{
			get { return Time.realtimeSinceStartup < waitUntil; }
		}
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> predicate;

		public WaitUntil(Func<bool> predicate)
		{
			this.predicate = predicate;
		}

		public override bool keepWaiting
		{
			get { return !predicate(); }
		}
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> predicate;

		public WaitWhile(Func<bool> predicate)
		{
			this.predicate = predicate;
		}

		public override bool keepWaiting
		{
			get { return predicate(); }
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		internal Func<bool> doneCheck;
		internal Func<float> progressCheck;
		internal bool completed;

		public bool isDone
		{
			get { return completed || (doneCheck != null && doneCheck()); }
		}

		public float progress
		{
			get { return isDone ? 1f : progressCheck != null ? progressCheck() : 0f; }
		}

		public bool allowSceneActivation { get; set; } = true;

		public int priority { get; set; }
	}
}
