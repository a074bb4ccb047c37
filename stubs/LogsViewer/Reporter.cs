// Stand-in for the Unity Logs Viewer's Reporter component (global namespace): it collects the log messages
// raised while it is enabled; OnGUIDraw is its in-game log window, which draws nothing here.
using System.Collections.Generic;
using UnityEngine;

public class Reporter : MonoBehaviour
{
    public class Log
    {
        public LogType logType;
        public string condition;
        public string stacktrace;
    }

    readonly List<Log> logs = new List<Log>();

    void OnEnable()
    {
        Application.logMessageReceived += CaptureLog;
    }

    void OnDisable()
    {
        Application.logMessageReceived -= CaptureLog;
    }

    void CaptureLog(string condition, string stacktrace, LogType type)
    {
        logs.Add(new Log { logType = type, condition = condition, stacktrace = stacktrace });
    }

    public void OnGUIDraw()
    {
    }
}
