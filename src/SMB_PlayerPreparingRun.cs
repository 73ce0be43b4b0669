/*
 * Passes the enter and exit callbacks of an animator state to the delegates assigned here. These
 * are public fields, not events, so any assignment replaces the earlier handlers. A null delegate
 * is skipped.
 */
using UnityEngine;

public class SMB_PlayerPreparingRun : StateMachineBehaviour
{
    public StateEventHandler StateEnterCallback;
    public StateEventHandler StateExitCallback;

    public delegate void StateEventHandler(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex);

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (StateEnterCallback != null)
        {
            StateEnterCallback(animator, stateInfo, layerIndex);
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (StateExitCallback != null)
        {
            StateExitCallback(animator, stateInfo, layerIndex);
        }
    }
}
