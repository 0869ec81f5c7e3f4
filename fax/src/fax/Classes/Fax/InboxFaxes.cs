/*
 * InboxFaxes is one received fax, read from a service response, and it maps the sender's name,
 * number and time of receipt onto ProcessedFax's Title, FaxNumber, Date and Timestamp. The
 * constructor also asks NumberInfoApi for the sender's formatted number, with the same
 * report-and-retry steps used elsewhere. On success the formatted number replaces the raw one.
 * GetDetailsEvent names the details event for inbox faxes.
 */
using System;

using WeltaLin;
using fax.Api;
using fax.Classes.Fax.Base;
using fax.Classes.Misc;

namespace fax.Classes.Fax
{
    public sealed class InboxFaxes : ProcessedFax
    {
        public string SenderNumber { get; private set; }
        public string SenderName { get; private set; }
        public DateTime Received { get; private set; }
        public override string Title 
        {
            get
            {
                return SenderName;
            }
        }
        public override string FaxNumber
        {
            get
            {
                return SenderNumber;
            }
        }
        public override string Date
        {
            get
            {
                // DateTime.MinValue is the Get default when "received" is missing, and it is shown
                // as "".
                if (Received != DateTime.MinValue)
                    return Received.ToString();
                return "";
            }
        }
        public override DateTime Timestamp
        {
            get
            {
                return Received;
            }
        }
        public bool IsUnread { get; set; }
        /// <summary>
        /// The base constructor runs first. A fax counts as unread when read_at is missing or only
        /// whitespace. Each fax with a sender number causes at least one network call here, and up
        /// to four when the result is null.
        /// </summary>
        public InboxFaxes(ApiResponse fax, bool loadPreview = true): base(fax)
        {
            RecipientNumber = fax.Get("formatted_number", "");
            SenderName = fax.Get("sendername", "");
            SenderNumber = fax.Get("sender", "");
            FileUuid = fax.Get("file_uuid", "");
            Received = fax.Get("received", DateTime.MinValue);
            string readAt = fax.Get("read_at", "");
            IsUnread = string.IsNullOrEmpty(readAt.Trim());

            if (!string.IsNullOrEmpty(SenderNumber))
            {
                ApiResult result = NumberInfoApi.GetPagePrice(SenderNumber);
                if (result == null)
                {
                    string file = "file: fax.Classes.Fax.InboxFaxes.cs\n";
                    string function = "function: NumberInfoApi.GetPagePrice(FaxNumber);\n";
                    string valueName = "value: FaxNumber == " + this.SenderNumber + "\n";
                    string cause = "cause: result == null\n";
                    string line = "line: 116\n";
                    string errorMessage = file + function + valueName + cause + line;
                    AppUtility.SendErrorMessage(errorMessage, "");

                    for (int i = 0; i < 3; i++)
                    {
                        result = NumberInfoApi.GetPagePrice(SenderNumber);
                        if (result != null)
                            break;
                    }
                    if (result == null)
                    {
                        // After four null results, construction ends with SenderNumber left as
                        // received.
                        return;
                    }
                }
                // A failed lookup keeps the raw sender number, and an empty formatted number does
                // too.
                if (result.State == ApiResultState.Success)
                {
                    string number = result["Price", "formatted_number"];
                    if (number != "")
                        SenderNumber = number;
                }
            }
        }

        public override string ToString()
        {
            return this.SenderName + " " + this.Received.ToString() + Environment.NewLine + this.SenderNumber;
        }

        public override string GetDetailsEvent()
        {
            return "inboxdetails";
        }
    }
}
