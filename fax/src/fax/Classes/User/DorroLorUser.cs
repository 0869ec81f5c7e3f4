/*
 * Models the logged-in account and keeps a single current instance in a static field. The static
 * entry points LogIn, LogInFromIdentifier, Create and ReloadUser call the session or user API,
 * install the user token where they receive one, and build the instance through GetNewUser, which
 * always replaces the current user. All of them except Create then fetch the plan with SetPlan;
 * Create sets it to "none". Instance methods load or save culture, number format and notification
 * settings through UserInfoApi, so LoadCultureInfo must run before IsHaveNDS, and
 * LoadNotificationSettings before the per-provider save methods. Most server calls log a null
 * reply, retry up to three times, and then handle the failure in their own way.
 */
using System;
using System.Collections.Generic;
using fax.Api;
using WeltaLin;
using fax.Classes.Misc;
using fax.Classes.Common;
using System.Windows.Forms;
using System.Globalization;

namespace fax.Classes.User
{
    /// <summary>
    /// Class provides all session and account realted working Api functions
    /// </summary>
    public class DorroLorUser
    {
        /// <summary>
        /// Shared by the whole program; each GetNewUser call replaces it, including calls whose
        /// caller later returns null.
        /// </summary>
        private static DorroLorUser _currentUser = null;
        /// <summary>
        /// The User node of the reply this instance was built from.
        /// </summary>
        private ApiResponse _userResponse;
        private List<NotificationSetting> _notificationSettings;
        /// <summary>
        /// Same object that GeneralSettings exposes, so edits made through the property are what
        /// SaveGlobalNotificationSettings sends.
        /// </summary>
        private GeneralNotificationSetting _generalSettings;

        /// <summary>
        /// Static holder for current user
        /// </summary>
        public static DorroLorUser CurrentUser
        {
            get
            {
                return _currentUser;
            }
        }

        /// <summary>
        /// Store value of general notification settings
        /// </summary>
        public GeneralNotificationSetting GeneralSettings { get; private set; }

        /// <summary>
        /// Store value of notification settings
        /// </summary>
        public List<NotificationSetting> NotificationSettings
        {
            get
            {
                return _notificationSettings;
            }
            private set
            {
                _notificationSettings = value;
            }
        }

        /// <summary>
        /// Store value of user name
        /// </summary>
        public string Username
        {
            get;
            private set;
        }
        /// <summary>
        /// Store value of personal or company name
        /// </summary>
        public string Name
        {
            get;
            private set;
        }
        /// <summary>
        /// Store value of credit amount
        /// </summary>
        public float Credit
        {
            get;
            private set;
        }
        /// <summary>
        /// Store value of email
        /// </summary>
        public string Email
        {
            get;
            private set;
        }
        /// <summary>
        /// Store value of free credit
        /// </summary>
        public float FreeCredit
        {
            get;
            private set;
        }
        /// <summary>
        /// Store value of inactive credit
        /// </summary>
        public float InactiveCredit
        {
            get;
            private set;
        }
        /// <summary>
        /// Store value of "see_credit" right 
        /// </summary>
        public bool SeeCredit
        {
            get;
            private set;
        }
        /// <summary>
        /// Store value of "buy_credit" right 
        /// </summary>
        public bool BuyCredit
        {
            get;
            private set;
        }
        /// <summary>
        /// Store value of session state
        /// </summary>
        public SessionState State
        {
            get;
            private set;
        }
        /// <summary>
        /// Store value of culture
        /// </summary>
        public CultureInfo Culture
        {
            get;
            private set;
        }
        /// <summary>
        /// Store value of region
        /// </summary>
        public RegionInfo Region
        {
            get;
            private set;
        }
        /// <summary>
        /// Store value of currency code
        /// </summary>
        public string CurrencyCode
        {
            get;
            private set;
        }
        /// <summary>
        /// Store if userdatas are changed by another interfaces
        /// </summary>
        public bool Conformity
        {
            // False when the new reply differs from the previous current user in username, email,
            // any credit value or either credit right; true on a first login.
            get;
            private set;
        }

