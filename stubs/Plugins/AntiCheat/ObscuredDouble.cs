// Stand-in for the anti-cheat library's CodeStage.AntiCheat.ObscuredTypes.ObscuredDouble: a double whose bits are kept
// in memory XOR-ed with a key of its own, converting to and from double wherever a double is expected.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    public struct ObscuredDouble : IEquatable<ObscuredDouble>, IComparable<ObscuredDouble>, IComparable<double>, IComparable, IFormattable
    {
        static int lastKey = Environment.TickCount ^ 0x27d4eb2d;

        long key;
        long hidden;

        ObscuredDouble(double value)
        {
            key = ObscuredKeys.NextLong(ref lastKey);
            hidden = BitConverter.DoubleToInt64Bits(value) ^ key;
        }

        double Plain { get { return BitConverter.Int64BitsToDouble(hidden ^ key); } }

        public static implicit operator ObscuredDouble(double value) { return new ObscuredDouble(value); }

        public static implicit operator double(ObscuredDouble value) { return value.Plain; }

        public static ObscuredDouble operator ++(ObscuredDouble value) { return new ObscuredDouble(value.Plain + 1.0); }

        public static ObscuredDouble operator --(ObscuredDouble value) { return new ObscuredDouble(value.Plain - 1.0); }

        public bool Equals(ObscuredDouble other) { return Plain.Equals(other.Plain); }

        public override bool Equals(object obj)
        {
            if (obj is ObscuredDouble) return Equals((ObscuredDouble)obj);
            if (obj is double) return Plain.Equals((double)obj);
            return false;
        }

        public override int GetHashCode() { return Plain.GetHashCode(); }

        public int CompareTo(ObscuredDouble other) { return Plain.CompareTo(other.Plain); }

        public int CompareTo(double other) { return Plain.CompareTo(other); }

        public int CompareTo(object obj)
        {
            if (obj == null) return 1;
            if (obj is ObscuredDouble) return CompareTo((ObscuredDouble)obj);
            return Plain.CompareTo(obj);
        }

        public override string ToString() { return Plain.ToString(); }

        public string ToString(string format) { return Plain.ToString(format); }

        public string ToString(IFormatProvider provider) { return Plain.ToString(provider); }

        public string ToString(string format, IFormatProvider provider) { return Plain.ToString(format, provider); }
    }
}
