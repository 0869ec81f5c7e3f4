/*
 * Wraps the backend's FaxJob endpoints as static methods. Each method packs its arguments into a
 * name-to-value map and passes it, with an endpoint path, to the shared API client. Most methods
 * hand the client's result back unchanged, so callers must handle a null answer or a failed state
 * themselves. Create, ListRecipients, ListFaxFiles, Send and SendLater interpret the result
 * instead, each in its own way. The class keeps no fields, and most job calls carry no fax
 * identifier, so the job they act on is not chosen here.
 */
using System;
using System.Collections.Generic;

using WeltaLin;

using fax.Classes.Misc;
using fax.Classes;

namespace fax.Api
{
    public static class FaxJobApi
    {
        /// <summary>
        /// returns null if the backend gave no answer, throws if the fax job could not be created
        /// </summary>
        public static ApiResponse Create(string user_ip)
        {
            // The map compares keys using the current culture and ignoring case, so adding two
            // keys that differ only in case throws. Entries are enumerated in sorted key order,
            // not the order written. The user agent and origin are the same fixed values for every
            // created job; only user_ip comes from the caller.
            SortedDictionary<String, Object> apiData = new SortedDictionary<String, Object>(StringComparer.CurrentCultureIgnoreCase) 
            {
                { "user_ip", user_ip },
                { "user_agent", "win7 app" },
                { "origin", "DorroLor Win7" }
            };
            // The third argument is false here, as in most calls in this document; only the
            // number-info lookups and the provider logo call pass true.
            var response = ApiClient.StaticApiCall("FaxJob/Create", apiData, false);
            if (response == null) return null;
            // A Warning state counts as success, so a job created with warnings still returns its
            // container. Every other state throws with the backend's error text.
            if (response.State == ApiResultState.Success || response.State == ApiResultState.Warning)
            {
                // The indexer picks the FaxContainer entry out of the response and returns it as
                // the method's result.
                return response["FaxContainer"];
            }
            else
            {
                throw new Exception(response.ErrorMessage);
            }
        }

        /// <summary>
        /// Sends one recipient's number and name. The os and type arguments only add fields when
        /// they carry something.
        /// </summary>
        public static ApiResult AddRecipient(string number, string name, VersionOS os, fax.Classes.Fax.enumRecipientType type)
        {
            SortedDictionary<String, Object> apiData =
                new SortedDictionary<String, Object>(StringComparer.CurrentCultureIgnoreCase) {
                    { "number", number },
                    { "name", name }
                };
            // A null os leaves out all seven operating-system fields instead of sending empty
            // values. A non-null one sends each of its seven properties under a fixed key.
            if (os != null)
            {
                apiData.Add("os_name", os.OSName);
                apiData.Add("os_platform", os.OSPlatform);
                apiData.Add("version_major", os.VersionMajor);
                apiData.Add("version_minor", os.VersionMinor);
                apiData.Add("build", os.Build);
                apiData.Add("service_pack", os.ServicePack);
                apiData.Add("bits", os.Bits);
            }
            // The none member sends no origin at all. Any other member is sent as its ToString
            // name, not its numeric value.
            if (type !=  fax.Classes.Fax.enumRecipientType.none)
            {
                apiData.Add("origin", type.ToString());
            }
            return WeltaLin.ApiClient.StaticApiCall("FaxJob/AddRecipient", apiData, false);
        }

        /// <summary>
        /// Both parameter objects are passed unchanged, under numbers and names.
        /// </summary>
        public static ApiResult AddRecipients(IApiCallParam numbers, IApiCallParam names)
        {
            SortedDictionary<String, Object> apiData =
                new SortedDictionary<String, Object>(StringComparer.CurrentCultureIgnoreCase) {
                    { "numbers", numbers },
                    { "names", names }
                };
            return WeltaLin.ApiClient.StaticApiCall("FaxJob/AddRecipients", apiData, false);
        }

