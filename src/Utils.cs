/*
 * Static helpers for a null-or-empty check, console logging and the current Unix time in whole
 * seconds.
 */
using System;

namespace SyncfusionWinForms
{
    public static class UIUtils
    {
        public static bool IsNull(string text)
        {
            // True for an empty string as well as for null.
            return string.IsNullOrEmpty(text);
        }
    }

    public static class LogUtils
    {
        public static void Log(string line)
        {
            Console.WriteLine(line);
        }
    }

    public static class TimeUtils
    {
        /// <summary>
        /// The current Unix time in whole seconds.
        /// </summary>
        public static int CurrentIntTime()
        {
            return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }
    }
}
