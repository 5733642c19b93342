/*
 * Ties a NodeCanvas FSMOwner to the battle phase. Awake makes the owner do nothing on its own when
 * enabled. Each OnEnable waits frame by frame for the BattlePhaseManager singleton, subscribes to
 * its phase changes and applies the current phase at once. In the Battle phase a stopped graph is
 * started; in any other phase a running, unpaused graph is paused.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NodeCanvas.StateMachines;

public class FSMOwnerHelper : MonoBehaviour
{
    public FSMOwner Target;
    private void Awake()
    {
        if (Target != null)
        {
            Target.enableAction = NodeCanvas.Framework.GraphOwner.EnableAction.DoNothing;
        }
    }
    private void OnEnable()
    {
        StartCoroutine(WaitLoading_IE());

    }

    private IEnumerator WaitLoading_IE()
    {
        while(!ASingleton<BattlePhaseManager>.HasInstance())
        {
            yield return null;
        }
        SimpleSingleton<BattlePhaseManager>.GetInstance.OnChangePhase += GetInstance_OnChangePhase;
        GetInstance_OnChangePhase(SimpleSingleton<BattlePhaseManager>.GetInstance.CurrentState);
    }

    private void GetInstance_OnChangePhase(BattlePhaseManager.States state)
    {
        if (Target != null)
        {
            if (state == BattlePhaseManager.States.Battle)
            {
                if (!Target.isRunning)
                {
                    Target.StartBehaviour();
                }
            }
            else
            {
                if (Target.isRunning == true && Target.isPaused == false)
                {
                    Target.PauseBehaviour();
                }
            }
        }
    }
}