        public static ApiList ListRecipients()
        {
            // Asks only for page 1 at 100 items per page and never fetches later pages. The list
            // therefore holds only what that one page returns.
            SortedDictionary<String, Object> apiData =
                new SortedDictionary<String, Object>(StringComparer.CurrentCultureIgnoreCase) {
                    { "current_page", 1 },
                    { "items_per_page", 100 }
                };
            var apiResult = WeltaLin.ApiClient.StaticApiCall("FaxJob/ListRecipients", apiData, false);
            // Null comes back when there is no answer and also for any state other than Success,
            // Warning included. Create, by contrast, accepts Warning.
            return (apiResult != null && apiResult.State == WeltaLin.ApiResultState.Success) ? apiResult.GetList("Recipients") : null;
        }

        public static ApiResult RemoveRecipient(string number)
        {
            SortedDictionary<String, Object> apiData =
                new SortedDictionary<String, Object>(StringComparer.CurrentCultureIgnoreCase) {
                    { "number", number }
                };
            // The recipient to remove is named by its number alone.
            return WeltaLin.ApiClient.StaticApiCall("FaxJob/RemoveRecipient", apiData, false);
        }

        /// <summary>
        /// The attribute names the upload field file, while fileToUpload itself goes into the map
        /// as an ordinary value next to filename and origin.
        /// </summary>
        [FileUpload("file")]
        public static ApiResult AddFile(string filename, string fileToUpload, string app = "", string appVersion = "")
        {
            SortedDictionary<String, Object> apiData =
                new SortedDictionary<String, Object>(StringComparer.CurrentCultureIgnoreCase) {
                    { "filename", filename },
                    { "origin", app },
                    { "fileToUpload", fileToUpload }
                };
            // origin is always sent, even as an empty string, but appVersion only when it differs
            // from the empty string. A null appVersion is not equal to "", so it is added with a
            // null value.
            if (appVersion != "")
                apiData.Add("appVersion", appVersion);
            return WeltaLin.ApiClient.StaticApiCall("FaxJob/AddFile", apiData, false);
        }

        public static ApiResult AddFileFromOnlineStorage(string provider, string uuid)
        {
            // Attaches a file held by an online storage provider, identified by provider and uuid,
            // instead of sending a file value as AddFile does.
            SortedDictionary<String, Object> apiData =
                new SortedDictionary<String, Object>(StringComparer.CurrentCultureIgnoreCase) {
                    { "provider", provider },
                    { "uuid", uuid }
                };
            return WeltaLin.ApiClient.StaticApiCall("FaxJob/AddFileFromOnlineStorage", apiData, false);
        }

        public static ApiResult RemoveFile(string file_uuid)
        {
            // The file to drop is identified by its uuid under the key file_uuid.
            SortedDictionary<String, Object> apiData =
                new SortedDictionary<String, Object>(StringComparer.CurrentCultureIgnoreCase) {
                    { "file_uuid", file_uuid }
                };
            return WeltaLin.ApiClient.StaticApiCall("FaxJob/RemoveFile", apiData, false);
        }

        public static ApiList ListFaxFiles()
        {
            // Sends an empty map. The result is null on no answer or any state other than Success;
            // otherwise it is the Files list.
            SortedDictionary<String, Object> apiData =
                new SortedDictionary<String, Object>(StringComparer.CurrentCultureIgnoreCase) { };
            var apiResult = WeltaLin.ApiClient.StaticApiCall("FaxJob/ListFaxFiles", apiData, false);
            return (apiResult == null || apiResult.State != WeltaLin.ApiResultState.Success) ? null : apiResult.GetList("Files");
        }

        /// <summary>
        /// set the cover page
        /// </summary>
        public static ApiResult SetCover(string template_id, string text, string template_uuid)
        {
            // data is always sent with a null value. Both template identifiers and the text are
            // passed as given, even when some of them are empty.
            SortedDictionary<String, Object> apiData =
                new SortedDictionary<String, Object>(StringComparer.CurrentCultureIgnoreCase) {
                    { "template_id", template_id },
                    { "text", text },
                    { "template_uuid", template_uuid },
                    { "data", null }
                };
            return WeltaLin.ApiClient.StaticApiCall("FaxJob/SetCover", apiData, false);
        }

