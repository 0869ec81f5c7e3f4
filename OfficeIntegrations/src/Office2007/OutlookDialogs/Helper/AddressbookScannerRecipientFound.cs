using Microsoft.Office.Interop.Outlook;

namespace Office2007.OutlookDialogs.Helper
{
    /// <summary>
    /// Raised by the scanner for each contact with a fax number.
    /// </summary>
    public delegate bool AddressbookScannerRecipientFound(string name, string company, string faxNumber, ContactItem contact);
}
