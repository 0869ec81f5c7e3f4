/*
 * Instance wrapper for the scheduled maintenance endpoints under the Cron/ route. Each method
 * builds a fresh case-insensitive, culture-sorted dictionary with at most two parameters. It calls
 * ApiClient.StaticApiCall with false as the last argument and returns the ApiResult unchanged. The
 * class has no fields and no method calls another, so nothing here fixes an order between jobs;
 * any sequencing is up to the caller.
 */
using System;
using System.Collections.Generic;
using WeltaLin;

namespace fax.Api
{
    public class CronApi
    {
        public ApiResult UpdateCurrencies()
        {
            // Parameterless jobs still pass an empty dictionary, since StaticApiCall is given one
            // in every call here.
            var apiData = new SortedDictionary<string, Object>(StringComparer.CurrentCultureIgnoreCase);
            return ApiClient.StaticApiCall("Cron/UpdateCurrencies", apiData, false);

        }

        public ApiResult UpdateFaxHistory()
        {
            var apiData = new SortedDictionary<string, Object>(StringComparer.CurrentCultureIgnoreCase);
            return ApiClient.StaticApiCall("Cron/UpdateFaxHistory", apiData, false);

        }

        public ApiResult UpdateVoxbone()
        {
            var apiData = new SortedDictionary<string, Object>(StringComparer.CurrentCultureIgnoreCase);
            return ApiClient.StaticApiCall("Cron/UpdateVoxbone", apiData, false);

        }

        /*
         * e.g.. $limit 
         */
        public ApiResult ExpireOldCredits(int limit)
        {
            // limit is the only input and goes through as an int with no bounds check.
            // ExpireOldCredits(100) sends limit 100, and 0 or a negative number is sent just the
            // same.
            var apiData = new SortedDictionary<string, Object>(StringComparer.CurrentCultureIgnoreCase);
            apiData.Add("limit", limit);
            return ApiClient.StaticApiCall("Cron/ExpireOldCredits", apiData, false);

        }


        public ApiResult Cleanup()
        {
            // Cleanup and CleanupFiles are separate routes with empty dictionaries; calling one
            // does not trigger the other from this client.
            var apiData = new SortedDictionary<string, Object>(StringComparer.CurrentCultureIgnoreCase);
            return ApiClient.StaticApiCall("Cron/Cleanup", apiData, false);

        }


        public ApiResult CleanupFiles()
        {
            var apiData = new SortedDictionary<string, Object>(StringComparer.CurrentCultureIgnoreCase);
            return ApiClient.StaticApiCall("Cron/CleanupFiles", apiData, false);

        }

        public ApiResult ClearGlobalCache()
        {
            var apiData = new SortedDictionary<string, Object>(StringComparer.CurrentCultureIgnoreCase);
            return ApiClient.StaticApiCall("Cron/ClearGlobalCache", apiData, false);

        }

        public ApiResult Monitor()
        {
            var apiData = new SortedDictionary<string, Object>(StringComparer.CurrentCultureIgnoreCase);
            // Monitor, MonitorActiveSessions and MonitorMonthly differ only in route; none takes a
            // parameter or reads the result.
            return ApiClient.StaticApiCall("Cron/Monitor", apiData, false);
        }

        public ApiResult MonitorActiveSessions()
        {
            var apiData = new SortedDictionary<string, Object>(StringComparer.CurrentCultureIgnoreCase);
            return ApiClient.StaticApiCall("Cron/MonitorActiveSessions", apiData, false);

        }

        public ApiResult MonitorMonthly()
        {
            var apiData = new SortedDictionary<string, Object>(StringComparer.CurrentCultureIgnoreCase);
            return ApiClient.StaticApiCall("Cron/MonitorMonthly", apiData, false);

        }

        /*
         * e.g.. $limit 
         */
        public ApiResult UpdatePlans(int limit)
        {
            var apiData = new SortedDictionary<string, Object>(StringComparer.CurrentCultureIgnoreCase);
            apiData.Add("limit", limit);
            return ApiClient.StaticApiCall("Cron/UpdatePlans", apiData, false);

        }

        /*
         * e.g.. $limit 
         */
        public ApiResult FillUpMonthlyFreeCredits(int limit)
        {
            // FillUpMonthlyFreeCredits reuses the limit-only shape. Nothing here tracks progress,
            // so running it again sends the same request.
            var apiData = new SortedDictionary<string, Object>(StringComparer.CurrentCultureIgnoreCase);
            apiData.Add("limit", limit);
            return ApiClient.StaticApiCall("Cron/FillUpMonthlyFreeCredits", apiData, false);

        }


        public ApiResult NewOrderReminder()
        {
            var apiData = new SortedDictionary<string, Object>(StringComparer.CurrentCultureIgnoreCase);
            return ApiClient.StaticApiCall("Cron/NewOrderReminder", apiData, false);

        }

