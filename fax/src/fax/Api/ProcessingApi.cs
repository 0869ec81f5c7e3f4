/*
 * Wraps each server operation under the "Processing/" endpoint prefix as a separate method that
 * packs its arguments into a named-parameter map and hands it to ApiClient.StaticApiCall. Every
 * method builds its own fresh SortedDictionary, adds one entry per argument under a fixed
 * snake_case key, and returns whatever ApiResult the client produces. The class keeps no fields,
 * so calls share no state here. Nothing in these methods orders the calls or checks that earlier
 * calls succeeded. Callers read the returned ApiResult to see whether an operation worked.
 */
using System;
using System.Collections.Generic;

using WeltaLin;

namespace fax.Api
{
    /// <summary>
    /// Stateless instance wrapper: each method call is independent, and one instance can serve
    /// every operation. Unlike SessionApi, callers need an object to reach these methods.
    /// </summary>
    public class ProcessingApi
    {
        /// <summary>
        /// Arguments are typed as object and stored unchanged, so a null, a string or any other
        /// value is sent exactly as passed. Nothing here converts or checks them.
        /// </summary>
        public ApiResult TranslateMessage(object user, object container, object recipient, object text, object table, object link_clickable)
        {
            // The comparer makes keys case-insensitive and sorts them by the current culture.
            // Adding "Text" after "text" would therefore throw ArgumentException as a duplicate.
            // Any new key must differ from the existing ones by more than letter case.
            SortedDictionary<string, object> parameters = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            parameters.Add("user", user);
            parameters.Add("container", container);
            parameters.Add("recipient", recipient);
            parameters.Add("text", text);
            parameters.Add("table", table);
            parameters.Add("link_clickable", link_clickable);

            // The endpoint string matches the method name after the "Processing/" prefix, a
            // pattern every method in this class follows. The third argument is false here and in
            // every other method of this class.
            return ApiClient.StaticApiCall("Processing/TranslateMessage", parameters, false);
        }

        /// <summary>
        /// Same object-typed pattern as TranslateMessage, with "type" and "transmission_report" in
        /// place of "table" and "link_clickable". Values, including null, go into the map
        /// untouched.
        /// </summary>
        public ApiResult SendNotificationMessage(object user, object container, object recipient, object type, object text, object transmission_report)
        {
            SortedDictionary<string, object> parameters = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            parameters.Add("user", user);
            parameters.Add("container", container);
            parameters.Add("recipient", recipient);
            parameters.Add("type", type);
            parameters.Add("text", text);
            parameters.Add("transmission_report", transmission_report);

            return ApiClient.StaticApiCall("Processing/SendNotificationMessage", parameters, false);
        }

        /// <summary>
        /// Sends only three entries, all object-typed, with no user or text. Whatever the caller
        /// passes for history is forwarded as is.
        /// </summary>
        public ApiResult ProcessNotifications(object container, object recipient, object history)
        {
            SortedDictionary<string, object> parameters = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            parameters.Add("container", container);
            parameters.Add("recipient", recipient);
            parameters.Add("history", history);

            return ApiClient.StaticApiCall("Processing/ProcessNotifications", parameters, false);
        }

        /// <summary>
        /// Mixes IApiCallParam wrappers with plain numbers. The wrappers are stored as the objects
        /// themselves, while the ints and the double are boxed into the map. How each is encoded is
        /// left to ApiClient.
        /// </summary>
        public ApiResult RegisterProcessor(string identifier,
            IApiCallParam assembly, IApiCallParam version, IApiCallParam running, IApiCallParam actions,
            int cpu_speed, int cpu_count, double mem_total)
        {
            SortedDictionary<string, object> parameters = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            parameters.Add("identifier", identifier);
            parameters.Add("assembly", assembly);
            parameters.Add("version", version);
            parameters.Add("running", running);
            parameters.Add("actions", actions);
            parameters.Add("cpu_speed", cpu_speed);
            parameters.Add("cpu_count", cpu_count);
            // The memory total is the only double sent by this class. Every other numeric argument
            // in the class is an int.
            parameters.Add("mem_total", mem_total);

            return ApiClient.StaticApiCall("Processing/RegisterProcessor", parameters, false);
        }

