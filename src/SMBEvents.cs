/*
 * An animator state behaviour that re-raises Unity's enter, update and exit state callbacks as C#
 * events. Each event passes the animator, the state info and the layer index to its subscribers.
 * With no subscribers, each callback does nothing.
 */
using UnityEngine;

public class SMBEvents : StateMachineBehaviour
{
    public delegate void StateEventHandler(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex);

    public event StateEventHandler StateEnterCallback;
    public event StateEventHandler StateUpdateCallback;
    public event StateEventHandler StateExitCallback;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (StateEnterCallback != null)
        {
            StateEnterCallback(animator, stateInfo, layerIndex);
        }
    }

    /// <summary>
    /// Unity calls this on each frame while the state is active, so update subscribers run once per
    /// frame.
    /// </summary>
    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (StateUpdateCallback != null)
        {
            StateUpdateCallback(animator, stateInfo, layerIndex);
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
