// Stand-in for Unity's UnityEngine API (PlayerPrefs) for this project: kept in a text file, written on every change.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static string filePath;
        static Dictionary<string, object> values;

        /// <summary>Default: the file named by the PLAYERPREFS_FILE environment variable, else playerprefs.txt in the current directory.</summary>
        public static string FilePath
        {
            get
            {
                if (filePath == null)
                {
                    string env = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE");
                    filePath = Path.GetFullPath(string.IsNullOrEmpty(env) ? "playerprefs.txt" : env);
                }
                return filePath;
            }
            set { filePath = value; values = null; }
        }

        static Dictionary<string, object> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, object>();
                    if (File.Exists(FilePath))
                        foreach (string line in File.ReadAllLines(FilePath, Encoding.UTF8))
                        {
                            string[] parts = line.Split('\t');
                            if (parts.Length != 3) continue;
                            string key = Unescape(parts[1]), text = Unescape(parts[2]);
                            if (parts[0] == "i") values[key] = int.Parse(text, CultureInfo.InvariantCulture);
                            else if (parts[0] == "f") values[key] = float.Parse(text, CultureInfo.InvariantCulture);
                            else values[key] = text;
                        }
                }
                return values;
            }
        }

        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

        static string Unescape(string s)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return sb.ToString();
        }

        public static void Save()
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, object> kv in Values)
            {
                string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                string text = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                sb.Append(type).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(text)).Append('\n');
            }
            string dir = Path.GetDirectoryName(FilePath);
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            File.WriteAllText(FilePath, sb.ToString(), new UTF8Encoding(false));
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static int GetInt(string key) { return Values.TryGetValue(key, out object v) && v is int i ? i : 0; }
        /// <summary>
        /// Each setter rewrites the whole file through Save right away, whereas Unity keeps changes
        /// in memory until Save is called or the application quits.
        /// </summary>
        public static void SetInt(string key, int value) { Values[key] = value; Save(); }

        public static float GetFloat(string key) { return Values.TryGetValue(key, out object v) && v is float f ? f : 0f; }
        public static void SetFloat(string key, float value) { Values[key] = value; Save(); }

        public static string GetString(string key) { return Values.TryGetValue(key, out object v) && v is string s ? s : ""; }
        public static void SetString(string key, string value) { Values[key] = value ?? ""; Save(); }
    }
}
