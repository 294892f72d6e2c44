// Stand-in for Unity's UnityEngine API (Resources, TextAsset) for this project.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly string[] textExtensions = { ".xml", ".txt", ".json", ".bytes" };

        /// <summary>A prefab registered by the host (built once), else a registered asset, else a text file under
        /// Runtime.ResourcesPath (path + .xml/.txt/.json/.bytes) as a TextAsset, else null.</summary>
        public static Object Load(string path)
        {
            if (path == null) return null;
            Object registered = Runtime.LoadRegistered(path);
            if (registered != null) return registered;
            foreach (string ext in textExtensions)
            {
                string file = Path.Combine(Runtime.ResourcesPath, path + ext);
                if (!File.Exists(file)) continue;
                return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
            }
            return null;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Object found = Load(path);
            return found != null && systemTypeInstance.IsInstanceOfType(found) ? found : null;
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; private set; }
        public override string ToString() { return text; }
    }
}
