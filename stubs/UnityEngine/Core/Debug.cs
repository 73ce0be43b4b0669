// Stand-in for Unity's UnityEngine.Debug, Application and MissingReferenceException (and the
// namespace UnityEngine.Assertions): log lines go to standard output ("Warning: ", "Error: ",
// "Exception: " prefixes); Quit asks the host to stop; OpenURL logs the address.
using System;
using System.Diagnostics;
using System.Reflection;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message?.ToString() ?? "Null"); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarning(object message) { Log("Warning: " + message); }
        public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
        public static void LogError(object message) { Log("Error: " + message); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }

        public static void LogException(Exception exception)
        {
            MethodBase at = new StackTrace(exception).GetFrame(0)?.GetMethod();
            Log("Exception: " + exception.GetType().Name + ": " + exception.Message + (at != null ? " (at " + at.DeclaringType?.Name + "." + at.Name + ")" : ""));
        }
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }

    public static class Application
    {
        public static bool isPlaying { get { return true; } }
        public static void Quit() { Engine.QuitRequested = true; }
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
    }
}

namespace UnityEngine.Assertions
{
    // The game imports this namespace but calls none of its members.
    public static class Assert
    {
    }
}
