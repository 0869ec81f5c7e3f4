/*
 * Wraps the server's UserInfo endpoints. Each method packs its arguments into a sorted,
 * case-insensitive name-to-value map and passes it to ApiClient.StaticApiCall under an endpoint
 * path named after the method. Most methods hand the ApiResult straight back, leaving null and
 * failure handling to the caller. ValidateNewUsername, SetProfileProperties,
 * SetGlobalNotifySettings, SetNotifyProviderSettings and ListCovers check the result themselves: a
 * null result is reported through AppUtility.SendErrorMessage, and all but ValidateNewUsername
 * then retry. Their outcome is either a message string, where "" means success, or an exception.
 * The class holds no state between calls.
 */
using System;
using System.Collections.Generic;
using WeltaLin;
using fax.Api;
using fax.Classes.Misc;

namespace fax.Api
{
    public static class UserInfoApi
    {
        #region  // system methods
        
        /// <summary>
        /// Returns "" when the server accepts the name, and the same "" when no result comes back
        /// at all; any other string is the message to show. For a failure whose response text has
        /// user_email_already_exist inside the &lt;code&gt; element, the localized
        /// ERR_USER_EMAIL_ALREADY_EXIST text is returned in place of the server's message.
        /// </summary>
        public static string ValidateNewUsername(string username)
        {
            // The comparer makes key lookup and sort order ignore case under the current culture,
            // so adding two keys that differ only in case makes Add throw ArgumentException.
            SortedDictionary<string, object> keyValue = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            keyValue.Add("username", username);

            WeltaLin.ApiResult result = ApiClient.StaticApiCall("UserInfo/ValidateNewUsername", keyValue, false);
            if (result != null && result.State == WeltaLin.ApiResultState.Failure)
            {
                // The check is a plain text search over the response's inner XML, not an XML
                // query. For res = "<code>user_email_already_exist</code>", codeBegin = 0,
                // markerIndex = 6 and codeEnd = 30, so 0 < 6 < 30 holds and the localized branch
                // is taken.
                string res = result.ResponseData.XmlResponse.InnerXml;
                int codeBegin = res.IndexOf("<code>");
                int codeEnd = res.IndexOf("</code>");
                int markerIndex = res.IndexOf("user_email_already_exist");
                // A missing "<code>" gives codeBegin = -1 and fails the codeBegin >= 0 test. A
                // missing marker gives markerIndex = -1 and fails codeBegin < markerIndex. Either
                // way the server's own message is used.
                if (codeBegin >= 0 && codeBegin < markerIndex && markerIndex < codeEnd)
                {
                    string localizedMessage = LanguageConstStrings.Current["ERR_USER_EMAIL_ALREADY_EXIST"];
                    // An empty localized text falls back to the server's own message, so the
                    // caller always gets some text on this branch.
                    if (localizedMessage == "")
                    {
                        return result.ErrorMessage;
                    }
                    else
                    {
                        return localizedMessage;
                    }

                }
                else
                {
                    return result.ErrorMessage;
                }
            }
            else if(result == null)
            {
                // Only a null result is reported, with the username in the report. The method then
                // falls through to return "" without retrying.
                string msg = "file: fax.Api.UserInfoApi.cs\nfunction: ApiClient.StaticApiCall(\"UserInfo/ValidateNewUsername\", apiData, false);\nvalue: username == " + username + "\ncause: res == null\nline: 16";
                AppUtility.SendErrorMessage(msg, "");
            }
            return ""; 

        }
        /// <summary>
        /// Passes every argument through unchanged, including the password, and returns the raw
        /// result, which callers must check for null themselves.
        /// </summary>
        public static ApiResult CreateUser(string name, string username, string password, string email, string culture, IApiCallParam externalprofile, string campaign_id)
        {
            SortedDictionary<string, object> keyValue = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            keyValue.Add("name", name);
            keyValue.Add("username", username);
            keyValue.Add("password", password);
            keyValue.Add("email", email);
            keyValue.Add("culture", culture);
            keyValue.Add("externalprofile", externalprofile);
            keyValue.Add("campaign_id", campaign_id);


            return ApiClient.StaticApiCall("UserInfo/CreateUser", keyValue, false);
        }

