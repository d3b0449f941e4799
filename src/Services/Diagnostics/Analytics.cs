using System;

namespace TorvaNia.Base.Services.Diagnostics
{
    /// <summary>
    /// Writes events and exceptions to the log; the analytics service itself is not rebuilt.
    /// </summary>
    public static class Analytics
    {
        public static void LogInfo(string eventName, string message)
        {
            Console.WriteLine($"analytics: {eventName}: {message}");
        }

        public static void LogException(Exception exception)
        {
            Console.WriteLine($"analytics: exception: {exception}");
        }
    }
}
