/*
 * Saves Outlook attachments, mails and meeting items as files in Common.FilesDirectory and turns
 * their paths into file="..." command-line arguments. AppendAttachments and AppendEmails add each
 * saved path to a shared list. ItemListToCommandlineArgument reads that list and
 * ClearCurrentFilesList empties it, so callers append, build the argument, then clear. Items are
 * written as UTF-8 HTML with a margin style injected into the head. File names come from
 * attachment names or subjects with invalid characters replaced, and a path already in the list is
 * renamed through Common.FileExist.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Win32;

namespace OfficeIntegrations
{
    public class FileHandler
    {
        private const string TMP_SAVED_FILEPATH = @"HKEY_CURRENT_USER\Software\Galvira Software\OutlookAddIn\Temporary Saved Files\";
        private List<string> _currentFilesList;
        /// <summary>
        /// CSS inserted after each saved item's head tag to give the printed page 1.5 cm margins on
        /// every side.
        /// </summary>
        private string _margin = @"<style type=""text/css"">BODY{margin-left:1.5cm;margin-bottom:1.5cm;margin-right:1.5cm;margin-top:1.5cm;}</style>";
        private readonly string _temporarySavedItemsPath;

        //list of file types that are supported to write on a fax
        public static string[] supportedFileTypes;


        public FileHandler()
        {
            // Created on construction so that later saves can assume the directory exists.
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
            if (attachments.Length > 0)
            {
                foreach (var a in attachments)
                {
                    AppendAttachment(a);
                }
            }
        }
        public void AppendAttachment(Attachment a)
        {
            string path = Path.Combine(_temporarySavedItemsPath, RemoveInvalidCharacters(a.FileName));    
            LogFile.Log(a.FileName,true);
            try
            {
                a.SaveAsFile(path);
                // A path is added only after a successful save and never twice; a failed save is
                // logged and skipped.
                if (!_currentFilesList.Contains(path)) _currentFilesList.Add(path);
            }
            catch (System.Exception ex)
            {
                LogFile.LogException(ex);
            }
        }

        /// <summary>
        /// Compares only the lower-cased file name against the entries by suffix, so entries must
        /// be lower case to match. For example, with an entry "pdf", "Report.PDF" becomes
        /// "report.pdf" and matches. While supportedFileTypes is null, every file is unsupported.
        /// </summary>
        public static bool IsSupportedFileType(string file)
        {
            file = file.ToLower();
            if (supportedFileTypes != null)
            {
                for (int i = 0; i < supportedFileTypes.Length; i++)
                {
                    if (file.EndsWith(supportedFileTypes[i]))
                    {
                        return true;
                    }
                }
            }
            return false;

        }

        public void AppendEmails(List<object> selection)
        {
            selection.ForEach(item =>
            {

                // Items that are neither mails nor meeting items are logged and skipped; a mail
                // that fails to save is logged, and the remaining items still run.
                if (!(item is MailItem) && !(item is MeetingItem))
                {
                    LogFile.Log("Item of type: " + Microsoft.VisualBasic.Information.TypeName(item) + " is not supported",true);
                    return;
                }
                if (item is MailItem)
                {
                    MailItem mail = item as MailItem;
                    try
                    {
                        // The pattern matches "<head>" or "<HEAD>" ({1} applies only to the ">"),
                        // and every match becomes "<head>" plus a UTF-8 meta tag and the margin
                        // style; a mixed-case tag such as "<Head>" is left unchanged.
                        var html = Regex.Replace(((_MailItem) mail).HTMLBody, @"(<head>|<HEAD>{1})",
                                                 "<head> <meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\">" + _margin);

                        // The subject names the file; when Subject is null, the name is
                        // "email_from_" followed by the sender's address.
                        SaveEmail(html, ((_MailItem) mail).Subject ?? ("email_from_" + ((_MailItem) mail).SenderEmailAddress));
                    }
                    catch (System.Exception ex)
                    {
                        LogFile.LogException(ex);
                    }
                } else if (item is MeetingItem)
                {
                    MeetingItem meeting = item as MeetingItem;

                    // Outlook itself saves meeting items as HTML; the file is then read back as
                    // windows-1252, given the margin after a lowercase "<head>" and rewritten as
                    // UTF-8.
                    string path = Path.Combine(_temporarySavedItemsPath, RemoveInvalidCharacters(((_MeetingItem) meeting).Subject ?? ("email_from_" + ((_MeetingItem) meeting).SenderEmailAddress)) + ".html");
                    if (_currentFilesList.Contains(path)) path = Common.FileExist(path);
                    ((_MeetingItem) meeting).SaveAs(path, OlSaveAsType.olHTML);
                    try
                    {
                        string html = "";
                        using (StreamReader sr = new StreamReader(path, Encoding.GetEncoding("windows-1252")))
                        {
                            html = sr.ReadToEnd();
                        }

                        html = html.Replace("<head>", "<head>" + _margin);
                        File.WriteAllText(path, html, Encoding.UTF8);
                        _currentFilesList.Add(path);
                    }
                    catch (System.Exception ex)
                    {
                        LogFile.LogException(ex);
                    }
                }
            });
        }

        /// <summary>
        /// Brackets are removed on top of the invalid-character replacement. If the combined path
        /// is too long, the mail is saved again under the base name of a new temporary file from
        /// Path.GetTempFileName. Other errors are only logged, and the path is not added.
        /// </summary>
        private void SaveEmail(string html, string filename)
        {
            try
            {
                filename = RemoveInvalidCharacters(filename);
                filename = filename.Replace("[", "").Replace("]", "");
                string filepath = Path.Combine(_temporarySavedItemsPath, filename + ".html");
                // A second mail with the same subject gets a numbered file of its own.
                if (_currentFilesList.Contains(filepath)) filepath = Common.FileExist(filepath);
                File.WriteAllText(filepath, html, Encoding.UTF8);
                _currentFilesList.Add(filepath);
            }
            catch (PathTooLongException)
            {
                string tmp = Path.GetTempFileName();
                tmp = Path.GetFileNameWithoutExtension(tmp);
                SaveEmail(html, tmp);
            }
            catch (System.Exception ex)
            {
                LogFile.LogException(ex);
            }
        }

        /// <summary>
        /// Each run of characters that are invalid in file names collapses to one underscore, e.g.
        /// "Q1: plan?" becomes "Q1_ plan_".
        /// </summary>
        public static string RemoveInvalidCharacters(string filename)
        {
            string invalidChars = Regex.Escape(new string(Path.GetInvalidFileNameChars()));
            string invalidReStr = string.Format(@"[{0}]+", invalidChars);
            filename = Regex.Replace(filename, invalidReStr, "_");
            return filename;
        }

        /// <summary>
        /// Backslashes are doubled and each path is quoted, in list order and followed by a space.
        /// For example, C:\f\a.html gives file="C:\\f\\a.html", and an empty list gives an empty
        /// string.
        /// </summary>
        public string ItemListToCommandlineArgument()
        {
            string filetocome = "";
            _currentFilesList.ForEach(item =>
                                      {
                                          item = item.Replace(@"\", @"\\");
                                          filetocome += "file=\"" + item + "\" ";
                                      });
            return filetocome;
        }
    }


}
