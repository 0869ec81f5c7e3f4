/*
 * Holds the add-in's user-interface texts as static string properties. The static constructor
 * fills them with English defaults, and Load can then overwrite them from a per-language XML file.
 * Load picks the file from the current culture's two-letter language code, points the shared
 * XmlReader at it, and reads each text from an attribute of the same name on a setting element. A
 * text is replaced only when a non-empty value is found, so a missing file, a missing attribute or
 * an unreadable file leaves the defaults in place. Load repoints XmlReader, which changes the file
 * that later XmlReader calls read.
 */
using System.Linq;
using fax.Classes.Misc;
using System.Globalization;
using System.IO;

namespace AddinUtils
{
    /// <summary>
    /// Because every text is static, each window sees the translated text if it reads after Load
    /// and the default if it reads before.
    /// </summary>
    public static class ConstStrings
    {
        /// <summary>
        /// Runs before the first access to any member, so code that never calls Load still reads
        /// complete English texts rather than nulls.
        /// </summary>
        static ConstStrings()
        {
            SetDefault();
        }

        /// <summary>
        /// Can be called more than once: each call only overwrites texts for which it finds
        /// non-empty values, so a text set by an earlier call stays when a later file lacks that
        /// key.
        /// </summary>
        public static void Load()
        {

            // For a culture such as fr-FR the code is fr, giving the LanguageFiles folder plus
            // \fr.xml, so region variants share one file; the folder itself is not created here.
            string path = OfficeIntegrations.Common.LanguageFiles + @"\" + CultureInfo.CurrentCulture.TwoLetterISOLanguageName + ".xml";

            // Without a file for the language, the method returns before touching XmlReader,
            // leaving every text as it was.
            if (!File.Exists(path))
                return;

            // Open only stores the path in XmlReader's shared static field; each GetParam below
            // reopens and scans the file from its start, so the file is read once per key.
            XmlReader.Open(path);

            // An empty string is also what GetParam returns for a missing attribute or a read or
            // parse error, so all of these cases keep the current text, as does an attribute left
            // empty on purpose.
            string item = "";
            //items which are empty;
            if ((item = GetParam("BTN_SEND")) != "")
                BTN_SEND = item;
            if ((item = GetParam("TITLE_IMPORT_CONTACTS")) != "")
                TITLE_IMPORT_CONTACTS = item;
            if ((item = GetParam("TXT_LOADING_CONTACTS")) != "")
                TXT_LOADING_CONTACTS = item;
            if ((item = GetParam("TXT_WIZARD_TITLE_FILES")) != "")
                TXT_WIZARD_TITLE_FILES = item;
            if ((item = GetParam("TXT_TITLE")) != "")
                TXT_TITLE = item;
            if ((item = GetParam("TXT_SELECT_FAXNUMBER")) != "")
                TXT_SELECT_FAXNUMBER = item;
            if ((item = GetParam("TXT_ERROR_REPORT")) != "")
                TXT_ERROR_REPORT = item;
            if ((item = GetParam("MSG_IMPORT_CONTACTS")) != "")
                MSG_IMPORT_CONTACTS = item;
            if ((item = GetParam("MSG_CONTACT_UPLOAD")) != "")
                MSG_CONTACT_UPLOAD = item;
            if ((item = GetParam("BTN_NO")) != "")
                BTN_NO = item;
            if ((item = GetParam("BTN_CANCEL")) != "")
                BTN_CANCEL = item;
            if ((item = GetParam("BTN_YES")) != "")
                BTN_YES = item;
            if ((item = GetParam("MSG_PLEASE_WAIT")) != "")
                MSG_PLEASE_WAIT = item;
            if ((item = GetParam("TXT_ABORTING")) != "")
                TXT_ABORTING = item;
            if ((item = GetParam("TXT_ERRORREPORT_MESSAGE")) != "")
                TXT_ERRORREPORT_MESSAGE = item;
            if ((item = GetParam("BTN_OK")) != "")
                BTN_OK = item;
            if ((item = GetParam("TXT_BUSINESSFAX")) != "")
                TXT_BUSINESSFAX = item;
            if ((item = GetParam("TXT_HOMEFAX")) != "")
                TXT_HOMEFAX = item;
            if ((item = GetParam("TXT_OTHERFAX")) != "")
                TXT_OTHERFAX = item;
            if ((item = GetParam("MSG_SELECT_FAXNUMBER")) != "")
                MSG_SELECT_FAXNUMBER = item;
            if ((item = GetParam("TXT_HEADER")) != "")
                TXT_HEADER = item;
            if ((item = GetParam("BTN_NEXT")) != "")
                BTN_NEXT = item;
            if ((item = GetParam("TXT_SELECT_FILES")) != "")
                TXT_SELECT_FILES = item;
            if ((item = GetParam("TXT_ATTACHMENT")) != "")
                TXT_ATTACHMENT = item;
            if ((item = GetParam("TXT_EMAILANDATTACHMENT")) != "")
                TXT_EMAILANDATTACHMENT = item;
            if ((item = GetParam("TXT_ONLYEMAIL")) != "")
                TXT_ONLYEMAIL = item;
            if ((item = GetParam("TXT_ONLYATTACHMENT")) != "")
                TXT_ONLYATTACHMENT = item;
            if ((item = GetParam("TXT_COLUMNHEADER_FILENAME")) != "")
                TXT_COLUMNHEADER_FILENAME = item;
            if ((item = GetParam("TXT_COLUMNHEADER_SIZE")) != "")
                TXT_COLUMNHEADER_SIZE = item;
            if ((item = GetParam("TXT_SENDITEMSQUESTION")) != "")
                TXT_SENDITEMSQUESTION = item;
            if ((item = GetParam("TXT_ALTERNATIVENUMBER")) != "")
                TXT_ALTERNATIVENUMBER = item;
            if ((item = GetParam("TXT_SEARCH")) != "")
                TXT_SEARCH = item;
            if ((item = GetParam("TXT_CONTACTNAME")) != "")
                TXT_CONTACTNAME = item;
            if ((item = GetParam("TXT_COMPANY_NAME")) != "")
                TXT_COMPANY_NAME = item;
            if ((item = GetParam("TXT_FAX_NUMBER")) != "")
                TXT_FAX_NUMBER = item;
            if ((item = GetParam("TITLE_LOADING")) != "")
                TITLE_LOADING = item;
            if ((item = GetParam("BTN_START_IMPORT")) != "")
                BTN_START_IMPORT = item;
            if ((item = GetParam("TXT_SUBTEXT")) != "")
                TXT_SUBTEXT = item;
            // The default text of this prompt carries a literal {filename} token that this class
            // never substitutes.
            if ((item = GetParam("MSG_UNSUPPORTED_ATTACHMENT_PROMPT")) != "")
                MSG_UNSUPPORTED_ATTACHMENT_PROMPT = item;
        }

