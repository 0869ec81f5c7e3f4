/*
 * Refreshes a panel that lists trashed faxes and shows details for a chosen one. Each update-timer
 * tick calls FaxHistoryApi.ListTrash(1, 15), turns every entry under "Trash" into a Trash object
 * in the inherited addedFaxesList, sorts it with Comparison and passes it to UpdateItems. A null
 * result triggers an error report and retries. AddTrashDetails rebuilds the detail rows for a
 * single item and stores it in _fax.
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
    public class ucPanelListTrash : ucPanelFaxListing
    {
        protected override void _updateTimer_Tick(object sender)
        {
            base._updateTimer_Tick(sender);

            ApiResult result = FaxHistoryApi.ListTrash(1, 15);

            if (result == null)
            {
                string errorDetails = "file: fax.UI.MainMenuPanels.ucPanelListTrash.cs\n" +
                    "function: FaxHistoryApi.ListTrash(1, 15);\n" +
                    "cause: result == null\n" +
                    "line: 48\n";

                AppUtility.SendErrorMessage(errorDetails, "");

                // At most three retries follow the first null, ending at the first non-null
                // result. If every call fails, the listing stays empty for this tick.
                for (int i = 0; i < 3; i++)
                {
                    result = FaxHistoryApi.ListTrash(1, 15);
                    if (result != null)
                        break;
                }
            }
            // A non-success result only displays its error message; parsing continues with
            // whatever "Trash" holds.
            if (result != null && result.State != ApiResultState.Success)
            {
                AppUtility.DisplayError(result.ErrorMessage);
            }
            FaxListingClear();

            if (result != null)
            {
                uint index = 0;
                ApiList parentList = result.GetList("Trash");

                // Nested "list" entries are expanded one level deep; any other entry is treated as
                // a single trashed fax.
                foreach (ApiResponse response in parentList)
                {
                    if (response.Get("type", "") == "list")
                    {
                        foreach (ApiResponse childResponse in (ApiList)response)
                        {
                            // A Trash constructor that throws drops just that entry.
                            try
                            {
                                addedFaxesList.Add(new Trash(childResponse));
                            }
                            catch { }

                            index++;
                        }
                    }
                    else
                    {
                        try
                        {
                            addedFaxesList.Add(new Trash(response));
                        }
                        catch { }
                        index++;
                    }
                }
                addedFaxesList.Sort(Comparison);
            }

            // This runs on every tick, even when no result was obtained.
            StopLoadData();

            UpdateItems(addedFaxesList);
        }

        public ucPanelListTrash()
            : base()
        {
        }

        /// <summary>
        /// A null item returns before the existing rows are removed.
        /// </summary>
        public void AddTrashDetails(Trash trashFax)
        {
            if (trashFax == null)
            {
                return;
            }
            RemoveLbls();

            AddDetail(@"TXT_FAX_NUMBER", trashFax.Number);
            AddDetail(@"TXT_RECIPIENT_NAME", trashFax.Name);
            AddDetail(@"TXT_PAGES_LABEL", trashFax.Pages.ToString());

            // Each of Received, Sent and Created adds a row only when it differs from
            // default(DateTime). An item with only Sent set therefore shows the number, name,
            // pages and TXT_SENT rows.
            if (trashFax.Received != default(DateTime))
            {
                AddDetail(@"TXT_RECEIVED", trashFax.Received.ToString());
            }

            if (trashFax.Sent != default(DateTime))
            {
                AddDetail(@"TXT_SENT", trashFax.Sent.ToString());
            }

            if (trashFax.Created != default(DateTime))
            {
                AddDetail(@"TXT_CREATED", trashFax.Created.ToString());
            }

            // This happens after the rows are built and before EditValuesControls receives the
            // same item.
            _fax = trashFax;
            EditValuesControls(trashFax);
        }
    }
}
