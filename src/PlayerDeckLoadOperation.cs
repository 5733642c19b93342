/*
 * Lets a coroutine yield on a deck while its character loads finish. MoveNext keeps the coroutine
 * waiting until every non-null entity load reports done. When that first happens, through IsDone
 * or GetResult, each loaded entity is added to the target deck exactly once.
 */
using UnityEngine;
using System.Collections;

public class PlayerDeckLoadOperation : IEnumerator
{
	public object Current
	{
		// Current is always null, so a yielding coroutine checks again on the next frame.
		get { return null; }
	}

	public bool MoveNext()
	{
		return !IsDone();
	}

	public void Reset()
	{
		
	}

	private EntityLoadOperation[] entityLoadOp;
	private PlayerDeck result;
	private bool isInitialized;

	private void initialize()
	{
		// The isInitialized flag ensures entities are added only once. GetResult called before
		// loading ends still runs this and adds whatever results exist.
		if (!this.isInitialized)
		{
			if (this.entityLoadOp != null)
			{
				for (int i = 0; i < this.entityLoadOp.Length; i++)
				{
					if (this.entityLoadOp[i] != null)
					{
						this.result.AddEntity(this.entityLoadOp[i].GetResult());
					}
				}
			}
			this.isInitialized = true;
		}
	}

	public PlayerDeckLoadOperation(PlayerDeck target, EntityLoadOperation[] entityLoadOps)
	{
		this.result = target;
		this.entityLoadOp = entityLoadOps;
	}

	public virtual PlayerDeck GetResult()
	{
		this.initialize();
		return this.result;
	}

	public virtual bool IsDone()
	{
		if (this.entityLoadOp != null)
		{
			for (int i = 0; i < this.entityLoadOp.Length; i++)
			{
				// Null slots, left for null characters, are skipped and count as done.
				if (this.entityLoadOp[i] != null && !this.entityLoadOp[i].IsDone())
				{
					return false;
				}
			}
		}

		this.initialize();
		return true;
	}
}
