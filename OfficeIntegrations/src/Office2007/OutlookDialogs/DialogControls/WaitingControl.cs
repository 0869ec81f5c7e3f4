/*
 * Builds a fixed-size page that stacks a bold loading title, a status label, a marquee progress
 * bar and a Cancel button from top to bottom. Cancel only sets the scanner's static abort flag and
 * switches the label to the aborting text; the reading must notice the flag itself. SetDefaultText
 * restores the please-wait wording.
 */
using System.Drawing;
using System.Windows.Forms;
using AddinUtils;
using Office2007.OutlookDialogs.Helper;

namespace Office2007.OutlookDialogs.DialogControls
{
    /// <summary>
    /// The page shown while the contacts are read from Outlook; Cancel stops the reading.
    /// </summary>
    public class WaitingControl : UserControl
    {
        public static bool isLoading { get; set; }

        private Label lblText = new Label { Name = "lblText", AutoSize = true };

        public WaitingControl()
        {
            FlowLayoutPanel body = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, Padding = new Padding(10) };
            body.Controls.Add(new Label { Text = ConstStrings.TITLE_LOADING, AutoSize = true, Font = new Font(Font, FontStyle.Bold) });
            body.Controls.Add(lblText);
            body.Controls.Add(new ProgressBar { Style = ProgressBarStyle.Marquee, Width = 300 });
            Button btnCancel = new Button { Name = "btnCancel", Text = ConstStrings.BTN_CANCEL, AutoSize = true };
            // The click closes nothing; the label change only shows that the cancel was taken
            // while the scan winds down.
            btnCancel.Click += (o, e) =>
            {
                AddressbookScanner.AbortScanning = true;
                lblText.Text = ConstStrings.TXT_ABORTING;
            };
            body.Controls.Add(btnCancel);
            Controls.Add(body);
            // Dialog.ShowControl copies this Size into the window's client area, so it sets the
            // dialog's size.
            Size = new Size(340, 170);
            SetDefaultText();
        }

        public void SetDefaultText()
        {
            lblText.Text = ConstStrings.MSG_PLEASE_WAIT + "\n" + ConstStrings.TXT_LOADING_CONTACTS;
        }
    }
}
