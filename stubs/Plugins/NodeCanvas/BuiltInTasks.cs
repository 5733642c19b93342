// Stand-in for two of NodeCanvas's built-in tasks (the game imports their namespaces): an action
// that waits a time and a condition that compares two booleans.
using NodeCanvas.Framework;
using UnityEngine;

namespace NodeCanvas.Tasks.Actions
{
	/// <summary>Succeeds once waitTime seconds of game time have passed.</summary>
	public class Wait : ActionTask
	{
		public BBParameter<float> waitTime = 1f;

		float elapsed;

		protected override string info
		{
			get { return "Wait " + waitTime + " sec."; }
		}

		protected override void OnExecute()
		{
			elapsed = 0f;
		}

		protected override void OnUpdate()
		{
			elapsed += Time.deltaTime;
			if (elapsed >= waitTime.value)
				EndAction(true);
		}
	}
}

namespace NodeCanvas.Tasks.Conditions
{
	/// <summary>Holds while valueA equals valueB.</summary>
	public class CheckBoolean : ConditionTask
	{
		public BBParameter<bool> valueA;
		public BBParameter<bool> valueB = true;

		protected override string info
		{
			get { return valueA + " == " + valueB; }
		}

		protected override bool OnCheck()
		{
			return valueA.value == valueB.value;
		}
	}
}
