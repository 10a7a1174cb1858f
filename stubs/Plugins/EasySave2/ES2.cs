// Stand-in for Moodkie Easy Save 2 (ES2, ES2Reader, ES2Writer): written from the project's callers; a file is a JSON object of tag -> value under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine;

namespace ES2Types { static class Namespace { } }

public static class ES2
{
    static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

    public static bool Exists(string path)
    {
        string tag;
        string file = FilePath(path, out tag);
        if (!File.Exists(file)) return false;
        return tag == null || Load(file).ContainsKey(tag);
    }

    internal static string FilePath(string path, out string tag)
    {
        tag = null;
        int q = path.IndexOf("?tag=", StringComparison.Ordinal);
        if (q >= 0) { tag = path.Substring(q + 5); path = path.Substring(0, q); }
        return Path.Combine(Application.persistentDataPath, path);
    }

    internal static string Tag(string tag)
    {
        return tag.StartsWith("?tag=", StringComparison.Ordinal) ? tag.Substring(5) : tag;
    }

    /// <summary>
    /// Reads only the JSON this stub writes, while Easy Save 2 itself stores its files in its own
    /// binary format.
    /// </summary>
    internal static JsonObject Load(string file)
    {
        if (!File.Exists(file)) return new JsonObject();
        return JsonNode.Parse(File.ReadAllText(file)) as JsonObject ?? new JsonObject();
    }

    internal static JsonNode ToNode<T>(T value) { return JsonSerializer.SerializeToNode(value, options); }
    internal static T FromNode<T>(JsonNode node) { return node == null ? default(T) : node.Deserialize<T>(options); }
}

public class ES2Reader : IDisposable
{
    JsonObject data;

    ES2Reader(string path)
    {
        string tag;
        data = ES2.Load(ES2.FilePath(path, out tag));
    }

    public static ES2Reader Create(string path) { return new ES2Reader(path); }

    public bool TagExists(string tag) { return data != null && data.ContainsKey(ES2.Tag(tag)); }

    JsonNode Node(string tag)
    {
        JsonNode node;
        if (data == null || !data.TryGetPropertyValue(ES2.Tag(tag), out node)) throw new InvalidOperationException("ES2: tag '" + tag + "' does not exist");
        return node;
    }

    public T Read<T>(string tag) { return ES2.FromNode<T>(Node(tag)); }
    public List<T> ReadList<T>(string tag) { return ES2.FromNode<List<T>>(Node(tag)); }
    public Dictionary<TKey, TValue> ReadDictionary<TKey, TValue>(string tag) { return ES2.FromNode<Dictionary<TKey, TValue>>(Node(tag)); }

    public void Dispose() { data = null; }
}

public class ES2Writer : IDisposable
{
    string file;
    JsonObject pending = new JsonObject();

    ES2Writer(string path)
    {
        string tag;
        file = ES2.FilePath(path, out tag);
    }

    public static ES2Writer Create(string path) { return new ES2Writer(path); }

    public void Write<T>(T data, string tag) { pending[ES2.Tag(tag)] = ES2.ToNode(data); }
    public void Write<T>(List<T> data, string tag) { pending[ES2.Tag(tag)] = ES2.ToNode(data); }
    public void Write<TKey, TValue>(Dictionary<TKey, TValue> data, string tag) { pending[ES2.Tag(tag)] = ES2.ToNode(data); }

    public void Save()
    {
        JsonObject all = ES2.Load(file);
        foreach (KeyValuePair<string, JsonNode> kv in pending) all[kv.Key] = kv.Value == null ? null : kv.Value.DeepClone();
        string dir = Path.GetDirectoryName(file);
        if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
        File.WriteAllText(file, all.ToJsonString());
        pending = new JsonObject();
    }

    public void Dispose() { pending = null; }
}
