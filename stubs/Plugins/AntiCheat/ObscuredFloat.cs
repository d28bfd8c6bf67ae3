// Stand-in for the anti-cheat library's CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat: a float whose bits are kept in
// memory XOR-ed with a key of its own, converting to and from float wherever a float is expected.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    public struct ObscuredFloat : IEquatable<ObscuredFloat>, IComparable<ObscuredFloat>, IComparable<float>, IComparable, IFormattable
    {
        static int lastKey = Environment.TickCount ^ 0x5bd1e995;

        int key;
        int hidden;

        ObscuredFloat(float value)
        {
            key = ObscuredKeys.Next(ref lastKey);
            hidden = BitConverter.SingleToInt32Bits(value) ^ key;
        }

        float Plain { get { return BitConverter.Int32BitsToSingle(hidden ^ key); } }

        public static implicit operator ObscuredFloat(float value) { return new ObscuredFloat(value); }

        public static implicit operator float(ObscuredFloat value) { return value.Plain; }

        /// <summary>An obscured int read as a float (callers copy int counters into float timers).</summary>
        public static implicit operator ObscuredFloat(ObscuredInt value) { return new ObscuredFloat((int)value); }

        public static ObscuredFloat operator ++(ObscuredFloat value) { return new ObscuredFloat(value.Plain + 1f); }

        public static ObscuredFloat operator --(ObscuredFloat value) { return new ObscuredFloat(value.Plain - 1f); }

        public bool Equals(ObscuredFloat other) { return Plain.Equals(other.Plain); }

        public override bool Equals(object obj)
        {
            if (obj is ObscuredFloat) return Equals((ObscuredFloat)obj);
            if (obj is float) return Plain.Equals((float)obj);
            return false;
        }

        public override int GetHashCode() { return Plain.GetHashCode(); }

        public int CompareTo(ObscuredFloat other) { return Plain.CompareTo(other.Plain); }

        public int CompareTo(float other) { return Plain.CompareTo(other); }

        public int CompareTo(object obj)
        {
            if (obj == null) return 1;
            if (obj is ObscuredFloat) return CompareTo((ObscuredFloat)obj);
            return Plain.CompareTo(obj);
        }

        public override string ToString() { return Plain.ToString(); }

        public string ToString(string format) { return Plain.ToString(format); }

        public string ToString(IFormatProvider provider) { return Plain.ToString(provider); }

        public string ToString(string format, IFormatProvider provider) { return Plain.ToString(format, provider); }
    }
}