        /*
         * e.g.. $limit 
         */
        public ApiResult RemindUnpaidFaxes(int limit)
        {
            var apiData = new SortedDictionary<string, Object>(StringComparer.CurrentCultureIgnoreCase);
            // RemindUnpaidFaxes passes limit as an int. The returned ApiResult is not inspected,
            // so a failure shows only to whoever reads it.
            apiData.Add("limit", limit);
            return ApiClient.StaticApiCall("Cron/RemindUnpaidFaxes", apiData, false);

        }

        /*
         * e.g.. $canceldids 
         */
        public ApiResult CrawlVoxbone(string canceldids)
        {
            var apiData = new SortedDictionary<string, Object>(StringComparer.CurrentCultureIgnoreCase);
            // canceldids is one string sent as given, with no splitting, trimming or null check.
            apiData.Add("canceldids", canceldids);
            return ApiClient.StaticApiCall("Cron/CrawlVoxbone", apiData, false);

        }

        public ApiResult Heartbeat()
        {
            var apiData = new SortedDictionary<string, Object>(StringComparer.CurrentCultureIgnoreCase);
            // Takes no input. The returned ApiResult is the only sign of success, since nothing
            // here checks State or null.
            return ApiClient.StaticApiCall("Cron/Heartbeat", apiData, false);

        }


        /*
         * e.g.. $limit 
         */
        public ApiResult ResendUnsentMails(int limit)
        {
            var apiData = new SortedDictionary<string, Object>(StringComparer.CurrentCultureIgnoreCase);
            apiData.Add("limit", limit);
            return ApiClient.StaticApiCall("Cron/ResendUnsentMails", apiData, false);

        }

        public ApiResult CountUselessFiles()
        {
            var apiData = new SortedDictionary<string, Object>(StringComparer.CurrentCultureIgnoreCase);
            // Returns only what the service reports; this method removes nothing itself.
            return ApiClient.StaticApiCall("Cron/CountUselessFiles", apiData, false);

        }


        public ApiResult UpdateFaxInGeoLocation()
        {
            var apiData = new SortedDictionary<string, Object>(StringComparer.CurrentCultureIgnoreCase);
            return ApiClient.StaticApiCall("Cron/UpdateFaxInGeoLocation", apiData, false);

        }


        /*
         * e.g.. $limit 
         */
        public ApiResult SendCreditNotifications(int limit)
        {
            var apiData = new SortedDictionary<string, Object>(StringComparer.CurrentCultureIgnoreCase);
            apiData.Add("limit", limit);
            return ApiClient.StaticApiCall("Cron/SendCreditNotifications", apiData, false);

        }

        public ApiResult OptimizeDatabases()
        {
            var apiData = new SortedDictionary<string, Object>(StringComparer.CurrentCultureIgnoreCase);
            return ApiClient.StaticApiCall("Cron/OptimizeDatabases", apiData, false);

        }



        /*
         * e.g.. $limit 
         */
        public ApiResult CancelPooledNumbers(int limit)
        {
            var apiData = new SortedDictionary<string, Object>(StringComparer.CurrentCultureIgnoreCase);
            // CancelPooledNumbers also takes a limit and passes it without change; nothing here
            // checks whether earlier batches finished.
            apiData.Add("limit", limit);
            return ApiClient.StaticApiCall("Cron/CancelPooledNumbers", apiData, false);
        }

        /*
         * e.g.. $reseller_id
         */
        public ApiResult ProcessResellerInvoices(int reseller_id)
        {
            // These identifiers are ints, unlike the uuid strings used elsewhere. The id is sent
            // as given, so a wrong id is not caught before the call.
            var apiData = new SortedDictionary<string, Object>(StringComparer.CurrentCultureIgnoreCase);
            apiData.Add("reseller_id", reseller_id);
            return ApiClient.StaticApiCall("Cron/ProcessResellerInvoices", apiData, false);
        }

        /*
         * e.g.. $affiliate_id 
         */
        public ApiResult ProcessAffiliateCreditNotes(int affiliate_id)
        {
            var apiData = new SortedDictionary<string, Object>(StringComparer.CurrentCultureIgnoreCase);
            // affiliate_id follows the same unchecked int pattern as reseller_id above.
            apiData.Add("affiliate_id", affiliate_id);
            return ApiClient.StaticApiCall("Cron/ProcessAffiliateCreditNotes", apiData, false);
        }

        /*
         * e.g.. $month $year 
         */
        public ApiResult GenerateSkypeAffiliateReport(int month, int year)
        {
            // month and year are separate ints with no range check, so month 13 or year 0 is sent
            // unchanged. Month 3 with a four-digit year is stored under the keys month and year,
            // and the dictionary enumerates month before year.
            var apiData = new SortedDictionary<string, Object>(StringComparer.CurrentCultureIgnoreCase);
            apiData.Add("month", month);
            apiData.Add("year", year);
            return ApiClient.StaticApiCall("Cron/GenerateSkypeAffiliateReport", apiData, false);
        }

    }
}