        public static ApiResult GetFaxState()
        {
            // GetFaxState and GetPreview send no parameters and return the raw result, null
            // included when no answer came.
            var apiData = new SortedDictionary<String, Object>(StringComparer.CurrentCultureIgnoreCase) { };
            return WeltaLin.ApiClient.StaticApiCall("FaxJob/GetFaxState", apiData, false);
        }

        public static ApiResult GetPreview()
        {
            var apiData = new SortedDictionary<String, Object>(StringComparer.CurrentCultureIgnoreCase) { };
            return WeltaLin.ApiClient.StaticApiCall("FaxJob/GetPreview", apiData, false);
        }

        /// <summary>
        /// Returns an error text to show, or an empty string on success.
        /// </summary>
        public static string Send(string send_at, string send_at_timezone)
        {
            // The send values stay in apiData so every retry below repeats exactly the same
            // request.
            var apiData = new SortedDictionary<String, Object>(StringComparer.CurrentCultureIgnoreCase) {
                { "send_at", send_at },
                { "send_at_timezone", send_at_timezone }
            };

            var res = WeltaLin.ApiClient.StaticApiCall("FaxJob/Send", apiData, false);
            if (res == null)
            {
                // Before any retry, a report naming the endpoint and both send_at values is passed
                // to AppUtility.SendErrorMessage.
                String message =
                    "file: fax.Api.FaxJobApi.cs\n" +
                    "function: public static string Send(string send_at, string send_at_timezone)\n" +
                    "value: send_at == " + send_at + "\n" +
                    "value: send_at_timezone == " + send_at_timezone + "\n" +
                    "cause: res == null\n" +
                    "line: 158\n";
                AppUtility.SendErrorMessage(message);

                // The five retries run back to back with no delay and stop at the first non-null
                // answer.
                for (int i = 0; i < 5; i++)
                {
                    res = WeltaLin.ApiClient.StaticApiCall("FaxJob/Send", apiData, false);
                    if (res != null) break;
                }
                if (res == null)
                {
                    // After six requests with no answer the fax counts as not sent.
                    return LanguageConstStrings.Current["TXT_STATE_DELIVERY_ERROR"];
                }
            }
            // Any state other than Success, Warning included, is treated as a failure and produces
            // a message.
            if (res.State != WeltaLin.ApiResultState.Success)
            {
                // The error code is found by plain text search in the raw response XML, not by
                // parsing it.
                var res_xml = res.ResponseData.XmlResponse.InnerXml;
                int i_code_begin = res_xml.IndexOf("<code>"); // begin <code>
                int i_code_end = res_xml.IndexOf("</code>"); // end <code>
                int i_error_code = res_xml.IndexOf("invalid_datetime"); // index of invalid date time error inside res_xml
                // The error counts only if the first invalid_datetime lies after the first opening
                // code tag and before the first closing one. For
                // <error><code>invalid_datetime</code></error> the indexes are 7, 13 and 29, and 7
                // < 13 < 29 matches. A missing closing tag gives -1, and the test fails.
                if (i_code_begin > -1 &&
                    i_error_code > i_code_begin &&
                    i_error_code < i_code_end)
                {
                    String invalid_datetime_error = LanguageConstStrings.Current["ERR_INVALID_DATETIME"];
                    // An empty translation for the invalid date-time text falls through to the
                    // backend's own message.
                    if (invalid_datetime_error != "")
                    {
                        return invalid_datetime_error;
                    }
                }
                // A failed answer with no message counts as not sent, too.
                if (res.ErrorMessage != "")
                {
                    return res.ErrorMessage;
                }
                return LanguageConstStrings.Current["TXT_STATE_DELIVERY_ERROR"];
            }
            // Only this path returns the empty string, which the summary defines as success.
            return "";
        }