        /// <summary>
        /// Returns the full ApiResult rather than a bool, unlike SessionApi.Ping, which reduces its
        /// result to true or false. Takes the same three arguments as ListTasks but targets a
        /// different endpoint.
        /// </summary>
        public ApiResult Ping(int processor_id, IApiCallParam actions, IApiCallParam rt)
        {
            SortedDictionary<string, object> parameters = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            parameters.Add("processor_id", processor_id);
            parameters.Add("actions", actions);
            parameters.Add("rt", rt);

            return ApiClient.StaticApiCall("Processing/Ping", parameters, false);
        }

        /// <summary>
        /// processor_id is declared as a string in this method, while every other method in this
        /// class sends it as an int. The value therefore reaches ApiClient as a string object
        /// rather than a boxed int.
        /// </summary>
        public ApiResult ReportPluginState(string processor_id, IApiCallParam assembly, IApiCallParam version, IApiCallParam running, IApiCallParam threads)
        {
            SortedDictionary<string, object> parameters = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            parameters.Add("processor_id", processor_id);
            parameters.Add("assembly", assembly);
            parameters.Add("version", version);
            parameters.Add("running", running);
            parameters.Add("threads", threads);

            return ApiClient.StaticApiCall("Processing/ReportPluginState", parameters, false);
        }

        /// <summary>
        /// Builds an empty map and still passes it. The call always carries a non-null parameter
        /// collection, even though it sends no parameters.
        /// </summary>
        public ApiResult TestSPH()
        {
            SortedDictionary<string, object> parameters = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);

            return ApiClient.StaticApiCall("Processing/TestSPH", parameters, false);
        }

        /// <summary>
        /// Single-entry call: the map holds only the boxed processor_id.
        /// </summary>
        public ApiResult CheckForUpdates(int processor_id)
        {
            SortedDictionary<string, object> parameters = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            parameters.Add("processor_id", processor_id);

            return ApiClient.StaticApiCall("Processing/CheckForUpdates", parameters, false);
        }

        /// <summary>
        /// Key set is identical to Ping (processor_id, actions, rt); only the endpoint name
        /// differs.
        /// </summary>
        public ApiResult ListTasks(int processor_id, IApiCallParam actions, IApiCallParam rt)
        {
            SortedDictionary<string, object> parameters = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            parameters.Add("processor_id", processor_id);
            parameters.Add("actions", actions);
            parameters.Add("rt", rt);

            return ApiClient.StaticApiCall("Processing/ListTasks", parameters, false);
        }

        /// <summary>
        /// Sends the processor and task pair. TaskCancelled sends the same two keys to its own
        /// endpoint.
        /// </summary>
        public ApiResult TaskStarted(int processor_id, int task_id)
        {
            SortedDictionary<string, object> parameters = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            parameters.Add("processor_id", processor_id);
            parameters.Add("task_id", task_id);

            return ApiClient.StaticApiCall("Processing/TaskStarted", parameters, false);
        }

        /// <summary>
        /// The keys are added in the order processor_id, task_id, succeeded, message, but the
        /// sorted map enumerates them as message, processor_id, succeeded, task_id. A null message
        /// is stored as a null value, because SortedDictionary rejects only null keys.
        /// </summary>
        public ApiResult TaskCompleted(int processor_id, int task_id, bool succeeded, string message)
        {
            SortedDictionary<string, object> parameters = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            parameters.Add("processor_id", processor_id);
            parameters.Add("task_id", task_id);
            parameters.Add("succeeded", succeeded);
            // succeeded is boxed as a bool, next to a message string that may be empty or null.
            parameters.Add("message", message);

            return ApiClient.StaticApiCall("Processing/TaskCompleted", parameters, false);
        }

        /// <summary>
        /// Same two keys as TaskStarted; only the endpoint name distinguishes cancellation.
        /// </summary>
        public ApiResult TaskCancelled(int processor_id, int task_id)
        {
            SortedDictionary<string, object> parameters = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            parameters.Add("processor_id", processor_id);
            parameters.Add("task_id", task_id);

            return ApiClient.StaticApiCall("Processing/TaskCancelled", parameters, false);
        }

