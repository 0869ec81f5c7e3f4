/*
 * Instance wrapper for the company, membership, employee and journal endpoints. Each method builds
 * a fresh dictionary of named parameters, calls ApiClient.StaticApiCall with a route under
 * CompanyInfo/ and returns the ApiResult without inspecting it. The class holds no fields, so one
 * instance can serve any number of calls in any order. ListCompanyJournal, ListMemberships,
 * ListReportTimeframes and ListMemberExpenses pass true as the last argument to StaticApiCall, and
 * every other method passes false.
 */
using System;
using System.Collections.Generic;
using WeltaLin;

namespace fax.Api
{
    public class CompanyInfoApi
    {
        /// <summary>
        /// Accept, decline and delete membership share one shape. The company_uuid string is passed
        /// as given, with no check for null or empty, and the outcome can only be read from the
        /// returned ApiResult.
        /// </summary>
        public ApiResult AcceptMembership(string company_uuid)
        {
            var apiData = new SortedDictionary<string, Object>(StringComparer.CurrentCultureIgnoreCase);
            apiData.Add("company_uuid", company_uuid);
            return ApiClient.StaticApiCall("CompanyInfo/AcceptMembership", apiData, false);

        }

        public ApiResult DeclineMembership(string company_uuid)
        {
            var apiData = new SortedDictionary<string, Object>(StringComparer.CurrentCultureIgnoreCase);
            apiData.Add("company_uuid", company_uuid);
            return ApiClient.StaticApiCall("CompanyInfo/DeclineMembership", apiData, false);

        }

        public ApiResult DeleteMembership(string company_uuid)
        {
            var apiData = new SortedDictionary<string, Object>(StringComparer.CurrentCultureIgnoreCase);
            apiData.Add("company_uuid", company_uuid);
            return ApiClient.StaticApiCall("CompanyInfo/DeleteMembership", apiData, false);

        }


        #region Companies
        /// <summary>
        /// Sends six address fields under their own keys. A null argument is stored as a null value
        /// rather than skipped, since Add accepts null values.
        /// </summary>
        public ApiResult SaveCompany(string companyname, string owner_name, string street, string zip, string city, string country)
        {
            var apiData = new SortedDictionary<string, Object>(StringComparer.CurrentCultureIgnoreCase);
            apiData.Add("companyname", companyname);
            apiData.Add("owner_name", owner_name);
            apiData.Add("street", street);
            apiData.Add("zip", zip);
            apiData.Add("city", city);
            apiData.Add("country", country);
            return ApiClient.StaticApiCall("CompanyInfo/SaveCompany", apiData, false);

        }

        public ApiResult DeleteCompany()
        {

            // Takes no identifier and sends an empty dictionary, so nothing in this method selects
            // which company is affected.
            var apiData = new SortedDictionary<string, Object>(StringComparer.CurrentCultureIgnoreCase);
            return ApiClient.StaticApiCall("CompanyInfo/DeleteCompany", apiData, false);
        }
        #endregion


        #region Employees

        public ApiResult ListEmployees()
        {
            var apiData = new SortedDictionary<string, Object>(StringComparer.CurrentCultureIgnoreCase);
            return ApiClient.StaticApiCall("CompanyInfo/ListEmployees", apiData, false);
        }

        /*
         * e.g.. $user_uuid
         */
        public ApiResult GetEmployee(string user_uuid)
        {
            var apiData = new SortedDictionary<string, Object>(StringComparer.CurrentCultureIgnoreCase);
            apiData.Add("user_uuid", user_uuid);
            return ApiClient.StaticApiCall("CompanyInfo/GetEmployee", apiData, false);

        }

        /// <summary>
        /// auto_credit and inbox_access go as ints and the two credit amounts as doubles. They are
        /// boxed into the object-valued dictionary as they are, with no range check. For example,
        /// auto_credit_value 5.5 and auto_credit_max 50 reach StaticApiCall unchanged.
        /// </summary>
        public ApiResult SaveEmployee(string user_uuid, int auto_credit, int inbox_access, double auto_credit_value, double auto_credit_max)
        {
            var apiData = new SortedDictionary<string, Object>(StringComparer.CurrentCultureIgnoreCase);
            apiData.Add("user_uuid", user_uuid);
            apiData.Add("auto_credit", auto_credit);
            apiData.Add("inbox_access", inbox_access);
            apiData.Add("auto_credit_value", auto_credit_value);
            apiData.Add("auto_credit_max", auto_credit_max);
            return ApiClient.StaticApiCall("CompanyInfo/SaveEmployee", apiData, false);

        }



        public ApiResult DeleteEmployee(string user_uuid)
        {
            var apiData = new SortedDictionary<string, Object>(StringComparer.CurrentCultureIgnoreCase);
            apiData.Add("user_uuid", user_uuid);
            return ApiClient.StaticApiCall("CompanyInfo/DeleteEmployee", apiData, false);

        }

        /// <summary>
        /// value is a double passed without validation, so a negative or zero amount is sent just
        /// like a positive one.
        /// </summary>
        public ApiResult AddCreditToEmployee(string user_uuid, double value)
        {
            var apiData = new SortedDictionary<string, Object>(StringComparer.CurrentCultureIgnoreCase);
            apiData.Add("user_uuid", user_uuid);
            apiData.Add("value", value);
            return ApiClient.StaticApiCall("CompanyInfo/AddCreditToEmployee", apiData, false);

        }
        #endregion


        public ApiResult InviteUser(string username)
        {
            var apiData = new SortedDictionary<string, Object>(StringComparer.CurrentCultureIgnoreCase);
            apiData.Add("username", username);
            return ApiClient.StaticApiCall("CompanyInfo/InviteUser", apiData, false);

        }

        /*
         * e.g.. $current_page $items_per_page 
         */
        public ApiResult ListCompanyJournal(int current_page, int items_per_page)
        {
            // Paging values go through untouched: current_page 2 with items_per_page 25 is sent as
            // those two ints, and no bounds check guards against zero or negative values.
            var apiData = new SortedDictionary<string, Object>(StringComparer.CurrentCultureIgnoreCase);
            apiData.Add("current_page", current_page);
            apiData.Add("items_per_page", items_per_page);
            return ApiClient.StaticApiCall("CompanyInfo/ListCompanyJournal", apiData, true);

        }


        public ApiResult ListMemberships()
        {
            var apiData = new SortedDictionary<string, Object>(StringComparer.CurrentCultureIgnoreCase);
            return ApiClient.StaticApiCall("CompanyInfo/ListMemberships", apiData, true);
        }

        public ApiResult ListReportTimeframes()
        {
            var apiData = new SortedDictionary<string, Object>(StringComparer.CurrentCultureIgnoreCase);
            return ApiClient.StaticApiCall("CompanyInfo/ListReportTimeframes", apiData, true);

        }

        /*
         * e.g.. $timeframe 
         */
        public ApiResult ListMemberExpenses(String timeframe)
        {
            // timeframe is free text here; the call does not check it against what
            // ListReportTimeframes returns.
            var apiData = new SortedDictionary<string, Object>(StringComparer.CurrentCultureIgnoreCase);
            apiData.Add("timeframe", timeframe);
            return ApiClient.StaticApiCall("CompanyInfo/ListMemberExpenses", apiData, true);
        }



    }
}
