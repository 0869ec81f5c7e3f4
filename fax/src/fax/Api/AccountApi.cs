/*
 * Wraps the account endpoints of the remote service as static calls. Each method copies its
 * arguments into a case-insensitive, culture-sorted dictionary keyed by parameter name. It then
 * hands that dictionary, with a route string, to ApiClient.StaticApiCall and returns the resulting
 * ApiResult unchanged. No state is kept between calls, so the methods can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WeltaLin;

namespace fax.Api
{
    public static class AccountApi
    {
        public static ApiResult Register(string first_name, string last_name, string email, string company, string address1, string zip, string city, string state_code, string country_code, string companysize, string expected_volume, string product_name, string product_description)
        {
            // Keys sort by the current culture and ignore case, so the order of the Add calls
            // below does not decide enumeration order. Two keys that differ only in case would
            // collide and make Add throw.
            var apiData = new SortedDictionary<string, Object>(StringComparer.CurrentCultureIgnoreCase);
            apiData.Add("first_name", first_name);
            apiData.Add("last_name", last_name);
            apiData.Add("email", email);
            apiData.Add("company", company);
            apiData.Add("address1", address1);
            apiData.Add("zip", zip);
            apiData.Add("city", city);
            apiData.Add("state_code", state_code);
            apiData.Add("country_code", country_code);
            apiData.Add("companysize", companysize);
            apiData.Add("expected_volume", expected_volume);
            apiData.Add("product_name", product_name);
            apiData.Add("product_description", product_description);
            return ApiClient.StaticApiCall("Account/Register", apiData, false);
        }

        public static ApiResult ExportResellerData(string from, string to)
        {
            var apiData = new SortedDictionary<string, Object>(StringComparer.CurrentCultureIgnoreCase);
            apiData.Add("from", from);
            apiData.Add("to", to);
            return ApiClient.StaticApiCall("Account/ExportResellerData", apiData, false);
        }

        public static ApiResult GetInfo()
        {
            var apiData = new SortedDictionary<string, Object>(StringComparer.CurrentCultureIgnoreCase);
            // An empty dictionary is still passed, because the endpoint takes no parameters and
            // StaticApiCall is given a dictionary in every call here.
            return ApiClient.StaticApiCall("Account/GetInfo", apiData, false);
        }

        public static ApiResult SetDefaultTimezone(string timezone)
        {
            var apiData = new SortedDictionary<string, Object>(StringComparer.CurrentCultureIgnoreCase);
            apiData.Add("timezone", timezone);
            return ApiClient.StaticApiCall("Account/SetDefaultTimezone", apiData, false);
        }
    }
}
