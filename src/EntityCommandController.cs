/*
 * Buffers action requests as an ordered queue of pooled Command records and runs the front one
 * each frame. AddCommand looks up the AEntityCommand for an action in the input's EntityCommands
 * map, fills a Command and inserts it behind the last entry with an equal or lower action value or
 * a running entry. Update first ages and expires unstarted entries, then UpdateActions drives
 * Commands[0] through StartCommand, ExecuteCommand and EndCommand, dropping it when it finishes or
 * when the entry behind it overrides it. SetInput must be called before any command is added or
 * run, because both paths read currInput.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

public class EntityCommandController : MonoBehaviour
{
    /// <summary>
    /// Mutable queue entry taken from the pool. AddCommand reassigns every field, so nothing
    /// carries over from an earlier use. A CurrentResult of None means the entry has not started
    /// yet.
    /// </summary>
    public class Command
    {
        public int CommandID;
        public AEntityCommand EntityCommand;
        public AEntityCommand.CommandParameters ActionParameters;
        public PlayerActions playerAction;
        public float bufferTime;
        public AEntityCommand.ActionResult CurrentResult = AEntityCommand.ActionResult.None;
    }

    /// <summary>
    /// The values are both the keys into each input's EntityCommands map and the queue order: a
    /// lower value is placed nearer the front.
    /// </summary>
    public enum PlayerActions
    {
        None = 0,
        Skill = 1,
        Dodge = 2,
        Guard = 3,
        Move = 4,
        Attack = 5,
        Charge = 6,
        ReleaseCharge = 7,
    }

    /// <summary>
    /// Index 0 is the entry that is executed. Later entries wait behind it.
    /// </summary>
    public List<Command> Commands = new List<Command>();
    /// <summary>
    /// Entries removed from Commands are parked here and handed out again by GetNewCommand.
    /// </summary>
    private List<Command> PoolCommands = new List<Command>();
    private int _currCommandID = 0;
    /// <summary>
    /// Each read advances the counter, so ids run 1, 2, … 10000 and then wrap back to 1. Reading it
    /// twice consumes two ids, and 0 is never returned.
    /// </summary>
    private int NextCommandID
    {
        get
        {
            _currCommandID++;
            if (_currCommandID > 10000)
            {
                _currCommandID = 1;
            }
            return _currCommandID;
        }
    }

    private AEntityInput currInput;//For use as a reference.

    #region getters / setters

    /// <summary>
    /// Returns the front entry only after it has started and before it finishes. An unstarted front
    /// entry gives null, so override checks ignore it.
    /// </summary>
    public Command CurrentCommand
    {
        get
        {
            if (Commands.Count > 0
                && Commands[0].CurrentResult == AEntityCommand.ActionResult.InProgress)
            {
                return Commands[0];
            }
            else
            {
                return null;
            }
        }
    }

    public bool HasCommand
    {
        get
        {
            return Commands.Count > 0;
        }
    }

    #endregion

    public void SetInput(AEntityInput input)
    {
        currInput = input;
    }

    /// <summary>
    /// Goes through removeCommandAtIndex so that started entries get OnRemoveCommand and every
    /// entry returns to the pool.
    /// </summary>
    public void ClearCommands()
    {
        // Start from beginning, remove all commands
        while (Commands.Count > 0)
        {
            removeCommandAtIndex(0);
        }
    }

    /// <summary>
    /// A pooled entry still holds its old values until the caller overwrites them.
    /// </summary>
    private Command GetNewCommand()
    {
        Command newCommand = null;

        // Get Command from pool if any, else create a new one.
        if (PoolCommands.Count > 0)
        {
            newCommand = PoolCommands[0];
            PoolCommands.RemoveAt(0);
        }
        else
        {
            newCommand = new Command();
        }

        return newCommand;
    }

    /// <summary>
    /// One shared instance is used for every parameterless add, so all such Commands reference the
    /// same object.
    /// </summary>
    private AEntityCommand.CommandParameters dummyParam = new AEntityCommand.CommandParameters();
    public void AddCommand(PlayerActions newAction)
    {
        AddCommand(newAction, dummyParam);
    }

    public void AddCommand(PlayerActions newAction, AEntityCommand.CommandParameters ActionParameters)
    {
        AddCommand(newAction, ActionParameters, NextCommandID);
	}

    public void AddCommand(PlayerActions newAction, AEntityCommand.CommandParameters ActionParameters, int commandID)
    {
        // Requests are dropped silently outside battle or while the entity cannot act. currInput
        // and its TargetEntity must already be set.
        if (!SimpleSingleton<BattlePhaseManager>.GetInstance.IsInBattle
            || !currInput.TargetEntity.CanExecuteAction())
        {
            return;
        }

        AEntityCommand entCommand = null;
        // Actions without a mapping on this input are ignored. For example, the AI input maps only
        // Attack, so a Dodge added there never queues.
        bool success = currInput.EntityCommands.TryGetValue((int)newAction, out entCommand);
        if (!success || entCommand == null)
        {
            return;
        }

        if (success && entCommand != null)
        {
            Command newCommand = GetNewCommand();
            newCommand.CommandID = commandID;
            newCommand.EntityCommand = entCommand;
            newCommand.ActionParameters = ActionParameters;
            newCommand.playerAction = newAction;
            // The buffer time comes from the command type: 0.2 s for charge release and 0 for
            // move.
            newCommand.bufferTime = entCommand.BufferTime;
            newCommand.CurrentResult = AEntityCommand.ActionResult.None;

            // The check runs before insertion, so a running command that yields to the newcomer is
            // removed first. The newcomer is not yet in the list at that point.
            if (CurrentCommand != null && CurrentCommand.EntityCommand.IsOverridenByCommand(currInput.TargetEntity, newCommand))
            {
                removeCurrentCommand();
            }

            //Find insert position
            int startIndex = -1;
            if (Commands.Count > 0)
            {
                // The scan starts at the back and stops at the first entry with an equal or lower
                // action value, or at a running entry. For example, with [Move(4), Attack(5)]
                // queued and nothing running, adding Dodge(2) matches nothing, so it goes to the
                // front: [Dodge, Move, Attack]. If Move were running, Dodge would land after it
                // instead.
                for (int i = Commands.Count - 1; i >= 0; i--)
                {
                    if (Commands[i].playerAction <= newAction || Commands[i].CurrentResult == AEntityCommand.ActionResult.InProgress)
                    {
                        startIndex = i;
                        break;
                    }
                }
            }

            // A startIndex of -1 (empty list or no match) inserts at index 0.
            Commands.Insert(startIndex + 1, newCommand);
        }
    }

    /// <summary>
    /// None and InProgress both count as unfinished.
    /// </summary>
    private bool IsActionResultFinished(AEntityCommand.ActionResult actionResult)
    {
        if (actionResult == AEntityCommand.ActionResult.Failure
            || actionResult == AEntityCommand.ActionResult.Success)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// StartCommand is called only on the first run (result None). If it refuses, the entry fails
    /// without ExecuteCommand or EndCommand. EndCommand fires once, on the frame the result becomes
    /// Success or Failure. A null action gives Failure.
    /// </summary>
    private AEntityCommand.ActionResult TryExecuteAction(AEntityCommand action, AEntityCommand.CommandParameters parameters, AEntityCommand.ActionResult currentResult)
    {
        if (action != null)
        {
            AEntityCommand.ActionResult newResult = AEntityCommand.ActionResult.Failure;

            if (currentResult == AEntityCommand.ActionResult.None)
            {
                if (!action.StartCommand(currInput.TargetEntity))
                    return AEntityCommand.ActionResult.Failure;
            }

            newResult = action.ExecuteCommand(currInput.TargetEntity, parameters);

            if (IsActionResultFinished(newResult))
            {
                action.EndCommand(currInput.TargetEntity, parameters);
            }

            return newResult;
        }

        return AEntityCommand.ActionResult.Failure;
    }

    /// <summary>
    /// Out-of-range indices are ignored. OnRemoveCommand is sent only to entries that have started,
    /// so a buffered entry that expires unrun gets no callback.
    /// </summary>
    private void removeCommandAtIndex(int commandIndex)
    {
        if (commandIndex >= 0 && commandIndex < Commands.Count)
        {
            if (Commands[commandIndex].CurrentResult != AEntityCommand.ActionResult.None)
            {
                Commands[commandIndex].EntityCommand.OnRemoveCommand(currInput.TargetEntity);
            }
            PoolCommands.Add(Commands[commandIndex]);
            Commands.RemoveAt(commandIndex);
        }
    }

    private void removeCurrentCommand()
    {
        removeCommandAtIndex(0);
    }

    //Call this once per frame to update the buffer time of all the inputted commands
    private void UpdateInputActionBuffer()
    {
        //Reduce buffer time of all Commands 
        for (int i = 0; i < Commands.Count; i++)
        {
            // Only unstarted entries expire; a running entry stays however negative its buffer
            // gets. The i-- re-checks the slot that the next entry shifted into after RemoveAt.
            if (Commands[i].bufferTime < 0
                && Commands[i].CurrentResult == AEntityCommand.ActionResult.None)
            {
                removeCommandAtIndex(i);
                i--;
            }
        }
        // The decrement comes after the expiry check. So an entry with BufferTime 0 survives its
        // first pass and expires on the next frame if still unstarted. At 60 fps, 0.2 s lasts
        // roughly a dozen frames.
        Commands.ForEach(x => x.bufferTime -= Time.deltaTime);
    }

    //Call this once per frame to find out how to react towards the InputActions that may or may not be present this frame
    private void UpdateActions()
    {
        // Outside battle the queue is emptied, so the block below finds nothing to run.
        if (!SimpleSingleton<BattlePhaseManager>.GetInstance.IsInBattle)
        {
            ClearCommands();
        }

        //execute Command if any
        if (Commands.Count > 0)
        {
            AEntityCommand action = Commands[0].EntityCommand;
            AEntityCommand.ActionResult newResult = TryExecuteAction(action, Commands[0].ActionParameters, Commands[0].CurrentResult);

            Commands[0].CurrentResult = newResult;

            if (IsActionResultFinished(newResult))
            {
                removeCommandAtIndex(0);
                // The recursion lets the next entry start in the same frame. Commands that finish
                // at once, such as Move returning Success, can drain several entries in one frame,
                // one call level per entry.
                UpdateActions();
            }
            else if (Commands.Count >= 2 && Commands[0].EntityCommand.IsOverridenByCommand(currInput.TargetEntity, Commands[1]))
            {
                removeCommandAtIndex(0);
                UpdateActions();
            }
        }
    }

    /// <summary>
    /// Buffers age even while the entity is not valid, but commands run only while it is. The debug
    /// display updates every frame regardless.
    /// </summary>
    void Update()
    {
        if (currInput != null && currInput.TargetEntity != null)
        {
            UpdateInputActionBuffer();

            if (currInput.TargetEntity.IsValid())
            {
                UpdateActions();
            }
        }
        UpdateDebugLog();
    }

    private void UpdateDebugLog()
    {


        // Only the player's controller writes to the debug panel. Each line holds the index,
        // action, result and remaining buffer time.
        if (Debug.isDebugBuild
            && ASingleton<BattleDebugUIController>.HasInstance()
            && currInput is EntityInput_Player
            && SimpleSingleton<BattleDebugUIController>.GetInstance.IsCommandDisplayActive)
        {
            string cmdStr = string.Empty;

            for (int i = 0; i < Commands.Count; i++)
            {
                cmdStr += string.Format("{3}\t{0}\t\t{1}\t\t{2}\n",
                Commands[i].playerAction.ToString(),
                    Commands[i].CurrentResult.ToString(),
                    Commands[i].bufferTime,
                    i);
            }

            SimpleSingleton<BattleDebugUIController>.GetInstance.SetCommandString(cmdStr);
        }
    }
}
