using System;

namespace GfiLogging
{
    public static class GFILog
    {
        /// <summary>
        /// Writes the formatted message to the standard error stream, where the user running the
        /// command sees it.
        /// </summary>
        public static void LogError(string format, params object[] args)
        {
            Console.Error.WriteLine("ERROR: " + format, args);
        }
    }
}
