// Stand-in for the engine's UnityEngine.AnimationCurve and Keyframe: keys with tangents, evaluated by cubic Hermite
// interpolation between neighbouring keys and held flat before the first and after the last key.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Unity's Keyframe also carries tangent weights and a weighted mode; here only plain Hermite
    /// tangents exist, so weighted keys can't be expressed.
    /// </summary>
    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    /// <summary>
    /// This stub has no preWrapMode or postWrapMode: it always holds the end values, as Unity's
    /// default does, and cannot loop or ping-pong.
    /// </summary>
    [Serializable]
    public class AnimationCurve
    {
        private readonly List<Keyframe> m_keys = new List<Keyframe>();

        public AnimationCurve() { }

        public AnimationCurve(params Keyframe[] keys)
        {
            if (keys != null) foreach (Keyframe k in keys) insertSorted(k);
        }

        public Keyframe[] keys
        {
            get => m_keys.ToArray();
            set
            {
                m_keys.Clear();
                if (value != null) foreach (Keyframe k in value) insertSorted(k);
            }
        }

        public int length => m_keys.Count;

        public Keyframe this[int index] => m_keys[index];

        public int AddKey(float time, float value) => AddKey(new Keyframe(time, value));

        /// <summary>Adds the key unless one already stands at that time; gives its index or -1.</summary>
        public int AddKey(Keyframe key)
        {
            for (int i = 0; i < m_keys.Count; i++) if (m_keys[i].time == key.time) return -1;
            return insertSorted(key);
        }

        private int insertSorted(Keyframe key)
        {
            int i = 0;
            while (i < m_keys.Count && m_keys[i].time < key.time) i++;
            m_keys.Insert(i, key);
            return i;
        }

        public float Evaluate(float time)
        {
            int n = m_keys.Count;
            if (n == 0) return 0f;
            if (n == 1 || time <= m_keys[0].time) return m_keys[0].value;
            if (time >= m_keys[n - 1].time) return m_keys[n - 1].value;

            int i = 1;
            while (m_keys[i].time < time) i++;
            Keyframe k0 = m_keys[i - 1];
            Keyframe k1 = m_keys[i];
            float dt = k1.time - k0.time;
            if (dt <= 0f) return k1.value;
            // An infinite tangent marks a step: the value holds until the next key.
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;

            float s = (time - k0.time) / dt;
            float s2 = s * s, s3 = s2 * s;
            float h00 = 2f * s3 - 3f * s2 + 1f;
            float h10 = s3 - 2f * s2 + s;
            float h01 = -2f * s3 + 3f * s2;
            float h11 = s3 - s2;
            return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float slope = timeEnd == timeStart ? 0f : (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
            new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
    }
}
