/*
 * Shows the installed and available versions and the release text of an update for either the
 * program or the Office integration, and lets the user take it or defer it. Accepting opens the
 * link and ends the screen with Close. Deferring ends it with CheckVersionOffice after the client
 * check, so the Office check follows, or with Login after the Office check.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using fax.Classes;
using fax.Classes.Misc;

namespace fax.Ui
{
    /// <summary>
    /// Offers a newer version of the program or of the Office add-in: "update" opens its link in the
    /// browser and closes the program, "later" goes on (client: to the Office check; Office: to login).
    /// </summary>
    public class ucCheckVersion : ucBaseControl
    {
        private enumCheckVersion kind;
        private string link;

        /// <summary>
        /// info must hold the keys link, version and release; a missing key throws
        /// KeyNotFoundException while the screen is built.
        /// </summary>
        public ucCheckVersion(Dictionary<string, string> info, enumCheckVersion kind)
        {
            this.kind = kind;
            link = info["link"];
            LanguageConstStrings s = LanguageConstStrings.Current;
            FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, Padding = new Padding(40) };
            // The installed version comes from the running program for the client check and from
            // frmContainer for any other kind.
            string installed = kind == enumCheckVersion.Client ? Application.ProductVersion : frmContainer.OfficeIntegrationsVersion;
            panel.Controls.Add(new Label { Name = "lblMessage", AutoSize = true, Text = s[kind == enumCheckVersion.Client ? "MSG_UPDATE_NEEDED" : "MSG_UPDATE_MSOFFICE_AVAILABLE"] });
            panel.Controls.Add(new Label { AutoSize = true, Text = s["TXT_UPDATE_INSTALLED"] + " " + installed });
            panel.Controls.Add(new Label { Name = "lblVersion", AutoSize = true, Text = s["TXT_UPDATE_CURRENT"] + " " + info["version"] });
            panel.Controls.Add(new Label { Name = "lblDate", AutoSize = true, Text = s["TXT_UPDATE_DATE"] + " " + info["release"] });
            Button btnUpdate = new Button { Name = "btnUpdate", AutoSize = true, Text = s["BTN_YES"] };
            Button btnLater = new Button { Name = "btnLater", AutoSize = true, Text = s["BTN_UPDATE_LATER"] };
            btnUpdate.Click += (o, e) => { BrowserProcess.Get(link, false).Start(""); Close(UcResult.Close); };
            btnLater.Click += (o, e) => Close(this.kind == enumCheckVersion.Client ? UcResult.CheckVersionOffice : UcResult.Login);
            panel.Controls.Add(btnUpdate);
            panel.Controls.Add(btnLater);
            Controls.Add(panel);
        }
    }
}
