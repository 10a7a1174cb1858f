// Stand-in for the studio's helper library (GlobalParser and extension methods): written from the project's callers.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class GlobalParser
{
    public static T Parse<T>(object value, T defaultValue)
    {
        try
        {
            return (T)Convert.ChangeType(value, typeof(T));
        }
        catch (Exception)
        {
            return defaultValue;
        }
    }

    public static List<V> ToList<K, V>(Dictionary<K, V> dict)
    {
        return new List<V>(dict.Values);
    }
}

public static class GlobalExtensions
{
    public static T Parse<T>(this object value)
    {
        return GlobalParser.Parse<T>(value, default(T));
    }

    public static List<T> ToDynList<T>(this T[] array)
    {
        return new List<T>(array);
    }

    public static Transform FindRecursively(this Transform parent, string name)
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);
            if (child.name == name)
                return child;
            child = child.FindRecursively(name);
            if (child != null)
                return child;
        }
        return null;
    }

    public static string Serialize(this object obj)
    {
        return Com.Noodle.Util.Serialize<object>(obj);
    }

    public static T Deserialize<T>(this string text)
    {
        return Com.Noodle.Util.Deserialize<T>(text);
    }
}
