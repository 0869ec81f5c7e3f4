/*
 * Base for fax history entries: the constructor reads the uuid, formatted number, file uuid and
 * page count from one list item, using empty text or 0 when an attribute is missing. Subclasses
 * override Title, FaxNumber and Timestamp and name their details event. Date renders Timestamp and
 * stays empty while Timestamp is DateTime.MinValue, which is the case unless a subclass overrides
 * it.
 */
using System;
using WeltaLin;

namespace fax.Classes.Fax.Base
{
    /// <summary>
    /// One entry of the fax history, built from one item of its list.
    /// </summary>
    public abstract class Fax
    {
        public string Uuid { get; protected set; }
        public string RecipientNumber { get; protected set; }
        public string FileUuid { get; protected set; }
        public int Pages { get; protected set; }

        public virtual string Title { get { return RecipientNumber; } }
        public virtual string FaxNumber { get { return RecipientNumber; } }
        public virtual string Date { get { return Timestamp != DateTime.MinValue ? Timestamp.ToString() : ""; } }
        public virtual DateTime Timestamp { get { return DateTime.MinValue; } }

        protected Fax(ApiResponse fax)
        {
            Uuid = fax.Get("uuid", "");
            RecipientNumber = fax.Get("formatted_number", "");
            FileUuid = fax.Get("file_uuid", "");
            // A page count that is missing or does not parse as an integer becomes 0.
            Pages = fax.Get("pages", 0);
        }

        public abstract string GetDetailsEvent();

        protected bool FileSuccessfullyDownloaded(DownloadedFile download)
        {
            return download != null && download.State == ApiResultState.Success && download.FileData != null;
        }
    }
}
