// Stand-in for CodeStage Anti-Cheat Toolkit (ObscuredInt, ObscuredFloat): written from the project's callers.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    static class ObscuredKey
    {
        static readonly Random rnd = new Random();
        internal static int Next() { lock (rnd) return rnd.Next(1, int.MaxValue); }
    }

    [Serializable]
    public struct ObscuredInt : IEquatable<ObscuredInt>
    {
        int key, hidden, fake;

        public ObscuredInt(int value)
        {
            key = ObscuredKey.Next();
            hidden = value ^ key;
            fake = value;
        }

        int Value
        {
            get
            {
                int v = hidden ^ key;
                if (v != fake) Detectors.ObscuredCheatingDetector.Detected();
                return v;
            }
        }

        public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
        public static implicit operator int(ObscuredInt value) { return value.Value; }
        public static ObscuredInt operator ++(ObscuredInt a) { return new ObscuredInt(a.Value + 1); }
        public static ObscuredInt operator --(ObscuredInt a) { return new ObscuredInt(a.Value - 1); }

        public override string ToString() { return Value.ToString(); }
        public bool Equals(ObscuredInt other) { return Value == other.Value; }
        public override bool Equals(object obj) { return obj is ObscuredInt && Equals((ObscuredInt)obj); }
        public override int GetHashCode() { return Value.GetHashCode(); }
    }

    [Serializable]
    public struct ObscuredFloat : IEquatable<ObscuredFloat>
    {
        int key, hidden;
        float fake;

        public ObscuredFloat(float value)
        {
            key = ObscuredKey.Next();
            hidden = BitConverter.SingleToInt32Bits(value) ^ key;
            fake = value;
        }

        float Value
        {
            get
            {
                float v = BitConverter.Int32BitsToSingle(hidden ^ key);
                if (BitConverter.SingleToInt32Bits(v) != BitConverter.SingleToInt32Bits(fake)) Detectors.ObscuredCheatingDetector.Detected();
                return v;
            }
        }

        public static implicit operator ObscuredFloat(float value) { return new ObscuredFloat(value); }
        public static implicit operator float(ObscuredFloat value) { return value.Value; }
        public static ObscuredFloat operator ++(ObscuredFloat a) { return new ObscuredFloat(a.Value + 1f); }
        public static ObscuredFloat operator --(ObscuredFloat a) { return new ObscuredFloat(a.Value - 1f); }

        public override string ToString() { return Value.ToString(); }
        public bool Equals(ObscuredFloat other) { return Value.Equals(other.Value); }
        public override bool Equals(object obj) { return obj is ObscuredFloat && Equals((ObscuredFloat)obj); }
        public override int GetHashCode() { return Value.GetHashCode(); }
    }
}
