using System.Windows;
using System.Windows.Forms;
using fax.Classes;
using fax.Ui.Controls;
using fax.Ui.MainMenuPanels;

namespace fax.Ui {
	//i duomenu pagrindu nusako koks panelis rodomas
	public enum UcPanelResult {
		/// <summary>
		/// SendFax values follow the order of the send steps; the rest are general results.
		/// </summary>
		SendFaxRecipients,SendFaxSelectedFiles, SendFaxScanFile,SendFaxCoverPages, SendFaxSelectedOnlineFiles ,SendFaxPreview,SendFaxFinal, SendFaxPostFinal,
		NoItems, Ok, Cancel, Update, Dispose, NotSet
	}
	//i duomenu pagrindu nusako koks panelis rodomas 
	public enum UcResult {
		/// <summary>
		/// Screen results that decide which screen is shown next.
		/// </summary>
		Login, MainMenu, SignUp, Update, CheckVersionOffice	, Ok, Dispose, Cancel, Close
	}

	public enum enumCheckVersion {
		Client, Office
	}

	public enum TypeUcLoading {
		Start, Preview, Default
	}
}
