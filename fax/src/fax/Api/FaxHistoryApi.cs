/*
 * Wraps the server's FaxHistory endpoints: marking and counting faxes, paging through sent,
 * outbox, inbox, trash, unpaid and group lists, deleting, restoring, publishing and flagging
 * faxes, and reading or adding fax notes. Every method builds a case-insensitive parameter map and
 * hands it, with an endpoint path, to ApiClient.StaticApiCall. Most methods return the ApiResult
 * as is. SetFaxRead, CountFaxes, the two bulk deletes and the note methods instead reduce it to a
 * bool, an int, an error string or a list. The bulk deletes and the note methods handle a null
 * result the same way: they report diagnostic text through AppUtility.SendErrorMessage and then
 * retry up to three more times.
 */
using WeltaLin;
using System.Collections.Generic;
using System;
using fax.Classes.Misc;

namespace fax.Api
{
    public static class FaxHistoryApi
    {
        #region Маркирование входящих факсов как прочитанных
        /// <summary>
        /// Маркирование как прочитанное входящего факса
        /// </summary>
        /// <param name="uuid">Идентификатор факса</param>
        /// <returns>Успешно ли помечен факс как прочитанный</returns>
        public static bool SetFaxRead(string uuid)
        {
            var apiData = new SortedDictionary<string, object>(System.StringComparer.CurrentCultureIgnoreCase);

            apiData.Add("uuid", uuid);

            // Unlike every other StaticApiCall here, this one passes true as its third argument.
            var result = ApiClient.StaticApiCall("FaxHistory/SetFaxRead", apiData, true);

            // A missing result and any non-success state both yield false, so the caller cannot
            // tell a lost response from a refusal.
            return (result != null && result.State == ApiResultState.Success);
        }
        #endregion
        #region Запросить количество непрочитанных и/или вновь полученных входящих факсов
        /// <summary>
        /// Запросить количество непрочитанных и/или вновь полученных входящих факсов
        /// </summary>
        /// <param name="type">Тип счетчика</param>
        /// <returns>Значение счетчика</returns>
        public static int CountFaxes(string type)
        {
            var apiData = new SortedDictionary<string, object>(System.StringComparer.CurrentCultureIgnoreCase);

            apiData.Add("type", type);

            var result = ApiClient.StaticApiCall("FaxHistory/CountFaxes", apiData, false);

            if (result != null && result.State == ApiResultState.Success)
            {
                // The count is read as text from the count field under Faxes and is parsed below.
                var count_str = result["Faxes", "count"];

                Int32 count;

                // A value that does not parse as a 32-bit integer becomes 0: "abc", an empty
                // string and a number above Int32.MaxValue all give 0, while "12" gives 12.
                if (!Int32.TryParse(count_str, out count))
                {
                    count = 0;
                }

                return count;
            }

            // A null result or a failed call also returns 0, so 0 can mean either no faxes or no
            // answer.
            return 0;
        }
        #endregion

        #region Управление факсами в корзине
        /// <summary>
        /// Удаление факсов из корзины
        /// </summary>
        /// <param name="uuids">Идентификаторы факсов</param>
        /// <returns>Ошибка или пустая строка в случае успеха</returns>
        public static string DeleteFaxesFromTrash(string uuids)
        {
            // The whole uuids string becomes the single element of the array, so several
            // identifiers packed into one string are still sent as one element.
            CallParamArray array = new CallParamArray();
            array.Add(uuids);

            var apiData = new SortedDictionary<string, object>(System.StringComparer.CurrentCultureIgnoreCase);

            apiData.Add("uuids", array);

            var result = ApiClient.StaticApiCall("FaxHistory/DeleteFaxesFromTrash", apiData, false);

            // A null result means no usable response; non-success states are handled after this
            // block.
            if (result == null)
            {
                string str = "file: fax.Api.FaxHistoryApi.cs\n" +
                        "function: ApiClient.StaticApiCall(\"FaxHistory/DeleteFaxesFromTrash\", apiData, false);\n" +
                        "values: uuids == " + uuids + "\n" +
                        "cause: res == null\n" +
                        "line: 49\n";
                // The report is sent once, before the retries, whether or not a later retry
                // succeeds.
                AppUtility.SendErrorMessage(str,"");
                // попробовать еще 3 раза
                for (int i = 0; i < 3; i++)
                {
                    result = ApiClient.StaticApiCall("FaxHistory/DeleteFaxesFromTrash", apiData, false);
                    if (result != null)
                    {
                        break;
                    }
                }
                // All four attempts returned null, so a localized error text is returned instead
                // of an empty string.
                if (result == null)
                {
                    // так и не удачно, дальше не идем.
                    return LanguageConstStrings.Current["TXT_ERROR_DELETEFAX_INCORRECT_RESPONCE"];
                }
            }

            // The empty string signals success; any other return value, whether a result message
            // or the localized text, means failure.
            if (result.State == ApiResultState.Success)
            {
                return "";
            }

            // For any state other than Success, the result's ErrorMessage is returned unaltered.
            return result.ErrorMessage;
        }

