// Stand-in for the Unity engine API (UnityEngine.Debug, SystemInfo, Resources): log lines go to standard output, errors
// marked "Error: " and warnings "Warning: ".
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Write(string.Empty, message, null);
        public static void Log(object message, Object context) => Write(string.Empty, message, context);
        public static void LogFormat(string format, params object[] args) => Write(string.Empty, string.Format(format, args), null);
        public static void LogWarning(object message) => Write("Warning: ", message, null);
        public static void LogWarning(object message, Object context) => Write("Warning: ", message, context);
        public static void LogError(object message) => Write("Error: ", message, null);
        public static void LogError(object message, Object context) => Write("Error: ", message, context);
        public static void LogErrorFormat(string format, params object[] args) => Write("Error: ", string.Format(format, args), null);
        public static void LogException(Exception exception) => Write("Error: ", exception, null);

        /// <summary>
        /// The context only adds its name in brackets to the line, unlike the Unity console, which
        /// keeps it as a link to the object.
        /// </summary>
        private static void Write(string prefix, object message, Object context)
        {
            string text = prefix + (message is Exception e ? $"{e.GetType().FullName}: {e.Message}\n{e.StackTrace}" : message?.ToString() ?? "Null")
                + (Object.IsNull(context) ? string.Empty : $" [{context.name}]");
            Console.Out.WriteLine(text);
            Console.Out.Flush();
        }
    }

    public static class SystemInfo
    {
        public static string operatingSystem => RuntimeInformation.OSDescription;
    }

    public static class Resources
    {
        /// <summary>Every live (not destroyed) object of type T: scene objects, assets and loaded prefab contents.</summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            lock (Object.Live)
            {
                Object.Live.RemoveAll(w => !w.TryGetTarget(out Object o) || o._destroyed);
                return Object.Live.Select(w => w.TryGetTarget(out Object o) ? o : null).OfType<T>().ToArray();
            }
        }
    }
}
