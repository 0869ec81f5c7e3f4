/*
 * Callback signatures grouped under the namespaces that use them: data-change and fetch notices,
 * browser stopping, fax job events, download completion, and command-line fax and panel updates.
 */
using System.Collections.Generic;
using fax.Classes.Fax;
using fax.Classes.Fax.Base;
using fax.Classes.FaxCmd;
using fax.Classes.Shopping;
using fax.Classes.User;


namespace fax.Classes {
	public delegate void ChangedData();
	public delegate void DelegateFetchComplete();
	public delegate void DelegateStoppingBrowserProcess();
}
namespace fax.Classes.Fax {
	public delegate void FaxJobCoversDownloaded();
	/// <summary>
	/// Receives every recipient that failed in one list, so a handler sees the whole failed set at
	/// once.
	/// </summary>
	public delegate void FaxJobFailedAddingRecipients(List<FaxRecipient> failedRecipients);
}
namespace fax.Classes.Fax.Base {
	public delegate void DownloadFaxComplete(object sender, WeltaLin.DownloadedFile downloadedFile);
}
namespace fax.Classes.FaxCmd {
	public delegate void AppendFax(RecipientCmd[] recipientsCmd, FileCmd[] filesCmd);
	public delegate void UpdatePanel(string file, string app, string appVersion);
}
