/*
 * Base for faxes that have history notes and a page preview. The constructor loads the notes from
 * FaxHistoryApi right after the base constructor runs. NewestNote prefers a locally set value and
 * otherwise gives the first loaded note. GetPagePreview reuses a cached PNG named after the uuid
 * in the Preview folder, or downloads one, and sets PreviewFile on success.
 */
#region

using System.IO;
using fax.Api;
using fax.Ui;
using WeltaLin;

#endregion

namespace fax.Classes.Fax.Base
{
    public abstract class ProcessedFax : Fax
    {
        #region Fields

        /// <summary>
        /// Note set locally; when non-empty it takes precedence over the loaded list.
        /// </summary>
        string _note;

        #endregion

        #region Constructors

        public ProcessedFax(ApiResponse fax) : base(fax)
        {
            LoadFaxNotes();
        }

        #endregion

        #region Properties

        public string PreviewFile { get; protected set; }
        public ApiList Notes { get; private set; }

        /// <summary>
        /// Setting null or "" makes the getter fall back to the "note" field of Notes[0], or ""
        /// when there are no notes.
        /// </summary>
        public string NewestNote
        {
            get
            {
                if (string.IsNullOrEmpty(_note))
                {
                    if ((Notes != null) && (Notes.Count > 0))
                        return Notes[0].Get("note", "");
                    return "";
                }
                return _note;
            }
            set { _note = value; }
        }

        #endregion

        #region Methods

        public void LoadFaxNotes()
        {
            // Locking on the instance keeps two reloads of the same fax from running at once.
            lock (this)
            {
                Notes = FaxHistoryApi.ListFaxNotes(Uuid);
            }
        }

        public void GetPagePreview(int maxWidth, int maxHeight)
        {
            DownloadPagePreview(maxWidth, maxHeight);
        }

        /// <summary>
        /// Any failure leaves PreviewFile unchanged.
        /// </summary>
        void DownloadPagePreview(int maxWidth, int maxHeight)
        {
            DownloadedFile download = null;
            try
            {
                // The cache is keyed only by uuid, so the size limits are ignored once a file
                // exists.
                if (System.IO.File.Exists(frmContainer.PathDirView + "\\Preview\\" + Uuid + ".png"))
                {
                    PreviewFile = frmContainer.PathDirView + "\\Preview\\" + Uuid + ".png";
                    return;
                }
                download = CommonApi.GetPagePreview(Uuid, maxWidth, maxHeight);
                download.SaveTo(Uuid + ".png", frmContainer.PathDirView + "\\Preview\\", true);
            }
            catch
            {
                return;
            }
            // The path uses the downloaded file's own name rather than the name it was saved as.
            if (FileSuccessfullyDownloaded(download))
                PreviewFile = frmContainer.PathDirView + "\\Preview\\" + download.Filename;
        }

        #endregion
    }
}