        public static string SendLater(string send_at, string send_at_timezone)
        {
            var apiData = new SortedDictionary<String, Object>(StringComparer.CurrentCultureIgnoreCase) {
                { "send_at", send_at },
                { "send_at_timezone", send_at_timezone }
            };
            // Builds the same request and runs the same single report plus five immediate retries
            // as Send, against FaxJob/SendLater.
            var res = WeltaLin.ApiClient.StaticApiCall("FaxJob/SendLater", apiData, false);
            // message is filled only on the no-answer path.
            String message = "";
            if (res == null)
            {
                message =
                    "file: fax.Api.FaxJobApi.cs\n" +
                    "function: ApiClient.StaticApiCall(\"FaxJob/SendLater\", apiData, false);\n" +
                    "cause: res == null\n" +
                    "line: 198\n";
                AppUtility.SendErrorMessage(message);

                for (int i = 0; i < 5; i++)
                {
                    res = WeltaLin.ApiClient.StaticApiCall("FaxJob/SendLater", apiData, false);
                    if (res != null) break;
                }
                if (res == null)
                {
                    return LanguageConstStrings.Current["TXT_STATE_DELIVERY_ERROR"];
                }
            }
            // Unlike Send, a failed state returns the backend's error message as it is, with no
            // invalid date-time check and no fallback text.
            if (res.State != WeltaLin.ApiResultState.Success)
            {
                return res.ErrorMessage;
            }
            return "";
        }

        public static ApiResult Cancel(string uuid, bool siblings_too = false)
        {
            // siblings_too defaults to false and is sent as a bool alongside the uuid.
            SortedDictionary<String, Object> apiData =
                new SortedDictionary<String, Object>(StringComparer.CurrentCultureIgnoreCase) {
                    { "uuid", uuid },
                    { "siblings_too", siblings_too}
                };
            return WeltaLin.ApiClient.StaticApiCall("FaxJob/Cancel", apiData, false);
        }

        public static ApiResult CloneFax(string uuid, string user_ip, string user_agent)
        {
            // Unlike Create, the user agent comes from the caller instead of being fixed.
            SortedDictionary<String, Object> apiData =
                new SortedDictionary<String, Object>(StringComparer.CurrentCultureIgnoreCase) {
                    { "uuid", uuid },
                    { "user_ip", user_ip },
                    { "user_agent", user_agent }
                };
            return WeltaLin.ApiClient.StaticApiCall("FaxJob/CloneFax", apiData, false);
        }

        public static ApiResult SetRecipients(IApiCallParam numbers, IApiCallParam names)
        {
            // Same payload as AddRecipients; only the endpoint differs.
            SortedDictionary<String, Object> apiData =
                new SortedDictionary<String, Object>(StringComparer.CurrentCultureIgnoreCase) {
                    { "numbers", numbers },
                    { "names", names }
                };
            return WeltaLin.ApiClient.StaticApiCall("FaxJob/SetRecipients", apiData, false);
        }

        public static ApiResult RemoveAllRecipients()
        {
            // RemoveAllRecipients, RemoveAllFiles, ResetNotifications, RemoveCover and
            // StartPreviewCreation each send an empty map, so the endpoint path alone tells them
            // apart.
            var apiData = new SortedDictionary<String, Object>(StringComparer.CurrentCultureIgnoreCase) { };
            return WeltaLin.ApiClient.StaticApiCall("FaxJob/RemoveAllRecipients", apiData, false);
        }

        public static ApiResult AddRemoteFile(string url)
        {
            // The url is sent as given, with no check here.
            SortedDictionary<String, Object> apiData =
                new SortedDictionary<String, Object>(StringComparer.CurrentCultureIgnoreCase) {
                    { "url", url }
                };
            return WeltaLin.ApiClient.StaticApiCall("FaxJob/AddRemoteFile", apiData, false);
        }

        public static ApiResult AddAnotherFax(string fax_uuid)
        {
            // The other fax is sent under fax_uuid, not uuid as in Cancel or CloneFax.
            SortedDictionary<String, Object> apiData =
                new SortedDictionary<String, Object>(StringComparer.CurrentCultureIgnoreCase) {
                    { "fax_uuid", fax_uuid }
                };
            return WeltaLin.ApiClient.StaticApiCall("FaxJob/AddAnotherFax", apiData, false);
        }

        public static ApiResult RemoveAllFiles()
        {
            var apiData = new SortedDictionary<String, Object>(StringComparer.CurrentCultureIgnoreCase) { };
            return WeltaLin.ApiClient.StaticApiCall("FaxJob/RemoveAllFiles", apiData, false);
        }

