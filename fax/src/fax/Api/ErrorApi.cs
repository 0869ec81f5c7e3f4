/*
 * Forwards error reports to the server's Error endpoints. Each method puts its arguments into a
 * name-keyed parameter map, passes that map with an endpoint path to ApiClient.StaticApiCall and
 * returns the resulting ApiResult unchanged. The class keeps no state, so its methods can be
 * called in any order on any instance. No method here inspects the result, so checking for null or
 * failure is up to the caller.
 */
using WeltaLin;
using System.Collections.Generic;

namespace fax.Api
{
    public class ErrorApi
    {
        public ApiResult LogError(object code, object message, object data)
        {
            // Keys compare case-insensitively under the current culture, and Add throws on a
            // duplicate key, so each parameter name may appear only once per map.
            var apiData = new SortedDictionary<string, object>(System.StringComparer.CurrentCultureIgnoreCase);

            // code, message and data are typed object, so any value is forwarded as given,
            // including null.
            apiData.Add("code", code);
            apiData.Add("message", message);
            apiData.Add("data", data);

            var result = ApiClient.StaticApiCall("Error/LogError", apiData, false);

            return result;
        }

        public ApiResult Die500(string message, string additionalinfo)
        {
            var apiData = new SortedDictionary<string, object>(System.StringComparer.CurrentCultureIgnoreCase);

            apiData.Add("message", message);
            apiData.Add("additionalinfo", additionalinfo);

            var result = ApiClient.StaticApiCall("Error/Die500", apiData, false);

            return result;
        }

        public ApiResult Die403(string message, string additionalinfo)
        {
            var apiData = new SortedDictionary<string, object>(System.StringComparer.CurrentCultureIgnoreCase);

            apiData.Add("message", message);
            apiData.Add("additionalinfo", additionalinfo);

            var result = ApiClient.StaticApiCall("Error/Die403", apiData, false);

            return result;
        }

        public ApiResult Die404(string message, string additionalinfo)
        {
            var apiData = new SortedDictionary<string, object>(System.StringComparer.CurrentCultureIgnoreCase);

            apiData.Add("message", message);
            apiData.Add("additionalinfo", additionalinfo);

            var result = ApiClient.StaticApiCall("Error/Die404", apiData, false);

            return result;
        }

        public ApiResult TokenExpired()
        {
            // No parameters are sent, but an empty map is still passed.
            var apiData = new SortedDictionary<string, object>(System.StringComparer.CurrentCultureIgnoreCase);

            var result = ApiClient.StaticApiCall("Error/TokenExpired", apiData, false);

            return result;
        }

        public ApiResult ApiError(int code, string message)
        {
            var apiData = new SortedDictionary<string, object>(System.StringComparer.CurrentCultureIgnoreCase);

            // Unlike LogError, code is an int here, so a number is always sent.
            apiData.Add("code", code);
            apiData.Add("message", message);

            var result = ApiClient.StaticApiCall("Error/ApiError", apiData, false);

            return result;
        }

        public ApiResult DieWrongSubsystem(string url)
        {
            var apiData = new SortedDictionary<string, object>(System.StringComparer.CurrentCultureIgnoreCase);

            apiData.Add("url", url);

            var result = ApiClient.StaticApiCall("Error/DieWrongSubsystem", apiData, false);

            return result;
        }
    }
}
