// Stand-in for UnityEngine.Debug and UnityEngine.LogType (engine): one line per log on Console.Out
// ("Warning: " / "Error: " prefixes), also raised as Application.logMessageReceived.
using System;
using System.Globalization;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public static class Debug
    {
        static string Text(object message)
        {
            if (message == null) return "Null";
            return message is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : message.ToString();
        }

        internal static void Write(LogType type, string condition, string stackTrace)
        {
            string prefix = type == LogType.Warning ? "Warning: " : type == LogType.Log ? "" : "Error: ";
            Console.Out.WriteLine(prefix + condition);
            Application.RaiseLog(condition, stackTrace ?? "", type);
        }

        public static void Log(object message) => Write(LogType.Log, Text(message), null);

        /// <summary>
        /// The context object is ignored here; Unity uses it to highlight the object in the editor.
        /// </summary>
        public static void Log(object message, Object context) => Write(LogType.Log, Text(message), null);

        public static void LogWarning(object message) => Write(LogType.Warning, Text(message), null);

        public static void LogWarning(object message, Object context) => Write(LogType.Warning, Text(message), null);

        public static void LogError(object message) => Write(LogType.Error, Text(message), null);

        public static void LogError(object message, Object context) => Write(LogType.Error, Text(message), null);

        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args), null);

        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args), null);

        public static void LogException(Exception exception) => LogException(exception, null);

        public static void LogException(Exception exception, Object context)
        {
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace);
        }

        /// <summary>
        /// Draws nothing here; Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
        {
        }

        public static void DebugBreak()
        {
        }
    }
}
