// Stand-in for Crosstales Bad Word Filter (BadWordFilter, Constants): written from the project's callers; word lists are the Resources/*.txt files of this folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace Crosstales.BadWord
{
    public static class Constants
    {
        public const string ASSET_NAME = "Bad Word Filter";
        public const string ASSET_VERSION = "(stand-in)";
    }

    public static class BadWordFilter
    {
        public static bool FuzzyMode { get; set; }
        public static bool CapitalizationCheckMode { get; set; }
        public static bool PunctuationCheckMode { get; set; }
        public static bool DomainCheckMode { get; set; }
        public static string ReplaceCharacters { get; set; } = "*";

        static Dictionary<string, string[]> lists;
        static readonly Dictionary<string, Regex> cache = new Dictionary<string, Regex>();
        static readonly Regex caps = new Regex(@"\p{Lu}{6,}");
        static readonly Regex punctuation = new Regex(@"[!?.,;:]{4,}");
        /// <summary>
        /// Finds domains by this fixed list of endings, where the asset reads its domain lists from
        /// resource files.
        /// </summary>
        static readonly Regex domain = new Regex(@"\b[\w-]+(\.[\w-]+)*\.(com|net|org|info|biz|io|co|kr|jp|cn|de|uk|ru|me|tv|xyz)\b", RegexOptions.IgnoreCase);
        static readonly Random rnd = new Random();

        static Dictionary<string, string[]> Lists()
        {
            if (lists != null) return lists;
            var result = new Dictionary<string, string[]>();
            Assembly asm = typeof(BadWordFilter).Assembly;
            foreach (string name in asm.GetManifestResourceNames())
            {
                if (!name.StartsWith("BadWord.")) continue;
                using (var reader = new StreamReader(asm.GetManifestResourceStream(name), Encoding.UTF8))
                    result[Path.GetFileNameWithoutExtension(name.Substring(8))] = reader.ReadToEnd()
                        .Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(w => w.Trim()).Where(w => w.Length > 0).ToArray();
            }
            return lists = result;
        }

        static string Pattern(string word)
        {
            if (FuzzyMode) return string.Join(@"[\W_]*", word.Select(c => Regex.Escape(c.ToString()) + "+"));
            return Regex.Escape(word);
        }

        static Regex Words(string[] sources)
        {
            var all = Lists();
            IEnumerable<string> keys = sources == null || sources.Length == 0 ? all.Keys : sources.Where(all.ContainsKey);
            string key = FuzzyMode + "|" + string.Join(",", keys.OrderBy(k => k));
            Regex r;
            if (cache.TryGetValue(key, out r)) return r;
            string[] words = keys.SelectMany(k => all[k]).Distinct().OrderByDescending(w => w.Length).ToArray();
            r = words.Length == 0 ? null : new Regex(string.Join("|", words.Select(Pattern)), RegexOptions.IgnoreCase);
            return cache[key] = r;
        }

        static IEnumerable<Match> Matches(string text, string[] sources)
        {
            var found = new List<Match>();
            if (string.IsNullOrEmpty(text)) return found;
            Regex words = Words(sources);
            if (words != null) found.AddRange(words.Matches(text).Cast<Match>());
            if (DomainCheckMode) found.AddRange(domain.Matches(text).Cast<Match>());
            if (CapitalizationCheckMode) found.AddRange(caps.Matches(text).Cast<Match>());
            if (PunctuationCheckMode) found.AddRange(punctuation.Matches(text).Cast<Match>());
            return found;
        }

        public static bool Contains(string text, params string[] sources) { return Matches(text, sources).Any(); }

        public static List<string> GetAll(string text, params string[] sources)
        {
            return Matches(text, sources).Select(m => m.Value).Distinct().ToList();
        }

        public static string ReplaceAll(string text, params string[] sources)
        {
            if (string.IsNullOrEmpty(text)) return text;
            Regex words = Words(sources);
            if (words != null) text = words.Replace(text, m => Mask(m.Value.Length));
            if (DomainCheckMode) text = domain.Replace(text, m => Mask(m.Value.Length));
            if (CapitalizationCheckMode) text = caps.Replace(text, m => m.Value.ToLowerInvariant());
            if (PunctuationCheckMode) text = punctuation.Replace(text, m => m.Value.Substring(0, 1));
            return text;
        }

        static string Mask(int length)
        {
            string chars = string.IsNullOrEmpty(ReplaceCharacters) ? "*" : ReplaceCharacters;
            var sb = new StringBuilder(length);
            for (int i = 0; i < length; i++) sb.Append(chars[rnd.Next(chars.Length)]);
            return sb.ToString();
        }
    }
}
