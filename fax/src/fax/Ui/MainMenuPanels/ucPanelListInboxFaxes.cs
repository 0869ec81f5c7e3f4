/*
 * Fills the shared fax-listing panel with inbox faxes. Each timer tick calls ListInboxFaxes(1, 15)
 * and retries on a null result. It then builds InboxFaxes entries from the response, sorts them
 * and passes them to UpdateItems. AddInboxDetails shows the labels for one fax and keeps it as the
 * current fax.
 */
using System;
using System.Windows.Forms;

using fax.Classes.Fax.Base;
using fax.Api;
using fax.Classes.Fax;
using fax.Classes.Misc;


namespace fax.Ui.MainMenuPanels
{
    public class ucPanelListInboxFaxes : ucPanelFaxListing
    {
        public ucPanelListInboxFaxes()
        {
            _btnViewPortal.Text = LanguageConstStrings.Current["BTN_VIEW_FAX"];
            // A missing translation comes back empty or as the key followed by "?"; either case
            // falls back to the English text.
            if (_btnViewPortal.Text == "" || _btnViewPortal.Text == "BTN_VIEW_FAX?")
            {
                _btnViewPortal.Text = "View my fax";
            }
        }

        protected override void _updateTimer_Tick(Object sender)
        {
            base._updateTimer_Tick(sender);

            WeltaLin.ApiResult result = FaxHistoryApi.ListInboxFaxes(1, 15);
            if (result == null)
            {
                string debug = "file: fax.UI.MainMenuPanels.ucPanelListInboxFaxes.cs\n" +
                               "function: FaxHistoryApi.ListInboxFaxes(1, 15);\n" +
                               "cause: result == null\n" +
                               "line: 54\n";
                AppUtility.SendErrorMessage(debug, "");

                // Up to three more tries, stopping at the first non-null result; if all fail, no
                // faxes are added on this tick.
                for (int i = 0; i < 3; i++)
                {
                    result = FaxHistoryApi.ListInboxFaxes(1, 15);
                    if (result != null)
                        break;
                }
            }
            // A non-success result still has its list read after the error is shown.
            if ((result != null) && (result.State != WeltaLin.ApiResultState.Success)) AppUtility.DisplayError(result.ErrorMessage);

            FaxListingClear();
            if (result != null)
            {
                uint index = 0;
                foreach (WeltaLin.ApiResponse faxes in result.GetList("InboxFaxes"))
                {

                    // An entry typed "list" holds several faxes, which are added one by one; any
                    // other entry is a single fax.
                    if (faxes.Get("type", "") == "list")
                    {
                        foreach (WeltaLin.ApiResponse fax in (WeltaLin.ApiList)faxes)
                        {
                            // A fax that fails to build is reported and skipped, so the rest still
                            // load.
                            try
                            {
                                addedFaxesList.Add(new InboxFaxes(fax, true));
                            }
                            catch (Exception ex)
                            {
                                AppUtility.SendErrorMessage(ex.ToString(), "");
                            }
                            index++;
                        }
                    }
                    else
                    {
                        try
                        {
                            addedFaxesList.Add(new InboxFaxes(faxes, true));
                        }
                        catch (Exception ex)
                        {
                            AppUtility.SendErrorMessage(ex.ToString(), "");
                        }
                        index++;
                    }
                }
                addedFaxesList.Sort(Comparison);
            }
            // Runs even when result stayed null, so the loading state always ends.
            StopLoadData();

            UpdateItems(addedFaxesList);

        }

        public void AddInboxDetails(InboxFaxes inboxFax)
        {
            // A null fax leaves the current labels and _fax unchanged.
            if (inboxFax == null) return;

            RemoveLbls();
            AddDetail("TXT_SENDER", inboxFax.SenderNumber);
            AddDetail("TXT_SENDER_NAME", inboxFax.SenderName);
            AddDetail("TXT_RECIPIENT", inboxFax.RecipientNumber);
            // DateTime.MinValue marks a fax with no received time, so the label is left out.
            if (inboxFax.Received != DateTime.MinValue)
                AddDetail("TXT_RECEIVED", inboxFax.Received.ToString());
            AddDetail("TXT_PAGES_LABEL", inboxFax.Pages.ToString());

            _fax = inboxFax;
            EditValuesControls(inboxFax);
        }

    }
}
