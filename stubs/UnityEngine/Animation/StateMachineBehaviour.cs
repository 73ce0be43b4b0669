// Stand-in for Unity's UnityEngine.StateMachineBehaviour and AnimatorStateInfo (Mecanim): the
// callbacks an Animator sends to the behaviours of its states, and the state data it passes
// (nothing in the project reads it, so it holds none).
namespace UnityEngine
{
    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        // Sent on entering/leaving a sub-state machine; the stand-in's controllers are flat, so never.
        public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) { }
        public virtual void OnStateMachineExit(Animator animator, int stateMachinePathHash) { }
    }

    public struct AnimatorStateInfo
    {
    }
}
