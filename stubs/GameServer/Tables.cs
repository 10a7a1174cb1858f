// Stand-in for the game's web server (data tables): reads the game's SystemData_* prefabs as plain JSON rows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace GameServer
{
    public class Row
    {
        public JsonElement e;

        public Row(JsonElement e)
        {
            this.e = e;
        }

        JsonElement Get(string field)
        {
            JsonElement v;
            return e.ValueKind == JsonValueKind.Object && e.TryGetProperty(field, out v) ? v : default(JsonElement);
        }

        public double D(string field)
        {
            JsonElement v = Get(field);
            double d;
            if (v.ValueKind == JsonValueKind.Number)
                return v.GetDouble();
            return v.ValueKind == JsonValueKind.String && double.TryParse(v.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0;
        }

        public int I(string field)
        {
            return (int)D(field);
        }

        // Enum fields: a name or a number.
        public T E<T>(string field, T def) where T : struct
        {
            JsonElement v = Get(field);
            T t;
            if (v.ValueKind == JsonValueKind.Number)
                return (T)Enum.ToObject(typeof(T), v.GetInt32());
            return v.ValueKind == JsonValueKind.String && Enum.TryParse<T>(v.GetString(), true, out t) ? t : def;
        }

        public List<Row> List(string field)
        {
            List<Row> list = new List<Row>();
            JsonElement v = Get(field);
            if (v.ValueKind == JsonValueKind.Array)
                foreach (JsonElement x in v.EnumerateArray())
                    list.Add(new Row(x));
            return list;
        }
    }

    // A table is <data>/**/SystemData_<Name>.json, a prefab whose component holds "dataInfoList".
    public static class Tables
    {
        public static string Root;
        static Dictionary<string, string> paths = new Dictionary<string, string>();
        static Dictionary<string, KeyValuePair<DateTime, List<Row>>> cache = new Dictionary<string, KeyValuePair<DateTime, List<Row>>>();

        public static string FindRoot()
        {
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                {
                    string p = Path.Combine(d.FullName, "003_Assets", "Resources");
                    if (Directory.Exists(p))
                        return p;
                }
            return Path.Combine(Directory.GetCurrentDirectory(), "003_Assets", "Resources");
        }

        public static List<Row> Get(string name)
        {
            lock (cache)
            {
                string path;
                if (!paths.TryGetValue(name, out path) || !File.Exists(path))
                {
                    path = null;
                    if (Directory.Exists(Root))
                        foreach (string f in Directory.EnumerateFiles(Root, "SystemData_" + name + ".json", SearchOption.AllDirectories))
                        {
                            path = f;
                            break;
                        }
                    if (path == null)
                        return new List<Row>();
                    paths[name] = path;
                }
                DateTime time = File.GetLastWriteTimeUtc(path);
                KeyValuePair<DateTime, List<Row>> hit;
                if (cache.TryGetValue(name, out hit) && hit.Key == time)
                    return hit.Value;
                List<Row> rows = new List<Row>();
                try
                {
                    using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
                        Collect(doc.RootElement.Clone(), rows);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("table " + name + ": " + ex.Message);
                }
                cache[name] = new KeyValuePair<DateTime, List<Row>>(time, rows);
                return rows;
            }
        }

        static void Collect(JsonElement e, List<Row> rows)
        {
            if (e.ValueKind == JsonValueKind.Object)
            {
                foreach (JsonProperty p in e.EnumerateObject())
                {
                    if (p.Name == "dataInfoList" && p.Value.ValueKind == JsonValueKind.Array)
                    {
                        foreach (JsonElement x in p.Value.EnumerateArray())
                            rows.Add(new Row(x));
                        return;
                    }
                    Collect(p.Value, rows);
                }
            }
            else if (e.ValueKind == JsonValueKind.Array)
            {
                foreach (JsonElement x in e.EnumerateArray())
                    Collect(x, rows);
            }
        }

        public static Row Find(string name, int index)
        {
            foreach (Row r in Get(name))
                if (r.I("Index") == index)
                    return r;
            return null;
        }

        public static Row Item(int index)
        {
            return Find("Item", index);
        }

        public static Row Quest(int index, int level)
        {
            foreach (Row r in Get("Quest"))
                if (r.I("Index") == index && r.I("QuestLevel") == level)
                    return r;
            return null;
        }

        public static int Level(long exp)
        {
            int level = 1;
            foreach (Row r in Get("Player"))
                if (exp >= r.I("Start_Exp") && r.I("Level") > level)
                    level = r.I("Level");
            return level;
        }
    }
}
