// Stand-in for the Unity engine: Debug, writing to the console; drawing is a no-op.
using System;

namespace UnityEngine
{
    public static class Debug
    {

        public static void Log(object message) { Console.WriteLine(message); Application.RaiseLog(message, LogType.Log); }
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); Application.RaiseLog(message, LogType.Warning); }
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); Application.RaiseLog(message, LogType.Error); }
        public static void LogException(Exception exception) { Console.Error.WriteLine("Exception: " + exception); Application.RaiseLog(exception.Message, LogType.Exception, exception.StackTrace); }

        public static void DrawLine(Vector3 start, Vector3 end, Color? color = null, float duration = 0f, bool depthTest = true) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color? color = null, float duration = 0f, bool depthTest = true) { }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public delegate void LogCallback(string condition, string stackTrace, LogType type);
}
