namespace Office2007
{
    /// <summary>
    /// A 2007-or-later host wrapper that faxes the active document by saving it as PDF and
    /// handing it to the fax client.
    /// </summary>
    public interface IPrint
    {
        void SaveDocToPdf();
    }
}
