/*
 * Session, notification-channel and country-code enums, plus a callback for profile data updates.
 */
using System.Windows.Forms;
using fax.Classes;
using fax.Properties;
using WeltaLin;

namespace fax.Classes.User
{
	public enum SessionState : int { LoggedIn, LoggedOut }
	public enum NotificationProvider { Mail, Skype, SMS }

	public enum CodeCountrysNDS
	{
		AT,
		BE,
		BG,
		CY,
		CZ,
		DE,
		DK,
		EE,
		ES,
		FI,
		FR,
		GB,
		GR,
		HU,
		IE,
		IT,
		LT,
		LU,
		LV,
		MT,
		NL,
		PL,
		PT,
		RO,
		SE,
		SI,
		SK,
		/// <summary>
		/// HR is last and out of alphabetical order, so its value is 27; adding it at the end
		/// leaves the values of the earlier codes unchanged.
		/// </summary>
		HR
	}

	public delegate void DorroLorUserProfileDataUpdatedDelegate(bool reloadStrings);
}
