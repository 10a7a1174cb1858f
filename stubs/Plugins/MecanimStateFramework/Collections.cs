// Stand-in for the Unity Gems Mecanim-state framework (RadicalFramework collections, FloatDamping): written from the project's callers.
using System.Collections.Generic;

namespace RadicalFramework
{
    // a dictionary that creates the value of a key on first read
    public class Index<TK, TV> : Dictionary<TK, TV> where TV : class, new()
    {
        public new TV this[TK key]
        {
            get
            {
                TV value;
                if (!TryGetValue(key, out value))
                {
                    value = new TV();
                    base[key] = value;
                }
                return value;
            }
            set { base[key] = value; }
        }
    }

    // a dictionary that answers default(TV) for a missing key
    public class DefaultDictionary<TK, TV> : Dictionary<TK, TV>
    {
        public new TV this[TK key]
        {
            get
            {
                TV value;
                return TryGetValue(key, out value) ? value : default(TV);
            }
            set { base[key] = value; }
        }
    }

    // a float animator parameter driven towards value with a damping time
    public class FloatDamping
    {
        public float value;
        public float damping;
        public float deltaTime;

        public FloatDamping() { }
    }
}
