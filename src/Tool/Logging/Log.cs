/*
 * Writes the run's log file, InstallationAssistant.log in the temp folder, one line per entry with
 * the time and the level. Clean empties it at the start of a run.
 */
using System;
using System.IO;

namespace InstallationAssistant.Tool.Logging
{
    public static class Log
    {
        /// <summary>
        /// One lock covers every write and Clean, so entries from several threads of this process
        /// don't interleave or clash on the file.
        /// </summary>
        private static readonly object _lock = new object();

        public static string LogFile
        {
            // Computed on each access, so the file follows the current temp path.
            get { return Path.Combine(Path.GetTempPath(), "InstallationAssistant.log"); }
        }

        public static void Clean()
        {
            lock (_lock)
            {
                try
                {
                    // Empties the file rather than deleting it; a failure is ignored, so logging
                    // never stops the assistant.
                    File.WriteAllText(LogFile, "");
                }
                catch
                {
                }
            }
        }

        public static void WriteInfo(string format, params object[] args)
        {
            Write("INFO", format, args);
        }

        public static void WriteWarning(string format, params object[] args)
        {
            Write("WARNING", format, args);
        }

        public static void WriteError(string format, params object[] args)
        {
            Write("ERROR", format, args);
        }

        public static void WriteError(Exception ex)
        {
            // The exception is passed as an argument, not as the format, so braces in its text
            // can't break String.Format; its ToString includes type, message and stack trace.
            Write("ERROR", "{0}", ex);
        }

        private static void Write(string level, string format, params object[] args)
        {
            lock (_lock)
            {
                try
                {
                    // Without arguments the format is written as it stands, so literal braces are
                    // fine there; with arguments, a bad format throws and the entry is silently
                    // lost.
                    string text = args == null || args.Length == 0 ? format : String.Format(format, args);
                    // Each line holds the time to the millisecond, the level in brackets, then the
                    // text.
                    File.AppendAllText(LogFile, String.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}{3}", DateTime.Now, level, text, Environment.NewLine));
                }
                catch
                {
                }
            }
        }
    }
}
