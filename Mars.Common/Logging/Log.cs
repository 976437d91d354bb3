/*
 * Appends one line per call to a log file named after the product in the data folder, with a
 * timestamp and a level tag. Every public method ends in Write, which serializes writers of this
 * process with a lock and drops the line when the file cannot be opened.
 */
namespace Mars.Common.Logging
{
    using System;
    using System.IO;

    public static class Log
    {
        private static readonly object SyncRoot = new object();

        public static string FileName
        {
            get { return Path.Combine(AppInfo.DataFolder, AppInfo.ProductName + ".log"); }
        }

        public static void DebugFormat(string format, params object[] args)
        {
            // string.Format throws before anything is written when the placeholders do not match
            // args.
            Write("DEBUG", string.Format(format, args));
        }

        public static void InfoFormat(string format, params object[] args)
        {
            Write("INFO", string.Format(format, args));
        }

        public static void Error(string message)
        {
            Write("ERROR", message);
        }

        private static void Write(string level, string message)
        {
            lock (SyncRoot)
            {
                try
                {
                    // Opens, appends and closes the file for each line, so no handle stays open
                    // between calls; the lock covers only threads of this process.
                    File.AppendAllText(FileName, string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1} {2}{3}", DateTime.Now, level, message, Environment.NewLine));
                }
                catch (IOException)
                {
                    // Another instance of the program holds the file; the line is lost.
                }
            }
        }
    }
}
