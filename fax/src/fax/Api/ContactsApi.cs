/*
 * Static wrappers for the contact and contact-group endpoints. Most methods put their arguments
 * into a case-insensitive, culture-sorted dictionary, call ApiClient.StaticApiCall with a
 * Contacts/ route and return the raw ApiResult. ListContacts is the exception: it fixes its own
 * query and retries when no result comes back. It also reports the first failure through
 * AppUtility.SendErrorMessage, turns a non-zero State into an exception and returns the Contacts
 * list as an ApiList. Structured inputs such as contact data and uuid lists are passed as
 * IApiCallParam objects and stored in the dictionary as they are.
 */
using System;
using System.Collections.Generic;
using fax.Classes.Misc;
using WeltaLin;

namespace fax.Api
{
    public static class ContactsApi
    {
        /// <summary>
        /// list all contacts
        /// </summary>
        /// <returns></returns>
        public static ApiList ListContacts()
        {
            // The query is fixed: group_uuid "all", page 1, 1024 items per page and
            // need_valid_number true. Only this one page is requested; there is no loop over later
            // pages.
            var apiData = new SortedDictionary<string, Object>(StringComparer.CurrentCultureIgnoreCase);
            apiData.Add("group_uuid", "all");
            apiData.Add("current_page", 1);
            apiData.Add("items_per_page", 1024);
            apiData.Add("need_valid_number", true);
            var res = ApiClient.StaticApiCall("Contacts/ListContacts", apiData, true);


            // Stays empty unless the first call returns null, and it is only read inside that
            // branch.
            var errorMessage = "";
            if (res == null)
            {
                // A fixed diagnostic text naming this file, the call and the null cause. It is
                // sent once, before any retry, so a report goes out even when a later retry
                // succeeds.
                errorMessage = "file: fax.Api.ContactsApi.cs\nfunction: ApiClient.StaticApiCall(\"Contacts/ListContacts\", apiData, true);\ncause: res == null\nline: 18\n";
                AppUtility.SendErrorMessage(errorMessage, "");
                // Makes up to three more attempts with the same apiData, stopping at the first
                // non-null result, so at most four calls are made in total. There is no delay
                // between attempts.
                for (int i=0;i<3;i++)
                {
                    res = ApiClient.StaticApiCall("Contacts/ListContacts", apiData, true);
                    if (res != null) break;
                }
                // After four null results the method returns null instead of throwing. Callers
                // must therefore handle a null ApiList separately from the exception path below.
                if (res == null) return null;
            }

            // Applies equally to the first result and to a retried one. Any State other than 0
            // becomes a plain Exception carrying the result's ErrorMessage: State 1 throws, while
            // State 0 goes on to GetList.
            if (res.State != 0)
                throw new Exception(res.ErrorMessage);



            // Extracts the list stored under the name Contacts from the successful result.
            return res.GetList("Contacts");
        }



        /*
         * e.g. $contact_data $group_uuid
         */
        public static ApiResult AddContact(IApiCallParam contact_data, string group_uuid)
        {
            // contact_data is an IApiCallParam stored whole as one dictionary value; turning it
            // into request data is left to StaticApiCall.
            var apiData = new SortedDictionary<string, Object>(StringComparer.CurrentCultureIgnoreCase);
            apiData.Add("contact_data", contact_data);
            apiData.Add("group_uuid", group_uuid);
            return ApiClient.StaticApiCall("Contacts/AddContact", apiData, false);
        }

        /*
         * e.g. $contact_uuid
         */
        public static ApiResult DeleteContact(string contact_uuid)
        {
            var apiData = new SortedDictionary<string, Object>(StringComparer.CurrentCultureIgnoreCase);
            apiData.Add("contact_uuid", contact_uuid);
            return ApiClient.StaticApiCall("Contacts/DeleteContact", apiData, false);

        }

        /*
         * e.g. $contact_uuid $contact_data
         */
        public static ApiResult UpdateContact(string contact_uuid, IApiCallParam contact_data)
        {
            // Both the target uuid and the replacement data are added as keys; a null for either
            // is stored as a null value, not left out.
            var apiData = new SortedDictionary<string, Object>(StringComparer.CurrentCultureIgnoreCase);
            apiData.Add("contact_uuid", contact_uuid);

            apiData.Add("contact_data", contact_data);
            return ApiClient.StaticApiCall("Contacts/UpdateContact", apiData, false);
        }

        public static ApiResult ListContactGroups()
        {
            var apiData = new SortedDictionary<string, Object>(StringComparer.CurrentCultureIgnoreCase);
            return ApiClient.StaticApiCall("Contacts/ListContactGroups", apiData, true);
        }



        public static ApiResult ListVirtualContactGroups()
        {
            var apiData = new SortedDictionary<string, Object>(StringComparer.CurrentCultureIgnoreCase);
            return ApiClient.StaticApiCall("Contacts/ListVirtualContactGroups", apiData, true);

        }

        /*
         * e.g.. $group_uuid
         */
        public static ApiResult GetContactGroup(string group_uuid)
        {
            var apiData = new SortedDictionary<string, Object>(StringComparer.CurrentCultureIgnoreCase);
            apiData.Add("group_uuid", group_uuid);
            return ApiClient.StaticApiCall("Contacts/GetContactGroup", apiData, true);

        }