        /// <summary>
        /// Setters are private, so texts change only through SetDefault and Load, and every key
        /// Load looks up has the same name as the property it fills.
        /// </summary>
        public static string BTN_SEND { get; private set; }
        public static string TITLE_IMPORT_CONTACTS { get; private set; }
        public static string TXT_LOADING_CONTACTS { get; private set; }
        public static string TXT_WIZARD_TITLE_FILES { get; private set; }
        public static string TXT_TITLE { get; private set; }
        public static string TXT_SELECT_FAXNUMBER { get; private set; }
        public static string TXT_ERROR_REPORT { get; private set; }
        public static string MSG_IMPORT_CONTACTS { get; private set; }
        public static string MSG_CONTACT_UPLOAD { get; private set; }
        public static string BTN_NO { get; private set; }
        public static string BTN_CANCEL { get; private set; }
        public static string BTN_YES { get; private set; }
        public static string MSG_PLEASE_WAIT { get; private set; }
        public static string TXT_ABORTING { get; private set; }
        public static string TXT_ERRORREPORT_MESSAGE { get; private set; }
        public static string BTN_OK { get; private set; }
        public static string TXT_BUSINESSFAX { get; private set; }
        public static string TXT_HOMEFAX { get; private set; }
        public static string TXT_OTHERFAX { get; private set; }
        public static string MSG_SELECT_FAXNUMBER { get; private set; }
        public static string TXT_HEADER { get; private set; }
        public static string BTN_NEXT { get; private set; }
        public static string TXT_SELECT_FILES { get; private set; }
        public static string TXT_ATTACHMENT { get; private set; }
        public static string TXT_EMAILANDATTACHMENT { get; private set; }
        public static string TXT_ONLYEMAIL { get; private set; }
        public static string TXT_ONLYATTACHMENT { get; private set; }
        public static string TXT_COLUMNHEADER_FILENAME { get; private set; }
        public static string TXT_COLUMNHEADER_SIZE { get; private set; }
        public static string TXT_SENDITEMSQUESTION { get; private set; }
        public static string TXT_ALTERNATIVENUMBER { get; private set; }
        public static string TXT_SEARCH { get; private set; }
        public static string TXT_CONTACTNAME { get; private set; }
        public static string TXT_COMPANY_NAME { get; private set; }
        public static string TXT_FAX_NUMBER { get; private set; }
        public static string TITLE_LOADING { get; private set; }
        public static string BTN_START_IMPORT { get; private set; }
        public static string TXT_SUBTEXT { get; private set; }
        public static string MSG_UNSUPPORTED_ATTACHMENT_PROMPT { get; private set; }


