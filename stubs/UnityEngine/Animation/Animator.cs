// Stand-in for Unity's UnityEngine.Animator (Mecanim): parameters, speed, Play, the state
// behaviours, and one step per frame that runs the controller's states and transitions and sends
// the behaviours' enter/update/exit callbacks. Clips are not animated; a state only has a length.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

    public class Animator : Behaviour
    {
        [SerializeField] private RuntimeAnimatorController controller;
        [SerializeField] private float animatorSpeed = 1f;
        public AnimatorUpdateMode updateMode;

        [NonSerialized] private AnimatorController bound;
        [NonSerialized] private Dictionary<AnimatorController.State, StateMachineBehaviour[]> behaviours;
        [NonSerialized] private Dictionary<int, float> parameters = new Dictionary<int, float>();
        [NonSerialized] private AnimatorController.State current, pending;
        [NonSerialized] private float time, pendingTime;

        public float speed { get { return animatorSpeed; } set { animatorSpeed = value; } }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return controller; }
            set { controller = value; Rebind(); }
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
        public void SetTrigger(int id) { parameters[id] = 1f; }
        public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
        public void ResetTrigger(int id) { parameters[id] = 0f; }
        public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
        public void SetBool(int id, bool value) { parameters[id] = value ? 1f : 0f; }
        public bool GetBool(string name) { return GetBool(StringToHash(name)); }
        public bool GetBool(int id) { return GetFloat(id) != 0f; }
        public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
        public void SetFloat(int id, float value) { parameters[id] = value; }
        public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
        public float GetFloat(int id) { float v; parameters.TryGetValue(id, out v); return v; }
        public void SetInteger(string name, int value) { SetFloat(StringToHash(name), value); }
        public void SetInteger(int id, int value) { SetFloat(id, value); }
        public int GetInteger(string name) { return (int)GetFloat(StringToHash(name)); }
        public int GetInteger(int id) { return (int)GetFloat(id); }

        // Takes effect at the next step, like Unity's; -Infinity starts the state from the beginning.
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Play(StringToHash(stateName), layer, normalizedTime);
        }

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (!Bind()) return;
            var state = bound.Find(stateNameHash);
            if (state == null)
            {
                Debug.LogWarning("Animator.GotoState: State could not be found");
                return;
            }
            pending = state;
            pendingTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime * state.Length;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return Bind() ? Info() : default(AnimatorStateInfo);
        }

        public T GetBehaviour<T>() where T : StateMachineBehaviour
        {
            if (!Bind()) return null;
            foreach (var list in behaviours.Values)
                foreach (var b in list)
                    if (b is T) return (T)b;
            return null;
        }

        // A new controller starts from its default state with cleared parameters.
        private void Rebind()
        {
            bound = null;
            current = pending = null;
            parameters.Clear();
        }

        // Clones the controller's behaviours for this animator the first time the controller is used.
        private bool Bind()
        {
            var c = controller;
            while (c is AnimatorOverrideController) c = ((AnimatorOverrideController)c).runtimeAnimatorController;
            var ac = c as AnimatorController;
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

        private AnimatorStateInfo Info()
        {
            return current == null ? new AnimatorStateInfo(bound.States[0], 0f, speed) : new AnimatorStateInfo(current, time, speed);
        }

        private void Enter(AnimatorController.State state, float startTime)
        {
            if (current != null)
            {
                var exitInfo = Info();
                foreach (var b in behaviours[current]) b.OnStateExit(this, exitInfo, 0);
            }
            current = state;
            time = startTime;
            var info = Info();
            foreach (var b in behaviours[current]) b.OnStateEnter(this, info, 0);
        }

        // Any-state transitions first, then the current state's, in the order they were added.
        private AnimatorController.State NextState()
        {
            float normalizedTime = Info().normalizedTime;
            for (int pass = 0; pass < 2; pass++)
            {
                foreach (var t in bound.Transitions)
                {
                    if (pass == 0 ? t.From != null : t.From != current.Name) continue;
                    if (t.Trigger == null && t.BoolName == null && t.ExitTime < 0) continue;
                    if (t.Trigger != null && !GetBool(t.Trigger)) continue;
                    if (t.BoolName != null && GetBool(t.BoolName) != t.BoolValue) continue;
                    if (t.ExitTime >= 0 && normalizedTime < t.ExitTime) continue;
                    if (t.Trigger != null) ResetTrigger(t.Trigger);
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
                    float startTime = pending != null ? pendingTime : 0f;
                    pending = null;
                    Enter(state, startTime);
                    return;
                }
                time += (updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) * speed;
                var next = NextState();
                if (next != null)
                {
                    Enter(next, 0f);
                    return;
                }
                var info = Info();
                foreach (var b in behaviours[current]) b.OnStateUpdate(this, info, 0);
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