        /// <summary>
        /// Has the same retry logic and return values as DeleteFaxesFromTrash, but calls
        /// FaxHistory/DeleteFaxes and sends one extra parameter.
        /// </summary>
        public static string DeleteFaxes(string uuids)
        {
            CallParamArray array = new CallParamArray();
            array.Add(uuids);

            var apiData = new SortedDictionary<string, object>(System.StringComparer.CurrentCultureIgnoreCase);

            apiData.Add("uuids", array);
            // siblings_too is fixed at false here; a caller that needs true must use DeleteFax
            // instead.
            apiData.Add("siblings_too", false);

            var result = ApiClient.StaticApiCall("FaxHistory/DeleteFaxes", apiData, false);

            if (result == null)
            {
                string str = "file: fax.Api.FaxHistoryApi.cs\n" +
                        "function: ApiClient.StaticApiCall(\"FaxHistory/DeleteFaxes\", apiData, false);\n" +
                        "values: uuids == " + uuids + "\n" +
                        "cause: res == null\n" +
                        "line: 89\n";
                // As in the trash variant, only the first null result is reported, even if all
                // four attempts fail.
                AppUtility.SendErrorMessage(str,"");
                // попробовать еще 3 раза
                for (int i = 0; i < 3; i++)
                {
                    result = ApiClient.StaticApiCall("FaxHistory/DeleteFaxes", apiData, false);
                    if (result != null)
                    {
                        break;
                    }
                }
                if (result == null)
                {
                    // так и не удачно, дальше не идем.
                    return LanguageConstStrings.Current["TXT_ERROR_DELETEFAX_INCORRECT_RESPONCE"];
                }
            }

            if (result.State == ApiResultState.Success)
            {
                return "";
            }

            return result.ErrorMessage;
        }
        #endregion


        #region Комментарии

        /// <summary>
        /// Returns the FaxNotes list of a successful result. A result that is still null after the
        /// retries, or one with a non-success state, gives null, so callers must check for null
        /// before using the list.
        /// </summary>
        public static ApiList ListFaxNotes(string fax_uuid)
        {
            var apiData = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);

            apiData.Add("fax_uuid", fax_uuid);

            var result = ApiClient.StaticApiCall("FaxHistory/ListFaxNotes", apiData, false);

            if (result == null)
            {
                string str = "file: fax.Api.FaxHistoryApi.cs\n" +
                        "function: ApiClient.StaticApiCall(\"FaxHistory/ListFaxNotes\", apiData, false);\n" +
                        "values: fax_uuid == " + fax_uuid + "\n" +
                        "cause: res == null\n" +
                        "line: 125\n";
                // The diagnostic text includes the fax identifier, so the report shows which fax
                // the notes were requested for.
                AppUtility.SendErrorMessage(str,"");

                // попробовать еще 3 раза
                for (int i = 0; i < 3; i++)
                {
                    result = ApiClient.StaticApiCall("FaxHistory/ListFaxNotes", apiData, false);
                    if (result != null)
                    {
                        break;
                    }
                }
                if (result == null)
                {
                    // так и не удачно, дальше не идем.
                    return null;
                }
            }
            // A non-success state returns null without a report or a retry; only a null result
            // triggers those.
            if (result.State != ApiResultState.Success)
            {
                return null;
            }
            return result.GetList("FaxNotes");
        }

        /// <summary>
        /// Uses the same return values as the delete methods: an empty string on success, the
        /// result's ErrorMessage on a non-success state, or localized text after four null results.
        /// </summary>
        public static string AddFaxNote(string fax_uuid, string note)
        {
            var apiData = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);

            apiData.Add("fax_uuid", fax_uuid);
            apiData.Add("note", note);

            var result = ApiClient.StaticApiCall("FaxHistory/AddFaxNote", apiData, false);

            if (result == null)
            {
                // Both the identifier and the full note text go into the report, so a long note
                // makes an equally long report.
                string str = "file: fax.Api.FaxHistoryApi.cs\n" +
                        "function: ApiClient.StaticApiCall(\"FaxHistory/AddFaxNote\", apiData, false);\n" +
                        "values: fax_uuid == " + fax_uuid + "\n" +
                        "values: note == " + note + "\n" +
                        "cause: res == null\n" +
                        "line: 163\n";
                AppUtility.SendErrorMessage(str,"");
                // попробовать еще 3 раза
                for (int i = 0; i < 3; i++)
                {
                    result = ApiClient.StaticApiCall("FaxHistory/AddFaxNote", apiData, false);
                    if (result != null)
                    {
                        break;
                    }
                }
                if (result == null)
                {
                    // так и не удачно, дальше не идем.
                    return LanguageConstStrings.Current["TXT_ERROR_ADDNOTE_INCORRECT_RESPONCE"];
                }
            }