        /// <summary>
        /// The date and time patterns are kept as strings from the server and are not written into
        /// Culture.
        /// </summary>
        public string ShortDatePattern
        {
            get;
            private set;
        }

        public string ShortTimePattern
        {
            get;
            private set;
        }

        public string AM
        {
            get;
            private set;
        }

        public string PM
        {
            get;
            private set;
        }

        /// <summary>
        /// Filled by SetPlan from the HasPlan value, set to "none" by Create, or carried over by
        /// ReloadUser when the plan query fails.
        /// </summary>
        public string Plan
        {
            get;
            private set;
        }

        /// <summary>
        /// Store the Api Response of the current user
        /// </summary>
        /// <param name="resp">the response</param>
        private DorroLorUser(ApiResult resp)
        {
            // Every user field below is read from the User node of the reply.
            _userResponse = resp["User"];
            Conformity = true;

            // getting the attributes of the user
            string name = _userResponse.Get("username", "");
            string full_name = _userResponse.Get("name", "");
            // Credit values are parsed with the invariant culture, so they must use a dot decimal
            // separator, e.g. "12.50" gives 12.5; a missing field falls back to "", which
            // float.Parse rejects with a FormatException that aborts construction.
            float credit = float.Parse(_userResponse.Get("credit", ""), CultureInfo.InvariantCulture);
            string email = _userResponse.Get("email", "");
            DateTime date = _userResponse.Get("created", DateTime.Now);
            float free_credit = float.Parse(_userResponse.Get("free_credit", ""), CultureInfo.InvariantCulture);
            float inactive_credit = float.Parse(_userResponse.Get("inactive_credit", ""), CultureInfo.InvariantCulture);

            // -1 marks a right the reply did not mention; only 1 counts as granted below, so a
            // missing right ends up false.
            sbyte see_credit = -1;
            sbyte buy_credit = -1;

            SetValueCredit(resp, ref see_credit, ref buy_credit);

            // check if userdata were changed by another interface
            if (CurrentUser != null)
            {
                // Runs before GetNewUser reassigns the static field, so CurrentUser is still the
                // previous user; e.g. a reload returning credit 9.5 where the old object held 10
                // sets Conformity false. The full name is not compared.
                if (CurrentUser.Username != name
                    || CurrentUser.Credit != credit
                    || CurrentUser.Email != email
                    || CurrentUser.FreeCredit != free_credit
                    || CurrentUser.InactiveCredit != inactive_credit
                    || CurrentUser.SeeCredit != (see_credit == 1)
                    || CurrentUser.BuyCredit != (buy_credit == 1)
                    )
                {
                    Conformity = false;
                }
            }

            this.Username = name;
            this.Name = full_name;
            this.Credit = credit;
            this.Email = email;
            this.FreeCredit = free_credit;
            this.InactiveCredit = inactive_credit;
            this.SeeCredit = see_credit == 1;
            this.BuyCredit = buy_credit == 1;
            // A newly built object always starts logged in; LogOut is the only shown path that
            // changes the state.
            this.State = SessionState.LoggedIn;
        }

