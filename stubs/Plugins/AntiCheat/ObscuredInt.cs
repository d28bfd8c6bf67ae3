// Stand-in for the anti-cheat library's CodeStage.AntiCheat.ObscuredTypes.ObscuredInt: an int kept in memory XOR-ed
// with a key of its own, converting to and from int wherever an int is expected.
using System;
using System.Globalization;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    public struct ObscuredInt : IEquatable<ObscuredInt>, IComparable<ObscuredInt>, IComparable<int>, IComparable, IFormattable
    {
        static int lastKey = Environment.TickCount;

        int key;
        int hidden;

        ObscuredInt(int value)
        {
            key = ObscuredKeys.Next(ref lastKey);
            hidden = value ^ key;
        }

        int Plain { get { return hidden ^ key; } }

        public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }

        public static implicit operator int(ObscuredInt value) { return value.Plain; }

        public static ObscuredInt operator ++(ObscuredInt value) { return new ObscuredInt(value.Plain + 1); }

        public static ObscuredInt operator --(ObscuredInt value) { return new ObscuredInt(value.Plain - 1); }

        public bool Equals(ObscuredInt other) { return Plain == other.Plain; }

        public override bool Equals(object obj)
        {
            if (obj is ObscuredInt) return Equals((ObscuredInt)obj);
            if (obj is int) return Plain == (int)obj;
            return false;
        }

        public override int GetHashCode() { return Plain.GetHashCode(); }

        public int CompareTo(ObscuredInt other) { return Plain.CompareTo(other.Plain); }

        public int CompareTo(int other) { return Plain.CompareTo(other); }

        public int CompareTo(object obj)
        {
            if (obj == null) return 1;
            if (obj is ObscuredInt) return CompareTo((ObscuredInt)obj);
            return Plain.CompareTo(obj);
        }

        public override string ToString() { return Plain.ToString(); }

        public string ToString(string format) { return Plain.ToString(format); }

        public string ToString(IFormatProvider provider) { return Plain.ToString(provider); }

        public string ToString(string format, IFormatProvider provider) { return Plain.ToString(format, provider); }
    }

    /// <summary>Keys for the obscured values: a different one for each value written.</summary>
    internal static class ObscuredKeys
    {
        internal static int Next(ref int state)
        {
            // xorshift step; never 0 so that the stored value always differs from the plain one
            int x = state;
            x ^= x << 13;
            x ^= (int)((uint)x >> 17);
            x ^= x << 5;
            if (x == 0)
                x = 0x2545F491;
            state = x;
            return x;
        }

        internal static long NextLong(ref int state)
        {
            long hi = Next(ref state);
            long lo = (uint)Next(ref state);
            return (hi << 32) | lo;
        }
    }
}
