/*
 * Shows up to three fax numbers for one recipient as radio buttons and turns the chosen one into a
 * command-line argument. The constructor puts a "+" in front of each number, then fills the
 * buttons from the top so that the visible choices have no gaps, and sets the label and button
 * texts. SelectedFaxnumber reads the checked button, and GetCmdArg joins that number with the
 * recipient name the constructor stored.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Office2007.OutlookDialogs.Helper;

namespace Office2007.OutlookDialogs.Dialogs
{
    public partial class SelectFaxNumber : UserControl
    {
        #region Members

        private bool _currentlyShown = false;
        private String _recipientname = "";
        #endregion

        #region Properties

        public bool CurrentlyShown
        {
            get { return _currentlyShown; }
            set { _currentlyShown = value; }
        }

        public String SelectedFaxnumber
        {
            get
            {
                // The buttons are checked in the order one, two, three, and the first checked one
                // with text wins. The regex drops everything except digits and "+", so letters,
                // spaces and parentheses are removed. If no button with text is checked, the
                // result is an empty string.
                if (!String.IsNullOrEmpty(rbFaxNumberOne.Text) && rbFaxNumberOne.Checked)
                {
                    return Regex.Replace(rbFaxNumberOne.Text, @"[^\d+]", "");
                }
                else if (!String.IsNullOrEmpty(rbFaxNumberTwo.Text) && rbFaxNumberTwo.Checked)
                {
                    return Regex.Replace(rbFaxNumberTwo.Text, @"[^\d+]", "");
                }
                else if (!String.IsNullOrEmpty(rbFaxNumberThree.Text) && rbFaxNumberThree.Checked)
                {
                    return Regex.Replace(rbFaxNumberThree.Text, @"[^\d+]", "");
                }
                return "";
            }
        }

        #endregion

        #region Construction / Destruction

        public SelectFaxNumber(String businessFax, String homeFax, String otherFax, String recipientname)
        {
            InitializeComponent();
            try
            {
                // Each non-empty number without a leading "+" gets one, so "4930123" becomes
                // "+4930123". Null or empty numbers are left alone and get no button.
                if (!String.IsNullOrEmpty(businessFax) && !businessFax.StartsWith("+"))
                {
                    businessFax = "+" + businessFax;
                }
                if (!String.IsNullOrEmpty(homeFax) && !homeFax.StartsWith("+"))
                {
                    homeFax = "+" + homeFax;
                }
                if (!String.IsNullOrEmpty(otherFax) && !otherFax.StartsWith("+"))
                {
                    otherFax = "+" + otherFax;
                }
                if (!String.IsNullOrEmpty(businessFax))
                {
                    rbFaxNumberOne.Text = AddinUtils.ConstStrings.TXT_BUSINESSFAX + " (" + businessFax + ")";
                    rbFaxNumberOne.Visible = true;
                }
                // Each later number takes the first free button. With no business fax, the home
                // fax goes to button one. With only a business and an other fax, the other fax
                // goes to button two and button three stays hidden.
                if (!String.IsNullOrEmpty(homeFax))
                {
                    String homeFaxString = AddinUtils.ConstStrings.TXT_HOMEFAX;

                    if (rbFaxNumberOne.Visible)
                    {
                        rbFaxNumberTwo.Text = homeFaxString + " (" + homeFax + ")";
                        rbFaxNumberTwo.Visible = true;
                    }
                    else
                    {
                        rbFaxNumberOne.Text = homeFaxString + " (" + homeFax + ")";
                        rbFaxNumberOne.Visible = true;
                    }
                }
                if (!String.IsNullOrEmpty(otherFax))
                {
                    String otherFaxString = AddinUtils.ConstStrings.TXT_OTHERFAX;

                    if (rbFaxNumberOne.Visible && rbFaxNumberTwo.Visible)
                    {
                        rbFaxNumberThree.Text = otherFaxString + " (" + otherFax + ")";
                        rbFaxNumberThree.Visible = true;
                    }
                    else if (rbFaxNumberOne.Visible && !rbFaxNumberTwo.Visible)
                    {
                        rbFaxNumberTwo.Text = otherFaxString + " (" + otherFax + ")";
                        rbFaxNumberTwo.Visible = true;
                    }
                    else
                    {
                        rbFaxNumberOne.Text = otherFaxString + " (" + otherFax + ")";
                        rbFaxNumberOne.Visible = true;
                    }
                }

                _recipientname = recipientname;
                lblSelectFaxNumber.Text = AddinUtils.ConstStrings.MSG_SELECT_FAXNUMBER;
                // The message constant may contain "<br>" or "<br/>", and both are turned into
                // real line breaks for the label.
                lblSelectFaxNumber.Text = lblSelectFaxNumber.Text.Replace("<br>", System.Environment.NewLine).Replace("<br/>", System.Environment.NewLine);
                btnSend.Text = AddinUtils.ConstStrings.BTN_SEND;
                btnCancel.Text = AddinUtils.ConstStrings.BTN_CANCEL;
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so the control is still created with
                // whatever buttons and texts were set before the failure.
                OfficeIntegrations.LogFile.LogException(ex);
            }
        }

        #endregion

        #region Helpers

        public String GetCmdArg()
        {
            OfficeIntegrations.LogFile.Log("Chosen Recipient: " + _recipientname, true);
            OfficeIntegrations.LogFile.Log("Chosen Faxnumber: " + this.SelectedFaxnumber, true);
            // Double quotes are removed and trailing backslashes trimmed because the name goes
            // inside double quotes, where a backslash right before the closing quote would escape
            // it. For example, Doe "J"\ becomes Doe J.
            String safeRecipientName = (_recipientname ?? "").Replace("\"", "").TrimEnd('\\');
            // The result looks like recipient="+4930123";"Doe" and ends with a space.
            return "recipient=\"" + OutlookAddinHelper.SanitizeFaxNumber(SelectedFaxnumber) + "\";\"" + safeRecipientName + "\" ";
        }

        #endregion
    }
}
