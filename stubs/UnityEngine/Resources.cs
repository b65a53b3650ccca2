// Stand-in for Unity's engine (Resources, TextAsset): not Unity itself. Reads files under Engine.ResourcesPath.
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes, string name) { m_Bytes = bytes; this.name = name; }
        public byte[] bytes => m_Bytes;
        public string text
        {
            get
            {
                int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
            }
        }
        public override string ToString() => text;
    }

    public static class Resources
    {
        /// <summary>The file for a resource path: the path itself, or the path with any extension.</summary>
        internal static string FindFile(string path)
        {
            string full = Path.Combine(Engine.ResourcesPath, path.Replace('\\', '/'));
            if (File.Exists(full)) return full;
            string dir = Path.GetDirectoryName(full), name = Path.GetFileName(full);
            if (!Directory.Exists(dir)) return null;
            return Directory.GetFiles(dir, name + ".*").OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault();
        }

        /// <summary>Loaders for asset types other than text (placeholders for art); set by the engine stand-in.</summary>
        internal static Func<string, Type, Object> s_OtherAssets = Placeholders.Asset;

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
            {
                string file = FindFile(path);
                if (file != null) return new TextAsset(File.ReadAllBytes(file), Path.GetFileNameWithoutExtension(file));
                // nothing at the path: null for a text asset, and for an untyped load (the game reads its data files so)
                if (systemTypeInstance == typeof(TextAsset) || systemTypeInstance == typeof(Object)) return null;
            }
            return s_OtherAssets?.Invoke(path, systemTypeInstance);
        }
        public static void UnloadAsset(Object assetToUnload) { }
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
    }
}