        /// <summary>
        /// Identifies a cover by container and recipient, with no task_id, unlike StoreCover.
        /// </summary>
        public ApiResult ShowCover(int processor_id, int container_id, int recipient_id)
        {
            SortedDictionary<string, object> parameters = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            parameters.Add("processor_id", processor_id);
            parameters.Add("container_id", container_id);
            parameters.Add("recipient_id", recipient_id);

            return ApiClient.StaticApiCall("Processing/ShowCover", parameters, false);
        }

        /// <summary>
        /// Adds task_id and a page count to the keys used by ShowCover. pages is sent as given,
        /// with no range check here.
        /// </summary>
        public ApiResult StoreCover(int processor_id, int task_id, int container_id, int recipient_id, int pages)
        {
            SortedDictionary<string, object> parameters = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            parameters.Add("processor_id", processor_id);
            parameters.Add("task_id", task_id);
            parameters.Add("container_id", container_id);
            parameters.Add("recipient_id", recipient_id);
            parameters.Add("pages", pages);

            return ApiClient.StaticApiCall("Processing/StoreCover", parameters, false);
        }

        /// <summary>
        /// Unlike most methods here, it sends no processor_id; file_id is the only key.
        /// </summary>
        public ApiResult StoreCoverPreview(int file_id)
        {
            SortedDictionary<string, object> parameters = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            parameters.Add("file_id", file_id);

            return ApiClient.StaticApiCall("Processing/StoreCoverPreview", parameters, false);
        }

        /// <summary>
        /// create_extractors is forwarded as a boxed bool along with the source file id and page
        /// count.
        /// </summary>
        public ApiResult StoreConvertedFile(int processor_id, int container_id, int srcfile_id, int pages, bool create_extractors)
        {
            SortedDictionary<string, object> parameters = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            parameters.Add("processor_id", processor_id);
            parameters.Add("container_id", container_id);
            parameters.Add("srcfile_id", srcfile_id);
            parameters.Add("pages", pages);
            parameters.Add("create_extractors", create_extractors);

            return ApiClient.StaticApiCall("Processing/StoreConvertedFile", parameters, false);
        }

        /// <summary>
        /// Sends converted_id and page_no together with file_id and user_id, so one call covers a
        /// single page of a single converted file.
        /// </summary>
        public ApiResult StorePage(int processor_id, int user_id, int file_id, int converted_id, int page_no)
        {
            SortedDictionary<string, object> parameters = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            parameters.Add("processor_id", processor_id);
            parameters.Add("user_id", user_id);
            parameters.Add("file_id", file_id);
            parameters.Add("converted_id", converted_id);
            parameters.Add("page_no", page_no);

            return ApiClient.StaticApiCall("Processing/StorePage", parameters, false);
        }

        /// <summary>
        /// Three-key call. Compared with StoreMergedFile, it has no recipient, filename or page
        /// count.
        /// </summary>
        public ApiResult StorePreMergedFile(int processor_id, int task_id, int container_id)
        {
            SortedDictionary<string, object> parameters = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            parameters.Add("processor_id", processor_id);
            parameters.Add("task_id", task_id);
            parameters.Add("container_id", container_id);

            return ApiClient.StaticApiCall("Processing/StorePreMergedFile", parameters, false);
        }

        /// <summary>
        /// The largest int and bool mix in this class: seven keys, with filename as the only
        /// string. A null filename is stored as a null value.
        /// </summary>
        public ApiResult StoreMergedFile(int processor_id, int task_id, int container_id, int recipient_id, string filename, int pages, bool is_pam2pam)
        {
            SortedDictionary<string, object> parameters = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            parameters.Add("processor_id", processor_id);
            parameters.Add("task_id", task_id);
            parameters.Add("container_id", container_id);
            parameters.Add("recipient_id", recipient_id);
            parameters.Add("filename", filename);
            parameters.Add("pages", pages);
            parameters.Add("is_pam2pam", is_pam2pam);

            return ApiClient.StaticApiCall("Processing/StoreMergedFile", parameters, false);
        }

        /// <summary>
        /// Looks up by file_id alone, with no processor_id, like StoreCoverPreview.
        /// </summary>
        public ApiResult GetFile(int file_id)
        {
            SortedDictionary<string, object> parameters = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            parameters.Add("file_id", file_id);

            return ApiClient.StaticApiCall("Processing/GetFile", parameters, false);
        }

