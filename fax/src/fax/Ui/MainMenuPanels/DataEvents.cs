/*
 * Names which data a browser edit was opened for, plus load and recipient-action types.
 */
using fax.Classes.Fax;
using fax.Classes.User;

namespace fax.Ui.MainMenuPanels
{
	public enum CallForEditData { UserCredit, OnlineStorageAuthorization, SendFax, SendSms }

	public delegate void DelegateBrowserClosed(CallForEditData val);
	/// <summary>
	/// Has the same name and signature as fax.Ui.DelegateLoad but is a separate type, and the two
	/// cannot be converted into each other.
	/// </summary>
	public delegate void DelegateLoad();

	public enum ucPanelRecipientsAction
	{
		LoadRecipients, RemoveRecipients
	}
}
