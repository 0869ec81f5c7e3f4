/*
 * Registers a new user and closes with the main menu as its result, or goes back to login. The
 * button checks the fields in a fixed order and shows the message of the first rule that fails.
 * Only when all checks pass does it create the user on a worker thread with the program's culture;
 * it closes on success and shows the exception's message on failure.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using fax.Classes.Misc;
using fax.Classes.User;

namespace fax.Ui
{
    /// <summary>
    /// Sign up with name, e-mail and password twice, or go back to login.
    /// </summary>
    public class ucSignUp : ucBaseControl
    {
        private TextBox txtName = new TextBox { Name = "txtName", Width = 250 };
        private TextBox txtEmail = new TextBox { Name = "txtEmail", Width = 250 };
        private TextBox txtPassword = new TextBox { Name = "txtPassword", Width = 250, UseSystemPasswordChar = true };
        private TextBox txtPasswordRepeat = new TextBox { Name = "txtPasswordRepeat", Width = 250, UseSystemPasswordChar = true };
        private Button btnSubmit = new Button { Name = "btnSubmit", AutoSize = true };
        private LinkLabel lnkBack = new LinkLabel { Name = "lnkBack", AutoSize = true };
        private Label lblError = new Label { Name = "lblError", AutoSize = true, ForeColor = System.Drawing.Color.Red };

        public ucSignUp()
        {
            LanguageConstStrings s = LanguageConstStrings.Current;
            FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, Padding = new Padding(40) };
            panel.Controls.Add(new Label { AutoSize = true, Text = s["TXT_REGISTER_TITLE"] });
            panel.Controls.Add(new Label { AutoSize = true, Text = s["TXT_NAME"] });
            panel.Controls.Add(txtName);
            panel.Controls.Add(new Label { AutoSize = true, Text = s["TXT_EMAIL"] });
            panel.Controls.Add(txtEmail);
            panel.Controls.Add(new Label { AutoSize = true, Text = s["TXT_REGISTER_PASSWORD"] });
            panel.Controls.Add(txtPassword);
            panel.Controls.Add(new Label { AutoSize = true, Text = s["TXT_PORTAL_PASSWORD_REPEAT"] });
            panel.Controls.Add(txtPasswordRepeat);
            btnSubmit.Text = s["BTN_REGISTER_SUBMIT"];
            panel.Controls.Add(btnSubmit);
            panel.Controls.Add(lblError);
            lnkBack.Text = s["BTN_BACK"];
            panel.Controls.Add(lnkBack);
            Controls.Add(panel);
            btnSubmit.Click += btnSubmit_Click;
            lnkBack.LinkClicked += (o, e) => Close(UcResult.Login);
        }

        void btnSubmit_Click(object sender, EventArgs e)
        {
            LanguageConstStrings s = LanguageConstStrings.Current;
            // Name and e-mail are checked after trimming, so a field holding only spaces counts as
            // empty; passwords are never trimmed.
            if (txtName.Text.Trim() == "")
                lblError.Text = s["ERR_NAME_REQUIRED"];
            else if (txtEmail.Text.Trim() == "")
                lblError.Text = s["ERR_EMAIL_REQUIRED"];
            else if (txtPassword.Text == "")
                lblError.Text = s["ERR_PASSWORD_TOO_SHORT"];
            else if (txtPassword.Text != txtPasswordRepeat.Text)
                lblError.Text = s["ERR_PASS_CONFIRM_MISMATCH"];
            else
            {
                // Clears a message from an earlier attempt once all checks pass.
                lblError.Text = "";
                // The values are copied on the UI thread, and the worker below uses only these
                // copies.
                string name = txtName.Text.Trim(), email = txtEmail.Text.Trim(), password = txtPassword.Text;
                LoadData();
                new Thread(() =>
                {
                    try
                    {
                        // The culture sent is ConstantManager.CultureID, not anything entered on
                        // this form.
                        DorroLorUser.Create(name, password, email, ConstantManager.CultureID);
                        // The loading state is stopped in both outcomes, before closing or before
                        // showing the error.
                        StopLoadData();
                        Close(UcResult.MainMenu);
                    }
                    catch (Exception ex)
                    {
                        StopLoadData();
                        // The error is set through Invoke because the catch runs on the worker
                        // thread.
                        Invoke(new DelegateLoad(() => lblError.Text = ex.Message));
                    }
                }) { IsBackground = true }.Start();
            }
        }
    }
}
