// Stand-in for Unity's UnityEngine.AnimationCurve and Keyframe: keys with in/out tangents,
// evaluated by cubic Hermite interpolation and clamped outside the first and last key.
using System;

namespace UnityEngine
{
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
        public Keyframe(float time, float value, float inTangent, float outTangent)
        { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }

    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] Keyframe[] k;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
        public Keyframe[] keys { get => (Keyframe[])k.Clone(); set { k = (Keyframe[])value.Clone(); Array.Sort(k, (p, q) => p.time.CompareTo(q.time)); } }
        public int length => k.Length;
        public Keyframe this[int i] => k[i];

        public static AnimationCurve Linear(float t0, float v0, float t1, float v1)
        {
            float s = (v1 - v0) / (t1 - t0);
            return new AnimationCurve(new Keyframe(t0, v0, 0f, s), new Keyframe(t1, v1, s, 0f));
        }

        public float Evaluate(float t)
        {
            // Outside the first and last key the value always clamps here. Unity clamps only under
            // its default wrap modes, which its callers can change to loop or ping-pong, and this
            // stub has no wrap modes.
            if (k.Length == 0) return 0f;
            if (t <= k[0].time) return k[0].value;
            int i = 1;
            while (i < k.Length && k[i].time < t) i++;
            if (i == k.Length) return k[i - 1].value;
            Keyframe a = k[i - 1], b = k[i];
            float dt = b.time - a.time;
            // An infinite tangent makes a stepped curve that holds the left key's value.
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
            float s = (t - a.time) / dt, s2 = s * s, s3 = s2 * s;
            return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * a.outTangent * dt + (-2 * s3 + 3 * s2) * b.value + (s3 - s2) * b.inTangent * dt;
        }
    }
}
