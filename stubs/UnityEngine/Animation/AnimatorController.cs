// Stand-in for Unity's RuntimeAnimatorController, AnimatorOverrideController and the editor's
// AnimatorController asset: a controller is plain data (states with their behaviours, and
// transitions on triggers, bools or exit time) that the host builds in code.
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
    }

    // Only named as a field type; the project makes none.
    public class AnimatorOverrideController : RuntimeAnimatorController
    {
    }

    public class AnimatorController : RuntimeAnimatorController
    {
        internal class State
        {
            public string Name;
            public float Length;
            public StateMachineBehaviour[] Behaviours;
        }

        internal class Transition
        {
            public string From, To, Trigger, BoolName;
            public bool BoolValue;
            public float ExitTime;
        }

        internal readonly List<State> States = new List<State>();
        internal readonly List<Transition> Transitions = new List<Transition>();

        public AnimatorController(string name) { this.name = name; }

        // The first state added is the default state.
        public void AddState(string name, float length, params StateMachineBehaviour[] behaviours)
        {
            States.Add(new State { Name = name, Length = length, Behaviours = behaviours });
        }

        // from null = any state; exitTime >= 0 waits until the state's normalized time reaches it.
        public void AddTransition(string from, string to, string trigger = null, string boolName = null, bool boolValue = true, float exitTime = -1)
        {
            Transitions.Add(new Transition { From = from, To = to, Trigger = trigger, BoolName = boolName, BoolValue = boolValue, ExitTime = exitTime });
        }
    }
}
