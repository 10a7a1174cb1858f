// Stand-in for the studio's Noodle library (Com.Noodle.Util): written from the project's callers.
using System;
using System.Text.Json;

namespace Com.Noodle
{
    public static class Util
    {
        internal static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true, IgnoreReadOnlyProperties = true };

        public static string Serialize<T>(T obj)
        {
            return JsonSerializer.Serialize(obj, obj == null ? typeof(T) : obj.GetType(), Options);
        }

        public static T Deserialize<T>(string text)
        {
            return JsonSerializer.Deserialize<T>(text, Options);
        }
    }
}
