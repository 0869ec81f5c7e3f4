/*
 * Lays a white, full-size overlay with a centred message over a control while the program waits.
 * At most one instance is shown at a time: Start adds it only when none is up, and Stop removes
 * and disposes it, then clears the shared field so a later Start builds a fresh one.
 */
using System.Drawing;
using System.Windows.Forms;
using fax.Classes.Misc;

namespace fax.Ui
{
    /// <summary>
    /// The overlay shown while the program waits for the server.
    /// </summary>
    public class ucLoading : UserControl
    {
        private static ucLoading _current;
        private Label lblText = new Label();

        private ucLoading(TypeUcLoading type)
        {
            Dock = DockStyle.Fill;
            BackColor = Color.White;
            lblText.Dock = DockStyle.Fill;
            lblText.TextAlign = ContentAlignment.MiddleCenter;
            lblText.Font = new Font(FontFamily.GenericSansSerif, 14);
            string key = type == TypeUcLoading.Start ? "TXT_CONNECTING" : type == TypeUcLoading.Preview ? "MSG_GENERATING_FAX" : "MSG_PLEASE_WAIT";
            lblText.Text = LanguageConstStrings.Current == null ? "..." : LanguageConstStrings.Current[key];
            Controls.Add(lblText);
        }

        public static void Start(Control owner, TypeUcLoading type)
        {
            // A Start while an overlay is shown does nothing, even for another owner or another
            // type.
            if (_current != null)
                return;
            _current = new ucLoading(type);
            owner.Controls.Add(_current);
            _current.BringToFront();
        }

        public static void Stop()
        {
            if (_current == null)
                return;
            _current.Parent.Controls.Remove(_current);
            _current.Dispose();
            _current = null;
        }
    }
}
