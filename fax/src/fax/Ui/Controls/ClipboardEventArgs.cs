using System;

namespace fax.Ui.Controls
{
    /// <summary>
    /// The data of a clipboard event.
    /// </summary>
    public class ClipboardEventArgs : EventArgs
    {
    }
}
