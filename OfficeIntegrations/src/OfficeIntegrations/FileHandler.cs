/*
 * Collects files for a fax job in a working directory. Attachments and mail or meeting items are
 * written there as files, and each written path is recorded in _currentFilesList.
 * ItemListToCommandlineArgument turns that list into file="…" arguments. Callers must clear the
 * list between jobs with ClearCurrentFilesList, because the list decides when a new file needs a
 * different name. HTML output receives a UTF-8 declaration and page margins.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Office.Interop.Outlook;
using Microsoft.VisualBasic;

namespace OfficeIntegrations
{
    public class FileHandler
    {
        const string TMP_SAVED_FILEPATH = @"HKEY_CURRENT_USER\Software\Galvira Software\OutlookAddIn\Temporary Saved Files\";

        private List<string> _currentFilesList;
        private string _temporarySavedItemsPath;
        /// <summary>
        /// Inserted right after the head tag of saved mails and meetings, giving each printed page
        /// 1.5 cm margins.
        /// </summary>
        private string _margin = "<style type=\"text/css\">BODY{margin-left:1.5cm;margin-bottom:1.5cm;margin-right:1.5cm;margin-top:1.5cm;}</style>";

        public FileHandler()
        {
            // The working directory is created at construction, so later saves can assume it
            // exists.
            _temporarySavedItemsPath = Common.FilesDirectory;
            if (!Directory.Exists(_temporarySavedItemsPath))
                Directory.CreateDirectory(_temporarySavedItemsPath);

            _currentFilesList = new List<string>();
        }
        public void ClearCurrentFilesList()
        {
            _currentFilesList.Clear();
        }


        public void AppendAttachments(Attachment[] attachments)
        {
            if (attachments.Length != 0)
                foreach (var a in attachments)
                    AppendAttachment(a);
        }

        public void AppendAttachment(Attachment a)
        {
            // The attachment's name is sanitized, then checked against the working directory
            // before saving, so that a name which resolves outside it is not written.
            string path = Path.Combine(_temporarySavedItemsPath, RemoveInvalidCharacters(a.FileName));
            LogFile.Log(a.FileName,true);
            try
            {
                if (!IsInsideDirectory(path, _temporarySavedItemsPath))
                    return;
                a.SaveAsFile(path);
                // An attachment saved twice overwrites its file and is listed only once. Save
                // errors are swallowed, and such an attachment is left out.
                if (!_currentFilesList.Contains(path))
                    _currentFilesList.Add(path);
            }
            catch (System.Exception) { }
        }

        private static bool IsInsideDirectory(string path, string baseDir)
        {
            // The trailing separator stops a sibling from matching by prefix: with base C:\tmp,
            // C:\tmp2\x gives false while C:\tmp\x gives true. An empty base means the current
            // directory.
            string fullBase = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
        }

        public static string[] supportedFileTypes;

        /// <summary>
        /// Suffix match on the lowered name, so entries in supportedFileTypes must be lower case to
        /// match. A null list gives false.
        /// </summary>
        public static bool IsSupportedFileType(string file)
        {
            file = file.ToLower();

            if (supportedFileTypes != null)
                for (int i = 0; i < supportedFileTypes.Length; i++)
                    if (file.EndsWith(supportedFileTypes[i]))
                        return true;

            return false;
        }

        public void AppendEmails(List<object> selection) 
        {
            selection.ForEach((item) =>
            {
                // Items other than mails and meetings are logged and skipped.
                if (!(item is MailItem || item is MeetingItem))
                {
                    LogFile.Log("Item of type: " + Information.TypeName(item) + " is not supported", true);
                    return;
                }

                if (item is MailItem)
                {
                    MailItem mail = item as MailItem;
                    try
                    {
                        // Inserts the charset meta tag and margins after <head> or <HEAD>. A
                        // failure here skips just this mail.
                        string htmlStr = Regex.Replace(mail.HTMLBody, "(<head>|<HEAD>{1})", "<head> <meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\">" + _margin);
                        SaveEmail(htmlStr, mail.Subject ?? "email_from_" + mail.SenderEmailAddress);
                    }
                    catch (System.Exception) { }
                }
                else if (item is MeetingItem)
                {
                    MeetingItem meeting = item as MeetingItem;
                   

                    // Named after the subject or, without one, after the sender. A name already
                    // used in this job is replaced through Common.FileExist.
                    string path = Path.Combine(_temporarySavedItemsPath, RemoveInvalidCharacters((meeting.Subject ?? "email_from_" + meeting.SenderEmailAddress)) + ".html");
                    if (_currentFilesList.Contains(path))
                        path = Common.FileExist(path);

                    // Outlook writes the HTML itself. The file is then read back as windows-1252
                    // and rewritten as UTF-8 with the margins inserted.
                    meeting.SaveAs(path, OlSaveAsType.olHTML);
                    try
                    {
                        string html = "";
                        using (StreamReader sr = new StreamReader(path,Encoding.GetEncoding("windows-1252")))
                            html = sr.ReadToEnd();
                        html = html.Replace("<head>", "<head>" + _margin);

                        File.WriteAllText(path, html,Encoding.UTF8);
                        _currentFilesList.Add(path);
                    }
                    catch (System.Exception e)
                    {
                        LogFile.LogException(e);
                    }
                }
            });

        }

        private void SaveEmail(string html, string filename)
        {
            try
            {
                filename = RemoveInvalidCharacters(filename);
                // Square brackets are removed on top of the invalid file-name characters.
                filename = filename.Replace("[", "").Replace("]", "");

                string path = Path.Combine(_temporarySavedItemsPath, filename + ".html");
                // A second mail with the same subject gets a numbered file of its own.
                if (_currentFilesList.Contains(path))
                    path = Common.FileExist(path);
                File.WriteAllText(path, html, Encoding.UTF8);
                _currentFilesList.Add(path);
            }
            catch (PathTooLongException)
            {
                // If the path is too long, the mail is retried under the short name of a fresh
                // temp file.
                string tmp = Path.GetTempFileName();
                tmp = Path.GetFileNameWithoutExtension(tmp);
                SaveEmail(html, tmp);
            }
            catch (System.Exception e)
            { 
                LogFile.LogException(e);
            }
        }

        public static string RemoveInvalidCharacters(string filename)
        {
            string escaped = Regex.Escape(new string(Path.GetInvalidFileNameChars()));
            string regex = String.Format("[{0}]+", escaped);
            // Each run of invalid characters becomes a single underscore, so "a:?b" gives "a_b".
            filename = Regex.Replace(filename, regex, "_");

            return filename;
        }

        public string ItemListToCommandlineArgument()
        {
            string filetocome = "";
            _currentFilesList.ForEach((item) => {
                // Backslashes are doubled and each path is quoted with a trailing space, so
                // C:\t\a.html gives file="C:\\t\\a.html" followed by a space.
                item = item.Replace("\\", "\\\\");
                filetocome = filetocome + "file=\"" + item + "\" ";
            });

            return filetocome;
        }
    }
}
