/*
 * Keeps one shared set of fax recipients, keyed by a normalized name, company and fax number. Each
 * entry is a ListViewItem whose Tag holds the contact's entry ID. AddRecipientToList reads a
 * contact's fax number, builds the key with CreateKey, and skips contacts that have no fax number
 * or whose key already exists; the contact object itself goes into the separate Contacts list.
 * Lookup and removal go by entry ID through GetRecipientFromList, and each Add or Remove on a
 * collection runs under a lock on that collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using Microsoft.Office.Interop.Outlook;

namespace Office2007.OutlookDialogs.Helper
{
    public class RecipientManager
    {
        #region Members
        private Dictionary<string, ListViewItem> _recipients = new Dictionary<string, ListViewItem>();
        private List<ContactItem> _contacts = new List<ContactItem>();
        #endregion

        #region Singleton
        /// <summary>
        /// The instance is created on the first call, and every later call returns the same one, so
        /// all callers share its collections.
        /// </summary>
        public static RecipientManager GetInstance()
        {
            if (_instance == null)
            {
                _instance = new RecipientManager();
            }
            return _instance;
        }
        private static RecipientManager _instance = null;
        private static Regex _keyRegEx = new Regex("[\\s]", RegexOptions.IgnoreCase);
        #endregion

        #region Helper Methods
        public static String CreateKey(String fullName, String companyName, String faxnumber)
        {
            // Whitespace is removed and the result is lowercased, so keys that differ only in
            // spacing or case are the same. ("Jane Doe", "Example Ltd", "+49 30 1") gives
            // "janedoe;exampleltd;+49301", and a null part formats as empty.
            String key = String.Format("{0};{1};{2}", fullName, companyName, faxnumber);
            return _keyRegEx.Replace(key, "").ToLower();
        }
        public static ListViewItem CreateRecipient(String fullName, String companyName, String faxnumber, String entryID)
        {
            // The three strings fill the item's columns in this order: name, company, fax number.
            ListViewItem listViewItem = new ListViewItem(new String[] { fullName, companyName, faxnumber });
            listViewItem.Tag = entryID;
            return listViewItem;
        }
        #endregion

        #region Public Members
        public List<ContactItem> Contacts
        {
            get { return _contacts; }
            set { _contacts = value; }
        }
        public Dictionary<String, ListViewItem> Recipients
        {
            get { return _recipients; }
            set { _recipients = value; }
        }

        public bool RemoveRecipientFromList(String id)
        {
            if (!String.IsNullOrEmpty(id))
            {
                // A null Key in the returned pair means no entry has this ID. Only that one entry
                // is removed, even if several entries share the ID.
                KeyValuePair<String, ListViewItem> recipient = GetRecipientFromList(id);
                if (recipient.Key != null)
                {
                    lock (_recipients)
                    {
                        _recipients.Remove(recipient.Key);
                    }
                    OfficeIntegrations.LogFile.Log("Removed Contact{" + id + "} From list", true);
                    return true;
                }
            }
            return false;
        }

        public KeyValuePair<String, ListViewItem> GetRecipientFromList(String id)
        {
            OfficeIntegrations.LogFile.Log("GetRecipientFromList..", true);
            OfficeIntegrations.LogFile.Log("Searching for recipient with id:" + id, true);
            // This default pair of (null, null) is returned when nothing matches.
            KeyValuePair<String, ListViewItem> kvPair = new KeyValuePair<string, ListViewItem>(null, null);
            lock (_recipients)
            {
                IEnumerable<KeyValuePair<String, ListViewItem>> query = _recipients.Where(entry =>
                {
                    if (entry.Value != null)
                    {
                        if (entry.Value.Tag != null)
                        {
                            return entry.Value.Tag.ToString().Equals(id);
                        }
                        else
                        {
                            OfficeIntegrations.LogFile.Log("kvPair.Value.Tag is null", true);
                        }
                    }
                    else
                    {
                        OfficeIntegrations.LogFile.Log("kvPair.Value is null", true);
                    }
                    return false;
                });

                // Each match overwrites kvPair, so the last match in dictionary order is returned
                // and "Item found" is logged once per match. The query is enumerated inside the
                // lock because Where only runs when it is enumerated.
                foreach (KeyValuePair<String, ListViewItem> match in query)
                {
                    kvPair = match;
                    OfficeIntegrations.LogFile.Log("Item found", true);
                }
            }
            return kvPair;
        }

        public bool RecipientAlreadyExists(String id)
        {
            if (String.IsNullOrEmpty(id))
            {
                return false;
            }
            try
            {
                // True when any entry has this ID; a contact with two fax numbers has two. A null
                // Value throws here; the exception is logged and the result is false.
                if (_recipients.Where(entry => entry.Value.Tag != null && entry.Value.Tag.ToString().Equals(id)).Count() >= 1)
                {
                    return true;
                }
            }
            catch (System.Exception ex)
            {
                OfficeIntegrations.LogFile.LogException(ex);
            }
            return false;
        }
        #endregion

        #region ContactItem
        public bool AddRecipientToList(ContactItem c)
        {
            OfficeIntegrations.LogFile.Log("AddRecipientToList..", true);
            String faxNumber = OutlookAddinHelper.GetFaxNumber(c);
            if (String.IsNullOrEmpty(faxNumber))
            {
                return false;
            }
            String fullName = c.FullName;
            String company = c.CompanyName;
            String key = CreateKey(fullName, company, faxNumber);
            // A duplicate key returns false without touching either collection. So an entry whose
            // name, company and fax number match an existing one, ignoring spaces and case, is not
            // added again.
            if (_recipients.ContainsKey(key))
            {
                return false;
            }
            // The entry ID goes into the item's Tag, which GetRecipientFromList and
            // RecipientAlreadyExists match against.
            ListViewItem lvItem = CreateRecipient(fullName, company, faxNumber, c.EntryID);
            lock (_contacts)
            {
                _contacts.Add(c);
            }
            lock (_recipients)
            {
                _recipients.Add(key, lvItem);
            }
            return true;
        }
        #endregion
    }
}
