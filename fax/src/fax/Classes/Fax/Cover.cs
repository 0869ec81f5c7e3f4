/*
 * Cover is a fax cover page that comes either from a service response or from a dictionary saved
 * in user settings, and the IsDownload flag records which. For a service cover, GetPreview
 * downloads the preview file by PreviewId. It checks the file's length against PreviewSize and its
 * MD5 against PreviewContentMd5, and retries by calling itself when either check fails. A download
 * that passes both checks is saved under a Covers folder, and its path is kept in Preview.
 * SaveParameters writes the fields, plus the current username, under a culture-prefixed key.
 * FaxJob.LoadCovers reads that key back through the dictionary constructor. Equals lets a saved
 * cover and the same cover from the service count as one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using WeltaLin;
using fax.Classes.Misc;
using fax.Classes.User;
using fax.Api;
using System.Diagnostics;

namespace fax.Classes.Fax
{
    public class Cover: IEquatable<Cover>
    {
        private ApiResponse _cover;

        public string Id { get; private set; }
        public string Title { get; private set; }
        public string PreviewId { get; private set; }
        public string ThumbId { get; private set; }
        public string TemplateId { get; private set; }
        public string PreviewSize { get; private set; }
        public string PreviewContentMd5 { get; private set; }
        public string Preview { get; private set; }
        public bool IsDownload { get; private set; }
        
        /// <summary>
        /// Missing keys fall back to "" through Get's default value. Preview stays null until
        /// GetPreview saves the file. IsDownload true tells FaxJob.DownloadCover that this cover
        /// still has to be fetched.
        /// </summary>
        public Cover(ApiResponse cover)
        {
            _cover = cover;
            Title = cover.Get("title", "");
            PreviewId = cover.Get("preview_uuid", "");
            TemplateId = cover.Get("template_uuid", "");
            ThumbId = cover.Get("thumb_uuid", "");
            Id = cover.Get("uuid", "");
            PreviewSize = cover.Get("preview_size", "");
            PreviewContentMd5 = cover.Get("preview_contentmd5", "");
            IsDownload = true;
        }
        /// <summary>
        /// Every key is read with the indexer, so a dictionary that lacks any of these eight keys
        /// throws KeyNotFoundException. The "User" entry written by GetCollection is not read here.
        /// IsDownload false makes DownloadCover return without touching the network, because
        /// Preview already names a local file.
        /// </summary>
        public Cover(Dictionary<string, string> collection)
        {
            Title = collection["Title"];
            PreviewId = collection["PreviewId"];
            TemplateId = collection["TemplateId"];
            ThumbId = collection["ThumbId"];
            Id = collection["Id"];
            PreviewSize = collection["PreviewSize"];
            PreviewContentMd5 = collection["PreviewContentMd5"];
            Preview = collection["Preview"];
            IsDownload = false;
        }
        /// <summary>
        /// The entry goes under CultureID + "Cover", the same key FaxJob.LoadCovers reads, and
        /// Title is passed along with the dictionary.
        /// </summary>
        public void SaveParameters()
        {
            Dictionary<string, string> collection = GetCollection();
            if (collection.Count <= 0)
                return;
            UserConstStrings.Current.Add(ConstantManager.CultureID + "Cover", Title, collection);
        }
        private Dictionary<string, string> GetCollection()
        {
            // The key names match the dictionary constructor, so a saved entry can be read back
            // into a Cover. "User" records the current username, which LoadCovers uses to skip
            // covers saved by other users. Building the dictionary requires
            // DorroLorUser.CurrentUser to be set.
            return new Dictionary<string, string>() { { "Title", Title },
                                                  { "PreviewId", PreviewId },
                                                  { "TemplateId", TemplateId },
                                                  { "ThumbId", ThumbId },
                                                  { "Id", Id },
                                                  { "PreviewSize", PreviewSize },
                                                  { "PreviewContentMd5", PreviewContentMd5},
                                                  { "Preview", Preview },
                                                  { "User", DorroLorUser.CurrentUser.Username} };
        }
        /// <summary>
        /// These two counters belong to the instance and persist across the recursive GetPreview
        /// calls. They count consecutive size mismatches and checksum mismatches separately.
        /// </summary>
        private int repetitionsLength = 0;
        private int repetitionsHash = 0;
        /// <summary>
        /// Returns "" when the preview was checked and saved, and otherwise returns error text.
        /// </summary>
        public string GetPreview()
        {
            DownloadedFile downloadedPreview = CommonApi.GetFile(this.PreviewId);
            // Only a null result is reported through SendErrorMessage and mapped to the generic
            // server error. A failed or empty download returns the download's own ErrorMessage
            // instead.
            if (downloadedPreview == null || downloadedPreview.State != ApiResultState.Success || downloadedPreview.FileData == null)
            {
                string file = "file: fax.Classes.Fax.Cover.cs\n";
                string function = "function: CommonApi.GetFile(PreviewId);\n";
                string valueName = "value: PreviewId == " + this.PreviewId + "\n";
                string cause = "cause: downloadedPreview == null\n";
                string line = "line: 159\n";
                string errorMessage = file + function + valueName + cause + line;
                string message;
                if (downloadedPreview == null)
                {
                    AppUtility.SendErrorMessage(errorMessage, "");
                    message = Ui.frmContainer.ErrServerIncorrect;
                }
                else
                {
                    message = downloadedPreview.ErrorMessage;
                }
                return message;
            }
            else
            {
                
                // The hash is computed before the size check but is only compared after the size
                // has matched.
                string md5 = WeltaLin.ApiUtilities.CalcMD5Data(downloadedPreview.FileData);
                if (this.PreviewSize != "")
                {
                    int size = -1;
                    // TryParse sets size to 0 when PreviewSize is not a number. For example, "abc"
                    // gives 0, so a 2048-byte file counts as a mismatch and is downloaded again.
                    int.TryParse(this.PreviewSize, out size);
                    if (downloadedPreview.FileData.Length != size)
                    {
                        repetitionsLength++;
                        // A mismatch is downloaded again, up to ten times; the retry's result is
                        // this call's, and the counters start again once a download is whole.
                        if (repetitionsLength < 11)
                        {
                            return GetPreview();
                        }
                        else
                        {
                            repetitionsLength = 0;
                            return LanguageConstStrings.Current["ERR_DOWNLOAD_MISMATCH_FILESIZE"];
                        }
                    }
                }
                // An empty PreviewContentMd5 skips the checksum test. Otherwise this branch has
                // the same cap as the size check: the 11th consecutive mismatch resets the counter
                // and returns the checksum error.
                if (this.PreviewContentMd5 != "" && md5 != this.PreviewContentMd5)
                {
                    repetitionsHash++;
                    if (repetitionsHash < 11)
                    {
                        return GetPreview();
                    }
                    else
                    {
                        repetitionsHash = 0;
                        return LanguageConstStrings.Current["ERR_DOWNLOAD_MISMATCH_CHECKSUM"];
                    }
                }
                // The counters are cleared only after a download passes both checks, so the next
                // GetPreview call starts counting from zero.
                repetitionsLength = repetitionsHash = 0;
                // The folder is created on first use; CreateDirectory also creates any missing
                // parent folders of PathDirView.
                string dirPath = Ui.frmContainer.PathDirView + "\\Covers";
                if (!Directory.Exists(dirPath))
                {
                    Directory.CreateDirectory(dirPath);
                }
                try
                {
                    // An exception from saving is returned as the error; Preview keeps its old
                    // value.
                    if (downloadedPreview.SaveTo(dirPath, true))
                    {
                        // Preview is set only when SaveTo reports true. A false result still ends
                        // in "" with Preview unchanged.
                        Preview = dirPath + "\\" + downloadedPreview.Filename;
                    }
                }
                catch (Exception ex) { return ex.Message; }
                return "";
            }
        }
        /// <summary>
        /// Opens the saved preview file with the shell's default handler for its type. An empty
        /// Preview does nothing, and any failure to launch is swallowed.
        /// </summary>
        public void ViewPreview()
        {
            if (Preview == null || Preview.Length == 0)
                return;
            try
            {
                Process.Start(Preview);
            }
            catch { }
        }

        /// <summary>
        /// Id is not compared, so a saved cover and a newly listed one match when their title, size
        /// and checksum agree. List.Contains in FaxJob.ListCovers relies on this method, and other
        /// must not be null.
        /// </summary>
        public bool Equals(Cover other)
        {
            if (this.Title == other.Title && this.PreviewSize == other.PreviewSize && this.PreviewContentMd5 == other.PreviewContentMd5)
                return true;
            return false;
        }
    }
}
