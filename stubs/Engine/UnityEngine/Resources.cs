// Stand-in for the engine's Resources and TextAsset: assets are read from <program dir>/Resources/<path>.<extension>; text
// files give a TextAsset. Art, sounds and prefabs that are not shipped give blank placeholders (a placeholder GameObject
// that is not in the scene until it is instantiated). Loaded assets are kept, so the same path gives the same asset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text { get { return Encoding.UTF8.GetString(StripBom(data)); } }
        public byte[] bytes { get { return data; } }
        public override string ToString() { return text; }
        static byte[] StripBom(byte[] b)
        {
            if (b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF) { byte[] r = new byte[b.Length - 3]; Array.Copy(b, 3, r, 0, r.Length); return r; }
            return b;
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, List<Object>> cache = new Dictionary<string, List<Object>>();
        static readonly HashSet<string> textExtensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { ".txt", ".csv", ".json", ".bytes", ".xml", ".html", ".htm", ".yaml", ".fnt" };
        static readonly HashSet<string> imageExtensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { ".png", ".jpg", ".jpeg", ".psd", ".tga", ".gif", ".bmp" };
        static readonly HashSet<string> soundExtensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { ".wav", ".mp3", ".ogg", ".aif", ".aiff" };

        static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type type)
        {
            if (path == null) return null;
            path = path.Replace('\\', '/').Trim('/');
            List<Object> assets;
            if (!cache.TryGetValue(path, out assets)) cache[path] = assets = new List<Object>();
            foreach (Object a in assets) { Object fit = Fit(a, type); if (fit != null) return fit; }
            string file = FindFile(path);
            Object found = file != null ? FromFile(file, type) : Blank(path, type);
            if (found != null) assets.Add(found);
            return Fit(found, type);
        }

        // The asset itself when it is of the asked type; for a component type, that component of a prefab.
        static Object Fit(Object asset, Type type)
        {
            if (asset == null) return null;
            if (type.IsInstanceOfType(asset)) return asset;
            GameObject go = asset as GameObject;
            return go != null && typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            Object[] all = LoadAll(path, typeof(T));
            T[] r = new T[all.Length];
            Array.Copy(all, r, all.Length);
            return r;
        }
        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
        static Object[] LoadAll(string path, Type type)
        {
            List<Object> r = new List<Object>();
            path = (path ?? "").Replace('\\', '/').Trim('/');
            string dir = Path.Combine(Root, path);
            List<string> files = new List<string>();
            if (Directory.Exists(dir)) files.AddRange(Directory.GetFiles(dir, "*", SearchOption.AllDirectories));
            string single = FindFile(path);
            if (single != null) files.Add(single);
            files.Sort(StringComparer.Ordinal);
            foreach (string f in files)
            {
                if (f.EndsWith(".meta")) continue;
                string rel = Path.GetRelativePath(Root, f).Replace('\\', '/');
                rel = rel.Substring(0, rel.Length - Path.GetExtension(rel).Length);
                Object o = Load(rel, type);
                if (o != null && type.IsInstanceOfType(o)) r.Add(o);
            }
            return r.ToArray();
        }

        /// <summary>
        /// This only removes the asset from the cache, so the object stays usable and the next Load
        /// of its path builds a new one. The engine instead unloads the asset's data from memory.
        /// </summary>
        public static void UnloadAsset(Object asset)
        {
            foreach (List<Object> assets in cache.Values) assets.Remove(asset);
        }

        internal static void Clear() { cache.Clear(); }

        static string FindFile(string path)
        {
            string full = Path.Combine(Root, path);
            string dir = Path.GetDirectoryName(full), name = Path.GetFileName(full);
            if (!Directory.Exists(dir) || name.Length == 0) return null;
            foreach (string f in Directory.GetFiles(dir, name + ".*"))
                if (Path.GetFileNameWithoutExtension(f) == name && !f.EndsWith(".meta")) return f;
            return null;
        }

        static Object FromFile(string file, Type type)
        {
            string ext = Path.GetExtension(file);
            string name = Path.GetFileNameWithoutExtension(file);
            Object o;
            // Only text files are read. An image or sound file asked for as Object gives an empty
            // Texture2D or AudioClip. Asked for as any other type, it falls to Blank, which gives
            // an empty instance or null, where the engine would decode the file into that asset.
            if (textExtensions.Contains(ext) && type.IsAssignableFrom(typeof(TextAsset))) o = new TextAsset(File.ReadAllBytes(file));
            else if (imageExtensions.Contains(ext) && type == typeof(Object)) o = new Texture2D();
            else if (soundExtensions.Contains(ext) && type == typeof(Object)) o = new AudioClip();
            else if (textExtensions.Contains(ext)) return null;
            else return Blank(name, type);
            o.name = name;
            return o;
        }

        // A blank asset of the asked type: a placeholder prefab for GameObjects and components, an empty asset for the rest.
        static Object Blank(string path, Type type)
        {
            string name = path.Substring(path.LastIndexOf('/') + 1);
            if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) return Placeholders.Create(name);
            if (type == typeof(TextAsset) || type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null) return null;
            Object o = (Object)Activator.CreateInstance(type);
            o.name = name;
            return o;
        }
    }
}