        /// <summary>
        /// transport_id is sent as an int alongside processor_id and task_id.
        /// </summary>
        public ApiResult SetEskerTransportId(int processor_id, int task_id, int transport_id)
        {
            SortedDictionary<string, object> parameters = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            parameters.Add("processor_id", processor_id);
            parameters.Add("task_id", task_id);
            parameters.Add("transport_id", transport_id);

            return ApiClient.StaticApiCall("Processing/SetEskerTransportId", parameters, false);
        }

        /// <summary>
        /// pages is tied to container_id here, not to a task or recipient.
        /// </summary>
        public ApiResult SetCoverpageLength(int processor_id, int container_id, int pages)
        {
            SortedDictionary<string, object> parameters = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            parameters.Add("processor_id", processor_id);
            parameters.Add("container_id", container_id);
            parameters.Add("pages", pages);

            return ApiClient.StaticApiCall("Processing/SetCoverpageLength", parameters, false);
        }

        /// <summary>
        /// Both without_cover and only_cover are forwarded exactly as given. No combination of the
        /// two is rejected in this method.
        /// </summary>
        public ApiResult ListFaxPages(int processor_id, int task_id, int container_id, int recipient_id, bool without_cover, bool only_cover)
        {
            SortedDictionary<string, object> parameters = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            parameters.Add("processor_id", processor_id);
            parameters.Add("task_id", task_id);
            parameters.Add("container_id", container_id);
            parameters.Add("recipient_id", recipient_id);
            parameters.Add("without_cover", without_cover);
            parameters.Add("only_cover", only_cover);

            return ApiClient.StaticApiCall("Processing/ListFaxPages", parameters, false);
        }

        /// <summary>
        /// data is an IApiCallParam wrapper and is stored as that object; its contents are not
        /// inspected here.
        /// </summary>
        public ApiResult SetEskerState(int processor_id, int task_id, int recipient_id, IApiCallParam data)
        {
            SortedDictionary<string, object> parameters = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            parameters.Add("processor_id", processor_id);
            parameters.Add("task_id", task_id);
            parameters.Add("recipient_id", recipient_id);
            parameters.Add("data", data);

            return ApiClient.StaticApiCall("Processing/SetEskerState", parameters, false);
        }

        /// <summary>
        /// check_first is forwarded as a boxed bool. The keys are added in the order task,
        /// recipient, container, but that order has no effect once the map sorts them.
        /// </summary>
        public ApiResult ConversionFailed(int processor_id, int task_id, int recipient_id, int container_id, bool check_first)
        {
            SortedDictionary<string, object> parameters = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            parameters.Add("processor_id", processor_id);
            parameters.Add("task_id", task_id);
            parameters.Add("recipient_id", recipient_id);
            parameters.Add("container_id", container_id);
            parameters.Add("check_first", check_first);

            return ApiClient.StaticApiCall("Processing/ConversionFailed", parameters, false);
        }

        /// <summary>
        /// Same three keys as SandboxSetEskerState; only the endpoint differs.
        /// </summary>
        public ApiResult DeliveryFailed(int processor_id, int task_id, int recipient_id)
        {
            SortedDictionary<string, object> parameters = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            parameters.Add("processor_id", processor_id);
            parameters.Add("task_id", task_id);
            parameters.Add("recipient_id", recipient_id);

            return ApiClient.StaticApiCall("Processing/DeliveryFailed", parameters, false);
        }

        /// <summary>
        /// Carries no data parameter, unlike SetEskerState.
        /// </summary>
        public ApiResult SandboxSetEskerState(int processor_id, int task_id, int recipient_id)
        {
            SortedDictionary<string, object> parameters = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            parameters.Add("processor_id", processor_id);
            parameters.Add("task_id", task_id);
            parameters.Add("recipient_id", recipient_id);

            return ApiClient.StaticApiCall("Processing/SandboxSetEskerState", parameters, false);
        }

        /// <summary>
        /// Adds file_id to the processor, task and recipient keys.
        /// </summary>
        public ApiResult RedirectToInbox(int processor_id, int task_id, int recipient_id, int file_id)
        {
            SortedDictionary<string, object> parameters = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            parameters.Add("processor_id", processor_id);
            parameters.Add("task_id", task_id);
            parameters.Add("recipient_id", recipient_id);
            parameters.Add("file_id", file_id);

            return ApiClient.StaticApiCall("Processing/RedirectToInbox", parameters, false);
        }

