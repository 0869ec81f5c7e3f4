namespace Office2003
{
    /// <summary>
    /// A 2003 host wrapper that faxes the active document by printing it to the fax printer.
    /// </summary>
    public interface IPrint
    {
        void Print(string printerName);
    }
}
