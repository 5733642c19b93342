// Stand-in for NodeCanvas's tasks (NodeCanvas.Framework): the actions and conditions a graph owner
// runs. A task belongs to one owner (see GraphOwner.cs); its agent is that owner's component of the
// task's agent type, its blackboard the owner's, and its BBParameter fields are bound to that
// blackboard when the owner takes it.
using System;
using System.Reflection;
using UnityEngine;

namespace NodeCanvas.Framework
{
	public abstract class Task
	{
		GraphOwner owner;

		/// <summary>The owner's component of the agent type (for a plain task, its Transform).</summary>
		public Component agent
		{
			get { return owner != null ? owner.GetComponent(agentType) : null; }
		}

		public virtual Type agentType
		{
			get { return typeof(Component); }
		}

		public IBlackboard blackboard
		{
			get { return owner != null ? owner.blackboard : null; }
		}

		/// <summary>The task's one-line description, as the graph editor shows it.</summary>
		protected virtual string info
		{
			get { return GetType().Name; }
		}

		/// <summary>Called once when an owner takes the task; a text answered is an error.</summary>
		protected virtual string OnInit()
		{
			return null;
		}

		/// <summary>
		/// A copy of this task for the owner (as each owner instantiates its graph), with its own
		/// BBParameters bound to the owner's blackboard; a parameter field left null gets one.
		/// </summary>
		internal Task CopyFor(GraphOwner newOwner)
		{
			var copy = (Task)MemberwiseClone();
			copy.owner = newOwner;
			copy.Interrupted();
			for (Type type = GetType(); type != typeof(Task); type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!typeof(BBParameter).IsAssignableFrom(field.FieldType))
						continue;
					var parameter = (BBParameter)field.GetValue(this);
					parameter = parameter != null ? parameter.Copy() : (BBParameter)Activator.CreateInstance(field.FieldType);
					parameter.bb = newOwner.blackboard;
					field.SetValue(copy, parameter);
				}
			}
			string error = copy.OnInit();
			if (error != null)
				Debug.LogError(copy.info + ": " + error);
			return copy;
		}

		internal GraphOwner Owner
		{
			get { return owner; }
		}

		/// <summary>Runs the task for this frame: true or false once it has its result, null while running.</summary>
		internal abstract bool? Run();

		/// <summary>Stops the task where it is (the owner stopped).</summary>
		internal virtual void Interrupt()
		{
		}

		/// <summary>Leaves the task as not started, without calling it.</summary>
		internal virtual void Interrupted()
		{
		}

		public override string ToString()
		{
			return info;
		}
	}

	public abstract class ActionTask : Task
	{
		bool result;

		public bool isRunning { get; private set; }

		/// <summary>Called when the action starts; it runs until EndAction is called.</summary>
		protected virtual void OnExecute()
		{
		}

		/// <summary>Called each later frame while the action runs.</summary>
		protected virtual void OnUpdate()
		{
		}

		/// <summary>Called when the action ends or is stopped.</summary>
		protected virtual void OnStop()
		{
		}

		public void EndAction()
		{
			EndAction(true);
		}

		public void EndAction(bool success)
		{
			if (!isRunning)
				return;
			isRunning = false;
			result = success;
			OnStop();
		}

		internal override bool? Run()
		{
			if (!isRunning)
			{
				isRunning = true;
				OnExecute();
			}
			else
				OnUpdate();
			return isRunning ? (bool?)null : result;
		}

		internal override void Interrupt()
		{
			if (!isRunning)
				return;
			isRunning = false;
			OnStop();
		}

		internal override void Interrupted()
		{
			isRunning = false;
		}
	}

	/// <summary>An action whose agent is the owner's component of type T.</summary>
	public abstract class ActionTask<T> : ActionTask where T : class
	{
		public new T agent
		{
			get { return base.agent as T; }
		}

		public override Type agentType
		{
			get { return typeof(T); }
		}
	}

	public abstract class ConditionTask : Task
	{
		/// <summary>Checked each frame the owner reaches the condition.</summary>
		protected abstract bool OnCheck();

		internal override bool? Run()
		{
			return OnCheck();
		}
	}

	/// <summary>A condition whose agent is the owner's component of type T.</summary>
	public abstract class ConditionTask<T> : ConditionTask where T : class
	{
		public new T agent
		{
			get { return base.agent as T; }
		}

		public override Type agentType
		{
			get { return typeof(T); }
		}
	}
}
