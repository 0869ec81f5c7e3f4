using System.Drawing;
using System.Windows.Forms;

namespace fax.Ui
{
    /// <summary>
    /// The program's window: size, icon, start position, and the mouse-down hook that panels follow
    /// (an IMessageFilter on the program's own messages).
    /// </summary>
    public class MyForm : Form, IMessageFilter
    {
        private const int WM_LBUTTONDOWN = 0x201;
        private const int WM_RBUTTONDOWN = 0x204;

        /// <summary>
        /// Raised on every mouse button pressed in the program's windows
        /// </summary>
        public static event MouseEventHandler MouseHookDown;

        public MyForm()
        {
            Size = new Size(900, 650);
            MinimumSize = new Size(800, 600);
            StartPosition = FormStartPosition.CenterScreen;
            Icon = SystemIcons.Application;
            Application.AddMessageFilter(this);
        }

        public bool PreFilterMessage(ref Message m)
        {
            MouseEventHandler handler = MouseHookDown;
            if ((m.Msg == WM_LBUTTONDOWN || m.Msg == WM_RBUTTONDOWN) && handler != null)
                handler(this, new MouseEventArgs(m.Msg == WM_LBUTTONDOWN ? MouseButtons.Left : MouseButtons.Right, 1, Cursor.Position.X, Cursor.Position.Y, 0));
            return false;
        }

        /// <summary>
        /// Drops the panels that follow the hook, before the main menu is made again
        /// </summary>
        protected void StopMouseHook()
        {
            MouseHookDown = null;
        }
    }
}
