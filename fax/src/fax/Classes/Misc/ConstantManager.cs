/*
 * Supplies the application's localized user-interface strings through one shared instance. It
 * works out a culture ID from the chosen or default UI culture, asks the server for the text of
 * every key in a fixed key list, and stores the returned texts in LanguageConstStrings.Current
 * before saving them. After one successful fetch a culture is not requested again in the same
 * process, and it is never requested when a matching XML file already exists in
 * frmContainer.PathDir; in those cases only LanguageConstStrings.Load decides the result. Each
 * GetStrings call also sets the country code of the current location, taken from an XML
 * geolocation response or, failing that, from the machine settings. To use a culture other than
 * the one in effect at construction, call SetUICulture before GetStrings; two static helpers clean
 * server text of HTML markup and fill in placeholders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Xml;
using System.Globalization;
using System.IO;
using fax.Api;
using WeltaLin;

using System.Threading;
using fax.Ui;
using System.Text.RegularExpressions;

namespace fax.Classes.Misc
{
    public class ConstantManager
    {
        /// <summary>
        /// The one shared instance. GetInstance creates it on first use, and every later caller
        /// receives the same object, so culture choice and the loaded-culture cache are shared by
        /// all callers.
        /// </summary>
        private static ConstantManager _uiManager;
        /// <summary>
        /// Static and rewritten on every GetStrings call. It holds the full culture name for
        /// Chinese and the two-letter language code otherwise, so a de-AT culture gives "de" while
        /// zh-TW gives "zh-TW".
        /// </summary>
        public static string CultureID { get; private set; }
        /// <summary>
        /// Null until SetUICulture is called; while it is null, GetStrings builds the culture ID
        /// from _defaultCulture instead.
        /// </summary>
        private CultureInfo _uiCulture;
        /// <summary>
        /// Taken once in the private constructor from CurrentUICulture. Later changes to the
        /// thread's UI culture do not reach this field.
        /// </summary>
        private CultureInfo _defaultCulture;

        /// <summary>
        /// Every key sent to the server in the single ListStrings call. A key that is not listed
        /// here is never fetched. The returned texts are stored under the id the server sends back,
        /// not by their position in this list.
        /// </summary>
        private CallParamArray _constantList = new CallParamArray() { 
        "BTN_ADD",
        "TXT_LOGIN_USERNAME",
        "TXT_LOGIN_PASSWORD",
        "BTN_LOGIN_SUBMIT",
        "TXT_LOST_MY_PASSWORD",
        "BTN_SIGN_UP",
        "ERR_USER_NOT_FOUND",
        "TXT_SEND_FAX",
        "BTN_SENT",
        "BTN_OUTBOX",
        "BTN_INBOX",
        "BTN_TRASH",
        "TXT_SIGNOUT",
        "BTN_BUY_CREDIT",
        "TXT_FAX_NOTE",
        "TXT_FAX_DETAILS",
        "TXT_FAX_NUMBER",
        "TXT_RECIPIENT",
        "TXT_RECIPIENT_NAME",
        "TXT_SENT",
        "TXT_STATUS",
        "TXT_PAGES_LABEL",
        "TXT_PRICE",
        "TXT_SENDER",
        "TXT_SENDER_NAME",
        "TXT_RECEIVED",
        "TXT_CREATED",
        "BTN_NOTIFICATIONS",
        "TXT_SMS",
        "TXT_EMAIL",
        "TXT_SKYPECHAT",
        "TXT_NOTIFY_ONFAXIN",
        "TXT_NOTIFY_ONFAIL",
        "TXT_NOTIFY_ONSENT",
        "TXT_NOTIFY_ONGROUP",
        "BTN_LOCALIZATION",
        "TXT_SEND_MAILS_TO",
        "TITLE_LOCALIZATION",
        "TITLE_NOTIFICATIONS",
        "TXT_LOCALIZATION_LANG",
        "TXT_LOCALIZATION_LANG_DESC",
        "TXT_LANGUAGE",
        "TXT_REGION",
        "TXT_AUD",
        "TXT_BRL",
        "TXT_CAD",
        "TXT_CHF",
        "TXT_CNY",
        "TXT_DKK",
        "TXT_EUR",
        "TXT_GBP",
        "TXT_HKD",
        "TXT_JPY",
        "TXT_KRW",
        "TXT_NOK",
        "TXT_PLN",
        "TXT_SEK",
        "TXT_TWD",
        "TXT_USD",
        "TXT_LOCALIZATION_CURR",
        "TXT_LOCALIZATION_CURR_DESC",
        "TXT_CURRENCY",
        "TXT_LOCALIZATION_TIMES",
        "TXT_LOCALIZATION_TIMES_DESC",
        "TXT_TIMEZONE",
        "MSG_NEW_INBOX_FAXES",
        "ERR_NO_NEW_FAXES",
        "TXT_INBOX_FAXES",
        "TXT_BUY_CREDIT_INTRO",
        "TXT_SHOW_MORE",
        "TXT_TOTAL_COST",
        "TXT_INCLVAT",
        "BTN_PAY",
        "TXT_RECIPIENTS",
        "BTN_NEXT",
        "BTN_BACK",
        "BTN_DELETE",
        "ERR_INVALID_FAX_NUMBER",
        "TXT_ERROR",
        "TXT_NAME",
        "TXT_EMAIL_RECIPIENT",
        "TXT_REGISTER_PASSWORD",
        "TXT_PORTAL_PASSWORD_REPEAT",
        "BTN_REGISTER_SUBMIT",
        "TXT_SIGNUP_TERMS_ACCEPTED",
        "ERR_NAME_REQUIRED",
        "ERR_EMAIL_REQUIRED",
        "ERR_PASSWORD_TOO_SHORT",
        "ERR_PASS_CONFIRM_MISMATCH",
        "TXT_REGISTER_TITLE",
        "BTN_ADD_FILES",
        "TXT_REMOVE",
        "BTN_ONLINE_STORAGE",
        "ERR_BAD_FILE",
        "TITLE_SELECT_COVER",
        "TXT_COVERPAGE_TEXT",
        "TXT_SAVE_AS_DEFAULT",
        "TXT_ANDROID_SELECT_FAX",
        "TXT_FAXPRICE",
        "TXT_PAY_7",
        "TXT_REFRESH",
        "BTN_AUTHORIZE",
        "BTN_SEND",
        "TXT_BOXNETSTORAGE",
        "TXT_DROPBOXSTORAGE",
        "TXT_GOOGLESTORAGE",
        "TXT_SKYDRIVESTORAGE",
        "TXT_TERMS",
        "TXT_PRIVACY",
        "BTN_PREVIEW",
        "TXT_PAGE",
        "TXT_PAGES",
        "TXT_ANDROID_NO_CREDIT",
        "ERR_NO_FAX",
        "BTN_SETTINGS",
        "TXT_ONLINESTORAFE_BEFORE_AUTORIZATION",
        "TXT_OPEN_BROWSER_FOR_BUY_CREDIT",
        "TXT_NOTIFY_LIMIT_PREFIX",
        "TXT_ATTACH_TRANSMISSION_REPORT",
        "TXT_SEND_CHATS_TO",
        "TXT_SEND_SMS_TO",
        "TXT_UPDATE_DATA",
        "TXT_TEST",
        "MSG_TESTEMAIL_BODY",
        "MSG_TESTCHAT",
        "MSG_TESTSMS",
        "TITLE_FINISHED",
        "TXT_FINISHED_1",
        "TXT_FINISHED_4",
        "TXT_RECOMMEND",
        "BTN_SEND_ANOTHER",
        "TITLE_PAY",
        "TXT_FINISHED_2",
        "TXT_FINISHED_UNPAID_2",
        "TXT_PAY_SUMMARY_2",
        "TXT_PAY_4",
        "TXT_TIMESHIFT_LABEL",
        "TXT_TIMESHIFT_DESC_1",
        "TITLE_PORTAL_SHORT",
        "ITEM_PASTE",
        "TXT_COLUMNHEADER_FILENAME",
        "TXT_COLUMNHEADER_SIZE2",
        "ERR_UPLOAD_FILE_ALREADY_UPLOADED",
        "TXT_COUNTRY_AC",
        "TXT_COUNTRY_AD",
        "TXT_COUNTRY_AE",
        "TXT_COUNTRY_AF",
        "TXT_COUNTRY_AG",
        "TXT_COUNTRY_AI",
        "TXT_COUNTRY_AL",
        "TXT_COUNTRY_AM",
        "TXT_COUNTRY_AN",
        "TXT_COUNTRY_AO",
        "TXT_COUNTRY_AQ",
        "TXT_COUNTRY_AR",
        "TXT_COUNTRY_AS",
        "TXT_COUNTRY_AT",
        "TXT_COUNTRY_AU",
        "TXT_COUNTRY_AW",
        "TXT_COUNTRY_AX",
        "TXT_COUNTRY_AZ",
        "TXT_COUNTRY_BA",
        "TXT_COUNTRY_BB",
        "TXT_COUNTRY_BD",
        "TXT_COUNTRY_BE",
        "TXT_COUNTRY_BF",
        "TXT_COUNTRY_BG",
        "TXT_COUNTRY_BH",
        "TXT_COUNTRY_BI",
        "TXT_COUNTRY_BJ",
        "TXT_COUNTRY_BM",
        "TXT_COUNTRY_BN",
        "TXT_COUNTRY_BO",
        "TXT_COUNTRY_BQ",
        "TXT_COUNTRY_BR",
        "TXT_COUNTRY_BS",
        "TXT_COUNTRY_BT",
        "TXT_COUNTRY_BV",
        "TXT_COUNTRY_BW",
        "TXT_COUNTRY_BY",
        "TXT_COUNTRY_BZ",
        "TXT_COUNTRY_CA",
        "TXT_COUNTRY_CC",
        "TXT_COUNTRY_CD",
        "TXT_COUNTRY_CF",
        "TXT_COUNTRY_CG",
        "TXT_COUNTRY_CH",
        "TXT_COUNTRY_CHOICE",
        "TXT_COUNTRY_CI",
        "TXT_COUNTRY_CK",
        "TXT_COUNTRY_CL",
        "TXT_COUNTRY_CM",
        "TXT_COUNTRY_CN",
        "TXT_COUNTRY_CO",
        "TXT_COUNTRY_CR",
        "TXT_COUNTRY_CS",
        "TXT_COUNTRY_CU",
        "TXT_COUNTRY_CV",
        "TXT_COUNTRY_CW",
        "TXT_COUNTRY_CX",
        "TXT_COUNTRY_CY",
        "TXT_COUNTRY_CZ",
        "TXT_COUNTRY_DE",
        "TXT_COUNTRY_DJ",
        "TXT_COUNTRY_DK",
        "TXT_COUNTRY_DM",
        "TXT_COUNTRY_DO",
        "TXT_COUNTRY_DZ",
        "TXT_COUNTRY_EC",
        "TXT_COUNTRY_EE",
        "TXT_COUNTRY_EG",
        "TXT_COUNTRY_EH",
        "TXT_COUNTRY_ER",
        "TXT_COUNTRY_ES",
        "TXT_COUNTRY_ET",
        "TXT_COUNTRY_FI",
        "TXT_COUNTRY_FJ",
        "TXT_COUNTRY_FK",
        "TXT_COUNTRY_FM",
        "TXT_COUNTRY_FO",
        "TXT_COUNTRY_FR",
        "TXT_COUNTRY_GA",
        "TXT_COUNTRY_GB",
        "TXT_COUNTRY_GD",
        "TXT_COUNTRY_GE",
        "TXT_COUNTRY_GF",
        "TXT_COUNTRY_GG",
        "TXT_COUNTRY_GH",
        "TXT_COUNTRY_GI",
        "TXT_COUNTRY_GL",
        "TXT_COUNTRY_GM",
        "TXT_COUNTRY_GN",
        "TXT_COUNTRY_GP",
        "TXT_COUNTRY_GQ",
        "TXT_COUNTRY_GR",
        "TXT_COUNTRY_GS",
        "TXT_COUNTRY_GT",
        "TXT_COUNTRY_GU",
        "TXT_COUNTRY_GW",
        "TXT_COUNTRY_GY",
        "TXT_COUNTRY_HK",
        "TXT_COUNTRY_HM",
        "TXT_COUNTRY_HN",
        "TXT_COUNTRY_HR",
        "TXT_COUNTRY_HT",
        "TXT_COUNTRY_HU",
        "TXT_COUNTRY_IC",
        "TXT_COUNTRY_ID",
        "TXT_COUNTRY_IE",
        "TXT_COUNTRY_IL",
        "TXT_COUNTRY_IM",
        "TXT_COUNTRY_IN",
        "TXT_COUNTRY_IO",
        "TXT_COUNTRY_IQ",
        "TXT_COUNTRY_IR",
        "TXT_COUNTRY_IS",
        "TXT_COUNTRY_IT",
        "TXT_COUNTRY_JE",
        "TXT_COUNTRY_JM",
        "TXT_COUNTRY_JO",
        "TXT_COUNTRY_JP",
        "TXT_COUNTRY_KE",
        "TXT_COUNTRY_KG",
        "TXT_COUNTRY_KH",
        "TXT_COUNTRY_KI",
        "TXT_COUNTRY_KM",
        "TXT_COUNTRY_KN",
        "TXT_COUNTRY_KP",
        "TXT_COUNTRY_KR",
        "TXT_COUNTRY_KW",
        "TXT_COUNTRY_KY",
        "TXT_COUNTRY_KZ",
        "TXT_COUNTRY_LA",
        "TXT_COUNTRY_LB",
        "TXT_COUNTRY_LC",
        "TXT_COUNTRY_LI",
        "TXT_COUNTRY_LK",
        "TXT_COUNTRY_LR",
        "TXT_COUNTRY_LS",
        "TXT_COUNTRY_LT",
        "TXT_COUNTRY_LU",
        "TXT_COUNTRY_LV",
        "TXT_COUNTRY_LY",
        "TXT_COUNTRY_MA",
        "TXT_COUNTRY_MC",
        "TXT_COUNTRY_MD",
        "TXT_COUNTRY_ME",
        "TXT_COUNTRY_MF",
        "TXT_COUNTRY_MG",
        "TXT_COUNTRY_MH",
        "TXT_COUNTRY_MK",
        "TXT_COUNTRY_ML",
        "TXT_COUNTRY_MM",
        "TXT_COUNTRY_MN",
        "TXT_COUNTRY_MO",
        "TXT_COUNTRY_MP",
        "TXT_COUNTRY_MQ",
        "TXT_COUNTRY_MR",
        "TXT_COUNTRY_MS",
        "TXT_COUNTRY_MT",
        "TXT_COUNTRY_MU",
        "TXT_COUNTRY_MV",
        "TXT_COUNTRY_MW",
        "TXT_COUNTRY_MX",
        "TXT_COUNTRY_MY",
        "TXT_COUNTRY_MZ",
        "TXT_COUNTRY_NA",
        "TXT_COUNTRY_NC",
        "TXT_COUNTRY_NE",
        "TXT_COUNTRY_NF",
        "TXT_COUNTRY_NG",
        "TXT_COUNTRY_NI",
        "TXT_COUNTRY_NL",
        "TXT_COUNTRY_NO",
        "TXT_COUNTRY_NP",
        "TXT_COUNTRY_NR",
        "TXT_COUNTRY_NU",
        "TXT_COUNTRY_NZ",
        "TXT_COUNTRY_OM",
        "TXT_COUNTRY_PA",
        "TXT_COUNTRY_PE",
        "TXT_COUNTRY_PF",
        "TXT_COUNTRY_PG",
        "TXT_COUNTRY_PH",
        "TXT_COUNTRY_PK",
        "TXT_COUNTRY_PL",
        "TXT_COUNTRY_PM",
        "TXT_COUNTRY_PN",
        "TXT_COUNTRY_PR",
        "TXT_COUNTRY_PS",
        "TXT_COUNTRY_PT",
        "TXT_COUNTRY_PT-AZ",
        "TXT_COUNTRY_PT-MA",
        "TXT_COUNTRY_PW",
        "TXT_COUNTRY_PY",
        "TXT_COUNTRY_QA",
        "TXT_COUNTRY_RE",
        "TXT_COUNTRY_RO",
        "TXT_COUNTRY_RS",
        "TXT_COUNTRY_RU",
        "TXT_COUNTRY_RW",
        "TXT_COUNTRY_SA",
        "TXT_COUNTRY_SB",
        "TXT_COUNTRY_SC",
        "TXT_COUNTRY_SD",
        "TXT_COUNTRY_SE",
        "TXT_COUNTRY_SG",
        "TXT_COUNTRY_SH",
        "TXT_COUNTRY_SI",
        "TXT_COUNTRY_SJ",
        "TXT_COUNTRY_SK",
        "TXT_COUNTRY_SL",
        "TXT_COUNTRY_SM",
        "TXT_COUNTRY_SN",
        "TXT_COUNTRY_SO",
        "TXT_COUNTRY_SR",
        "TXT_COUNTRY_ST",
        "TXT_COUNTRY_SV",
        "TXT_COUNTRY_SX",
        "TXT_COUNTRY_SY",
        "TXT_COUNTRY_SZ",
        "TXT_COUNTRY_TC",
        "TXT_COUNTRY_TD",
        "TXT_COUNTRY_TF",
        "TXT_COUNTRY_TG",
        "TXT_COUNTRY_TH",
        "TXT_COUNTRY_TJ",
        "TXT_COUNTRY_TK",
        "TXT_COUNTRY_TL",
        "TXT_COUNTRY_TM",
        "TXT_COUNTRY_TN",
        "TXT_COUNTRY_TO",
        "TXT_COUNTRY_TR",
        "TXT_COUNTRY_TT",
        "TXT_COUNTRY_TV",
        "TXT_COUNTRY_TW",
        "TXT_COUNTRY_TZ",
        "TXT_COUNTRY_UA",
        "TXT_COUNTRY_UG",
        "TXT_COUNTRY_UM",
        "TXT_COUNTRY_US",
        "TXT_COUNTRY_US-AL",
        "TXT_COUNTRY_US-HI",
        "TXT_COUNTRY_UY",
        "TXT_COUNTRY_UZ",
        "TXT_COUNTRY_VA",
        "TXT_COUNTRY_VC",
        "TXT_COUNTRY_VE",
        "TXT_COUNTRY_VG",
        "TXT_COUNTRY_VI",
        "TXT_COUNTRY_VN",
        "TXT_COUNTRY_VU",
        "TXT_COUNTRY_WF",
        "TXT_COUNTRY_WS",
        "TXT_COUNTRY_YE",
        "TXT_COUNTRY_YT",
        "TXT_COUNTRY_ZA",
        "TXT_COUNTRY_ZM",
        "TXT_COUNTRY_ZW",
        "TXT_COUNTRY_SS",
        "TXT_COUNTRY_IX",
        "TXT_FILTER_COUNTRY",
        "TXT_FILTER_PREFIX",
        "TXT_NUMBER_3",
        "BTN_ABORT",
        "TXT_TITLE",
        "TITLE_LOAD_RECIPIENTS",
        "TXT_GENERALNOTIFICATIONSETTINGS",
        "TITLE_MANAGE_HISTORY",
        "TITLE_CONFIRM_DELETE_CONTACTS",
        "ERR_FAX_INVALIDNUMBER_EX",
        "MSG_GENERATING_FAX",
        "TXT_CONFIRM",
        "MSG_UPDATE_NEEDED",
        "BTN_YES",
        "BTN_UPDATE_LATER",
        "TXT_UPDATE_INSTALLED",
        "TXT_UPDATE_CURRENT",
        "TXT_UPDATE_DATE",
        "BTN_ACQUIRE",
        "TXT_IMPORT",
        "TXT_ANDROID_SELECT_FILE",
        "BTN_FIT_SCREEN",
        "BTN_FULL_SIZE",
        "TXT_SAVE_FAX_NOTE",
        "ERR_FILE_ENCODING_NOT_RECOGNIZED",
        "ERR_FILE_NOT_FOUND",
        "ERR_FILE_ITEM_INVALID_FORMAT",
        "ERR_DOWNLOAD_MISMATCH_FILESIZE",
        "ERR_DOWNLOAD_MISMATCH_CHECKSUM",
        "MSG_UPDATE_MSOFFICE_AVAILABLE",
        "ERR_UPDATE_DOWNLOAD_FAILED",
        "ERR_UPDATE_BROKEN_LINK",
        "MSG_CLIENT_EXTERNAL_FILES_PENDING",
        "TXT_LOGIN_STAYLOGGEDIN",
        "BTN_VIEW_FAX",
        "TXT_ANDROID_WELCOME",
        "TXT_EXPLAIN_PORTAL_LOGIN",
        "TXT_REGISTER_USER",
        "BTN_ADD_CONTENT",
        "TXT_ANDROID_ADD_RECIPIENT",
        "TXT_REGISTER_USER_HINT",
        "TXT_ABOUT_SIMPLE",
        "CMN_VERSION",
        "TXT_ABOUT_DORROLOR",
        "TXT_EXPLAIN_REQUIRED",
        "TXT_REGISTER_INTRO_CLIENT",
        "TXT_REGISTER_INTRO_ITEM1",
        "TXT_REGISTER_INTRO_ITEM2",
        "TXT_REGISTER_INTRO_ITEM3",
        "TXT_REGISTER_INTRO_ITEM4",
        "TITLE_WARNING",
        "TXT_PRICEWARNING_SINGLE",
        "ERR_USER_EMAIL_ALREADY_EXIST",
        "CMN_NA",
        "ERR_INVALID_DATETIME",
        "TXT_TESTCHAT_SENT",
        "TXT_TESTEMAIL_SENT",
        "TXT_TESTESMS_SENT",
        "TXT_INFO",
        "TXT_FREE",
        "BTN_SEND_DELAYED_NOW",
        "TXT_PLACEHOLDER_FAX_NUMBER",
        "TXT_PLACEHOLDER_FAX_RECIPIENT",
        "TXT_STATE_ACCEPTED",
        "TXT_STATE_BUSY",
        "TXT_STATE_CANCELLED",
        "TXT_STATE_CANCEL_PENDING",
        "TXT_STATE_CLEANED_UP",
        "TXT_STATE_CONVERTING",
        "TXT_STATE_DELAYED",
        "TXT_STATE_DELETED",
        "TXT_STATE_DELIVERING",
        "TXT_STATE_DELIVERY_ERROR",
        "TXT_STATE_FAILURE",
        "TXT_STATE_HOLD",
        "TXT_STATE_INVALIDATED",
        "TXT_STATE_IN_QUEUE",
        "TXT_STATE_ONRETRY",
        "TXT_STATE_READY",
        "TXT_STATE_SENDING",
        "TXT_STATE_SUBMITTED",
        "TXT_STATE_SUCCESS",
        "TXT_STATE_UNKNOWN",
        "TXT_STATE_UNPAID",
        "TXT_STATE_UNPAYED",
        "TXT_STATE_USER_CANCELLED",
        "TXT_STATE_USER_CANCELLED_HINT",
        "TXT_STATE_USER_CANCEL_PENDING",
        "TXT_STATE_USER_DELETED",
        "TXT_DOWNLOAD_PROGRESS",
        "TXT_CREDIT_LOW",
        "TXT_ERROR_LOGIN_INCORRECT_RESPONCE",
        "TXT_ERROR_CREATEUSER_INCORRECT_RESPONCE",
        "TXT_ERROR_HASPLAN_INCORRECT_RESPONCE",
        "TXT_ERROR_FAXJOBCREATE_INCORRECT_RESPONCE",
        "TXT_ERROR_ADDRECIPIENT_INCORRECT_RESPONCE",
        "TXT_ERROR_REMOVERECIPIENT_INCORRECT_RESPONCE",
        "TXT_ERROR_ADDFILE_INCORRECT_RESPONCE",
        "TXT_ERROR_REMOVEFILE_INCORRECT_RESPONCE",
        "TXT_ERROR_LISTSFOLDER_INCORRECT_RESPONCE",
        "TXT_ERROR_ADDONOINEFILE_INCORRECT_RESPONCE",
        "TXT_ERROR_LISTCOVERS_INCORRECT_RESPONCE",
        "TXT_ERROR_LISTCOVERS_NOFILE_INCORRECT_RESPONCE",
        "TXT_ERROR_SETCOVER_INCORRECT_RESPONCE",
        "TXT_ERROR_SETCOVER_NOFILE_INCORRECT_RESPONCE",
        "TXT_ERROR_GETSTATE_INCORRECT_RESPONCE",
        "TXT_ERROR_GETSTATE_NOT_READY",
        "TXT_ERROR_GETPREVIEW_INCORRECT_RESPONCE",
        "TXT_ERROR_FORMATDELAYDATE_INCORRECT_RESPONCE",
        "TXT_ERROR_CULTURE_INCORRECT_RESPONCE",
        "TXT_ERROR_ADDNOTE_INCORRECT_RESPONCE",
        "TXT_ERROR_DELETEFAX_INCORRECT_RESPONCE",
        "TXT_ERROR_LISTPLANS_INCORRECT_RESPONCE",
        "TXT_ERROR_LISTPLANGS_INCORRECT_RESPONCE",
        "TXT_ERROR_LISTPREGIONS_INCORRECT_RESPONCE",
        "TXT_ERROR_LISTCURRENCIES_INCORRECT_RESPONCE",
        "TXT_ERROR_SETTINGS_CULTURE_INCORRECT_RESPONCE",
        "TXT_ERROR_SAVEPROFILE_INCORRECT_RESPONCE",
        "TXT_ERROR_LOADNOTIFY_INCORRECT_RESPONCE",
        "TXT_ERROR_TESTMESSAGE_INCORRECT_RESPONCE",
        "TXT_ERROR_SAVELIMITS_INCORRECT_RESPONCE",
        "TXT_ERROR_SAVENOTIFYPROVIDER_INCORRECT_RESPONCE",
        "TXT_ERROR_NOTIFY_INCORRECT_RESPONCE",
        "TXT_ERROR_PROFILEUPDATE_INCORRECT_RESPONCE",
        "TXT_ERROR_LISTSTORAGES_INCORRECT_RESPONCE",
        "TXT_ERROR_LISTTIMEZONES_INCORRECT_RESPONCE",
        "ERR_AUTHENTICATION_EXPIRED",
        "TXT_CONNECTING",
        "TXT_SELECT_ONLINE_STORAGE_CAPTION",
        "TXT_ERROR_OPTIONS_OBJECT_NOT_SELECTED"
            //wizard lables
            , "TITLE_IMPORT_CONTACTS"
            , "TXT_LOADING_CONTACTS"
            , "TXT_WIZARD_TITLE_FILES"
            , "TXT_SELECT_FAXNUMBER"
            , "TXT_ERROR_REPORT"
            , "MSG_IMPORT_CONTACTS"
            , "MSG_CONTACT_UPLOAD"
            , "BTN_NO"
            , "BTN_CANCEL"
            , "MSG_PLEASE_WAIT"
            , "TXT_ABORTING"
            , "TXT_ERRORREPORT_MESSAGE"
            , "BTN_OK"
            , "TXT_BUSINESSFAX"
            , "TXT_HOMEFAX"
            , "TXT_OTHERFAX"
            , "MSG_SELECT_FAXNUMBER"
            , "TXT_HEADER"
            , "TXT_SELECT_FILES"
            , "TXT_ATTACHMENT"
            , "TXT_EMAILANDATTACHMENT"
            , "TXT_ONLYEMAIL"
            , "TXT_ONLYATTACHMENT"
            , "TXT_COLUMNHEADER_SIZE"
            , "TXT_SENDITEMSQUESTION"
            , "TXT_ALTERNATIVENUMBER"
            , "TXT_SEARCH"
            , "TXT_CONTACTNAME"
            , "TXT_COMPANY_NAME"
            , "TITLE_LOADING"
            , "BTN_START_IMPORT"
            , "TXT_SUBTEXT"
        };

        #region Constructors
        /// <summary>
        /// Lazily creates the instance on the first call and returns that same object on every
        /// later call. The private constructor leaves this as the only way to get one.
        /// </summary>
        public static ConstantManager GetInstance()
        {
            if (_uiManager == null)
            {
                _uiManager = new ConstantManager();
            }
            return _uiManager;
        }

        /// <summary>
        /// Read-only view of the culture captured at construction, which GetStrings falls back to
        /// when no UI culture was set.
        /// </summary>
        public CultureInfo DefaultCulture
        {
            get { return _defaultCulture; }
        }

        /// <summary>
        /// Private, so instances come only from GetInstance. It records the UI culture in effect at
        /// that moment as the default.
        /// </summary>
        private ConstantManager()
        {
            _defaultCulture = CultureInfo.CurrentUICulture;
        }
        #endregion

        /// <summary>
        /// Culture IDs whose strings were received and saved during this process. An ID is added
        /// only after a successful server response, so a failed or null response leaves the culture
        /// to be requested again on the next GetStrings call.
        /// </summary>
        private List<string> _alreadyLoadedCultureStrings = new List<string>();
        /// <summary>
        /// Checks only whether LanguageConstStrings.Load accepts the default culture's ID. It
        /// ignores any culture set through SetUICulture, does not contact the server, and does not
        /// change CultureID.
        /// </summary>
        public bool GetDefaultStrings()
        {
            // Chinese keeps the full culture name so that regional variants stay apart; for
            // example zh-CN gives "zh-CN" while en-US gives "en".
            string id = (_defaultCulture.TwoLetterISOLanguageName == "zh"
                            ? _defaultCulture.Name
                            : _defaultCulture.TwoLetterISOLanguageName);

            LanguageConstStrings languageContent = LanguageConstStrings.Load(id);

            if (languageContent == null) return false;
            return true;
        }

        /// <summary>
        /// Only stores the culture. Nothing is reloaded here, so GetStrings must be called
        /// afterwards for the new culture's texts to be loaded.
        /// </summary>
        public static void SetUICulture(CultureInfo newCulture)
        {
            GetInstance().UiCulture = newCulture;
        }

        /// <summary>
        /// Settable only from inside the class, which leaves SetUICulture as the only way to change
        /// it from outside.
        /// </summary>
        public CultureInfo UiCulture
        {
            get { return _uiCulture; }
            private set { _uiCulture = value; }
        }

        /// <summary>
        /// Filled in by GetStrings, first from the geolocation lookup and then, if that returned
        /// nothing, from RegionAndLanguageHelper.
        /// </summary>
        public string LocationContryISO { get; private set; }

        /// <summary>
        /// Load localized string from server
        /// </summary>
        /// <returns>
        /// false - if localized strings methods failed
        /// true - otherwise
        /// </returns>
        public bool GetStrings()
        {
            // The same rule as in GetDefaultStrings, applied to the UI culture when one is set and
            // to the default culture otherwise. A UI culture of fr-CA gives "fr"; with no UI
            // culture and a default of zh-HK it gives "zh-HK".
            CultureID = (_uiCulture == null
                            ? _defaultCulture.TwoLetterISOLanguageName == "zh"
                              ? _defaultCulture.Name
                              : _defaultCulture.TwoLetterISOLanguageName
                            : _uiCulture.TwoLetterISOLanguageName == "zh"
                              ? _uiCulture.Name
                              : _uiCulture.TwoLetterISOLanguageName);

            // The location lookup runs on every call, before the cache check below, so even a call
            // that returns early has made this network request.
            LocationContryISO = GetLocationCountryISO();
            if (string.IsNullOrEmpty(LocationContryISO))
            {
                LocationContryISO = RegionAndLanguageHelper.GetISOMachineCurrentLocation();
            }

            // Skips the server when this culture was already fetched in this process, or when a
            // file named after the culture ID, such as "de.xml", exists in frmContainer.PathDir.
            // In that case the result depends only on whether Load returns a value.
            if (_alreadyLoadedCultureStrings.Contains(CultureID) || File.Exists(frmContainer.PathDir + "\\" + CultureID + ".xml"))
            {
                if (LanguageConstStrings.Load(CultureID) == null) return false;
                else return true;
            }

            try
            {
                // A null result from Load ends the method with false before any server request is
                // made.
                LanguageConstStrings languageContent = LanguageConstStrings.Load(CultureID);

                if (languageContent == null) return false;
                else
                {
                    string requestedKeys = "";
                    // The result has a trailing separator, for example "BTN_ADD,
                    // TXT_LOGIN_USERNAME, " for the first two keys.
                    _constantList.GetValues().ForEach(item => requestedKeys = requestedKeys + item + ", ");

                    // One request asks for the whole key list in the chosen culture.
                    ApiResult res = CommonApi.ListStrings(_constantList, CultureID, false);
                    if (res != null && res.State == ApiResultState.Success)
                    {
                        // The texts arrive as a list named "Strings". If that list is absent, the
                        // method returns false, nothing is saved, and the culture is not marked as
                        // loaded.
                        ApiList strings = res.GetList("Strings");
                        if (strings == null)
                            return false;

                        foreach (ApiResponse item in strings)
                        {
                            // Missing fields fall back to empty strings, and each text passes
                            // through ReplaceHTMLEntities before it is stored under its id.
                            string id = item.Get("id", "");
                            string value = item.Get("content", "");
                            value = ReplaceHTMLEntities(value);

                            LanguageConstStrings.Current[id] = value;
                        }

                        // Saved once, after every item has been written, and only then is the
                        // culture marked as loaded, so later calls for the same culture skip the
                        // server.
                        LanguageConstStrings.Current.SaveParams();
                        _alreadyLoadedCultureStrings.Add(CultureID);
                    }
                    else
                    {
                        // A null result is sent as an error report and the method returns true, so
                        // callers carry on as after a success. A result with a non-success state
                        // shows the server's error message and returns false.
                        if (res == null)
                        {
                            // This text is built only for the error report. requestedKeys holds the
                            // requested keys joined with ", " so that the report shows exactly
                            // what was asked for.
                            var sendToServerString = "file: fax.Classes.Misc.ConstantManager.cs\n" +
                                "function: CommonApi.ListStrings(_constantList, CultureID, false);\n" +
                                "value: CultureID == " + CultureID + "\nvalue: _constantList == " + requestedKeys + "\ncause: res == null\nline: 290\n";
                            AppUtility.SendErrorMessage(sendToServerString, "");

                            return true;
                        }
                        else if (res.State != ApiResultState.Success)
                        {
                            AppUtility.DisplayError(res.ErrorMessage);
                        }
                        return false;
                    }
                }
            }

            catch (ThreadAbortException) { }

            // Reached after the received strings have been stored and saved.
            return true;
        }

        /// <summary>
        /// Null or empty text is returned unchanged. The steps run in a fixed order: decode three
        /// entities, turn line-break tags into Environment.NewLine, then remove every remaining
        /// tag.
        /// </summary>
        public static string ReplaceHTMLEntities(string text)
        {
            if (String.IsNullOrEmpty(text)) return text;

            // HTML entities
            text = text.Replace("&quot;", "\"");
            // Entities are decoded before tags are stripped, so an escaped tag is removed as well.
            // For example, "a&lt;b&gt;c" becomes "a<b>c" and then "ac". Only &quot;, &lt; and &gt;
            // are decoded; other entities such as &amp; stay as they are.
            text = text.Replace("&lt;", "<");
            text = text.Replace("&gt;", ">");

            // HTML line breaks
            text = text.Replace("<br>", Environment.NewLine);
            // Each spelling of the line-break tag needs its own Replace because string.Replace
            // matches exact, case-sensitive text. "<BR>" or "<br  />" is therefore not turned into
            // a line break and is removed by the tag pass instead.
            text = text.Replace("<br/>", Environment.NewLine);
            text = text.Replace("<br />", Environment.NewLine);

            // Remove any remaining HTML tags
            text = Regex.Replace(text, "<.*?>", String.Empty);

            // The lazy pattern removes each span from a "<" to the nearest following ">", so
            // "x<b>y</b>" becomes "xy". A "<" with no ">" after it on the same line, as in "1 <
            // 2", is kept, because "." does not match a line break.
            return text;
        }

        /// <summary>
        /// A null stream is ignored. Close and Dispose are both called, and any exception from
        /// either one is swallowed.
        /// </summary>
        private void CloseStream(FileStream stream)
        {
            if (stream != null)
            {
                try
                {
                    stream.Close();
                    stream.Dispose();
                    stream = null;
                }
                catch { }
            }
        }
        /// <summary>
        /// Null or empty text, and a null or empty dictionary, return the text unchanged. Otherwise
        /// every key is replaced with its value in the dictionary's enumeration order; for example
        /// {"{count}": "3"} turns "{count} pages" into "3 pages". A value inserted earlier can be
        /// matched by a later key, and an empty key makes string.Replace throw.
        /// </summary>
        public static string ReplacePlaceholders(string text, Dictionary<string, string> placeholders)
        {
            if (String.IsNullOrEmpty(text)) return text;
            if (placeholders == null || placeholders.Count < 1) return text;

            foreach (KeyValuePair<string, string> pair in placeholders)
            {
                text = text.Replace(pair.Key, pair.Value);
            }
            return text;
        }

        #region Private Methods

        /// <summary>
        /// Gets the ISO code of the country of the current location from a geolocation service
        /// </summary>
        /// <returns>The country code, or an empty string if it could not be determined</returns>
        private string GetLocationCountryISO()
        {
            // Stays empty when the response holds no CountryCode element, and GetStrings treats
            // empty as "not found".
            var countryCode = string.Empty;
            XmlTextReader reader = null;
            try
            {
                // Initialize the WebRequest.
                reader = new XmlTextReader(new WebClient().OpenRead(System.Configuration.ConfigurationManager.AppSettings["GeoLocationUrl"] ?? "http://freegeoip.net/xml/"));
                // With no resolver, external resources such as DTDs are not fetched. Skipping
                // whitespace nodes makes the node after a CountryCode start tag its text, not
                // indentation.
                reader.XmlResolver = null;
                reader.WhitespaceHandling = WhitespaceHandling.None;
                // Read the whole XML file
                var inCountryCodeElement = false;

                // Reads node by node until end of input. The flag links a CountryCode start tag to
                // the text node that follows it, so "<CountryCode>DE</CountryCode>" yields "DE";
                // if the element appears more than once, the last value read wins.
                do
                {
                    reader.Read();
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            // Both sides are lower-cased, so "countrycode" and "COUNTRYCODE" match
                            // as well.
                            if (reader.Name.ToLower() == "CountryCode".ToLower())
                            {
                                inCountryCodeElement = true;
                            }
                            break;
                        case XmlNodeType.Text:
                            if (inCountryCodeElement)
                            {
                                // The flag is cleared after the value is taken, so later text
                                // nodes in other elements do not overwrite the code.
                                countryCode = reader.Value;
                                inCountryCodeElement = false;
                            }
                            break;
                    }
                } while (reader.EOF == false);

                return countryCode;
            }
            catch (Exception)
            {
                // Any failure, whether in the request, in reading the XML or anywhere in the
                // lookup, returns empty, which makes GetStrings fall back to the machine's
                // location setting.
                return "";
            }
            finally
            {
                // Closing the reader closes the response stream too.
                if (reader != null)
                    reader.Close();
            }
        }
        #endregion


    }
}
