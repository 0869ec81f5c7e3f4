/*
 * Wraps the "Session/" server endpoints as static methods, so callers need no instance. Each
 * method builds a case-insensitive sorted parameter map and calls ApiClient.StaticApiCall. Login,
 * identifier, reload and logout calls return the raw ApiResult. ListChanges, Ping and
 * RegisterListener reduce their result to a bool that is true only when a non-null result reports
 * ApiResultState.Success.
 */
using System;
using System.Collections.Generic;

using WeltaLin;

using System.Windows.Forms;
using System.Security.Cryptography;

namespace fax.Api
{
    public class SessionApi
    {
        /// <summary>
        /// The login argument is sent under the key "username", not "login"; the endpoint only sees
        /// the key name.
        /// </summary>
        public static ApiResult VerifyUser(string login, string password)
        {
            SortedDictionary<string, object> parameters = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            parameters.Add("username", login);
            parameters.Add("password", password);

            return ApiClient.StaticApiCall("Session/VerifyUser", parameters, false);
        }

        public static ApiResult VerifyFromIdentifier(string identifier)
        {
            SortedDictionary<string, object> parameters = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            parameters.Add("identifier", identifier);
            // user_ip and type are always sent as explicit null values, so the keys are present
            // even though they carry no value. SortedDictionary accepts null values.
            parameters.Add("user_ip", null);
            parameters.Add("type", null);

            return ApiClient.StaticApiCall("Session/VerifyFromIdentifier", parameters, false);
        }

        public static ApiResult CreateLoginIdentifier()
        {
            SortedDictionary<string, object> parameters = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            parameters.Add("user_ip", null);
            // Always sends a null user_ip and a fixed 0 for timetolifeminutes. The caller cannot
            // choose either value.
            parameters.Add("timetolifeminutes", 0);

            return ApiClient.StaticApiCall("Session/CreateLoginIdentifier", parameters, false);
        }

        public static ApiResult ReloadUser(bool useCache)
        {
            SortedDictionary<string, object> parameters = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);

            // The only method in these files that forwards a caller-chosen third argument
            // (useCache) to StaticApiCall. Every other call passes false in that position.
            return ApiClient.StaticApiCall("Session/ReloadUser", parameters, useCache);
        }

        public static ApiResult Logout()
        {
            SortedDictionary<string, object> parameters = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);

            return ApiClient.StaticApiCall("Session/Logout", parameters, false);
        }

        public static bool ListChanges()
        {
            SortedDictionary<string, object> parameters = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);

            ApiResult result = ApiClient.StaticApiCall("Session/ListChanges", parameters, false);
            // A null result and any state other than Success both give false. Any error detail in
            // the ApiResult is discarded, so callers cannot tell those two cases apart.
            if(result != null && result.State == ApiResultState.Success)
                return true;

            return false;
        }

        public static bool Ping()
        {
            SortedDictionary<string, object> parameters = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);

            ApiResult result = ApiClient.StaticApiCall("Session/Ping", parameters, false);
            if (result != null && result.State == ApiResultState.Success)
                return true;

            return false;
        }

        /// <summary>
        /// append is sent as a boxed bool next to the listener_types wrapper. The result is
        /// collapsed to a bool the same way as in ListChanges and Ping.
        /// </summary>
        public static bool RegisterListener(IApiCallParam listener_types, bool append)
        {
            SortedDictionary<string, object> parameters = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            parameters.Add("listener_types", listener_types);
            parameters.Add("append", append);

            ApiResult result = ApiClient.StaticApiCall("Session/RegisterListener", parameters, false);
            if (result != null && result.State == ApiResultState.Success)
                return true;

            return false;
        }
    }
}
