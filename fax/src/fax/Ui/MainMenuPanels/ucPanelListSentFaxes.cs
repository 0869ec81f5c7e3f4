/*
 * Refreshes a panel that lists sent faxes and shows details for a chosen one. On each update-timer
 * tick it calls FaxHistoryApi.ListSentFaxes(1, 15), builds a SentFaxes object for each returned
 * entry into the inherited addedFaxesList, sorts the list with Comparison and passes it to
 * UpdateItems. A null result is reported and retried. A non-success result has its error shown but
 * is still parsed. AddSentDetails rebuilds the detail rows for one fax and stores it in _fax.
 */
using fax.Api;
using fax.Classes.Fax;
using fax.Classes.Fax.Base;
using fax.Classes.Misc;
using System;
using System.Windows.Forms;
using WeltaLin;

namespace fax.Ui.MainMenuPanels
{
    public class ucPanelListSentFaxes : ucPanelFaxListing
    {

        /// <summary>
        /// The base tick runs first, then the listing is cleared and rebuilt from the response.
        /// </summary>
        protected override void _updateTimer_Tick(object sender)
        {
            base._updateTimer_Tick(sender);

            ApiResult result = FaxHistoryApi.ListSentFaxes(1, 15);

            if (result == null)
            {
                string errorDetails = "file: fax.UI.MainMenuPanels.ucPanelListSentFaxes.cs\n" +
                    "function: FaxHistoryApi.ListSentFaxes(1, 15);\n" +
                    "cause: result == null\n" +
                    "line: 49\n";

                AppUtility.SendErrorMessage(errorDetails, "");

                // Up to three more attempts, stopping at the first non-null result, so a tick
                // makes at most four calls. If all of them return null, the listing is still
                // cleared and no items are added.
                for (int i = 0; i < 3; i++)
                {
                    result = FaxHistoryApi.ListSentFaxes(1, 15);
                    if (result != null)
                        break;
                }
            }
            // A failed state only shows its message; its "SentFaxes" list is still read below.
            if (result != null && result.State != ApiResultState.Success)
            {
                AppUtility.DisplayError(result.ErrorMessage);
            }

            FaxListingClear();

            if (result != null)
            {
                uint index = 0;
                ApiList parentList = result.GetList("SentFaxes");

                // Entries whose "type" is "list" are flattened one level, so a parent list [A, [B,
                // C]] adds A, B, C in that order before sorting.
                foreach (ApiResponse response in parentList)
                {
                    if (response.Get("type", "") == "list")
                    {
                        foreach (ApiResponse childResponse in (ApiList)response)
                        {
                            // An entry whose SentFaxes constructor throws is skipped, so the
                            // remaining entries still load.
                            try
                            {
                                addedFaxesList.Add(new SentFaxes(childResponse));
                            }
                            catch { }

                            index++;
                        }
                    }

                    else
                    {
                        try
                        {
                            addedFaxesList.Add(new SentFaxes(response));
                        }
                        catch { }
                        index++;
                    }
                }
                addedFaxesList.Sort(Comparison);
            }

            // This runs whether or not a result arrived.
            StopLoadData();
            
            UpdateItems(addedFaxesList);
        }


        public ucPanelListSentFaxes()
            : base()
        {
        }

        /// <summary>
        /// A null fax leaves the current detail rows untouched.
        /// </summary>
        public void AddSentDetails(SentFaxes sentFax)
        {
            if (sentFax == null)
            {
                return;
            }

            RemoveLbls();

            AddDetail(@"TXT_FAX_NUMBER", sentFax.RecipientNumber);
            AddDetail(@"TXT_RECIPIENT_NAME", sentFax.RecipientName);

            // A Sent value equal to default(DateTime) counts as unset, and its row is omitted.
            if (sentFax.Sent != default(DateTime))
            {
                AddDetail(@"TXT_SENT", sentFax.Sent.ToString());
            }

            AddDetail(@"TXT_STATUS", sentFax.State);
            AddDetail(@"TXT_PAGES_LABEL", sentFax.Pages.ToString());

            // A price of exactly 0 shows the localized TXT_FREE text instead of a currency amount.
            if (sentFax.Price == 0)
            {
                AddDetail(@"TXT_PRICE", LanguageConstStrings.Current[@"TXT_FREE"]);
            }
            else
            {
                AddDetail(@"TXT_PRICE", NumberFormat.FormatCurrencyValue((decimal)((float)sentFax.Price), false));
            }

            // The fax is stored only after its rows are rebuilt, then passed to
            // EditValuesControls.
            _fax = sentFax;
            EditValuesControls(sentFax);
        }
    }
}
