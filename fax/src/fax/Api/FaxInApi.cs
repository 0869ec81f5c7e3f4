/*
 * Forwards two calls to the server's FaxIn endpoints and returns each ApiResult unchecked. NewFax
 * sends an empty parameter map, and IsSpamNumber sends the from and recipientUserId values under
 * case-insensitive keys.
 */
using WeltaLin;
using System.Collections.Generic;

namespace fax.Api
{
    public class FaxInApi
    {
        public ApiResult NewFax()
        {
            var apiData = new SortedDictionary<string, object>(System.StringComparer.CurrentCultureIgnoreCase);

            var apiResult = ApiClient.StaticApiCall("FaxIn/NewFax", apiData, false);

            return apiResult;
        }

        public ApiResult IsSpamNumber(string from, string recipientUserId)
        {
            var apiData = new SortedDictionary<string, object>(System.StringComparer.CurrentCultureIgnoreCase);

            apiData.Add("from", from);
            apiData.Add("recipientUserId", recipientUserId);

            var apiResult = ApiClient.StaticApiCall("FaxIn/IsSpamNumber", apiData, false);

            return apiResult;
        }
    }
}
