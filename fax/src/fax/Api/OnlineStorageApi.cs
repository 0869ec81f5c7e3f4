/*
 * Wraps the backend's OnlineStorage endpoints for listing providers, fetching a provider logo,
 * browsing folders, signing in or out and storing a file. Each method builds a case-insensitive
 * sorted map and calls the shared API client. GetProviderLogo alone uses the overload that takes
 * the map first and returns a DownloadedFile instead of an ApiResult.
 */
using System;
using System.Collections.Generic;
using WeltaLin;
using fax.Classes.Misc;

namespace fax.Api
{
    public static class OnlineStorageApi
    {
        public static ApiResult ListProviders()
        {
            // attach_settings is always true, so this method never asks for the list without it.
            SortedDictionary<String, Object> apiData =
                new SortedDictionary<String, Object>(StringComparer.CurrentCultureIgnoreCase) {
                    { "attach_settings", true }
                };
            return WeltaLin.ApiClient.StaticApiCall("OnlineStorage/ListProviders", apiData, false);
        }

        public static DownloadedFile GetProviderLogo(string provider)
        {
            // The logo size is fixed at 24, and this call passes true as its last argument, unlike
            // the other calls in this class.
            SortedDictionary<String, Object> apiCall = new SortedDictionary<String, Object>(StringComparer.CurrentCultureIgnoreCase) {
                { "provider", provider },
                { "size", 24 }
            };
            return WeltaLin.ApiClient.StaticApiCall(apiCall, "OnlineStorage/GetProviderLogo", true);
        }

        public static ApiResult ListFolderContents(string provider, string folder, bool clear_cache)
        {
            // clear_cache is passed through as a bool next to the provider and folder.
            SortedDictionary<String, Object> apiData =
                new SortedDictionary<String, Object>(StringComparer.CurrentCultureIgnoreCase) {
                    { "provider", provider },
                    { "folder", folder },
                    { "clear_cache", clear_cache }
                };
            return WeltaLin.ApiClient.StaticApiCall("OnlineStorage/ListFolderContents", apiData, false);
        }

        public static ApiResult DropAuthentication(string provider)
        {
            // Only the provider name is sent.
            SortedDictionary<String, Object> apiData =
                new SortedDictionary<String, Object>(StringComparer.CurrentCultureIgnoreCase) {
                    { "provider", provider }
                };
            return WeltaLin.ApiClient.StaticApiCall("OnlineStorage/DropAuthentication", apiData, false);
        }

        public static ApiResult Authenticate(string provider, string username, string password)
        {
            // username and password are sent as plain string values in the map.
            SortedDictionary<String, Object> apiData =
                new SortedDictionary<String, Object>(StringComparer.CurrentCultureIgnoreCase) {
                    { "provider", provider },
                    { "username", username },
                    { "password", password }
                };
            return WeltaLin.ApiClient.StaticApiCall("OnlineStorage/Authenticate", apiData, false);
        }

        public static ApiResult SetAuthToken(string provider, IApiCallParam token, string username)
        {
            // The token is sent as a parameter object rather than a string, alongside provider and
            // username.
            SortedDictionary<String, Object> apiData =
                new SortedDictionary<String, Object>(StringComparer.CurrentCultureIgnoreCase) {
                    { "provider", provider },
                    { "token", token },
                    { "username", username }
                };
            return WeltaLin.ApiClient.StaticApiCall("OnlineStorage/SetAuthToken", apiData, false);
        }

        public static ApiResult StoreFile(string provider, string fullpath, string fileToUpload)
        {
            // fullpath and fileToUpload are both ordinary string entries; there is no FileUpload
            // attribute on this method.
            SortedDictionary<String, Object> apiData =
                new SortedDictionary<String, Object>(StringComparer.CurrentCultureIgnoreCase) {
                    { "provider", provider },
                    { "fullpath", fullpath },
                    { "fileToUpload", fileToUpload }
                };
            return WeltaLin.ApiClient.StaticApiCall("OnlineStorage/StoreFile", apiData, false);
        }
    }
}