            if (result.State == ApiResultState.Success)
            {
                return "";
            }

            return result.ErrorMessage;
        }

        #endregion

        /// <summary>
        /// The paged list methods below pass current_page and items_per_page through unchecked and
        /// return the ApiResult without testing it for null or state, so those checks fall to the
        /// caller.
        /// </summary>
        public static ApiResult ListSentFaxes(int current_page, int items_per_page)
        {
            SortedDictionary<string, object> apiData = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            apiData.Add("current_page", current_page);
            apiData.Add("items_per_page", items_per_page);
            ApiResult apiResult = ApiClient.StaticApiCall("FaxHistory/ListSentFaxes", apiData, false);
            return apiResult;
        }

        public static ApiResult ListOutboxFaxes(int current_page, int items_per_page)
        {
            SortedDictionary<string, object> apiData = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            apiData.Add("current_page", current_page);
            apiData.Add("items_per_page", items_per_page);
            ApiResult apiResult = ApiClient.StaticApiCall("FaxHistory/ListOutboxFaxes", apiData, false);
            return apiResult;
        }

        public static ApiResult ListInboxFaxes(int current_page, int items_per_page)
        {
            SortedDictionary<string, object> apiData = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            apiData.Add("current_page", current_page);
            apiData.Add("items_per_page", items_per_page);
            ApiResult apiResult = ApiClient.StaticApiCall("FaxHistory/ListInboxFaxes", apiData, false);
            return apiResult;
        }

        public static ApiResult ListTrash(int current_page, int items_per_page)
        {
            SortedDictionary<string, object> apiData = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            apiData.Add("current_page", current_page);
            apiData.Add("items_per_page", items_per_page);
            ApiResult apiResult = ApiClient.StaticApiCall("FaxHistory/ListTrash", apiData, false);
            return apiResult;
        }

        public static ApiResult ListUnpaidFaxes(int current_page, int items_per_page)
        {
            SortedDictionary<string, object> apiData = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            apiData.Add("current_page", current_page);
            apiData.Add("items_per_page", items_per_page);
            ApiResult apiResult = ApiClient.StaticApiCall("FaxHistory/ListUnpaidFaxes", apiData, false);
            return apiResult;
        }

        /// <summary>
        /// The endpoint is FaxHistory/ListFaxGroup, and uuid is sent together with the paging
        /// values.
        /// </summary>
        public static ApiResult ListFaxGroupFaxes(string uuid, int current_page, int items_per_page)
        {
            SortedDictionary<string, object> apiData = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            apiData.Add("uuid", uuid);
            apiData.Add("current_page", current_page);
            apiData.Add("items_per_page", items_per_page);
            ApiResult apiResult = ApiClient.StaticApiCall("FaxHistory/ListFaxGroup", apiData, false);
            return apiResult;
        }

        /// <summary>
        /// data_to_list can be any IApiCallParam and is placed in the map without conversion.
        /// </summary>
        public static ApiResult ListRecentFaxes(int count, IApiCallParam data_to_list)
        {
            SortedDictionary<string, object> apiData = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            apiData.Add("count", count);
            apiData.Add("data_to_list", data_to_list);
            ApiResult apiResult = ApiClient.StaticApiCall("FaxHistory/ListRecentFaxes", apiData, false);
            return apiResult;
        }

        /// <returns>Результат API вызова</returns>
        public static ApiResult ListRecentRecipients()
        {
            // There are no parameters; an empty map is still passed.
            SortedDictionary<string, object> apiData = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            ApiResult apiResult = ApiClient.StaticApiCall("FaxHistory/ListRecentRecipients", apiData, false);
            return apiResult;
        }

        /// <summary>
        /// Unlike SetFaxRead, this method takes an IApiCallParam of identifiers and returns the raw
        /// result instead of a bool.
        /// </summary>
        public static ApiResult SetFaxesAsRead(IApiCallParam uuids)
        {
            SortedDictionary<string, object> apiData = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            apiData.Add("uuids", uuids);
            ApiResult apiResult = ApiClient.StaticApiCall("FaxHistory/SetFaxesAsRead", apiData, false);
            return apiResult;
        }

        /// <summary>
        /// mark_read is only forwarded as a parameter; the method itself does not change any state.
        /// </summary>
        public static ApiResult GetInboxFax(string uuid, bool mark_read)
        {
            SortedDictionary<string, object> apiData = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            apiData.Add("uuid", uuid);
            apiData.Add("mark_read", mark_read);
            ApiResult apiResult = ApiClient.StaticApiCall("FaxHistory/GetInboxFax", apiData, false);
            return apiResult;
        }

        public static ApiResult GetFaxDetails(string uuid)
        {
            SortedDictionary<string, object> apiData = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            apiData.Add("uuid", uuid);
            ApiResult apiResult = ApiClient.StaticApiCall("FaxHistory/GetFaxDetails", apiData, false);
            return apiResult;
        }

        public static ApiResult GetFaxGroup(string uuid)
        {
            SortedDictionary<string, object> apiData = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            apiData.Add("uuid", uuid);
            ApiResult apiResult = ApiClient.StaticApiCall("FaxHistory/GetFaxGroup", apiData, false);
            return apiResult;
        }

        /// <summary>
        /// The fax is addressed here by an int fax_id rather than by a uuid string as in the other
        /// methods.
        /// </summary>
        public static ApiResult GetEskerDetails(int fax_id)
        {
            SortedDictionary<string, object> apiData = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);

            apiData.Add("fax_id", fax_id);

            ApiResult apiResult = ApiClient.StaticApiCall("FaxHistory/GetEskerDetails", apiData, false);

            return apiResult;
        }

        /// <summary>
        /// No parameters are sent.
        /// </summary>
        public static ApiResult EmptyTrash()
        {
            SortedDictionary<string, object> apiData = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            ApiResult apiResult = ApiClient.StaticApiCall("FaxHistory/EmptyTrash", apiData, false);
            return apiResult;
        }

        /// <summary>
        /// Single-fax counterpart of DeleteFaxesFromTrash, without the retries or the reduction to
        /// an error string.
        /// </summary>
        public static ApiResult DeleteFaxFromTrash(string uuid)
        {
            SortedDictionary<string, object> apiData = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            apiData.Add("uuid", uuid);
            ApiResult apiResult = ApiClient.StaticApiCall("FaxHistory/DeleteFaxFromTrash", apiData, false);
            return apiResult;
        }

        /// <summary>
        /// Unlike DeleteFaxes, the caller supplies siblings_too, and there is no retry on a null
        /// result.
        /// </summary>
        public static ApiResult DeleteFax(string uuid, bool siblings_too)
        {
            SortedDictionary<string, object> apiData = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            apiData.Add("uuid", uuid);
            apiData.Add("siblings_too", siblings_too);
            ApiResult apiResult = ApiClient.StaticApiCall("FaxHistory/DeleteFax", apiData, false);
            return apiResult;
        }

        public static ApiResult RestoreFax(string uuid)
        {
            SortedDictionary<string, object> apiData = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            apiData.Add("uuid", uuid);
            ApiResult apiResult = ApiClient.StaticApiCall("FaxHistory/RestoreFax", apiData, false);
            return apiResult;
        }

        /// <summary>
        /// Uses the StaticApiCall overload that takes the map first and the endpoint second and
        /// returns a DownloadedFile instead of an ApiResult.
        /// </summary>
        public static DownloadedFile GetTransmissionReport(string uuid)
        {
            SortedDictionary<string, object> apiData = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            apiData.Add("uuid", uuid);
            DownloadedFile apiResult = ApiClient.StaticApiCall(apiData, "FaxHistory/GetTransmissionReport", false);
            return apiResult;
        }

        /// <summary>
        /// A single is_spam value applies to every identifier in uuids.
        /// </summary>
        public static ApiResult SetSpamStateForFaxes(IApiCallParam uuids, bool is_spam)
        {
            SortedDictionary<string, object> apiData = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            apiData.Add("uuids", uuids);
            apiData.Add("is_spam", is_spam);
            ApiResult apiResult = ApiClient.StaticApiCall("FaxHistory/SetSpamStateForFaxes", apiData, false);
            return apiResult;
        }

        /// <summary>
        /// PublishFax, UnPublishFax and GetPublishedFax each send only uuid and return the raw
        /// result.
        /// </summary>
        public static ApiResult PublishFax(string uuid)
        {
            SortedDictionary<string, object> apiData = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            apiData.Add("uuid", uuid);
            ApiResult apiResult = ApiClient.StaticApiCall("FaxHistory/PublishFax", apiData, false);
            return apiResult;
        }

        public static ApiResult UnPublishFax(string uuid)
        {
            SortedDictionary<string, object> apiData = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            apiData.Add("uuid", uuid);
            ApiResult apiResult = ApiClient.StaticApiCall("FaxHistory/UnPublishFax", apiData, false);
            return apiResult;
        }

        public static ApiResult GetPublishedFax(string uuid)
        {
            SortedDictionary<string, object> apiData = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            apiData.Add("uuid", uuid);
            ApiResult apiResult = ApiClient.StaticApiCall("FaxHistory/GetPublishedFax", apiData, false);
            return apiResult;
        }
    }
}
