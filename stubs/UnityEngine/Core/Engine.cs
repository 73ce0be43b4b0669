// Stand-in for Unity's player loop (no Unity type of this name): the host runs frames of exactly
// 1/60 s; lifecycle messages are found by name through reflection at any access level, inherited
// ones too. Frame order: input, pending scene load, due fixed steps (FixedUpdate, MEC, DOTween,
// physics), Start, Update, coroutines, MEC, DOTween, animators, audio, UNet, LateUpdate, then the
// objects destroyed this frame.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        public const int FrameRate = 60;
        public static bool QuitRequested;

        internal static readonly List<Component> live = new List<Component>();
        internal static readonly List<Transform> roots = new List<Transform>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        private static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        private static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        internal static int hold; // while above 0 (cloning, building a scene) no message is sent
        private static bool quitSent;

        public static void RunSeconds(float seconds)
        {
            for (int i = Mathf.RoundToInt(seconds * FrameRate); i > 0 && !QuitRequested; i--) RunFrame();
        }

        public static void RunFrame()
        {
            Time.Advance();
            Guard(Rewired.ReInput.BeginFrameInternal);
            SceneManager.LoadPending();
            while (Time.timeScale > 0 && Time.fixedNow + Time.fixedDeltaTime <= Time.now + 1e-6)
            {
                Time.fixedNow += Time.fixedDeltaTime;
                Time.inFixedStep = true;
                Guard(Rewired.ReInput.BeginFixedStepInternal);
                Broadcast("FixedUpdate");
                Guard(() => MovementEffects.Timing.RunSegmentInternal(MovementEffects.Segment.FixedUpdate));
                Guard(() => DG.Tweening.DOTween.StepInternal(true));
                Guard(Physics2D.StepInternal);
                Time.inFixedStep = false;
            }
            while (pendingStart.Count > 0)
            {
                MonoBehaviour[] starting = pendingStart.ToArray();
                pendingStart.Clear();
                foreach (MonoBehaviour b in starting)
                {
                    if (b.started || !b.onEnabled || b.destroyed) continue;
                    b.started = true;
                    Send(b, "Start");
                }
            }
            Broadcast("Update");
            Coroutines.Step();
            Guard(() => MovementEffects.Timing.RunSegmentInternal(MovementEffects.Segment.Update));
            Guard(() => DG.Tweening.DOTween.StepInternal(false));
            Guard(Animator.StepAllInternal);
            Guard(AudioSource.StepAllInternal);
            Guard(Networking.NetworkServer.StepInternal);
            Broadcast("LateUpdate");
            while (destroyQueue.Count > 0)
            {
                Object[] dying = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (Object o in dying) DestroyNow(o);
            }
            if (QuitRequested && !quitSent)
            {
                quitSent = true;
                foreach (Component c in live.ToArray())
                {
                    if (c is MonoBehaviour b && !b.destroyed && b.gameObject.activeInHierarchy && b.gameObject.Home.loaded) Send(b, "OnApplicationQuit");
                }
                PlayerPrefs.Save();
            }
            live.RemoveAll(c => c.destroyed);
            Time.frameCount++;
        }

        public static void Reset()
        {
            foreach (Transform root in roots.ToArray()) DestroyNow(root.gameObject);
            live.Clear();
            roots.Clear();
            destroyQueue.Clear();
            pendingStart.Clear();
            Coroutines.all.Clear();
            hold = 0;
            QuitRequested = quitSent = false;
            Time.Reset();
            SceneManager.Reset();
            Resources.Reset();
            PlayerPrefs.Reset();
            Input.mousePosition = Vector3.zero;
            Random.Reset();
            LayerMask.Reset();
            Rewired.ReInput.ResetInternal();
            MovementEffects.Timing.ResetInternal();
            DG.Tweening.DOTween.ResetInternal();
            Physics2D.ResetInternal();
            Animator.ResetInternal();
            AudioSource.ResetInternal();
            Networking.NetworkServer.ResetInternal();
            EventSystems.EventSystem.ResetInternal();
        }

        private static void Guard(Action step)
        {
            try { step(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        private static void Broadcast(string message)
        {
            foreach (Component c in live.ToArray())
            {
                if (c is MonoBehaviour b && b.started && b.onEnabled && !b.destroyed) Send(b, message);
            }
        }

        internal static Component Attach(GameObject go, Component c)
        {
            c.go = go;
            go.components.Add(c);
            live.Add(c);
            return c;
        }

        // Brings the messages of a hierarchy in line with its activation: Awake on first activation,
        // OnEnable/OnDisable as it becomes active and enabled or stops being so.
        internal static void Refresh(GameObject go)
        {
            if (hold > 0 || go.destroyed) return;
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour b) Sync(b);
                else if (c is ParticleSystem p) p.SetActiveInternal(go.activeInHierarchy && go.Home.loaded);
            }
            foreach (Transform child in go.transform.children.ToArray()) Refresh(child.gameObject);
        }

        internal static void Sync(MonoBehaviour b)
        {
            if (hold > 0 || b.destroyed) return;
            if (!b.awoken && Active(b))
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            bool active = Active(b);
            if (active && b.enabled && !b.onEnabled && b.awoken && !b.destroyed)
            {
                b.onEnabled = true;
                if (!b.started) pendingStart.Add(b);
                Send(b, "OnEnable");
            }
            else if (b.onEnabled && !(active && b.enabled))
            {
                b.onEnabled = false;
                Send(b, "OnDisable");
            }
            if (!active) Coroutines.Stop(b, null);
        }

        private static bool Active(MonoBehaviour b) { return b.gameObject.activeInHierarchy && b.gameObject.Home.loaded; }

        internal static void Send(MonoBehaviour target, string message, object value = null)
        {
            Type type = target.GetType();
            string key = type.FullName + "." + message + (value != null ? "/1" : "");
            if (!methods.TryGetValue(key, out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                    if (value != null) method = t.GetMethod(message, flags, null, new[] { value.GetType() }, null);
                    method = method ?? t.GetMethod(message, flags, null, Type.EmptyTypes, null);
                }
                methods[key] = method;
            }
            if (method == null) return;
            try
            {
                // The value Invoke returns is dropped, so a message declared as IEnumerator, such
                // as a coroutine Start, runs none of its body here, whereas Unity starts such a
                // Start as a coroutine.
                method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Length == 0 ? null : new[] { value }, null);
            }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal static void DestroyNow(Object o)
        {
            if ((object)o == null || o.destroyed || o.dying) return;
            o.dying = true;
            if (o is GameObject go)
            {
                Transform[] tree = go.GetComponentsInChildren<Transform>(true);
                foreach (Transform t in tree) foreach (Component c in t.gameObject.components.ToArray()) Disable(c);
                foreach (Transform t in tree)
                {
                    foreach (Component c in t.gameObject.components.ToArray()) if (c is MonoBehaviour b && b.awoken) Send(b, "OnDestroy");
                }
                go.transform.Attach(null);
                roots.Remove(go.transform);
                foreach (Transform t in tree)
                {
                    t.gameObject.destroyed = true;
                    foreach (Component c in t.gameObject.components) Kill(c);
                }
            }
            else if (o is Component c)
            {
                Disable(c);
                if (c is MonoBehaviour b && b.awoken) Send(b, "OnDestroy");
                c.go.components.Remove(c);
                Kill(c);
            }
            o.destroyed = true;
        }

        private static void Disable(Component c)
        {
            if (!(c is MonoBehaviour b) || !b.onEnabled) return;
            b.onEnabled = false;
            Send(b, "OnDisable");
        }

        private static void Kill(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour b) Coroutines.Stop(b, null);
        }
    }
}
