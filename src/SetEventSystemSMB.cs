/*
 * Animator behaviour that turns UI navigation events on or off as a state, or a sub-state machine,
 * is entered and left. Each switch writes the same value to the current EventSystem and to
 * UICursor.SendNavigationEvents so that the two agree. With the default settings, entering
 * disables navigation and leaving enables it again.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SetEventSystemSMB : StateMachineBehaviour
{
    /// <summary>
    /// ExecuteOnState reacts to this state's enter and exit, and ExecuteOnStateMachine reacts to
    /// the sub-state machine's. Both flags may be set at once.
    /// </summary>
    public bool ExecuteOnState = true;
    public bool ExecuteOnStateMachine;

    public bool ChangeSendNavigationEventsOnEnter = true;
    public bool SendNavigationEventsOnEnter;

    public bool ChangeSendNavigationEventsOnExit = true;
    public bool SendNavigationEventsOnExit = true;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (this.ExecuteOnState) this.OnEnter();
    }

    public override void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
    {
        if (this.ExecuteOnStateMachine) this.OnEnter();
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (this.ExecuteOnState) this.OnExit();
    }

    public override void OnStateMachineExit(Animator animator, int stateMachinePathHash)
    {
        if (this.ExecuteOnStateMachine) this.OnExit();
    }

    private void OnEnter()
    {
        if (this.ChangeSendNavigationEventsOnEnter)
        {
            // An active EventSystem must exist in the scene.
            EventSystem.current.sendNavigationEvents = this.SendNavigationEventsOnEnter;
            UICursor.SendNavigationEvents = this.SendNavigationEventsOnEnter;
        }
    }

    private void OnExit()
    {
        if (this.ChangeSendNavigationEventsOnExit)
        {
            EventSystem.current.sendNavigationEvents = this.SendNavigationEventsOnExit;
            UICursor.SendNavigationEvents = this.SendNavigationEventsOnExit;
        }
    }

}