        /// <summary>
        /// Is this user have NDS?
        /// </summary>
        /// <returns></returns>
        public bool IsHaveNDS()
        {
            // Compares each member name of CodeCountrysNDS with the region's two-letter ISO code,
            // ignoring case; Region must already be set by LoadCultureInfo, or this throws
            // NullReferenceException.
            foreach (string str in Enum.GetNames(typeof(CodeCountrysNDS)))
            {
                if (str.ToLower().Equals(this.Region.TwoLetterISORegionName.ToLower()))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Get see_credit and buy_credit vlaues
        /// </summary>
        /// <param name="see_credit">is see_credit allow</param>
        /// <param name="buy_credit">is buy_credit allow</param>
        private void SetValueCredit(ApiResult resp, ref sbyte see_credit, ref sbyte buy_credit)
        {
            // Without a UserRights list, both flags stay at -1.
            ApiList userRights = resp.GetList("UserRights");
            if (userRights == null)
            {
                return;
            }
            foreach (ApiResponse right in userRights)
            {
                string name = right.Get("name", "");
                switch (name)
                {
                    case "see_credit":
                        // Only the string "1" grants the right; anything else, including a missing
                        // allowed value, stores 0.
                        see_credit = (sbyte)(right.Get("allowed", "") == "1" ? 1 : 0);
                        break;
                    case "buy_credit":
                        buy_credit = (sbyte)(right.Get("allowed", "") == "1" ? 1 : 0);
                        break;
                    // These rights are recognised but not kept; names not listed here also fall
                    // through the switch.
                    case "buy_number":
                    case "transfer_credit":
                    case "receive_messages":
                        break;
                }
            }
        }

        private void SetPlan()
        {
            // The reply carries the plan under User/HasPlan.
            ApiResult res = Api.UserInfoApi.HasPlan();
            String message = "";
            if (res == null)
            {
                message = "file: fax.Classes.User.DorroLorUser.cs\n" +
                            "function: UserInfoApi.HasPlan();\n" +
                            "cause: res == null" + AppUtility.Line();
                AppUtility.SendErrorMessage(message, "");
                for (int i = 0; i < 3; i++)
                {
                    res = Api.UserInfoApi.HasPlan();
                    if (res != null)
                    {
                        break;
                    }
                }
                if (res == null)
                {
                    // ReloadUser matches this exact localized text to keep the old plan, so
                    // changing the key or its text here changes that fallback.
                    throw new Exception(LanguageConstStrings.Current["TXT_ERROR_HASPLAN_INCORRECT_RESPONCE"]);
                }
            }
            else if (res.State != ApiResultState.Success)
            {
                throw new Exception(res.ErrorMessage);
            }          
            // Stored as the raw string from the reply.
            Plan = res["User", "HasPlan"];
        }

        public void LogOut()
        {
            // A failure never stops the local logout. After the retries a null reply is dropped
            // silently, and a failed reply is only reported with its raw XML. In both cases State
            // still becomes LoggedOut.
            ApiResult res = SessionApi.Logout();
            String message = "";
            if (res == null)
            {
                message = "file: fax.Classes.User.DorroLorUser.cs\n" +
                            "function: SessionApi.Logout();\n" +
                            "cause: res == null" + AppUtility.Line();
                AppUtility.SendErrorMessage(message, "");
                for (int i = 0; i < 3; i++)
                {
                    res = Api.SessionApi.Logout();
                    if (res != null)
                    {
                        break;
                    }
                }
            }
            if (res != null && res.State != ApiResultState.Success)
            {
                message = "file: fax.Classes.User.DorroLorUser.cs\n" +
                        "function: SessionApi.Logout();\n"+
                        "cause: res.State != ApiResultState.Success"+
                        "xml: \""+ res.ResponseData.XmlResponse.InnerXml +"\"" + AppUtility.Line();
                AppUtility.SendErrorMessage(message, "");
            }          
            this.State = SessionState.LoggedOut;
        }

        public void LoadCultureInfo()
        {
            // A null reply after the retries, or a failed reply, throws before any field is
            // assigned, so the earlier culture values stay in place.
            ApiResult res = Api.UserInfoApi.GetCultureInfo();
            String message = "";
            if (res == null)
            {
                message = "file: fax.Classes.User.DorroLorUser.cs\n" +
                            "function: UserInfoApi.GetCultureInfo();\n" +
                            "cause: res == null" + AppUtility.Line();
                AppUtility.SendErrorMessage(message, "");
                for (int i = 0; i < 3; i++)
                {
                    res = Api.UserInfoApi.GetCultureInfo();
                    if (res != null)
                    {
                        break;
                    }
                }
                if (res == null)
                {
                    throw new Exception(LanguageConstStrings.Current["TXT_ERROR_CULTURE_INCORRECT_RESPONCE"]);
                }
            }
            if (res.State != ApiResultState.Success)
            {
                throw new Exception(res.ErrorMessage);
            }
            // The Code value must be a culture name that .NET knows, or the CultureInfo
            // constructor throws CultureNotFoundException.
            this.Culture = new CultureInfo(res["CultureInfo", "Code"]);
            // Replaces the culture's number format with one built from the currency node; a
            // CultureInfo created by its constructor is writable, so this assignment is allowed.
            this.Culture.NumberFormat = SetNumberFormatInfo(res["CultureInfo/CurrencyFormat"],
                                                        res["CultureInfo/NumberFormat"],
                                                        res["CultureInfo/PercentFormat"]);
            // RegionInfo is built from the region node's own Code, the value IsHaveNDS later
            // compares.
            this.Region = new RegionInfo(res["CultureInfo/RegionInfo", "Code"]);
            this.ShortDatePattern = res["CultureInfo/DateTimeFormat", "ShortDatePattern"];
            this.ShortTimePattern = res["CultureInfo/DateTimeFormat", "ShortTimePattern"];
            this.AM = res["CultureInfo/DateTimeFormat", "AM"];
            this.PM = res["CultureInfo/DateTimeFormat", "PM"];
        }

        /// <summary>
        /// Configurator for NumberFormatInfo
        /// </summary>
        /// <param name="currencyFormat"></param>
        /// <param name="numberFormat"></param>
        /// <param name="percentFormat"></param>
        private NumberFormatInfo SetNumberFormatInfo(ApiResponse currencyFormat,
                                                     ApiResponse numberFormat,
                                                     ApiResponse percentFormat
            )
        {
            // Starts from NumberFormatInfo's invariant defaults; when the currency node is null,
            // these are returned as they are and CurrencyCode is left unchanged.
            NumberFormatInfo info = new NumberFormatInfo();
            if (currencyFormat != null)
            {
                // Each missing value falls back to a fixed default: 0 digits, comma as decimal
                // separator, dot as group separator.
                info.CurrencyDecimalDigits = currencyFormat.Get("DecimalDigits", 0);
                info.CurrencyDecimalSeparator = currencyFormat.Get("DecimalSeparator", ",");
                info.CurrencyGroupSeparator = currencyFormat.Get("GroupSeparator", ".");
                info.CurrencySymbol = currencyFormat.Get("Symbol", "$");
                string positive = currencyFormat.Get("PositiveFormat", "%v S");
                // A missing Symbol is the "$" set above.
                positive = positive.Replace(info.CurrencySymbol, "S");
                // After the swap, e.g. symbol "$" turns "$%v" into "S%v". NumberFormat therefore
                // sees a template without the real symbol and maps it to the
                // CurrencyPositivePattern value.
                info.CurrencyPositivePattern = NumberFormat.GetPositiveNumberFormat(positive);
                string negative = currencyFormat.Get("NegativeFormat", "-%v S");
                // The negative template gets the same substitution; its default keeps a leading
                // minus sign.
                negative = negative.Replace(info.CurrencySymbol, "S");
                info.CurrencyNegativePattern = NumberFormat.GetNegativeNumberFormat(negative);
                // Side effect: the user's currency code is stored while the format is being built.
                this.CurrencyCode = currencyFormat.Get("Code", "");
            }
            return info;
        }

        /// <summary>
        /// Loads user notification settings
        /// </summary>
        public void LoadNotificationSettings()
        {
            // Rebuilds the settings from the server on every call, so unsaved edits made earlier
            // are discarded.
            ApiResult res = Api.UserInfoApi.GetNotifySettings();
            String message = "";
            if (res == null)
            {
                message = "file: fax.Classes.User.DorroLorUser.cs\n" +
                            "function: public void LoadNotificationSettings()\n" +
                            "cause: res == null\n" + AppUtility.Line();
                AppUtility.SendErrorMessage(message, "");
                for (int i = 0; i < 3; i++)
                {
                    res = Api.UserInfoApi.GetNotifySettings();
                    if (res != null)
                    {
                        break;
                    }
                }
                if (res == null)
                {
                    throw new Exception(LanguageConstStrings.Current["TXT_ERROR_NOTIFY_INCORRECT_RESPONCE"]);
                }
            }
            if (res.State != ApiResultState.Success)
            {
                throw new Exception(res.ErrorMessage);
            }
            // One NotificationSetting per provider entry; the Providers list must be present, or
            // the foreach throws.
            ApiList providers = res.GetList("Providers");
            _notificationSettings = new List<NotificationSetting>();
            foreach (ApiResponse resp in providers)
            {
                _notificationSettings.Add(new NotificationSetting(resp));
            }
            // The Global node feeds both the field and the public property, which then share one
            // object.
            _generalSettings = new GeneralNotificationSetting(res["Global"]);
            GeneralSettings = _generalSettings;
        }

        /// <summary>
        /// Saves user notification settings
        /// </summary>
        public string SaveNotificationSettings()
        {
            // Sends each provider's four flags under its lowercased enum name, e.g. Skype as
            // "skype". The first non-empty error is returned at once, so providers before it are
            // already saved and later ones are not sent.
            foreach (NotificationSetting setting in _notificationSettings)
            {
                string err_msg = Api.UserInfoApi.SetNotifyProviderSettings(setting.Provider.ToString().ToLower(),
                                                                                setting.NotifiyOnSuccess,
                                                                                setting.NotifiyOnFailure,
                                                                                setting.NotifiyOnInbox,
                                                                                setting.NotifiyOnGroup);
                if (err_msg != "") return err_msg;
            }
            return "";
        }

        /// <summary>
        /// Saves general user notification settings
        /// </summary>
        public string SaveGlobalNotificationSettings()
        {
            // If global settings were never loaded, nothing is sent and an empty string is
            // returned.
            if (_generalSettings != null)
                return Api.UserInfoApi.SetGlobalNotifySettings(_generalSettings.SingleNotificationLimit,
                                                               _generalSettings.AttachTransmissionReport,
                                                               _generalSettings.MaxAttachmentSizeMB);
            return "";
        }

        public string UpdateLocalization(DisplayLanguage selectedLanguage,
                                        Region selectedRegion,
                                        Currency selectedCurrency,
                                        Classes.Common.TimeZone selectedTimeZone)
        {
            // Sends the culture name, currency code and timezone name as properties of the user
            // group; the returned text is what the caller checks, with empty meaning no error.
            CallParamAssociativeArray param = new CallParamAssociativeArray();
            param.Add("chosen_culture", selectedLanguage.LangCulture.Name);
            param.Add("chosen_currency", selectedCurrency.Code);
            param.Add("chosen_timezone", selectedTimeZone.Name);
            return Api.UserInfoApi.SetProfileProperties("user", param);
        }

        

        /// <summary>
        /// Saves user's contacts for notification resiving
        /// </summary>
        public string SaveNotificationContactsSettings()
        {
            // Only contact details are saved here: Skype handles go to the skype group and SMS
            // numbers to the user group's mobile field, while Mail entries are skipped.
            foreach (NotificationSetting setting in _notificationSettings)
            {
                String message = "";
                CallParamAssociativeArray param = new CallParamAssociativeArray();
                param.Clear();
                if (setting.Provider == NotificationProvider.Skype)
                {
                    if (setting.Recipient != "")
                    {
                        message = "skype";
                        param.Add("handle", setting.Recipient);
                        string skypeErrorMessage = Api.UserInfoApi.SetProfileProperties(message, param);
                        if (skypeErrorMessage != "")
                        {
                            return skypeErrorMessage;
                        }
                    }
                }
                else if (setting.Provider == NotificationProvider.SMS)
                {
                    // A blank number or a lone "+" is not sent.
                    if (setting.Recipient != "" && setting.Recipient != "+")
                    {
                        message = "user";
                        param.Add("mobile", setting.Recipient);
                        string smsErrorMessage = Api.UserInfoApi.SetProfileProperties(message, param);
                        if (smsErrorMessage != "")
                        {
                            return smsErrorMessage;
                        }
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Sends a message with current settings for simple user checking the correctness of its notifications settings
        /// </summary>
        public string TestNotificationContactsSettings(string msg, string type, string recipient)
        {
            // Unlike the loaders, this returns failures as text instead of throwing. It gives the
            // localized message when every retry is null, the server's error when the call fails,
            // and an empty string on success.
            ApiResult res = Api.UserInfoApi.SendMessage(msg, type, recipient, "");
            String message = "";
            if (res == null)
            {
                message = "file: fax.Classes.User.DorroLorUser.cs\n" +
                            "function: public string TestNotificationContactsSettings(string msg, string type, string recipient)\n" +
                            "value: msg == "+msg+"\n"+
                            "value: type == "+type+"\n"+
                            "value: recipient == "+recipient+"\n"+
                            "cause: result == null\n" + AppUtility.Line();
                AppUtility.SendErrorMessage(message, "");
                for (int i = 0; i < 3; i++)
                {
                    res = Api.UserInfoApi.SendMessage(msg, type, recipient, "");
                    if (res != null)
                    {
                        break;
                    }
                }
                if (res == null)
                {
                    return LanguageConstStrings.Current["TXT_ERROR_TESTMESSAGE_INCORRECT_RESPONCE"];
                }
            }
            if (res.State != ApiResultState.Success)
            {
                return res.ErrorMessage;
            }
            return "";
        }

        /// <summary>
        /// Reloads all user's things, and refresh timestamp
        /// </summary>
        public static DorroLorUser ReloadUser()
        {                 
            // When every retry returns null, the existing user is returned untouched.
            ApiResult res = SessionApi.ReloadUser(false);
            String message = "";
            if (res == null)
            {
                message = "file: fax.Classes.User.DorroLorUser.cs\n" +
                            "function: SessionApi.ReloadUser(false);\n" +
                            "cause: result == null\n" + AppUtility.Line();
                AppUtility.SendErrorMessage(message, "");
                for (int i = 0; i < 3; i++)
                {
                    res = Api.SessionApi.ReloadUser(false);
                    if (res != null)
                    {
                        break;
                    }
                }
                if (res == null)
                {
                    return _currentUser;//ошибка
                }
            }
            if (res.State != ApiResultState.Success)
            {
                throw new Exception(res.ErrorMessage);
            }

            // The old plan must be read before GetNewUser replaces _currentUser, and a current
            // user must already exist here.
            string plan = _currentUser.Plan;
            DorroLorUser resUser = GetNewUser(res);
            try
            {
                resUser.SetPlan();
            }
            catch(Exception ex)
            {
                // Only the retries-exhausted failure of SetPlan is absorbed, by keeping the old
                // plan; any other failure propagates after the new user has already become
                // current.
                if (ex.Message == LanguageConstStrings.Current["TXT_ERROR_HASPLAN_INCORRECT_RESPONCE"])
                {
                    resUser.Plan = plan;
                }
                else
                {
                    throw ex;
                }
            }
            return resUser;
        }

        /// <summary>
        /// Create and return a new DorroLorUser with the corresponding API response
        /// </summary>
        /// <param name="resp">the response</param>
        /// <returns>the DorroLorUser</returns>
        private static DorroLorUser GetNewUser(ApiResult resp)
        {
            // The object is constructed before the static field is reassigned, so the constructor
            // can compare against the old user; both branches then make the new object current.
            DorroLorUser newUser = new DorroLorUser(resp);
            if (_currentUser == null)
            {
                _currentUser = newUser;
                return newUser;
            }
            else
            {
                _currentUser = newUser;
                return newUser;
            }
        }

        /// <summary>
        /// Login user by an auth identifier
        /// </summary>
        /// <param name="identifier">A code auth</param>
        public static DorroLorUser LogInFromIdentifier(string identifier)
        {
            // There are no retries here: a null or failed reply returns null, and only the null
            // case is reported.
            ApiResult res = SessionApi.VerifyFromIdentifier(identifier);
            string message = "";
            if (res == null)
            {
                message = "file: fax.Classes.User.DorroLorUser.cs\n" +
                            "function: SessionApi.VerifyFromIdentifier(identifier);\n" +
                            "cause: res == null" +
                            "value: identifier == ***\n" +
                            AppUtility.Line();
                AppUtility.SendErrorMessage(message, "");
                return null;
            }
            if (res.State != ApiResultState.Success)
            {
                return null;
            }
            // The token is installed for later API calls before the user is built and the plan is
            // looked up.
            string token = res["UserToken", "token"];
            WeltaLin.ApiClient.SetApiUserToken(token);
            DorroLorUser user = GetNewUser(res);
            try
            {
                user.SetPlan();
            }
            catch
            {
                // Any SetPlan failure returns null, although the token and CurrentUser were
                // already replaced above.
                return null;
            }
            return user;
        }

        /// <summary>
        /// Logs the user in with the provided username and password
        /// </summary>
        /// <param name="username">the username</param>
        /// <param name="password">the password</param>
        public static DorroLorUser LogIn(string username, string password)
        {
            // The call is retried only when the reply is null; a reply that arrives and fails
            // throws its error message straight away.
            ApiResult res = SessionApi.VerifyUser(username, password);
            string message = "";
            if (res == null || res.State != ApiResultState.Success)
            {
                if (res == null)
                {
                    // The username is logged as given and the password as asterisks.
                    message = "file: fax.Classes.User.DorroLorUser.cs\n" +
                        "function: SessionApi.VerifyUser(username, password);\n" +
                        "cause: res == null" +
                        "value: username == " + username + "\n" +
                        "value: password == ***\n" +
                         AppUtility.Line();
                    AppUtility.SendErrorMessage(message, "");
                    for (int i = 0; i < 3; i++)
                    {
                        res = SessionApi.VerifyUser(username, password);
                        if (res != null)
                        {
                            break;
                        }
                    }                  
                    if (res == null)
                    {
                        throw new Exception(LanguageConstStrings.Current["TXT_ERROR_LOGIN_INCORRECT_RESPONCE"]);
                    }
                    if (res.State != ApiResultState.Success)
                        throw new Exception(res.ErrorMessage);
                }
                else
                {
                    throw new Exception(res.ErrorMessage);
                }
            }
            
            // Order: the token is set, the user is made current, then the plan is fetched; a
            // SetPlan failure propagates even though the user is already current.
            string token = res["UserToken", "token"];
            WeltaLin.ApiClient.SetApiUserToken(token);
            DorroLorUser user = GetNewUser(res);
            user.SetPlan();
            return user;
        }

        /// <summary>
        /// Creates a new user and returns a new DorroLorUser instance for the new user
        /// </summary>
        /// <param name="name">internal, used to check things</param>
        /// <param name="password">the account password</param>
        /// <param name="email">user's email</param>
        /// <returns>the new DorroLorUser</returns>
        public static DorroLorUser Create(string name, string password, string email, string culture, CallParamArray externalProfile = null, string campaign_id = null)
        {
            // The email doubles as the username; name is sent separately.
            string username = email;
            ApiResult res = UserInfoApi.CreateUser(name, username, password, email, culture, externalProfile, campaign_id);
            string message = "";
            if (res == null)
            {
                message = "file: fax.Classes.User.DorroLorUser.cs\n" +
                            "function: UserInfoApi.CreateUser(name,username,password,email,culture,externalProfile,campaign_id);\n" +
                            "value: name == "+name+"\n"+
                            "value: password == ***\n"+
                            "value: email == "+email+"\n"+
                            "value: culture == "+ culture+"\n"+
                            "value: externalProfile == "+ (externalProfile == null ? "null" : "not null")+"\n"+
                            "value: campaign_id == "+ (campaign_id == null ? "null" : "not null")+"\n"+
                            "cause: result == null\n" + AppUtility.Line();
                AppUtility.SendErrorMessage(message, "");

                for (int i = 0; i < 3; i++)
                {
                    res = UserInfoApi.CreateUser(name, username, password, email, culture, externalProfile, campaign_id);
                    if (res != null)
                    {
                        break;
                    }
                }
                if (res == null)
                {
                    throw new Exception(LanguageConstStrings.Current["TXT_ERROR_CREATEUSER_INCORRECT_RESPONCE"]);
                }
            }
            
            if (res.State != ApiResultState.Success)
            {
                throw new Exception(res.ErrorMessage);
            }
            // The new account is logged in straight away with the returned token.
            WeltaLin.ApiClient.SetApiUserToken(res["UserToken", "token"]);
            DorroLorUser newUser = GetNewUser(res);
            // No plan query is made for a fresh account.
            newUser.Plan = "none";
            return newUser;
        }
    }
}
