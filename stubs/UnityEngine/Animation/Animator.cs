// Stand-in for Unity's UnityEngine.Animator (Mecanim): trigger and bool parameters, speed, Play,
// the state behaviours, and one step per frame that runs the controller's states and transitions
// and sends the behaviours' enter/update/exit callbacks. Clips are not animated; a state only has
// a length.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Unity's value 1, the mode that steps animators with physics, has no member here, so this
    /// stub only steps per frame, on scaled or unscaled time.
    /// </summary>
    public enum AnimatorUpdateMode { Normal, UnscaledTime = 2 }

    public class Animator : Behaviour
    {
        [SerializeField] private RuntimeAnimatorController controller;
        [SerializeField] private float animatorSpeed = 1f;
        public AnimatorUpdateMode updateMode;

        [NonSerialized] private AnimatorController bound;
        [NonSerialized] private Dictionary<AnimatorController.State, StateMachineBehaviour[]> behaviours;
        [NonSerialized] private Dictionary<int, bool> parameters = new Dictionary<int, bool>();
        [NonSerialized] private AnimatorController.State current, pending;
        [NonSerialized] private float time;

        public float speed { get { return animatorSpeed; } set { animatorSpeed = value; } }

        // A new controller starts from its default state with cleared parameters.
        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return controller; }
            set
            {
                controller = value;
                bound = null;
                parameters.Clear();
            }
        }

        // Unity's hash is a CRC32 of the name.
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (char ch in name)
            {
                crc ^= (byte)ch;
                for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320u & (uint)-(int)(crc & 1));
            }
            return (int)~crc;
        }

        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
        public void SetTrigger(int id) { parameters[id] = true; }
        public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
        public void SetBool(int id, bool value) { parameters[id] = value; }

        private bool GetBool(string name)
        {
            bool value;
            parameters.TryGetValue(StringToHash(name), out value);
            return value;
        }

        // Takes effect at the next step, like Unity's; the state starts from its beginning.
        public void Play(string stateName)
        {
            if (!Bind()) return;
            pending = bound.States.Find(s => s.Name == stateName);
            if (pending == null) Debug.LogWarning("Animator.GotoState: State could not be found");
        }

        public T GetBehaviour<T>() where T : StateMachineBehaviour
        {
            if (!Bind()) return null;
            foreach (var list in behaviours.Values)
                foreach (var b in list)
                    if (b is T) return (T)b;
            return null;
        }

        // Clones the controller's behaviours for this animator the first time the controller is used.
        private bool Bind()
        {
            var ac = controller as AnimatorController;
            // Here a controller that is not an AnimatorController, such as an
            // AnimatorOverrideController, or one with no states, leaves the animator idle: it
            // never steps, plays or finds behaviours. Unity runs an override controller's base
            // controller.
            if (ac == null || ac.States.Count == 0) return false;
            if (!ReferenceEquals(ac, bound))
            {
                bound = ac;
                current = pending = null;
                behaviours = new Dictionary<AnimatorController.State, StateMachineBehaviour[]>();
                foreach (var s in ac.States)
                    behaviours[s] = Array.ConvertAll(s.Behaviours, b => (StateMachineBehaviour)Instantiate((Object)b));
            }
            return true;
        }

        private void Enter(AnimatorController.State state)
        {
            if (current != null)
            {
                // Behaviours get an empty AnimatorStateInfo and layer index 0 here, for exit,
                // enter and update alike, where Unity passes the state's actual info and layer.
                foreach (var b in behaviours[current]) b.OnStateExit(this, new AnimatorStateInfo(), 0);
            }
            current = state;
            time = 0f;
            foreach (var b in behaviours[current]) b.OnStateEnter(this, new AnimatorStateInfo(), 0);
        }

        // Any-state transitions first, then the current state's, in the order they were added.
        private AnimatorController.State NextState()
        {
            float normalizedTime = current.Length > 0 ? time / current.Length : 1f;
            for (int pass = 0; pass < 2; pass++)
            {
                foreach (var t in bound.Transitions)
                {
                    if (pass == 0 ? t.From != null : t.From != current.Name) continue;
                    if (t.Trigger == null && t.BoolName == null && t.ExitTime < 0) continue;
                    if (t.Trigger != null && !GetBool(t.Trigger)) continue;
                    if (t.BoolName != null && GetBool(t.BoolName) != t.BoolValue) continue;
                    if (t.ExitTime >= 0 && normalizedTime < t.ExitTime) continue;
                    if (t.Trigger != null) parameters[StringToHash(t.Trigger)] = false;
                    return bound.States.Find(s => s.Name == t.To);
                }
            }
            return null;
        }

        private void Step()
        {
            if (!Bind()) return;
            try
            {
                if (pending != null || current == null)
                {
                    var state = pending ?? bound.States[0];
                    pending = null;
                    Enter(state);
                    return;
                }
                time += (updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) * speed;
                var next = NextState();
                if (next != null)
                {
                    Enter(next);
                    return;
                }
                foreach (var b in behaviours[current]) b.OnStateUpdate(this, new AnimatorStateInfo(), 0);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        public static void StepAllInternal()
        {
            foreach (var animator in FindObjectsOfType<Animator>())
            {
                if (animator.isActiveAndEnabled) animator.Step();
            }
        }

        // Animators keep no static state; Engine.Reset destroys them with their objects.
        public static void ResetInternal()
        {
        }
    }
}
