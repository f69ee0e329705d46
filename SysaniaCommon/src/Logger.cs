/*
 * Writes a log where each call adds one line: local time to the millisecond, the level in
 * brackets, then the message. One lock keeps lines from different threads apart.
 */
using System;
using System.IO;

namespace SysaniaCommon
{
    /// <summary>
    /// Appends timestamped lines to log.txt in the program's folder. Logging never throws.
    /// </summary>
    public static class Logger
    {
        private static readonly object _lock = new object();

        public static string LogFile => Path.Combine(ApplicationFilePath.excutePath, "log.txt");

        public static void Debug(string message) => write("DEBUG", message);

        /// <summary>
        /// The exception's ToString (type, message and stack trace) follows the message on a new
        /// line.
        /// </summary>
        public static void Exception(string message, Exception ex) => write("ERROR", message + Environment.NewLine + ex);

        private static void write(string level, string message)
        {
            try
            {
                lock (_lock)
                {
                    // AppendAllText opens and closes the file for every line. IO and access errors
                    // are swallowed, so a locked or read-only log loses lines without notice.
                    File.AppendAllText(LogFile, string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}{3}", DateTime.Now, level, message, Environment.NewLine));
                }
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }
    }
}