        public static ApiResult SetNotifications(IApiCallParam notifications, int group_notification, int error_notification, int save_defaults)
        {
            // The three flags are sent as ints, not bools, unlike siblings_too in Cancel.
            SortedDictionary<String, Object> apiData =
                new SortedDictionary<String, Object>(StringComparer.CurrentCultureIgnoreCase) {
                    { "notifications", notifications },
                    { "group_notification", group_notification },
                    { "error_notification", error_notification },
                    { "save_defaults", save_defaults }
                };
            return WeltaLin.ApiClient.StaticApiCall("FaxJob/SetNotifications", apiData, false);
        }

        public static ApiResult ResetNotifications()
        {
            var apiData = new SortedDictionary<String, Object>(StringComparer.CurrentCultureIgnoreCase) { };
            return WeltaLin.ApiClient.StaticApiCall("FaxJob/ResetNotifications", apiData, false);
        }

        public static ApiResult RemoveCover()
        {
            var apiData = new SortedDictionary<String, Object>(StringComparer.CurrentCultureIgnoreCase) { };
            return WeltaLin.ApiClient.StaticApiCall("FaxJob/RemoveCover", apiData, false);
        }

        public static ApiResult ListAvailableCovers(bool defaults_if_empty)
        {
            // The flag is sent as a bool under defaults_if_empty.
            SortedDictionary<String, Object> apiData =
                new SortedDictionary<String, Object>(StringComparer.CurrentCultureIgnoreCase) {
                    { "defaults_if_empty", defaults_if_empty }
                };
            return WeltaLin.ApiClient.StaticApiCall("FaxJob/ListAvailableCovers", apiData, false);
        }

        public static ApiResult StartPreviewCreation()
        {
            var apiData = new SortedDictionary<String, Object>(StringComparer.CurrentCultureIgnoreCase) { };
            return WeltaLin.ApiClient.StaticApiCall("FaxJob/StartPreviewCreation", apiData, false);
        }

        public static ApiResult SendUnpaidFaxes(IApiCallParam uuids)
        {
            // All uuids travel as one parameter object.
            SortedDictionary<String, Object> apiData =
                new SortedDictionary<String, Object>(StringComparer.CurrentCultureIgnoreCase) {
                    { "uuids", uuids }
                };
            return WeltaLin.ApiClient.StaticApiCall("FaxJob/SendUnpaidFaxes", apiData, false);
        }

        public static ApiResult SendDelayedFaxNow(string uuid)
        {
            SortedDictionary<String, Object> apiData =
                new SortedDictionary<String, Object>(StringComparer.CurrentCultureIgnoreCase) {
                    { "uuid", uuid }
                };
            return WeltaLin.ApiClient.StaticApiCall("FaxJob/SendDelayedFaxNow", apiData, false);
        }

        public static ApiResult QuickSend(string username, string password, string user_ip, string origin, IApiCallParam rec_number, IApiCallParam rec_name, int cover_id, string cover_text)
        {
            // Sends credentials, recipients and cover in one request instead of the separate
            // Create, AddRecipient and SetCover calls. cover_id is an int here, while SetCover
            // takes its template_id as a string.
            SortedDictionary<String, Object> apiData =
                new SortedDictionary<String, Object>(StringComparer.CurrentCultureIgnoreCase) {
                    { "username", username },
                    { "password", password },
                    { "user_ip", user_ip },
                    { "origin", origin },
                    { "rec_number", rec_number },
                    { "rec_name", rec_name },
                    { "cover_id", cover_id },
                    { "cover_text", cover_text }
                };
            return WeltaLin.ApiClient.StaticApiCall("FaxJob/QuickSend", apiData, false);
        }

        public static ApiResult SetSenderDetails(string number, string name)
        {
            // Sender number and name go under the same keys that AddRecipient uses, but to a
            // different endpoint.
            SortedDictionary<String, Object> apiData =
                new SortedDictionary<String, Object>(StringComparer.CurrentCultureIgnoreCase) {
                    { "number", number },
                    { "name", name }
                };
            return WeltaLin.ApiClient.StaticApiCall("FaxJob/SetSenderDetails", apiData, false);
        }
    }
}
