/*
 * Writes a plain-text log file per add-in per day under the user's roaming application data
 * folder. Create must run first: it fixes the file name, makes sure the folder and file exist, and
 * can delete earlier logs. Until then FullName is null and every Log call fails silently.
 * WriteLogFileHeader, Log(object) and LogException all funnel into Log(string), which opens the
 * file, appends one timestamped line and closes it on each call. The file is opened with shared
 * read and write access so parallel add-ins can log to it.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;

namespace OfficeIntegrations
{
    public static class LogFile
    {
        private static string _fileName;
        private static string _location;
        private static string _fullName;

        public static string FileName { get { return _fileName; } }

        public static string Location { get { return _location; } }

        public static string FullName { get { return _fullName; } }

        static LogFile()
        {
            // If APPDATA is unset, Path.Combine throws here and the type fails to initialize.
            _location = Path.Combine(Environment.GetEnvironmentVariable("APPDATA"), "DorroLor Office Integrations");
        }

        public static void Create(string logFileName, bool removeOldLogFiles = true)
        {
            if (String.IsNullOrEmpty(logFileName))
                throw new ArgumentException("logFileName cannot be empty");

            if (String.IsNullOrEmpty(_location))
                _location = Path.Combine(Environment.GetEnvironmentVariable("APPDATA"), "DorroLor Office Integrations");

            if (!Directory.Exists(_location))
                Directory.CreateDirectory(_location);

            // For logFileName Addin the name is Addin_ followed by day, month and four-digit year
            // separated by underscores, then .log, so each day starts a new file.
            _fileName = logFileName + "_" + DateTime.Now.ToString("dd_MM_yyyy") + ".log";
            _fullName = Path.Combine(_location, _fileName);

            try
            {
                //Note: we will not apply append style if file exists 
                if (!File.Exists(_fullName))
                    File.Create(_fullName).Close();
            }
            catch (IOException) //just in case multiple add-ins run write parallel 
            {
            }

            //remove old log files 
            if (removeOldLogFiles)
                RemoveOldLogFiles(_fileName, logFileName);
        }

        /// <summary>
        /// Entries are written without the thread prefix; an operating system name is added only
        /// for versions 5.1, 6.0 and 6.1, and other systems get just the numeric version line.
        /// </summary>
        public static void WriteLogFileHeader(string addinVersion, string officeAppName)
        {
            var osInfo = Environment.OSVersion;
            WriteHeaderEntry("###############################################################################");
            WriteHeaderEntry(officeAppName);
            //addin version
            WriteHeaderEntry("Add-In Version: " + addinVersion);

            //get the os version 
            switch (osInfo.Version.Major)
            {
                // Windows XP start 
                case 5:
                    if (osInfo.Version.Minor == 1) WriteHeaderEntry("Operating System: Windows XP");
                    break;
                // Windows Vista and 7 start 
                case 6:
                    if (osInfo.Version.Minor == 0)
                        WriteHeaderEntry("Operating System: Windows Vista");
                    else if (osInfo.Version.Minor == 1) WriteHeaderEntry("Operating System: Windows 7");
                    break;
            }

            //write os version
            WriteHeaderEntry("Version: " + osInfo.Version);

            //write os architecture
            WriteHeaderEntry("Architecture: " + Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE"));
            WriteHeaderEntry("###############################################################################" + Environment.NewLine);
        }

        /// <summary>
        /// Matching is by substring: every file in the folder whose name contains appName, apart
        /// from the current one, is deleted, including files of other names that merely contain it.
        /// A Delete failure propagates out of Create.
        /// </summary>
        private static void RemoveOldLogFiles(string currentLogFileName, string appName)
        {
            var dirInfo = new DirectoryInfo(Location);
            var logFiles = dirInfo.GetFiles();

            foreach (var file in logFiles)
            {
                if (file.Name.Contains(appName) && !file.Name.Equals(currentLogFileName))
                {
                    file.Delete();
                }
            }
        }

        private static void WriteHeaderEntry(string message)
        {
            Log(message, false);
        }

        /// <summary>
        /// Traces the data of the given object.
        /// </summary>
        /// <param name="o"></param>
        public static void Log(object o)
        {
            // A null o throws here. Primitives log only their value; for other objects each public
            // non-indexer property's name and value go on their own line between marker lines.
            var t = o.GetType();
            //do we have a primitive type, than trace the name of the type and return
            if (t.IsPrimitive)
            {
                Log(o.ToString(), true);
                return;
            }

            var logMessage = "---ObjectInfo of: " + o + "---";

            foreach (var propInfo in t.GetProperties())
            {
                // Indexers take arguments and have no single value to trace.
                if (propInfo.GetIndexParameters().Length > 0)
                    continue;
                logMessage += "[Name] " + propInfo.Name;
                // Property getters that throw raise here, outside the logger's own catch.
                logMessage += " [Value] " + propInfo.GetValue(o, null) + Environment.NewLine;
            }

            logMessage += "----------------------------------";

            Log(logMessage, true);
        }

        public static void Log(string message, bool prefixThreadName = true)
        {
            FileStream fs = null;
            StreamWriter writer = null;
            try
            {
                // Append creates the file if it is missing, and FileShare.ReadWrite lets other
                // writers and readers keep it open meanwhile; any failure, including a null
                // FullName before Create, is swallowed.
                fs = new FileStream(FullName, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);

                writer = new StreamWriter(fs);
                // Timestamps use the round-trip o format; an unnamed thread leaves nothing between
                // Thread: and ].
                if (prefixThreadName)
                    writer.WriteLine(DateTime.Now.ToString("o") + " [Thread:" + Thread.CurrentThread.Name + "] " + message);
                else writer.WriteLine(DateTime.Now.ToString("o") + " " + message);
            }
            catch (Exception)
            {
                //dont do anything if the logger doesnt work
            }
            finally
            {
                if (writer != null)
                    writer.Close();

                if (fs != null)
                    fs.Close();
            }
        }

        public static void LogException(Exception ex)
        {
            // The [Type] line holds the exception's full ToString, which already includes the
            // type, message, stack trace and inner exceptions, so the later lines repeat parts of
            // it.
            if (ex == null) return;
            var exceptionMessage = "";

            //global error handler 
            var nl = Environment.NewLine;
            exceptionMessage += nl;
            exceptionMessage += "[Type] " + ex + nl;
            exceptionMessage += "[Source]" + ex.Source + nl;
            exceptionMessage += "[Message]   " + ex.Message + nl;
            exceptionMessage += "[StackTrace] " + ex.StackTrace + nl;

            Log(exceptionMessage, true);
        }
    }
}