        /// <summary>
        /// container_id is the only key sent.
        /// </summary>
        public ApiResult CleanupFaxJob(int container_id)
        {
            SortedDictionary<string, object> parameters = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            parameters.Add("container_id", container_id);

            return ApiClient.StaticApiCall("Processing/CleanupFaxJob", parameters, false);
        }

        /// <summary>
        /// Key set is identical to SetBulkSMSStatus (processor_id, message_id, sms_id,
        /// status_timeout); only the endpoint name separates the two.
        /// </summary>
        public ApiResult SetSMS77Status(int processor_id, int message_id, int sms_id, int status_timeout)
        {
            SortedDictionary<string, object> parameters = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            parameters.Add("processor_id", processor_id);
            parameters.Add("message_id", message_id);
            parameters.Add("sms_id", sms_id);
            parameters.Add("status_timeout", status_timeout);

            return ApiClient.StaticApiCall("Processing/SetSMS77Status", parameters, false);
        }

        /// <summary>
        /// Same four int keys as SetSMS77Status, sent to a different endpoint.
        /// </summary>
        public ApiResult SetBulkSMSStatus(int processor_id, int message_id, int sms_id, int status_timeout)
        {
            SortedDictionary<string, object> parameters = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            parameters.Add("processor_id", processor_id);
            parameters.Add("message_id", message_id);
            parameters.Add("sms_id", sms_id);
            parameters.Add("status_timeout", status_timeout);

            return ApiClient.StaticApiCall("Processing/SetBulkSMSStatus", parameters, false);
        }

        /// <summary>
        /// Sends the processor and message pair only.
        /// </summary>
        public ApiResult SendFaxMail(int processor_id, int message_id)
        {
            SortedDictionary<string, object> parameters = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            parameters.Add("processor_id", processor_id);
            parameters.Add("message_id", message_id);

            return ApiClient.StaticApiCall("Processing/SendFaxMail", parameters, false);
        }

        /// <summary>
        /// Sends no processor_id. rec_id_offset is forwarded as given, with no range check.
        /// </summary>
        public ApiResult CreateSendingTasks(int task_id, int container_id, int rec_id_offset)
        {
            SortedDictionary<string, object> parameters = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            parameters.Add("task_id", task_id);
            parameters.Add("container_id", container_id);
            parameters.Add("rec_id_offset", rec_id_offset);

            return ApiClient.StaticApiCall("Processing/CreateSendingTasks", parameters, false);
        }

        /// <summary>
        /// was_delayed is a boxed bool. rec_id_offset is sent the same way as in
        /// CreateSendingTasks.
        /// </summary>
        public ApiResult CancelFaxJob(int task_id, int container_id, int recipient_id, bool was_delayed, int rec_id_offset)
        {
            SortedDictionary<string, object> parameters = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            parameters.Add("task_id", task_id);
            parameters.Add("container_id", container_id);
            parameters.Add("recipient_id", recipient_id);
            parameters.Add("was_delayed", was_delayed);
            parameters.Add("rec_id_offset", rec_id_offset);

            return ApiClient.StaticApiCall("Processing/CancelFaxJob", parameters, false);
        }

        /// <summary>
        /// provider and file_path are strings and may be null or empty. Both are stored as values
        /// without validation.
        /// </summary>
        public ApiResult OnlineBackup(int processor_id, int task_id, int user_id, string provider, int file_id, string file_path)
        {
            SortedDictionary<string, object> parameters = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            parameters.Add("processor_id", processor_id);
            parameters.Add("task_id", task_id);
            parameters.Add("user_id", user_id);
            parameters.Add("provider", provider);
            parameters.Add("file_id", file_id);
            parameters.Add("file_path", file_path);

            return ApiClient.StaticApiCall("Processing/OnlineBackup", parameters, false);
        }

        /// <summary>
        /// The final operation of the class follows the same pattern, sending container_id alone.
        /// </summary>
        public ApiResult RecipientsToContacts(int container_id)
        {
            SortedDictionary<string, object> parameters = new SortedDictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
            parameters.Add("container_id", container_id);

            return ApiClient.StaticApiCall("Processing/RecipientsToContacts", parameters, false);
        }
    }
}
