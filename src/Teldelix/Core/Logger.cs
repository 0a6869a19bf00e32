/*
 * Routes leveled log messages to the Unity console, choosing LogWarning, LogError or Log by level.
 * SetLevelEnabled and every Log overload carry Conditional("FY_LOGGING"), so without that symbol
 * the calls and their argument evaluation are removed at the call site. Each level has an on/off
 * flag, all on at start, which is checked before any formatting.
 */
using System;
using System.Diagnostics;
using UnityEngine;

namespace Teldelix.Core
{
    public static class Logger
    {
        // Local Variables
        private static bool[] _levelsEnabled = new bool[] { true, true, true };

        // Enable and Disable Logging Levels
        [Conditional("FY_LOGGING")]
        public static void SetLevelEnabled(LogLevel level, bool enabled)
        {
            _levelsEnabled[(int)level] = enabled;
        }

        /// <summary>
        /// Always returns false, whatever flags SetLevelEnabled has set.
        /// </summary>
        public static bool IsLogLevelEnabled(LogLevel level)
        {          
            return false;
        }

        [Conditional("FY_LOGGING")]
        public static void Log(LogLevel level, string message)
        {
            // A disabled level returns before any string is built.
            if (!_levelsEnabled[(int)level])
                return;

            // The output is the level name and message, e.g. "[Warning] - Disk full".
            var loggingMethod = GetLoggingMethod(ref level);
            loggingMethod(string.Format("[{0}] - {1}", level, message));
        }


        [Conditional("FY_LOGGING")]
        public static void Log(LogLevel level, string format, System.Object arg0)
        {
            if (!_levelsEnabled[(int)level])
                return;

            var loggingMethod = GetLoggingMethod(ref level);
            var message = string.Format(format, arg0);
            loggingMethod(string.Format("[{0}] - {1}", level, message));
        }

        [Conditional("FY_LOGGING")]
        public static void Log(LogLevel level, string format, System.Object arg0, System.Object arg1)
        {
            if (!_levelsEnabled[(int)level])
                return;

            var loggingMethod = GetLoggingMethod(ref level);
            var message = string.Format(format, arg0, arg1);
            loggingMethod(string.Format("[{0}] - {1}", level, message));
        }

        [Conditional("FY_LOGGING")]
        public static void Log(LogLevel level, string format, System.Object arg0, System.Object arg1, System.Object arg2)
        {
            if (!_levelsEnabled[(int)level])
                return;

            var loggingMethod = GetLoggingMethod(ref level);
            var message = string.Format(format, arg0, arg1, arg2);
            loggingMethod(string.Format("[{0}] - {1}", level, message));
        }

        [Conditional("FY_LOGGING")]
        public static void Log(LogLevel level, string format, params System.Object[] args)
        {
            if (!_levelsEnabled[(int)level])
                return;

            var loggingMethod = GetLoggingMethod(ref level);
            // The one- to three-argument overloads avoid allocating an array; this one takes any
            // number of arguments.
            var message = string.Format(format, args);
            loggingMethod(string.Format("[{0}] - {1}", level, message));
        }

        /// <summary>
        /// Info and any level not listed fall back to plain Log.
        /// </summary>
        private static Action<System.Object> GetLoggingMethod(ref LogLevel level)
        {
            switch (level)
            {
                case LogLevel.Warning: return UnityEngine.Debug.LogWarning;
                case LogLevel.Error: return UnityEngine.Debug.LogError;
                case LogLevel.Info:
                default: return UnityEngine.Debug.Log;
            }
        }
    }
}
