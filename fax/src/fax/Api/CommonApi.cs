/*
 * Wraps the server's Common endpoints as static calls: each method builds a SortedDictionary of
 * parameters, passes it with an endpoint path to WeltaLin.ApiClient, and unwraps the result. The
 * methods treat failure in different ways. Some return null, some hand the raw ApiResult back for
 * the caller to inspect, and the preview and list calls retry and throw. In that retry scheme a
 * null reply is reported through AppUtility.SendErrorMessage and the call is repeated up to three
 * more times, stopping at the first non-null reply. A reply that stays null, or comes back
 * unsuccessful, becomes an Exception. The class holds no state.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using fax.Classes;
using fax.Classes.Misc;
using fax.Classes.Common;

namespace fax.Api
{
    /// <summary>
    /// Provides functions of WeltaLin Common API
    /// </summary>
    public static class CommonApi
    {
        /// <summary>
        /// Returns a list of which types of files are supported.
        /// </summary>
        public static WeltaLin.ApiList ListSupportedFileTypes()
        {
            // Keys compare case-insensitively under the current culture, so adding the same name
            // twice in different case would throw; this endpoint is called with no parameters at
            // all.
            SortedDictionary<string, object> apiData = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            WeltaLin.ApiResult res = WeltaLin.ApiClient.StaticApiCall("Common/ListSupportedFileTypes", apiData, true);
            // A null reply and an unsuccessful state both collapse to null, so callers cannot tell
            // the two apart.
            if (res != null && res.State == WeltaLin.ApiResultState.Success)
            {
                WeltaLin.ApiList list = res.GetList();
                return list;
            }
            return null;
        }

        /// <summary>
        /// Retrieves a file.
        /// </summary>
        /// <param name="file_uuid">indentify file</param>
        /// <returns>DownloadedFile Api class of file</returns>
        public static WeltaLin.DownloadedFile GetFile(string file_uuid)
        {
            SortedDictionary<string, object> apiData = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            apiData.Add("file_uuid", file_uuid);
            // This overload takes the parameters before the path and yields a DownloadedFile
            // instead of an ApiResult; both kinds of failure return null.
            WeltaLin.DownloadedFile download = WeltaLin.ApiClient.StaticApiCall(apiData, "Common/GetFile", false);
            if (download != null && download.State == WeltaLin.ApiResultState.Success)
            {
                return download;
            }
            return null;
        }

        /// <summary>
        /// Gets the preview for a page in a file
        /// </summary>
        /// <param name="uuid">indentify file</param>
        /// <param name="max_width">max width of preview</param>
        /// <param name="max_height">max height of preview</param>
        /// <returns>DownloadedFile Api class of preview image</returns>
        public static WeltaLin.DownloadedFile GetPagePreview(string uuid, int max_width, int max_height)
        {
            SortedDictionary<string, object> apiData = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            apiData.Add("uuid", uuid);
            // Only the first page is ever requested, whatever page count the file has.
            apiData.Add("page_no", 1);
            apiData.Add("max_width", max_width);
            apiData.Add("max_height", max_height);
            WeltaLin.DownloadedFile downloadedPreview = WeltaLin.ApiClient.StaticApiCall(apiData, "Common/GetPagePreview", false);
            // A null reply is reported once, then up to three more calls are made, so at most four
            // requests go out; e.g. null on the first call and the first retry, then a file on the
            // second retry, ends the loop there.
            if (downloadedPreview == null)
            {                
                String message = "file: fax.Api.CommonApi.cs\n" +
                            "function: ApiClient.StaticApiCall(apiData, \"Common/GetPagePreview\", false);\n" +
                            "cause: downloadedPreview == null\n" + AppUtility.Line();
                AppUtility.SendErrorMessage(message, "");
                for (int i = 0; i < 3; i++)
                {
                    downloadedPreview = WeltaLin.ApiClient.StaticApiCall(apiData, "Common/GetPagePreview", false);
                    if (downloadedPreview != null)
                    {
                        break;
                    }
                }
                if (downloadedPreview == null)
                {
                    // Still null after every retry: the container form's server error text is
                    // thrown.
                    throw new Exception(Ui.frmContainer.ErrServerIncorrect);
                }
            }
            // A reply that arrived but failed is not retried; it is thrown with the server's own
            // message.
            if (downloadedPreview.State != WeltaLin.ApiResultState.Success)
            {
                throw new Exception(downloadedPreview.ErrorMessage);
            }
            return downloadedPreview;
        }

        /// <summary>
        /// Gets the url for a file geted from API
        /// </summary>
        /// <param name="file_uuid">indentify file</param>
        /// <returns>url</returns>
        public static string GetFileUrl(string file_uuid)
        {
            SortedDictionary<string, object> apiData = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            apiData.Add("file_uuid", file_uuid);
            // The client builds the address for the same Common/GetFile endpoint that GetFile
            // calls, carrying the file uuid.
            string url = WeltaLin.ApiClient.GetInstance().GetUrl("Common/GetFile", apiData);
            // A null address is normalised to an empty string, so callers only need to test for
            // empty.
            if (url == null || url == "")
            {
                return "";
            }
            return url;
        }

        /// <summary>
        /// Lists the supported countries.
        /// </summary>
        public static WeltaLin.ApiList ListCountries()
        {
            SortedDictionary<string, object> apiData = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            WeltaLin.ApiResult res = WeltaLin.ApiClient.StaticApiCall("Common/ListCountries", apiData, true);
            String message = "";
            if (res == null)
            {
                message = "file: fax.Api.CommonApi.cs\n" +
                            "function: ApiClient.StaticApiCall(\"Common/ListCountries\", apiData, true);\n" +
                            "cause: res == null\n" + AppUtility.Line();
                AppUtility.SendErrorMessage(message, "");
                for (int i = 0; i < 3; i++)
                {
                    res = WeltaLin.ApiClient.StaticApiCall("Common/ListCountries", apiData, true);
                    if (res != null)
                    {
                        break;
                    }
                }
                if (res == null)
                {
                    // Retries exhausted: the thrown text comes from the localized string table,
                    // with one key per endpoint.
                    throw new Exception(LanguageConstStrings.Current["TXT_ERROR_LISTPREGIONS_INCORRECT_RESPONCE"]);
                }
            }
            if (res.State != WeltaLin.ApiResultState.Success)
            {
                throw new Exception(res.ErrorMessage);
            }
            // The countries sit under the CountryList node of the reply.
            WeltaLin.ApiList list = res.GetList("CountryList");
            return list;
        }

        /// <summary>
        /// Lists the languages with the specified minimum percentage translated.
        /// </summary>
        /// <param name="min_percent_translated">
        /// The minimum percentage translated
        /// </param>
        public static WeltaLin.ApiList ListLanguages(int min_percent_translated)
        {
            SortedDictionary<string, object> apiData = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            apiData.Add("min_percent_translated", min_percent_translated);
            WeltaLin.ApiResult res = WeltaLin.ApiClient.StaticApiCall("Common/ListLanguages", apiData, true);
            string message = "";
            string errorMessage = "";
            if (res == null)
            {
                // The report also carries the filter value, so the failing request can be matched
                // to its input.
                message = "file: fax.Api.CommonApi.cs\n" +
                            "function: ApiClient.StaticApiCall(\"Common/ListLanguages\", apiData, true);\n" +
                            "cause: res == null\n" +
                            "value: min_percent_translated == "+ min_percent_translated+"\n" +
                            AppUtility.Line();
                AppUtility.SendErrorMessage(message, "");
                for (int i = 0; i < 3; i++)
                {
                    res = WeltaLin.ApiClient.StaticApiCall("Common/ListLanguages", apiData, true);
                    if (res != null)
                    {
                        break;
                    }
                }                
                if (res == null)
                {
                    throw new Exception(LanguageConstStrings.Current["TXT_ERROR_LISTPLANGS_INCORRECT_RESPONCE"]);
                }
            }
            if (res.State != WeltaLin.ApiResultState.Success)
            {
                errorMessage = res.ErrorMessage;
                throw new Exception(errorMessage);
            }
            // The languages sit under the LanguagesList node.
            WeltaLin.ApiList list = res.GetList("LanguagesList");
            return list;
        }

        /// <summary>
        /// Lists the supported timezones.
        /// </summary>
        public static List<WeltaLin.ApiResponse> ListTimezones()
        {
            SortedDictionary<string, object> apiData = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            WeltaLin.ApiResult res = WeltaLin.ApiClient.StaticApiCall("Common/ListTimezones", apiData, true);
            string message = "";
            if (res == null)
            {
                message = "file: fax.Api.CommonApi.cs\n" +
                            "function: ApiClient.StaticApiCall(\"Common/ListTimezones\", apiData, true);\n" +
                            "cause: res == null\n" + AppUtility.Line();
                AppUtility.SendErrorMessage(message, "");
                for (int i = 0; i < 3; i++)
                {
                    res = WeltaLin.ApiClient.StaticApiCall("Common/ListTimezones", apiData, true);
                    if (res != null)
                    {
                        break;
                    }
                }
                if (res == null)
                {
                    throw new Exception(LanguageConstStrings.Current["TXT_ERROR_LISTTIMEZONES_INCORRECT_RESPONCE"]);
                }
            }
            if (res.State != WeltaLin.ApiResultState.Success)
            {
                // This failure is also reported before throwing; message is filled only when the
                // null path ran, so otherwise the report holds just the error line.
                AppUtility.SendErrorMessage(message + "error: " + res.ErrorMessage + "\n", "");
                throw new Exception(res.ErrorMessage);
            }
            List<WeltaLin.ApiResponse> timezoneList = new List<WeltaLin.ApiResponse>();
            // Copies the ApiList into a plain List; the TimezonesList node must be present, since
            // foreach over a null list throws.
            foreach(WeltaLin.ApiResponse timezone in res.GetList("TimezonesList"))
            {
                timezoneList.Add(timezone);
            }
            return timezoneList;
        }

        /// <summary>
        /// Lists the supported currencies.
        /// </summary>
        /// <param name="code">
        /// The currency code (3 chars), or blank for all supported currencies
        /// </param>
        public static WeltaLin.ApiResult ListCurrencies(string code)
        {
            SortedDictionary<string, object> apiData = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            // An empty code asks for every supported currency; the raw result is returned
            // unchecked, so callers must test it for null and State themselves.
            apiData.Add("code", code);
            return WeltaLin.ApiClient.StaticApiCall("Common/ListCurrencies", apiData, true);
        }

        /// <summary>
        /// Lists localised strings.
        /// </summary>
        /// <param name="ids">fax.Api.CallParamArray.StringList ids</param>
        /// <param name="culture">The language to get the strings for, or blank for current culture.</param>
        public static WeltaLin.ApiResult ListStrings(WeltaLin.IApiCallParam ids, string culture, bool parametr)
        {
            SortedDictionary<string, object> apiData = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            apiData.Add("ids", ids);
            apiData.Add("culture", culture);
            // The flag is forwarded unchanged as StaticApiCall's third argument, whereas the other
            // methods here fix that argument.
            return WeltaLin.ApiClient.StaticApiCall("Common/ListStrings", apiData, parametr);
        }

        /// <summary>
        /// Lists the specified versions.
        /// </summary>
        /// <param name="os">OS description. Null, if no need to filter</param>
        public static WeltaLin.ApiResult ListVersions(VersionOS os)
        {
            SortedDictionary<string, object> apiData = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            // Without an OS the request carries no parameters and is unfiltered; with one, all OS
            // fields are sent and is_beta is always "1".
            if (os != null)
            {
                apiData.Add("os_name", os.OSName);
                apiData.Add("os_platform", os.OSPlatform);
                apiData.Add("version_major", os.VersionMajor);
                apiData.Add("version_minor", os.VersionMinor);
                apiData.Add("build", os.Build);
                apiData.Add("service_pack", os.ServicePack);
                apiData.Add("bits", os.Bits);
                apiData.Add("is_beta", "1");
            }
            return WeltaLin.ApiClient.StaticApiCall("Common/ListVersions", apiData, false);
        }

        /// <summary>
        /// Gets a list of Public properties and settings for the platform. These are configured from the admin site.
        /// </summary>
        public static WeltaLin.ApiResult GetCurrentSettings()
        {
            SortedDictionary<string, object> apiData = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            // The raw result is returned; null and State checks are left to the caller, as with
            // the other unwrapped calls.
            return WeltaLin.ApiClient.StaticApiCall("Common/GetCurrentSettings", apiData, false);
        }

        /// <summary>
        /// Gets the current culture info for this session, and a list of currently supported cultures.
        /// </summary>
        public static WeltaLin.ApiResult GetCurrentCultureInfo()
        {
            SortedDictionary<string, object> apiData = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            return WeltaLin.ApiClient.StaticApiCall("Common/GetCurrentCultureInfo", apiData, false);
        }

        public static WeltaLin.ApiResult GetGeoIPInformation(string ip)
        {
            SortedDictionary<string, object> apiData = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            // Looks up the given address; the result is returned unchecked.
            apiData.Add("ip",ip);
            return WeltaLin.ApiClient.StaticApiCall("Common/GetGeoIPInformation", apiData, true);
        }
    }
}
