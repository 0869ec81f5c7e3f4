/*
 * Lists the states a fax job can be in and the sources a recipient entry can come from.
 */
using fax.Classes.Fax.Base;
using fax.Classes.FaxCmd;
using fax.Classes.Shopping;
using fax.Classes.User;
using fax.Properties;

namespace fax.Classes.Fax
{
	public enum FaxJobState
	{
		ReadyToSend,
		Editing,
		Sending,
		DeliveryError,
		NotEnoughtCredit,
		Delayed,
		Unpaid,
		InQueue
	}

	/// <summary>
	/// none is declared first, so an unset field of this type reads as none.
	/// </summary>
	public enum enumRecipientType { none, local_address_book, imported_file, cmd_line, entered }
}
