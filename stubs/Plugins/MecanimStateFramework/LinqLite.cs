// Stand-in for the Unity Gems Mecanim-state framework (Ixion.LinqLite): written from the project's callers.
using System;
using System.Collections.Generic;

namespace Ixion.LinqLite
{
    public static class LinqLite
    {
        public static T FirstOrDefault<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            foreach (T item in source)
                if (predicate(item)) return item;
            return default(T);
        }

        public static bool All<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            foreach (T item in source)
                if (!predicate(item)) return false;
            return true;
        }
    }
}