        /*
         * e.g.. $label $notes
         */
        public static ApiResult AddContactGroup(string label, string notes)
        {
            var apiData = new SortedDictionary<string, Object>(StringComparer.CurrentCultureIgnoreCase);
            apiData.Add("label", label);
            apiData.Add("notes", notes);
            return ApiClient.StaticApiCall("Contacts/AddContactGroup", apiData, false);

        }

        public static ApiResult UpdateContactGroup(string group_uuid, string label, string notes)
        {
            var apiData = new SortedDictionary<string, Object>(StringComparer.CurrentCultureIgnoreCase);
            apiData.Add("group_uuid", group_uuid);
            apiData.Add("label", label);
            apiData.Add("notes", notes);
            return ApiClient.StaticApiCall("Contacts/UpdateContactGroup", apiData, false);
        }


        /*
         * e.g.. $group_uuid
         */
        public static ApiResult DeleteContactGroup(string group_uuid)
        {
            var apiData = new SortedDictionary<string, Object>(StringComparer.CurrentCultureIgnoreCase);
            apiData.Add("group_uuid", group_uuid);
            return ApiClient.StaticApiCall("Contacts/DeleteContactGroup", apiData, false);

        }

        /*
         * e.g.. $group_uuid $chunksize
         */
        public static ApiResult SplitContactGroup(string group_uuid, int chunksize)
        {
            // chunksize is passed as an int with no check, so a zero or negative size reaches the
            // service unchanged.
            var apiData = new SortedDictionary<string, Object>(StringComparer.CurrentCultureIgnoreCase);
            apiData.Add("group_uuid", group_uuid);
            apiData.Add("chunksize", chunksize);
            return ApiClient.StaticApiCall("Contacts/SplitContactGroup", apiData, false);

        }

        /*
         * e.g.. $label $group_uuids 
         */
        public static ApiResult JoinContactGroups(string label, IApiCallParam group_uuids)
        {
            // The new group's label and the IApiCallParam holding the source group uuids are sent
            // together in one call.
            var apiData = new SortedDictionary<string, Object>(StringComparer.CurrentCultureIgnoreCase);
            apiData.Add("label", label);
            apiData.Add("group_uuids", group_uuids);
            return ApiClient.StaticApiCall("Contacts/JoinContactGroups", apiData, false);


        }




        /*
         * e.g.. $contact_uuid
         */
        public static ApiResult GetContact(string contact_uuid)
        {
            var apiData = new SortedDictionary<string, Object>(StringComparer.CurrentCultureIgnoreCase);
            apiData.Add("contact_uuid", contact_uuid);
            return ApiClient.StaticApiCall("Contacts/GetContact", apiData, true);

        }

        /*
         * e.g.. $contacts_data $group_uuid
         */
        public static ApiResult AddContacts(IApiCallParam contacts_data, string group_uuid)
        {
            // Differs from AddContact only in the plural route and the plural key, contacts_data.
            var apiData = new SortedDictionary<string, Object>(StringComparer.CurrentCultureIgnoreCase);
            apiData.Add("contacts_data", contacts_data);
            apiData.Add("group_uuid", group_uuid);
            return ApiClient.StaticApiCall("Contacts/AddContacts", apiData, false);


        }

        public static ApiResult AddContactsToGroup(string group_uuid, IApiCallParam contact_uuids)
        {
            // Add and remove share one shape: a group uuid string plus an IApiCallParam of contact
            // uuids, sent with false as the last argument.
            var apiData = new SortedDictionary<string, Object>(StringComparer.CurrentCultureIgnoreCase);
            apiData.Add("group_uuid", group_uuid);
            apiData.Add("contact_uuids", contact_uuids);
            return ApiClient.StaticApiCall("Contacts/AddContactsToGroup", apiData, false);

        }

        public static ApiResult RemoveContactsFromGroup(string group_uuid, IApiCallParam contact_uuids)
        {
            var apiData = new SortedDictionary<string, Object>(StringComparer.CurrentCultureIgnoreCase);
            apiData.Add("group_uuid", group_uuid);
            apiData.Add("contact_uuids", contact_uuids);
            return ApiClient.StaticApiCall("Contacts/RemoveContactsFromGroup", apiData, false);

        }

        /*
         * e.g.. $text $group_uuid $need_valid_number $current_page $items_per_page 
         */
        public static ApiResult Search(string text, string group_uuid, bool need_valid_number, int current_page, int items_per_page)
        {
            // Unlike ListContacts, this method leaves paging and the valid-number filter to the
            // caller. With current_page 1 and items_per_page 50, exactly those values are sent.
            var apiData = new SortedDictionary<string, Object>(StringComparer.CurrentCultureIgnoreCase);
            apiData.Add("text", text);
            apiData.Add("group_uuid", group_uuid);
            apiData.Add("need_valid_number", need_valid_number);
            apiData.Add("current_page", current_page);
            apiData.Add("items_per_page", items_per_page);
            return ApiClient.StaticApiCall("Contacts/Search", apiData, true);
        }




        public static ApiResult Recommend(IApiCallParam contact_uuids)
        {
            var apiData = new SortedDictionary<string, Object>(StringComparer.CurrentCultureIgnoreCase);
            apiData.Add("contact_uuids", contact_uuids);
            return ApiClient.StaticApiCall("Contacts/Recommend", apiData, false);
        }



    }
}
