// Stand-in for Unity's UnityEngine.StateMachineBehaviour and AnimatorStateInfo (Mecanim): the
// callbacks an Animator sends to the behaviours of its states, and the state data it passes.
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
        private int shortHash, fullHash;
        private float time, stateLength, stateSpeed;

        internal AnimatorStateInfo(AnimatorController.State state, float time, float speed)
        {
            shortHash = state.ShortHash;
            fullHash = state.FullHash;
            stateLength = state.Length;
            this.time = time;
            stateSpeed = speed;
        }

        public int shortNameHash { get { return shortHash; } }
        public int fullPathHash { get { return fullHash; } }
        public float length { get { return stateLength; } }
        public float speed { get { return stateSpeed; } }
        // Whole loops plus the fraction of the current one, as Unity reports it.
        public float normalizedTime { get { return stateLength > 0 ? time / stateLength : 1f; } }

        public bool IsName(string name)
        {
            int hash = Animator.StringToHash(name);
            return hash == shortHash || hash == fullHash;
        }
    }
}