        /// <summary>
        /// Looks up attribute attrname on setting elements of whatever file XmlReader was last
        /// opened on, returning the first match in document order, or an empty string when there is
        /// none or reading fails.
        /// </summary>
        private static string GetParam(string attrname)
        {
            return XmlReader.GetParam("setting", attrname);
        }

        /// <summary>
        /// Assigns the English fallback for every property; \n inside a text marks a line break and
        /// \" an embedded quote.
        /// </summary>
        private static void SetDefault()
        {
            BTN_SEND = "Send Fax";
            TITLE_IMPORT_CONTACTS = "Import contacts";
            TXT_LOADING_CONTACTS = "Loading contacts";
            TXT_WIZARD_TITLE_FILES = "Select Files";
            TXT_TITLE = "Select Recipients";
            TXT_SELECT_FAXNUMBER = "Select a faxnumber";
            TXT_ERROR_REPORT = "DorroLor Error Reporting";
            MSG_IMPORT_CONTACTS = "Contacts will be imported to the folder \"Outlook Contacts\".\nAre you sure you want to import your Outlook Contacts?";
            MSG_CONTACT_UPLOAD = "DorroLor for Outlook allows you to\nimport your Outlook Contacts into the DorroLor Addressbook.\nDo you want to upload your contacts now?";
            BTN_NO = "No";
            BTN_CANCEL = "Cancel";
            BTN_YES = "Yes";
            MSG_PLEASE_WAIT = "DorroLor is searching your Outlook contacts for fax numbers.\nPlease wait, this may take a moment.";
            TXT_ABORTING = "Aborting..";
            TXT_ERRORREPORT_MESSAGE = "There was an error with DorroLor for Outlook. An error report has been generated and will now be sent, it will help us fix the problem. It does not contain any personal data. Apologies for any inconveniences. Do you want to send the error report?";
            BTN_OK = "Ok";
            TXT_BUSINESSFAX = "Business Fax";
            TXT_HOMEFAX = "Home Fax";
            TXT_OTHERFAX = "Other Fax";
            MSG_SELECT_FAXNUMBER = "Choose a faxnumber from the list below.\nThen click \"Send fax\".";
            TXT_HEADER = "Send a fax with DorroLor";
            BTN_NEXT = "Next";
            TXT_SELECT_FILES = "Send a fax quickly. Select what you wish to send and which attachment(s). Then click \"Next\" to \nselect the recipient(s).";
            TXT_ATTACHMENT = "Attachments";
            TXT_EMAILANDATTACHMENT = "Email and attachment";
            TXT_ONLYEMAIL = "Only email";
            TXT_ONLYATTACHMENT = "Only attachment";
            TXT_COLUMNHEADER_FILENAME = "Filename";
            TXT_COLUMNHEADER_SIZE = "Size(MByte)";
            TXT_SENDITEMSQUESTION = "What do you want to fax?";
            TXT_ALTERNATIVENUMBER = "Want to enter a number manually, click \"Send fax\" to do this in the DorroLor application.";
            TXT_SEARCH = "Search";
            TXT_CONTACTNAME = "Contact name";
            TXT_COMPANY_NAME = "Company name";
            TXT_FAX_NUMBER = "Fax number";
            TITLE_LOADING = "Loading";
            BTN_START_IMPORT = "Import";
            TXT_SUBTEXT = "Select the recipients from the list of fax numbers below.\nWhen you are finished click \"Send Fax\".";
            MSG_UNSUPPORTED_ATTACHMENT_PROMPT = "There is a file of unsupported type {filename} attached the email. Click Yes if you like to continue wit other attached files or click No if you like to drop the entire fax.";
        }
    }

}
