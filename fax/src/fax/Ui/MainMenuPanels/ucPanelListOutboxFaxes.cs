using System;
#if (PocketPC)
using System.Windows.Forms;
#elif (Smartphone)
using System.Windows.Forms;
#else
using System.Windows.Forms;
#endif
using fax;
using fax.Api;
using fax.Classes.Misc;
namespace fax.Ui.MainMenuPanels
{
    public class ucPanelListOutboxFaxes : ucPanelFaxListing
    {
        #region Methods (2) 

        protected override void _updateTimer_Tick(object sender)
        {
            base._updateTimer_Tick(sender);

            WeltaLin.ApiResult result = FaxHistoryApi.ListOutboxFaxes(1, 15);
            if (result == null)
            {
                string Msg =
                    "file: fax.UI.MainMenuPanels.ucPanelListOutboxFaxes.cs\nfunction: " +
                    "FaxHistoryApi.ListOutboxFaxes(1, 15);" +
                    "\ncause: result == null\n" +
                    "line: 48\n";

                AppUtility.SendErrorMessage(Msg, "");

                for (int i = 0; i < 3; i++)
                {
                    result = FaxHistoryApi.ListOutboxFaxes(1, 15);
                    if (result != null) break;
                }
            }

            if (result != null) if (result.State != WeltaLin.ApiResultState.Success)
                {
                    AppUtility.DisplayError(result.ErrorMessage);
                }

            FaxListingClear();

            if (result != null)
            {
                uint addedfaxCount = 0;

                WeltaLin.ApiList outboxFaxes = result.GetList("OutboxFaxes");
                foreach (WeltaLin.ApiResponse response in outboxFaxes)
                {
                    if (response.Get("type", "") == "list")
                    {
                        foreach (WeltaLin.ApiResponse faxResponse in (WeltaLin.ApiList)response)
                        {
                            try
                            {
                                addedFaxesList.Add(new fax.Classes.Fax.OutboxFaxes(faxResponse));
                            }
                            catch { }
                            addedfaxCount++;
                        }
                    }
                    else
                    {
                        try
                        {
                            addedFaxesList.Add(new fax.Classes.Fax.OutboxFaxes(response));
                        }
                        catch { }
                        addedfaxCount++;
                    }
                }

                addedFaxesList.Sort(new Comparison<fax.Classes.Fax.Base.Fax>(Comparison));
            }
            StopLoadData();

            UpdateItems(addedFaxesList);
        }

        public void AddOutboxDetails(fax.Classes.Fax.OutboxFaxes outboxFax)
        {
            if (outboxFax == null) return;
            RemoveLbls();
            AddDetail("TXT_FAX_NUMBER", outboxFax.RecipientNumber);
            AddDetail("TXT_RECIPIENT_NAME", outboxFax.RecipientName);

            if (outboxFax.Created != DateTime.MinValue)
                AddDetail("TXT_CREATED", outboxFax.Created.ToString());

            AddDetail("TXT_STATUS", outboxFax.State);
            AddDetail("TXT_PAGES_LABEL", outboxFax.Pages.ToString());

            if (outboxFax.Price == 0)
            {
                AddDetail("TXT_PRICE", LanguageConstStrings.Current["TXT_FREE"]);
            }
            else
            {
                AddDetail("TXT_PRICE", fax.Classes.Misc.NumberFormat.FormatCurrencyValue((decimal)(float)outboxFax.Price, false));
            }

            _fax = outboxFax;
        }

        #endregion Methods 
    }
}
