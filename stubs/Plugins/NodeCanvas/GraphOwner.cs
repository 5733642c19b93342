// Stand-in for NodeCanvas's graph owners (GraphOwner, FSMOwner, BehaviourTreeOwner). There are no
// graph assets here: an owner holds its graph as a plain list of tasks, run in order from Update
// while the owner runs and is not paused.
// - A condition that holds passes on to the next task in the same frame; an action runs OnExecute
//   once, then OnUpdate each frame until EndAction, and passes on when it ends.
// - A state machine (FSMOwner) waits on a condition that does not hold, passes on after a failed
//   action too, and rests at the end of its list, still running.
// - A behaviour tree (BehaviourTreeOwner, repeat on) starts over from its first task in the next
//   frame when a condition fails, an action fails or the list ends. While an action runs, the
//   conditions before it are checked again each frame (as in a dynamic sequence): when one fails,
//   the action is stopped and the tree starts over.
// Each owner runs its own copies of the listed tasks (made when it starts, or when it reaches a
// task added later, as each owner instantiates its graph), bound to the owner's Blackboard: read
// the tasks from the owner's list after StartBehaviour.
using System.Collections.Generic;
using UnityEngine;

namespace NodeCanvas.Framework
{
	public abstract class GraphOwner : MonoBehaviour
	{
		public enum EnableAction
		{
			EnableBehaviour,
			DoNothing
		}

		/// <summary>What enabling the owner does: start the graph, or nothing.</summary>
		public EnableAction enableAction = EnableAction.EnableBehaviour;

		/// <summary>The graph: its tasks in order.</summary>
		public List<Task> tasks = new List<Task>();

		/// <summary>Whether the graph starts over after its end or a failure (a behaviour tree).</summary>
		public bool repeat;

		int current;
		Blackboard ownBlackboard;

		public bool isRunning { get; private set; }
		public bool isPaused { get; private set; }

		/// <summary>The Blackboard on the owner's object (added when missing).</summary>
		public IBlackboard blackboard
		{
			get
			{
				if (ownBlackboard == null)
				{
					ownBlackboard = GetComponent<Blackboard>();
					if (ownBlackboard == null)
						ownBlackboard = gameObject.AddComponent<Blackboard>();
				}
				return ownBlackboard;
			}
		}

		/// <summary>Starts the graph from its first task, or resumes it when paused.</summary>
		public void StartBehaviour()
		{
			if (isRunning || isPaused)
			{
				isRunning = true;
				isPaused = false;
				return;
			}
			for (int i = 0; i < tasks.Count; i++)
				Own(i);
			current = 0;
			isRunning = true;
			isPaused = false;
		}

		/// <summary>The task at the index, replaced first by this owner's copy when not yet its own.</summary>
		Task Own(int index)
		{
			Task task = tasks[index];
			if (task != null && task.Owner != this)
				tasks[index] = task = task.CopyFor(this);
			return task;
		}

		/// <summary>Stops the graph (a running action is stopped); the next start begins again.</summary>
		public void StopBehaviour()
		{
			if (!isRunning && !isPaused)
				return;
			if (current < tasks.Count && tasks[current] != null && tasks[current].Owner == this)
				tasks[current].Interrupt();
			current = 0;
			isRunning = false;
			isPaused = false;
		}

		/// <summary>Holds the graph where it is until StartBehaviour: paused, it is not running (as in NodeCanvas).</summary>
		public void PauseBehaviour()
		{
			if (isRunning)
			{
				isRunning = false;
				isPaused = true;
			}
		}

		/// <summary>Whether each condition before the current task holds now.</summary>
		bool ConditionsHold()
		{
			for (int i = 0; i < current; i++)
				if (tasks[i] is ConditionTask && tasks[i].Run() == false)
					return false;
			return true;
		}

		protected virtual void OnEnable()
		{
			if (enableAction == EnableAction.EnableBehaviour)
				StartBehaviour();
		}

		protected virtual void OnDisable()
		{
			StopBehaviour();
		}

		protected virtual void Update()
		{
			while (isRunning && !isPaused)
			{
				if (current >= tasks.Count)
				{
					if (repeat)
						current = 0;
					return;
				}
				Task task = Own(current);
				if (task == null)
				{
					current++;
					continue;
				}
				if (repeat && task is ActionTask && ((ActionTask)task).isRunning && !ConditionsHold())
				{
					task.Interrupt();
					current = 0;
					return;
				}
				bool? result = task.Run();
				if (result == null)
					return;
				if (result.Value || (!repeat && task is ActionTask))
				{
					current++;
					continue;
				}
				if (repeat)
					current = 0;
				return;
			}
		}
	}
}

namespace NodeCanvas.StateMachines
{
	/// <summary>Runs a state machine (see the file's head).</summary>
	public class FSMOwner : NodeCanvas.Framework.GraphOwner
	{
	}
}

namespace NodeCanvas.BehaviourTrees
{
	/// <summary>Runs a behaviour tree: its tasks over and over (see the file's head).</summary>
	public class BehaviourTreeOwner : NodeCanvas.Framework.GraphOwner
	{
		public BehaviourTreeOwner()
		{
			repeat = true;
		}
	}
}
