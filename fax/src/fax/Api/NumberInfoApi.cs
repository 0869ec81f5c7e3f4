/*
 * Looks up a fax number's page price and details through the NumberInfo endpoints and returns the
 * API client's result unchanged. Both calls pass true as the client's third argument, where the
 * other wrappers in this document mostly pass false.
 */
using System;
using System.Collections.Generic;

using WeltaLin;

using fax.Classes.Misc;
using fax.Classes;

namespace fax.Api
{
    public static class NumberInfoApi
    {
        public static ApiResult GetPagePrice(string faxnumber)
        {
            // The number is sent as given under faxnumber, the same key GetNumberInfo uses.
            SortedDictionary<String, Object> apiData =
                new SortedDictionary<String, Object>(StringComparer.CurrentCultureIgnoreCase) {
                    { "faxnumber", faxnumber }
                };
            return WeltaLin.ApiClient.StaticApiCall("NumberInfo/GetPagePrice", apiData, true);
        }

        public static ApiResult GetNumberInfo(string faxnumber)
        {
            SortedDictionary<String, Object> apiData = 
                new SortedDictionary<String, Object>(StringComparer.CurrentCultureIgnoreCase) { 
                    { "faxnumber", faxnumber } 
                };
            return WeltaLin.ApiClient.StaticApiCall("NumberInfo/GetNumberInfo", apiData, true);
        }
    }
}
