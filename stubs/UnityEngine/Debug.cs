// Stand-in for Unity's engine (Debug): not Unity itself. Writes to standard output.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>When false, Log and LogWarning print nothing (errors still do).</summary>
        public static bool verbose = true;
        public static void Log(object message) { if (verbose) Console.WriteLine(message); }
        public static void LogWarning(object message) { if (verbose) Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
    }
}
