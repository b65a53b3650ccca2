// Stand-in for Unity's engine (SystemInfo, Social, WWW, Caching, AssetBundle, ScriptableObject): not Unity itself.
using System;
using System.IO;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>The machine the host runs on; there is no graphics device (Unity's null device).</summary>
    public static class SystemInfo
    {
        public static string deviceModel => "PC";
        public static string deviceName => Environment.MachineName;
        /// <summary>The same on every run on this machine for this user: a hash of their names.</summary>
        public static string deviceUniqueIdentifier => Convert.ToHexString(System.Security.Cryptography.SHA1.HashData(
            System.Text.Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName))).ToLowerInvariant();
        public static string operatingSystem => RuntimeInformation.OSDescription;
        public static int processorCount => Environment.ProcessorCount;
        public static string processorType => RuntimeInformation.ProcessArchitecture.ToString();
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20);
        public static string graphicsDeviceName => "Null Device";
        public static string graphicsDeviceVendor => "";
        public static string graphicsDeviceVersion => "NULL 1.0 [1.0]";
        public static int graphicsMemorySize => 0;
        public static int maxTextureSize => 8192;
    }

    /// <summary>No platform social service is signed in; its screens are not shown.</summary>
    public static class Social
    {
        public static void ShowAchievementsUI() { Debug.Log("Social: no achievements service"); }
    }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            var o = (ScriptableObject)Activator.CreateInstance(type, true);
            Serialization.FillEmpty(o);
            return o;
        }
    }

    /// <summary>A loaded bundle; its contents are not read (scenes come from the host's registrations).</summary>
    public class AssetBundle : Object { }

    /// <summary>No bundle cache is kept: downloads always fetch.</summary>
    public static class Caching
    {
        public static bool CleanCache() { return true; }
    }

    /// <summary>Fetches a file path, file:// or http(s) address in the background; a coroutine yielding it waits until done.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient s_Http = new HttpClient();
        readonly Task<byte[]> m_Task;

        public WWW(string url)
        {
            this.url = url;
            m_Task = url.StartsWith("http://") || url.StartsWith("https://") ? s_Http.GetByteArrayAsync(url)
                : Task.Run(() => File.ReadAllBytes(url.StartsWith("file://") ? new Uri(url).LocalPath : url));
        }
        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

        public string url { get; }
        public bool isDone => m_Task.IsCompleted;
        public override bool keepWaiting => !isDone;
        public string error { get { if (!isDone) return null; return m_Task.IsFaulted ? m_Task.Exception.GetBaseException().Message : null; } }
        public byte[] bytes => isDone && !m_Task.IsFaulted ? m_Task.Result : new byte[0];
        public AssetBundle assetBundle => bytes.Length > 0 ? new AssetBundle { name = Path.GetFileNameWithoutExtension(url) } : null;
        public void LoadImageIntoTexture(Texture2D tex) { tex.LoadImage(bytes); }
        public void Dispose() { }
    }
}
