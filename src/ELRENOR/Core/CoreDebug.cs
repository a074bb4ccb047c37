/*
 * Static logging wrappers that forward messages to Unity's Debug.Log, LogWarning and LogError
 * through delegate fields, and skip the call when a field is null.
 */
using System;
using UnityEngine;

namespace ELRENOR.Core
{
    public class CoreDebug 
    {
        /// <summary>
        /// This initializer is what assigns the three delegates, and it runs during static field
        /// initialization before any Log method reads them. The delegate fields below have no
        /// initializers of their own, so they do not overwrite what it sets.
        /// </summary>
        private static int init = InitLogAction();
        
        private static Action<string> LogFunction;
        private static Action<string> LogWarningFunction;
        private static Action<string> LogErrorFunction;

        public static void Log(string logMsg)
        {
            if (LogFunction != null)
            {
                LogFunction(logMsg);
            }
        }

        public static void LogWarning(string logMsg)
        {
            if (LogWarningFunction != null)
            {
                LogWarningFunction(logMsg);
            }
        }

        public static void LogError(string logMsg)
        {
            if (LogErrorFunction != null)
            {
                LogErrorFunction(logMsg);
            }
        }
        
        private static int InitLogAction()
        {
            LogFunction = Debug.Log;
            LogWarningFunction = Debug.LogWarning;
            LogErrorFunction = Debug.LogError;

            return 1;
        }
    }
}
