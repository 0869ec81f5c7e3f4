/*
 * Declares the event handler signature for clipboard events that carry ClipboardEventArgs.
 */
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using fax.Properties;

namespace fax.Ui.Controls
{
	public delegate void ClipboardEventHandler(object sender, ClipboardEventArgs e);
}
