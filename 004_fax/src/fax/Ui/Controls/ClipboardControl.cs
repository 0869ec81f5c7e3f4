using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using fax.Classes.FileTable;
using fax.Classes.PaginationController;
using fax.Classes.PaginationController.Base;
using fax.Properties;
using fax.Ui.Controls.FilePanelItem;
using fax.Ui.ControlsInterfaces;
using fax.Ui.Panel;

namespace fax.Ui.Controls
{
	/// <summary>
	/// Handler for clipboard events, given the sender and event data.
	/// </summary>
	public delegate void ClipboardEventHandler(object sender, ClipboardEventArgs e);
}
