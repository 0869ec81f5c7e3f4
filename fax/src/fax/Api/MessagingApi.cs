/*
 * Reports incoming chat messages and calls to the backend's Messaging endpoints. Each method packs
 * the details into a case-insensitive sorted map and returns the API client's result unchanged,
 * null included. The class keeps no state.
 */
using System;
using System.Collections.Generic;

using WeltaLin;

using fax.Classes.Misc;
using fax.Classes;

namespace fax.Api
{
    public class MessagingApi
    {
        public ApiResult ReportIncomingChat(string recipient, string chatmsg_id, string sender, string body, string sender_language)
        {
            // All five values, the message body included, are sent as the given strings.
            SortedDictionary<String, Object> apiData =
                new SortedDictionary<String, Object>(StringComparer.CurrentCultureIgnoreCase) {
                    { "recipient", recipient },
                    { "chatmsg_id", chatmsg_id },
                    { "sender", sender },
                    { "body", body },
                    { "sender_language", sender_language }
                };
            return WeltaLin.ApiClient.StaticApiCall("Messaging/ReportIncomingChat", apiData, false);
        }

        public ApiResult ReportIncomingCall(string recipient, string caller, string caller_language)
        {
            // Follows the same pattern with only the recipient, the caller and the caller's
            // language.
            SortedDictionary<String, Object> apiData =
                new SortedDictionary<String, Object>(StringComparer.CurrentCultureIgnoreCase) {
                    { "recipient", recipient },
                    { "caller", caller },
                    { "caller_language", caller_language }
                };
            return WeltaLin.ApiClient.StaticApiCall("Messaging/ReportIncomingCall", apiData, false);
        }
    }
}
