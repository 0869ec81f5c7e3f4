/*
 * Appends timestamped lines to a log file in the user's local application data folder, which the
 * static constructor creates empty if absent; write failures are ignored.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace fax.Classes.Misc
{
    public class Logger
    {
        private static string _logFile;
        static Logger()
        {
            _logFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "dorrolor_win7.log");

            if (!File.Exists(_logFile))
            {
                File.Create(_logFile).Close();
            }
        }

        public static void Append(string message)
        {
            try
            {
                using (FileStream fs = File.Open(_logFile, FileMode.Append))
                {
                    // Each line starts with a round-trip timestamp; GetBytes adds no byte-order
                    // mark, so appended lines carry none.
                    byte[] message_bytes = new UTF8Encoding(true).GetBytes(DateTime.Now.ToString("o") + "  " + message + Environment.NewLine);
                    fs.Write(message_bytes, 0, message_bytes.Length);
                }
            }
            catch
            {
            }
        }
    }
}
