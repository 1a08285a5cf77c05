/*
 * Writes trace output through System.Diagnostics.Trace, tagged with a logging category's name.
 * TraceIn starts a timer that the caller must pass back to TraceOut, which stops it and logs the
 * elapsed milliseconds. The other methods write debug, informational or warning messages.
 */
using System;
using System.Diagnostics;

using Stopwatch = BrariVan.Utility.Common.Stopwatch;

namespace BrariVan.Utility.Common.Logging
{
    public static class Log
    {
        public static Stopwatch TraceIn(LoggingCategory category)
        {
            Trace.WriteLine("In", category.Name);
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            return stopwatch;
        }

        public static void TraceOut(LoggingCategory category, Stopwatch stopwatch)
        {
            stopwatch.Stop();
            Trace.WriteLine("Out after " + stopwatch.ElapsedMilliseconds + " ms", category.Name);
        }

        public static void Debug(LoggingCategory category, string message)
        {
            Trace.WriteLine(message, category.Name);
        }

        /// <summary>
        /// Formats with String.Format, so placeholders in format must match args; this overload
        /// writes no category.
        /// </summary>
        public static void Debug(string format, params object[] args)
        {
            Trace.WriteLine(String.Format(format, args));
        }

        /// <summary>
        /// Puts the category into the message text as "Name: message" instead of passing it as a
        /// separate trace category.
        /// </summary>
        public static void InfoForce(LoggingCategory category, string message)
        {
            Trace.TraceInformation(category.Name + ": " + message);
        }

        public static void Warn(LoggingCategory category, string message)
        {
            Trace.TraceWarning(category.Name + ": " + message);
        }
    }
}
