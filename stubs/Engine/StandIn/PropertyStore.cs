// Stand-in for the native WillowPM property store: named int/int64/string values with their type and
// storage location, kept in memory and written to PropertyTable.txt in the data folder on save.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace StandIn
{
    public static class PropertyStore
    {
        class Entry { public char Kind; public string Text; public int Type; public int Location; }
        static readonly Dictionary<string, Entry> values = new Dictionary<string, Entry>();
        static bool loaded;
        static string dataFolder;
        /// <summary>PropertyType.LocalDevice: the type of a value set by name alone.</summary>
        const int LocalDevice = 2;

        /// <summary>The engine's dynamic data folder (set by stiOSDynamicDataFolderSet).</summary>
        public static string DataFolder
        {
            get { return dataFolder ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "gardaLia"); }
            set { lock (values) { dataFolder = value; loaded = false; } }
        }
        static string FilePath { get { return Path.Combine(DataFolder, "PropertyTable.txt"); } }

        static void Load()
        {
            if (loaded) return;
            loaded = true;
            values.Clear();
            if (!File.Exists(FilePath)) return;
            foreach (string line in File.ReadAllLines(FilePath))
            {
                string[] f = line.Split('\t');
                if (f.Length == 5)
                    values[Unescape(f[0])] = new Entry { Kind = f[1][0], Type = int.Parse(f[2]), Location = int.Parse(f[3]), Text = Unescape(f[4]) };
            }
        }
        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
        static string Unescape(string s)
        {
            var b = new System.Text.StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { b.Append(s[i]); continue; }
                char c = s[++i];
                b.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return b.ToString();
        }

        static bool TryGet(string name, char kind, out string text)
        {
            lock (values)
            {
                Load();
                text = null;
                if (!values.TryGetValue(name, out Entry e) || e.Kind != kind) return false;
                text = e.Text;
                return true;
            }
        }
        static void Set(string name, char kind, string text, int type, int location)
        {
            lock (values)
            {
                Load();
                if (values.TryGetValue(name, out Entry e) && type < 0) { type = e.Type; location = e.Location; }
                values[name] = new Entry { Kind = kind, Text = text, Type = type < 0 ? LocalDevice : type, Location = Math.Max(location, 0) };
            }
        }

        public static int GetInt(string name, int defaultValue, out bool exists)
        {
            exists = TryGet(name, 'i', out string t) && int.TryParse(t, out defaultValue);
            return defaultValue;
        }
        public static long GetInt64(string name, long defaultValue, out bool exists)
        {
            exists = TryGet(name, 'l', out string t) && long.TryParse(t, out defaultValue);
            return defaultValue;
        }
        public static string GetString(string name, string defaultValue, out bool exists)
        {
            exists = TryGet(name, 's', out string t);
            return exists ? t : defaultValue;
        }
        /// <summary>type and location -1 keep those of an existing entry.</summary>
        public static void SetInt(string name, int value, int type = -1, int location = -1) { Set(name, 'i', value.ToString(), type, location); }
        public static void SetInt64(string name, long value, int type = -1, int location = -1) { Set(name, 'l', value.ToString(), type, location); }
        public static void SetString(string name, string value, int type = -1, int location = -1) { Set(name, 's', value ?? "", type, location); }
        public static bool Remove(string name) { lock (values) { Load(); return values.Remove(name); } }
        /// <summary>Removes every value of the given type or kept in the given location.</summary>
        public static void RemoveWhere(int type, int location)
        {
            lock (values)
            {
                Load();
                foreach (string k in values.Where(v => v.Value.Type == type || v.Value.Location == location).Select(v => v.Key).ToList())
                    values.Remove(k);
            }
        }
        /// <summary>Writes every value not kept in the temporary location (1).</summary>
        public static void Save()
        {
            lock (values)
            {
                Load();
                Directory.CreateDirectory(DataFolder);
                File.WriteAllLines(FilePath, values.Where(v => v.Value.Location != 1)
                    .Select(v => string.Join("\t", Escape(v.Key), v.Value.Kind.ToString(), v.Value.Type.ToString(), v.Value.Location.ToString(), Escape(v.Value.Text))));
            }
        }
        /// <summary>Drops what is in memory; the next read loads the file again, as after a restart.</summary>
        public static void Restart() { lock (values) { values.Clear(); loaded = false; } }
    }
}
