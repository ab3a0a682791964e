using Valnenix.digiDevice;
using Valnenix.System;
using System;
using System.IO;

namespace digiCentralAuthenticate
{
    /// <summary>
    /// Provides methods for logging.
    /// </summary>
    public static class Log
    {
        /// <summary>
        /// Provides access to the system event log.
        /// </summary>
        public static System.Diagnostics.EventLog EventLog
        {
            get;
            set;
        }

        #region Clear

        /// <summary>
        /// Deletes log files that are older than a fixed period of time.
        /// </summary>
        public static void Clear()
        {
            foreach (string filename in Directory.GetFiles(Properties.ApplicationSettings.Default.LogFolder, "*.log"))
            {
                FileInfo fileInfo = new FileInfo(filename);

                // Yes, CreationTimeUtc, not LastWriteTime, 
                // otherwise the last days of logging will
                // just keep getting repeatedly extended.
                if (fileInfo.CreationTimeUtc < DateTime.UtcNow.AddDays(-Properties.Settings.Default.DaysOfLogging))
                {
                    fileInfo.Delete();
                }
            }
        }

        #endregion Clear

        #region WriteApplicationInfo

        /// <summary>
        /// Writes the application name, version etc. to the log file.
        /// </summary>
        public static void WriteApplicationInfo()
        {
            Log.WriteLine(ObveRix.Utilities.ApplicationInfo.CompanyName + " " + ObveRix.Utilities.ApplicationInfo.Title, true);
            Log.WriteLine(string.Format(Properties.Resources.VersionDisplay,
                ObveRix.Utilities.ApplicationInfo.Version.Major,
                ObveRix.Utilities.ApplicationInfo.Version.Minor,
                ObveRix.Utilities.ApplicationInfo.Version.Build,
                ObveRix.Utilities.ApplicationInfo.Version.Revision), true);
            Log.WriteLine(ObveRix.Utilities.ApplicationInfo.Copyright, true);
            Log.WriteLine(string.Format(Properties.Resources.LanguageDisplay, Properties.Resources.Language), true);
        }

        #endregion WriteApplicationInfo

        #region WriteException

        /// <summary>
        /// Writes exception information to the log file.
        /// </summary>
        /// <param name="ex">The exception from which to extract information and write out to
        /// the log file.</param>
        public static void WriteException(Exception ex)
        {
            Log.WriteLine(string.Format(Properties.Resources.LogError, ex.Message));
            // Write any and all inner exceptions, until no more found
            Exception innerEx = ex.InnerException;
            while (innerEx != null)
            {
                Log.WriteLine(innerEx.Message);
                innerEx = innerEx.InnerException;
            }

            // Write the stacktrace out to the log file
            Log.WriteLine(ex.StackTrace);
        }

        #endregion WriteException

        #region Write Data Received
        
        /// <summary>
        /// Write out the data received from tachograph smart cards.
        /// </summary>
        /// <param name="data">The data received from a tachograph smart card.</param>
        public static void WriteReaderDataReceived(byte[] data)
        {
            if (Properties.ApplicationSettings.Default.LogReaderDataReceived)
            {
                Log.WriteLine(string.Format(Properties.Resources.ReaderDataReceived,
                    ByteArray.ToHexString(data, " ")));
            }
        }

        /// <summary>
        /// Write out the data sent to tachograph smart cards.
        /// </summary>
        /// <param name="data">The data sent to a tachograph smart card.</param>
        public static void WriteReaderDataSent(byte[] data)
        {
            if (Properties.ApplicationSettings.Default.LogReaderDataSent)
            {
                Log.WriteLine(string.Format(Properties.Resources.ReaderDataSent,
                    ByteArray.ToHexString(data, " ")));
            }
        }

        /// <summary>
        /// Write out the data received from the digiCentral web site.
        /// </summary>
        /// <param name="data">The data received from the digiCentral web site.</param>
        public static void WriteSocketDataReceived(byte[] data)
        {
            if (Properties.ApplicationSettings.Default.LogSocketDataReceived)
            {
                Log.WriteLine(string.Format(Properties.Resources.SocketDataReceived,
                    ByteArray.ToHexString(data, " ")));
            }
            else if (Properties.ApplicationSettings.Default.LogSocketInstructionsReceived)
            {
                Log.WriteLine(string.Format(Properties.Resources.SocketDataReceived,
                    ByteArray.ToHexString(data, 0, 4, " ")));
            }
        }

        /// <summary>
        /// Write out the data sent to the digiCentral web site.
        /// </summary>
        /// <param name="data">The data sent to the digiCentral web site.</param>
        public static void WriteSocketDataSent(byte[] data)
        {
            if (Properties.ApplicationSettings.Default.LogSocketDataSent)
            {
                Log.WriteLine(string.Format(Properties.Resources.SocketDataSent,
                    ByteArray.ToHexString(data, " ")));
            }
            else if (Properties.ApplicationSettings.Default.LogSocketInstructionsSent)
            {
                Log.WriteLine(string.Format(Properties.Resources.SocketDataSent,
                    ByteArray.ToHexString(data, 0, 4, " ")));
            }
        }

        #endregion Write Data Received

        #region WriteLine

        /// <summary>
        /// Writes notes to the log file.
        /// </summary>
        /// <param name="text">The notes to write out to the log file.</param>
        public static void WriteLine(string text)
        {
            Log.WriteLine(text, false);
        }

        /// <summary>
        /// Writes notes to the log file, and optionally to the system event log.
        /// </summary>
        /// <param name="text">The text to write out to the log file.</param>
        /// <param name="copyToEventLog">Optional flag to write the text to the system event log.</param>
        public static void WriteLine(string text, bool copyToEventLog)
        {
            if (!Directory.Exists(Properties.ApplicationSettings.Default.LogFolder))
            {
                Directory.CreateDirectory(Properties.ApplicationSettings.Default.LogFolder);
            }

            if (Environment.UserInteractive)
            {
                Console.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " - " + text);
            }
            else if (copyToEventLog)
            {
                try
                {
                    EventLog.WriteEntry(text);
                }
                catch (Exception ex)
                {
                    try
                    {
                        Log.WriteLineToLogFile(ex.Message);
                    }
                    catch
                    { }
                }
            }

            try
            {
                Log.WriteLineToLogFile(text);
            }
            catch (Exception ex)
            {
                if (Environment.UserInteractive)
                {
                    Console.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " - " + ex.Message);
                }
                else
                {
                    EventLog.WriteEntry(ex.Message);
                }
            }
        }

        private static object fileLock = new object();

        private static void WriteLineToLogFile(string text)
        {
            lock (fileLock)
            {
                using (FileStream fs = new FileStream(
                    Path.Combine(Properties.ApplicationSettings.Default.LogFolder,
                    DateTime.Now.ToString("yyyy-MM-dd") + ".log"), FileMode.Append, FileAccess.Write, FileShare.Read))
                {
                    StreamWriter sw = new StreamWriter(fs);
                    sw.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " - " + text);
                    sw.Close();
                }
            }
        }

        #endregion WriteLine

    }
}
