/*
 * Logs the user in and closes with the main menu as its result, or closes toward sign-up. On load,
 * a saved identifier, if there is one, logs in without typing. The button logs in with the typed
 * name and password and, when "stay logged in" is checked, saves an identifier fetched from the
 * service. Both paths go through LogIn, which shows the loading state and runs the login on a
 * worker thread. It then either closes or shows the error and drops the saved identifier.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using fax.Api;
using fax.Classes.Misc;
using fax.Classes.User;

namespace fax.Ui
{
    /// <summary>
    /// Log in with user name and password (or with the identifier kept by "stay logged in"),
    /// or go to sign up.
    /// </summary>
    public class ucLogin : ucBaseControl
    {
        /// <summary>
        /// This is the key under which the user strings keep the identifier; sign-out in the main
        /// menu removes the same key.
        /// </summary>
        internal const string IdentifierKey = "loginIdentifier";
        private string culture;
        private TextBox txtUsername = new TextBox { Name = "txtUsername", Width = 250 };
        private TextBox txtPassword = new TextBox { Name = "txtPassword", Width = 250, UseSystemPasswordChar = true };
        private CheckBox chkStayLoggedIn = new CheckBox { Name = "chkStayLoggedIn", AutoSize = true };
        private Button btnLogin = new Button { Name = "btnLogin", AutoSize = true };
        private LinkLabel lnkSignUp = new LinkLabel { Name = "lnkSignUp", AutoSize = true };
        private Label lblError = new Label { Name = "lblError", AutoSize = true, ForeColor = System.Drawing.Color.Red };

        public ucLogin(string culture)
        {
            this.culture = culture;
            LanguageConstStrings s = LanguageConstStrings.Current;
            FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, Padding = new Padding(40) };
            panel.Controls.Add(new Label { AutoSize = true, Text = s["TXT_LOGIN_USERNAME"] });
            panel.Controls.Add(txtUsername);
            panel.Controls.Add(new Label { AutoSize = true, Text = s["TXT_LOGIN_PASSWORD"] });
            panel.Controls.Add(txtPassword);
            chkStayLoggedIn.Text = s["TXT_LOGIN_STAYLOGGEDIN"];
            panel.Controls.Add(chkStayLoggedIn);
            btnLogin.Text = s["BTN_LOGIN_SUBMIT"];
            panel.Controls.Add(btnLogin);
            panel.Controls.Add(lblError);
            lnkSignUp.Text = s["BTN_SIGN_UP"];
            panel.Controls.Add(lnkSignUp);
            Controls.Add(panel);
            btnLogin.Click += btnLogin_Click;
            lnkSignUp.LinkClicked += (o, e) => Close(UcResult.SignUp);
            Load += ucLogin_Load;
        }

        void ucLogin_Load(object sender, EventArgs e)
        {
            string identifier = UserConstStrings.Current.Get(IdentifierKey);
            // Only a non-empty saved identifier starts an automatic login; otherwise the form
            // waits for input.
            if (identifier != "")
                LogIn(() => DorroLorUser.LogInFromIdentifier(identifier));
        }

        void btnLogin_Click(object sender, EventArgs e)
        {
            // An empty field gets the same message as an unknown user, and the service is not
            // called.
            if (txtUsername.Text == "" || txtPassword.Text == "")
            {
                lblError.Text = LanguageConstStrings.Current["ERR_USER_NOT_FOUND"];
                return;
            }
            // The values are read here on the UI thread, since the lambda below runs on a worker
            // thread.
            string username = txtUsername.Text, password = txtPassword.Text;
            bool stay = chkStayLoggedIn.Checked;
            LogIn(() =>
            {
                DorroLorUser user = DorroLorUser.LogIn(username, password);
                // The identifier is requested only after the login call has returned without
                // throwing; if that call gave null, LogIn's failure path removes the identifier
                // again.
                if (stay)
                    UserConstStrings.Current.Edit(IdentifierKey, SessionApi.CreateLoginIdentifier()["LoginIdentifier", "identifier"]);
                return user;
            });
        }

        /// <summary>
        /// Logs in on a worker thread; a failure shows the service's or the program's message
        /// </summary>
        void LogIn(Func<DorroLorUser> logIn)
        {
            // Clears the message of an earlier attempt.
            lblError.Text = "";
            LoadData();
            new Thread(() =>
            {
                string error;
                try
                {
                    // A null user becomes the not-found message, and an exception becomes its own
                    // message, so the service's text reaches the user.
                    error = logIn() == null ? LanguageConstStrings.Current["ERR_USER_NOT_FOUND"] : null;
                }
                catch (Exception ex)
                {
                    error = ex.Message;
                }
                // The loading state ends before either outcome is shown.
                StopLoadData();
                if (error == null)
                {
                    Close(UcResult.MainMenu);
                    return;
                }
                // Any failure drops the saved identifier, so the next load does not retry a login
                // that failed.
                UserConstStrings.Current.Remove(IdentifierKey);
                // The label is set through Invoke because this code runs on the worker thread.
                Invoke(new DelegateLoad(() => lblError.Text = error));
            }) { IsBackground = true }.Start();
        }
    }
}
