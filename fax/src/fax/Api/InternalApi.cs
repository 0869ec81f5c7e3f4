/*
 * Forwards maintenance and diagnostics requests to the backend's Internal endpoints, one method
 * per endpoint. Each method builds a case-insensitive sorted map of its arguments and returns the
 * API client's result unchanged, so null answers and failed states reach the caller. The class has
 * no fields, so an instance is only a way to reach the methods, and any two instances behave the
 * same.
 */
using System;
using System.Collections.Generic;

using WeltaLin;

using fax.Classes.Misc;
using fax.Classes;

namespace fax.Api
{
    public class InternalApi
    {
        public ApiResult StoreErrorReport(string username, string type, string report)
        {
            // The report text is sent inline as an ordinary value; UploadErrorReport below sends a
            // fileToUpload value instead.
            SortedDictionary<String, Object> apiData =
                new SortedDictionary<String, Object>(StringComparer.CurrentCultureIgnoreCase) {
                    { "username", username },
                    { "type", type },
                    { "report", report }
                };
            return WeltaLin.ApiClient.StaticApiCall("Internal/StoreErrorReport", apiData, false);
        }

        /// <summary>
        /// To upload an error report file.
        /// </summary>
        public ApiResult UploadErrorReport(string username, string type, string fileToUpload)
        {
            // Unlike FaxJobApi.AddFile, this method carries no FileUpload attribute, and
            // fileToUpload is passed as a plain string entry.
            SortedDictionary<String, Object> apiData =
                new SortedDictionary<String, Object>(StringComparer.CurrentCultureIgnoreCase) {
                    { "username", username },
                    { "type", type },
                    { "fileToUpload", fileToUpload }
                };
            return WeltaLin.ApiClient.StaticApiCall("Internal/UploadErrorReport", apiData, false);
        }

        /// <param name="task_id">The task id</param>
        /// <param name="event_id">The event id</param>
        /// <returns>API Result</returns>
        public ApiResult RaiseEvent(int task_id, int event_id)
        {
            // Both ids are sent as ints with no range check here.
            SortedDictionary<String, Object> apiData =
                new SortedDictionary<String, Object>(StringComparer.CurrentCultureIgnoreCase) {
                    { "task_id", task_id },
                    { "event_id", event_id }
                };
            return WeltaLin.ApiClient.StaticApiCall("Internal/RaiseEvent", apiData, false);
        }

        public ApiResult PrepareUserForTesting()
        {
            // PrepareUserForTesting, CleanupUsersTestingData, GetGlobalCacheInfo, GetSessionInfo
            // and CleanupApiCache each send an empty map, so the endpoint path alone tells them
            // apart.
            SortedDictionary<String, Object> apiData =
                new SortedDictionary<String, Object>(StringComparer.CurrentCultureIgnoreCase) { };
            return WeltaLin.ApiClient.StaticApiCall("Internal/PrepareUserForTesting", apiData, false);
        }

        public ApiResult CleanupUsersTestingData()
        {
            SortedDictionary<String, Object> apiData =
                new SortedDictionary<String, Object>(StringComparer.CurrentCultureIgnoreCase) { };
            return WeltaLin.ApiClient.StaticApiCall("Internal/CleanupUsersTestingData", apiData, false);
        }

        public ApiResult GetGlobalCacheInfo()
        {
            SortedDictionary<String, Object> apiData =
                new SortedDictionary<String, Object>(StringComparer.CurrentCultureIgnoreCase) { };
            return WeltaLin.ApiClient.StaticApiCall("Internal/GetGlobalCacheInfo", apiData, false);
        }

        public ApiResult FaxToUser(string number, string name, int file_id, string text_id)
        {
            // file_id is an int while text_id is a string; both pass through unchanged with the
            // recipient's number and name.
            SortedDictionary<String, Object> apiData =
                new SortedDictionary<String, Object>(StringComparer.CurrentCultureIgnoreCase) {
                    { "number", number },
                    { "name", name },
                    { "file_id", file_id },
                    { "text_id", text_id }
                };
            return WeltaLin.ApiClient.StaticApiCall("Internal/FaxToUser", apiData, false);
        }

        public ApiResult GetSessionInfo()
        {
            SortedDictionary<String, Object> apiData =
                new SortedDictionary<String, Object>(StringComparer.CurrentCultureIgnoreCase) { };
            return WeltaLin.ApiClient.StaticApiCall("Internal/GetSessionInfo", apiData, false);
        }

        public ApiResult CleanupApiCache()
        {
            SortedDictionary<String, Object> apiData =
                new SortedDictionary<String, Object>(StringComparer.CurrentCultureIgnoreCase) { };
            return WeltaLin.ApiClient.StaticApiCall("Internal/CleanupApiCache", apiData, false);
        }

        public ApiResult AddGlobalCover(string title, string fileToUpload)
        {
            // As in UploadErrorReport, the file value is an ordinary string entry next to the
            // title.
            SortedDictionary<String, Object> apiData =
                new SortedDictionary<String, Object>(StringComparer.CurrentCultureIgnoreCase) {
                    { "title", title },
                    { "fileToUpload", fileToUpload }
                };
            return WeltaLin.ApiClient.StaticApiCall("Internal/AddGlobalCover", apiData, false);
        }

        public ApiResult MigrateNotificationSettings(int limit, bool batch)
        {
            // limit is sent as an int and batch as a bool, each as typed.
            SortedDictionary<String, Object> apiData =
                new SortedDictionary<String, Object>(StringComparer.CurrentCultureIgnoreCase) {
                    { "limit", limit },
                    { "batch", batch }
                };
            return WeltaLin.ApiClient.StaticApiCall("Internal/MigrateNotificationSettings", apiData, false);
        }
    }
}