        /// <summary>
        /// Sends the properties with ignoreerrors set to true. Returns "" on success and the
        /// server's error message on a failure state. If every attempt gives null, it returns the
        /// localized TXT_ERROR_SAVEPROFILE_INCORRECT_RESPONCE text.
        /// </summary>
        public static string SetProfileProperties(string profile, IApiCallParam properties)
        {
            SortedDictionary<string, object> keyValue = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            keyValue.Add("profile", profile);
            keyValue.Add("properties", properties);
            keyValue.Add("ignoreerrors", true);

            ApiResult result = ApiClient.StaticApiCall("UserInfo/SetProfileProperties", keyValue, false);
            string send_at_timezone="";
            // Joins the property values for the error report, each followed by ", ": values "a"
            // and "b" give "a, b, ". This runs before the null check, so properties must not be
            // null even when the call succeeds.
            properties.GetValues().ForEach(lx => send_at_timezone = send_at_timezone + lx + ", ");

            if (result == null)
            {
                string msg = "file: fax.Api.UserInfoApi.cs\nfunction: public static string SetProfileProperties(string profile, IApiCallParam properties)\nvalue: send_at == " + profile + "\nvalue: send_at_timezone == " + send_at_timezone + "\ncause: res == null\nline: 69\n";
                AppUtility.SendErrorMessage(msg, "");

                // Up to three more attempts after the first, so four calls at most. The loop stops
                // at the first non-null result, and only the first null is reported, not the
                // retries.
                for (int i = 0; i < 3; i++)
                {
                    result = ApiClient.StaticApiCall("UserInfo/SetProfileProperties", keyValue, false);
                    if (result != null)
                    {
                        break;
                    }
                }
                if (result == null)
                {
                    return LanguageConstStrings.Current["TXT_ERROR_SAVEPROFILE_INCORRECT_RESPONCE"];
                }
            }

            // Reached only with a non-null result, from either the first call or a retry.
            if (result.State != ApiResultState.Success)
                return result.ErrorMessage;
            else
                return "";
        }
        public static ApiResult GetCultureInfo()
        {
            SortedDictionary<string, object> keyValue = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            return ApiClient.StaticApiCall("UserInfo/GetCultureInfo", keyValue, false);
        }
        /// <summary>
        /// Unlike the setters, this reports problems by throwing. It throws Exception("result =
        /// null") when all four calls give null, and an Exception carrying the server's message on
        /// a failure state. On success it returns the list stored under the Covers key.
        /// </summary>
        public static ApiList ListCovers()
        {
            SortedDictionary<string, object> apiData = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            ApiResult callResult = ApiClient.StaticApiCall("UserInfo/ListCovers", apiData, false);
            if (callResult == null)
            {
                string msg = "file: fax.Api.UserInfoApi.cs\nfunction: ApiClient.StaticApiCall(\"UserInfo/ListCovers\", apiData, false)\ncause: callResult == null\nline: 111\n";
                AppUtility.SendErrorMessage(msg, "");

                for (int i = 0; i < 3; i++)
                {
                    callResult = ApiClient.StaticApiCall("UserInfo/ListCovers", apiData, false);
                    if (callResult != null)
                    {
                        break;
                    }
                }
                if (callResult == null)
                {
                    throw new Exception("result = null");
                }

            }
            if (callResult.State != ApiResultState.Success)
                throw new Exception(callResult.ErrorMessage);
            // The list is read only after the state check, so a failure never reaches GetList.
            return callResult.GetList("Covers");
        }
        public static ApiResult GetNotifySettings()
        {
            SortedDictionary<string, object> keyValue = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            return ApiClient.StaticApiCall("UserInfo/GetNotifySettings", keyValue, false);
        }
        /// <summary>
        /// Follows the same report, retry and message pattern as SetProfileProperties, returning
        /// TXT_ERROR_SAVELIMITS_INCORRECT_RESPONCE when every attempt gives null. The three values
        /// are sent without any range check.
        /// </summary>
        public static string SetGlobalNotifySettings(int single_notification_limit, bool attach_transmission_report, int max_attachment_size_mb)
        {
            SortedDictionary<string, object> keyValue = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            keyValue.Add("single_notification_limit", single_notification_limit);
            keyValue.Add("attach_transmission_report", attach_transmission_report);
            keyValue.Add("max_attachment_size_mb", max_attachment_size_mb);


            ApiResult result = ApiClient.StaticApiCall("UserInfo/SetGlobalNotifySettings", keyValue, false);

            if (result == null)
            {
                // The report carries all three argument values as they were passed in.
                string msg = "file: fax.Api.UserInfoApi.cs\nfunction: public static string SetGlobalNotifySettings(int single_notification_limit, bool attach_transmission_report, int max_attachment_size_mb)\nvalue: single_notification_limit == " + single_notification_limit + "\nvalue: attach_transmission_report == " + attach_transmission_report + "\nvalue: max_attachment_size_mb == " + max_attachment_size_mb + "\ncause: callResult == null\nline: 154\n";
                AppUtility.SendErrorMessage(msg, "");

                for (int i = 0; i < 3; i++)
                {
                    result = ApiClient.StaticApiCall("UserInfo/SetGlobalNotifySettings", keyValue, false);
                    if (result != null)
                    {
                        break;
                    }
                }
                if (result == null)
                {
                    return LanguageConstStrings.Current["TXT_ERROR_SAVELIMITS_INCORRECT_RESPONCE"];
                }
            }

            if (result.State != ApiResultState.Success)
                return result.ErrorMessage;
            else
                return "";
        }
        /// <summary>
        /// Follows the same pattern, returning TXT_ERROR_SAVENOTIFYPROVIDER_INCORRECT_RESPONCE when
        /// every attempt gives null. The four flags go to the server as booleans under their own
        /// names, together with the provider string.
        /// </summary>
        public static string SetNotifyProviderSettings(string provider, bool success, bool failure, bool inbox, bool group)
        {
            SortedDictionary<string, object> keyValue = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            keyValue.Add("provider", provider);
            keyValue.Add("success", success);
            keyValue.Add("failure", failure);
            keyValue.Add("inbox", inbox);
            keyValue.Add("group", group);

            ApiResult result = ApiClient.StaticApiCall("UserInfo/SetNotifyProviderSettings", keyValue, false);
            if (result == null)
            {
                string msg = "file: fax.Api.UserInfoApi.cs\nfunction: public static string SetNotifyProviderSettings(string provider, bool success, bool failure, bool inbox, bool group)\nvalue: provider == " + provider + "\nvalue: success == " + success + "\nvalue: failure == " + failure + "\nvalue: success == " + inbox + "\nvalue: failure == " + group + "\ncause: callResult == null\nline: 187\n";
                AppUtility.SendErrorMessage(msg, "");

                for (int i = 0; i < 3; i++)
                {
                    result = ApiClient.StaticApiCall("UserInfo/SetNotifyProviderSettings", keyValue, false);
                    if (result != null)
                    {
                        break;
                    }
                }
                if (result == null)
                {
                    return LanguageConstStrings.Current["TXT_ERROR_SAVENOTIFYPROVIDER_INCORRECT_RESPONCE"];
                }
            }

            if (result.State != ApiResultState.Success)
                return result.ErrorMessage;
            else
                return "";
        }
        public static ApiResult SendMessage(string body, string type, string recipient, string subject)
        {
            SortedDictionary<string, object> keyValue = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            keyValue.Add("body", body);
            keyValue.Add("type", type);
            keyValue.Add("recipient", recipient);
            keyValue.Add("subject", subject);

            return ApiClient.StaticApiCall("UserInfo/SendMessage", keyValue, false);
        }
        /// <summary>
        /// HasPlan, ListProfiles, ListInboxes, ListWallMessages and ListUserAgents are the only
        /// methods here that pass true as the third StaticApiCall argument; every other method
        /// passes false.
        /// </summary>
        public static ApiResult HasPlan()
        {
            SortedDictionary<string, object> keyValue = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            return ApiClient.StaticApiCall("UserInfo/HasPlan", keyValue, true);  
        }
        /// <summary>
        /// Sends an empty map, so no argument here names the account the call acts on.
        /// </summary>
        public static ApiResult DeleteUser()
        {
            SortedDictionary<string, object> keyValue = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            return ApiClient.StaticApiCall("UserInfo/DeleteUser", keyValue, false);
        }
        /// <summary>
        /// IApiCallParam values such as externalprofile are stored in the map as plain objects; how
        /// they are encoded is left to ApiClient.
        /// </summary>
        public static ApiResult AddIdentifier(string profiletype, string identifier, IApiCallParam externalprofile)
        {
            SortedDictionary<string, object> keyValue = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            keyValue.Add("profiletype", profiletype);
            keyValue.Add("identifier", identifier);
            keyValue.Add("externalprofile", externalprofile);

            return ApiClient.StaticApiCall("UserInfo/AddIdentifier", keyValue, false);
        }
        public static ApiResult ListProfiles()
        {
            SortedDictionary<string, object> keyValue = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            return ApiClient.StaticApiCall("UserInfo/ListProfiles", keyValue, true);
        }
        public static ApiResult RemoveIdentifier(string identifier)
        {
            SortedDictionary<string, object> keyValue = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            keyValue.Add("identifier", identifier);

            return ApiClient.StaticApiCall("UserInfo/RemoveIdentifier", keyValue, false);
        }
        /// <summary>
        /// Sends the new password, hashFunction and old_password exactly as given; no hashing or
        /// comparison happens in this method.
        /// </summary>
        public static ApiResult SetPassword(string password, string hashFunction, string old_password)
        {
            SortedDictionary<string, object> keyValue = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            keyValue.Add("password", password);
            keyValue.Add("hashFunction", hashFunction);
            keyValue.Add("old_password", old_password);

            return ApiClient.StaticApiCall("UserInfo/SetPassword", keyValue, false);
        }
        /// <summary>
        /// The password is forwarded as given, and the raw result, possibly null, decides the
        /// outcome for the caller.
        /// </summary>
        public static ApiResult VerifyPassword(string password)
        {
            SortedDictionary<string, object> keyValue = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            keyValue.Add("password", password);

            return ApiClient.StaticApiCall("UserInfo/VerifyPassword", keyValue, false);
        }
        public static ApiResult SaveUser(IApiCallParam user, IApiCallParam profile)
        {
            SortedDictionary<string, object> keyValue = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            keyValue.Add("user", user);
            keyValue.Add("profile", profile);

            return ApiClient.StaticApiCall("UserInfo/SaveUser", keyValue, false);
        }
        public static ApiResult ListExpirations(string type)
        {
            SortedDictionary<string, object> keyValue = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            keyValue.Add("type", type);
            return ApiClient.StaticApiCall("UserInfo/ListExpirations", keyValue, false);
        }
        public static ApiResult ListInboxes(bool expired_too, bool shared_too)
        {
            SortedDictionary<string, object> keyValue = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            keyValue.Add("expired_too", expired_too);
            keyValue.Add("shared_too", shared_too);

            return ApiClient.StaticApiCall("UserInfo/ListInboxes", keyValue, true);
        }
        /// <summary>
        /// user_ip comes from the caller; this method does not read it from any connection.
        /// </summary>
        public static ApiResult SendPasswordResetMessage(string username, string user_ip)
        {
            SortedDictionary<string, object> keyValue = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            keyValue.Add("username", username);
            keyValue.Add("user_ip", user_ip);

            return ApiClient.StaticApiCall("UserInfo/SendPasswordResetMessage", keyValue, false);
        }
        /// <summary>
        /// current_page and items_per_page are passed unchanged, with no check for zero or negative
        /// values. ListTransactions takes the same pair in the same way.
        /// </summary>
        public static ApiResult ListOrders(int current_page, int items_per_page)
        {
            SortedDictionary<string, object> keyValue = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            keyValue.Add("current_page", current_page);
            keyValue.Add("items_per_page", items_per_page);

            return ApiClient.StaticApiCall("UserInfo/ListOrders", keyValue, false);
        }
        public static ApiResult ListTransactions(int current_page, int items_per_page)
        {
            SortedDictionary<string, object> keyValue = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            keyValue.Add("current_page", current_page);
            keyValue.Add("items_per_page", items_per_page);

            return ApiClient.StaticApiCall("UserInfo/ListTransactions", keyValue, false);
        }
        /// <summary>
        /// count and data_to_list are forwarded as given, and this call passes true as the third
        /// StaticApiCall argument.
        /// </summary>
        public static ApiResult ListWallMessages(int count, IApiCallParam data_to_list)
        {
            SortedDictionary<string, object> keyValue = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            keyValue.Add("count", count);
            keyValue.Add("data_to_list", data_to_list);

            return ApiClient.StaticApiCall("UserInfo/ListWallMessages", keyValue, true);
        }
        public static ApiResult ListUserAgents(int max)
        {
            SortedDictionary<string, object> keyValue = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            keyValue.Add("max", max);

            return ApiClient.StaticApiCall("UserInfo/ListUserAgents", keyValue, true);
        }
        public static ApiResult ReactivateCredit()
        {
            SortedDictionary<string, object> keyValue = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            return ApiClient.StaticApiCall("UserInfo/ReactivateCredit", keyValue, false);
        }
        public static ApiResult SetOnlineStorageSettings(string provider, IApiCallParam settings)
        {
            SortedDictionary<string, object> keyValue = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            keyValue.Add("provider", provider);
            keyValue.Add("settings", settings);

            return ApiClient.StaticApiCall("UserInfo/SetOnlineStorageSettings", keyValue, false);
        }
        /// <summary>
        /// The address fields are sent exactly as given, so empty strings are passed on rather than
        /// dropped.
        /// </summary>
        public static ApiResult AssignFaxNumber(int areacode_id, string fullname, string street, string zip, string city, string country_code, string company)
        {
            SortedDictionary<string, object> keyValue = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            keyValue.Add("areacode_id", areacode_id);
            keyValue.Add("fullname", fullname);
            keyValue.Add("street", street);
            keyValue.Add("zip", zip);
            keyValue.Add("city", city);
            keyValue.Add("country_code", country_code);
            keyValue.Add("company", company);

            return ApiClient.StaticApiCall("UserInfo/AssignFaxNumber", keyValue, false);
        }
        /// <summary>
        /// SetNumberAlias and RemoveNumberAlias send the same two keys and differ only in the
        /// endpoint.
        /// </summary>
        public static ApiResult SetNumberAlias(string number, string alias_number)
        {
            SortedDictionary<string, object> keyValue = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            keyValue.Add("number", number);
            keyValue.Add("alias_number", alias_number);

            return ApiClient.StaticApiCall("UserInfo/SetNumberAlias", keyValue, false);
        }
        public static ApiResult RemoveNumberAlias(string number, string alias_number)
        {
            SortedDictionary<string, object> keyValue = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            keyValue.Add("number", number);
            keyValue.Add("alias_number", alias_number);

            return ApiClient.StaticApiCall("UserInfo/RemoveNumberAlias", keyValue, false);
        }
        public static ApiResult CancelNumber(string number)
        {
            SortedDictionary<string, object> keyValue = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            keyValue.Add("number", number);

            return ApiClient.StaticApiCall("UserInfo/CancelNumber", keyValue, false);
        }
        /// <summary>
        /// fileToUpload is stored as a string like every other value; nothing here opens, reads or
        /// checks the file.
        /// </summary>
        public static ApiResult AddCover(string title, string fileToUpload)
        {
            SortedDictionary<string, object> keyValue = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            keyValue.Add("title", title);
            keyValue.Add("fileToUpload", fileToUpload);

            return ApiClient.StaticApiCall("UserInfo/AddCover", keyValue, false);
        }
        public static ApiResult DeleteCover(string uuid)
        {
            SortedDictionary<string, object> keyValue = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            keyValue.Add("uuid", uuid);

            return ApiClient.StaticApiCall("UserInfo/DeleteCover", keyValue, false);
        }
        /// <summary>
        /// Sends an empty map, as GetCultureInfo, ListCovers, GetNotifySettings, HasPlan,
        /// DeleteUser, ListProfiles and ReactivateCredit also do.
        /// </summary>
        public static ApiResult RestoreDefaultCovers()
        {
            SortedDictionary<string, object> keyValue = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);

            return ApiClient.StaticApiCall("UserInfo/RestoreDefaultCovers", keyValue, false);
        }

        #endregion
    }
}
