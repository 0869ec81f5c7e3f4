/*
 * Keeps the user's fax contacts in memory, syncs them with the service and saves them to a
 * per-user XML file. Contact is one entry, and its static Add, Delete and Update call ContactsApi,
 * reporting a null result through AppUtility.SendErrorMessage. Contacts is a single instance in
 * Current whose public methods take the one-slot semaphore ContactsAccessDownload around their
 * work. Numbers are compared with spaces and '+' removed. DownloadContacts replaces the saved list
 * with the service's list. GetSavedContacts and SaveContacts read and write the same file format.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using fax.Api;
using fax.Classes.Misc;
using fax.Classes.User;
using WeltaLin;

#endregion

namespace fax.Classes.Contacts
{
    public class Contact
    {
        #region Constructors

        /// <summary>
        /// A null response leaves all three properties null; the number comes from
        /// "formatted_number", not "fax".
        /// </summary>
        public Contact(ApiResponse resp)
        {
            if (resp == null)
                return;
            Uuid = resp.Get("uuid", "");
            FaxNumber = resp.Get("formatted_number", "");
            Name = resp.Get("name", "");
        }

        public Contact(string uuid, string faxNumber, string name)
        {
            Uuid = uuid;
            FaxNumber = faxNumber;
            Name = name;
        }

        #endregion

        #region Properties

        public string Uuid { get; private set; }
        public string FaxNumber { get; set; }
        public string Name { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Only this contact's uuid decides the mode: with a uuid the trimmed uuids are compared,
        /// without one the numbers are compared with spaces and '+' removed, so "+1 555 0100"
        /// equals "15550100".
        /// </summary>
        public override bool Equals(object obj)
        {
            if (Uuid != "")
                return Uuid.Trim().Equals((obj as Contact).Uuid.Trim());
            return FaxNumber.Replace(" ", "").Replace("+", "")
                .Equals((obj as Contact).FaxNumber.Replace(" ", "").Replace("+", ""));
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static Contact Add(string faxNumber, string name)
        {
            var contactData = new CallParamAssociativeArray
            {
                {"fax", faxNumber},
                {"name", name}
            };
            // The service returns null or a result with a state; a non-success state gives null
            // here without a report.
            var result = ContactsApi.AddContact(contactData, "");
            if (result != null && result.State == ApiResultState.Success)
                return new Contact(result["Contact"]);
            var exceptMessage = "";
            // Only a null result is reported, with the call name and data in the message.
            if (result == null)
            {
                exceptMessage =
                    "file: fax.Classes.Contacts.Contact.cs\n" +
                    "function: ContactsApi.AddContact(contactData, \"all\");\n" +
                    "cause: result == null\n" +
                    "data: faxNumber == " + faxNumber + "\n" +
                    "data: name == " + name + "\n" +
                    "line: 41\n";
                AppUtility.SendErrorMessage(exceptMessage, "");
            }
            return null;
        }

        /// <summary>
        /// Failures are not raised to the caller; only a null result is reported.
        /// </summary>
        public static void Delete(string uuid)
        {
            var result = ContactsApi.DeleteContact(uuid);
            if (result != null && result.State == ApiResultState.Success)
                return;
            var exceptMessage = "";
            if (result == null)
            {
                exceptMessage =
                    "file: fax.Classes.Contacts.Contact.cs\n" +
                    "function: ContactsApi.DeleteContact(uuid);\n" +
                    "cause: result == null\n" +
                    "data: uuid == " + uuid + "\n" +
                    "line: 78\n";
                AppUtility.SendErrorMessage(exceptMessage, "");
            }
        }

        /// <summary>
        /// A null contact is ignored; the service is addressed by uuid with the new number and
        /// name.
        /// </summary>
        public static void Update(Contact contact)
        {
            if (contact == null)
                return;
            var contactData = new CallParamAssociativeArray();
            contactData.Add("fax", contact.FaxNumber);
            contactData.Add("name", contact.Name);
            var result = ContactsApi.UpdateContact(contact.Uuid, contactData);
            if ((result != null) && (result.State == ApiResultState.Success)) return;
            var exceptMessage = "";
            if (result == null)
            {
                exceptMessage =
                    "file: fax.Classes.Contacts.Contact.cs\n" +
                    "function: ContactsApi.UpdateContact(contact.Uuid, contactData);\n" +
                    "cause: result == null\n" +
                    "data: contact.Uuid == " + contact.Uuid + "\n" +
                    "data: contact.FaxNumber == " + contact.FaxNumber + "\n" +
                    "data: contact.Name == " + contact.Name + "\n" +
                    "line: 120\n";
                AppUtility.SendErrorMessage(exceptMessage, "");
            }
        }

        #endregion
    }

    public class Contacts
    {
        #region Delegates and Events

        /// <summary>
        /// Raised after a successful download, once the semaphore is released, on the thread that
        /// called DownloadContacts.
        /// </summary>
        public event EventHandler DownloadContactsCompleted;

        #endregion

        #region Fields

        /// <summary>
        /// Creates the single instance before the first use of Contacts.
        /// </summary>
        static Contacts()
        {
            if (Current == null)
                Current = new Contacts();
        }

        /// <summary>
        /// Prefix of the per-user file; the username and ".xml" are appended, e.g. PathDir +
        /// "\Contacts_u1.xml".
        /// </summary>
        string file = Ui.frmContainer.PathDir + "\\Contacts_";

        #endregion

        #region Constructors

        private Contacts()
        {
            ListSavedContacts = new List<Contact>();
            ListDownloadContacts = new List<Contact>();
            // One slot, so only one method at a time can work on the lists; the property is static
            // but is set here once, since only one instance is created.
            ContactsAccessDownload = new Semaphore(1, 1);
        }

        #endregion

        #region Properties

        public static Semaphore ContactsAccessDownload { get; private set; }

        public List<Contact> ListSavedContacts { get; private set; }
        public List<Contact> ListDownloadContacts { get; private set; }
        public static Contacts Current { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// If the number exists with the same trimmed name, that contact is returned. If the number
        /// exists with another name, the first match is renamed and pushed to the service.
        /// Otherwise a new contact is created on the service. The semaphore is released on each of
        /// these paths.
        /// </summary>
        public Contact AddContact(string faxNumber, string name)
        {
            ContactsAccessDownload.WaitOne();
            var contacts = ListSavedContacts.Where(item =>
                item.FaxNumber.Replace(" ", "").Replace("+", "") == faxNumber.Replace(" ", "").Replace("+", ""))
                .ToArray();
            if (contacts != null && contacts.Length > 0)
            {
                var sameName = contacts.Where(item =>
                        item.FaxNumber.Replace(" ", "").Replace("+", "") ==
                        faxNumber.Replace(" ", "").Replace("+", "") &&
                        item.Name.Trim() == name.Trim())
                    .ToArray();
                if (sameName != null && sameName.Length > 0)
                {
                    ContactsAccessDownload.Release();
                    return sameName[0];
                }
                var result = contacts[0];
                // The existing contact is edited in place, so every holder of that object sees the
                // new name and number.
                result.Name = name.Trim();
                result.FaxNumber = faxNumber.Trim();
                try
                {
                    // updateContact needs the semaphore to be held by the caller, which is why it
                    // runs inside this try with the release in finally.
                    updateContact(result);
                }
                catch (ThreadAbortException)
                {
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    ContactsAccessDownload.Release();
                }
                return result;
            }
            // A new contact is saved on the service; a number it refuses gives null.
            var contact = Contact.Add(faxNumber, name);
            // A contact only enters the local list after the service has accepted it.
            if (contact != null)
                ListSavedContacts.Add(contact);
            ContactsAccessDownload.Release();
            return contact;
        }

        /// <summary>
        /// The caller must hold the semaphore. Only contacts with a uuid go to the service. The
        /// list entry found by Equals gets the new fields, or the contact is appended if none
        /// matches; when called from AddContact the match is the object itself.
        /// </summary>
        void updateContact(Contact contact)
        {
            if (contact.Uuid != "")
                Contact.Update(contact);
            var edit = ListSavedContacts.Where(item => item.Equals(contact))
                .ToArray();
            if (edit == null || edit.Length == 0)
            {
                ListSavedContacts.Add(contact);
                return;
            }
            edit[0].FaxNumber = contact.FaxNumber;
            edit[0].Name = contact.Name;
        }

        /// <summary>
        /// A null or empty number returns at once without taking the semaphore.
        /// </summary>
        public void DeleteContactNumber(string number)
        {
            if (string.IsNullOrEmpty(number)) return;
            ContactsAccessDownload.WaitOne();
            var contacts = ListSavedContacts.Where(item =>
                    item.FaxNumber.Replace(" ", "").Replace("+", "") == number.Replace(" ", "").Replace("+", ""))
                .ToList();
            if ((contacts == null || contacts.Count == 0))
            {
                ContactsAccessDownload.Release();
                return;
            }
            // Iterates a separate list, so removing items from ListSavedContacts inside the loop
            // does not disturb it; local-only contacts are just dropped.
            contacts.ForEach(item =>
            {
                if (item.Uuid != "")
                    Contact.Delete(item.Uuid);
                ListSavedContacts.Remove(item);
            });
            ContactsAccessDownload.Release();
        }

        /// <summary>
        /// A null result leaves the saved list untouched; otherwise the downloaded list replaces it
        /// and a new empty download list is started.
        /// </summary>
        public void DownloadContacts()
        {
            ContactsAccessDownload.WaitOne();
            var result = ContactsApi.ListContacts();
            if (result == null)
            {
                ContactsAccessDownload.Release();
                return;
            }
            foreach (ApiResponse resp in result)
                ListDownloadContacts.Add(new Contact(resp));
            // The old list object is emptied before the swap, so code still holding it sees no
            // contacts.
            ListSavedContacts.Clear();
            ListSavedContacts = ListDownloadContacts;
            ListDownloadContacts = new List<Contact>();
            System.GC.Collect();
            ContactsAccessDownload.Release();
            if (DownloadContactsCompleted != null)
                DownloadContactsCompleted(this, new System.EventArgs());
        }

        /// <summary>
        /// Reads every element that has attributes and keeps those with a non-empty fax attribute.
        /// It returns false on any error, including a missing file. An error after the Clear can
        /// leave the list empty or only partly filled.
        /// </summary>
        public bool GetSavedContacts()
        {
            FileStream fs = null;
            XmlTextReader reader = null;
            try
            {
                fs = File.OpenRead(file + DorroLorUser.CurrentUser.Username + ".xml");
                reader = new XmlTextReader(fs);
                // DTD handling is off and there is no resolver, so no external references in the
                // file are followed.
                reader.DtdProcessing = DtdProcessing.Ignore;
                reader.XmlResolver = null;
                reader.WhitespaceHandling = WhitespaceHandling.None;
                ListSavedContacts.Clear();
                while (reader.Read())
                    if (reader.NodeType == XmlNodeType.Element && reader.HasAttributes)
                    {
                        var contUuid = "";
                        var contFax = "";
                        var contName = "";
                        // Attributes may come in any order, and unknown ones are ignored.
                        for (var i = 0; i < reader.AttributeCount; i++)
                        {
                            reader.MoveToAttribute(i);
                            switch (reader.Name)
                            {
                                case "uuid":
                                    contUuid = reader.Value;
                                    break;
                                case "fax":
                                    contFax = reader.Value;
                                    break;
                                case "name":
                                    contName = reader.Value;
                                    break;
                            }
                        }
                        // Entries without a fax number are skipped; an empty uuid marks a local one.
                        if (contFax != "")
                            ListSavedContacts.Add(new Contact(contUuid, contFax, contName));
                    }
            }
            catch
            {
                return false;
            }
            finally
            {
                if (reader != null)
                    reader.Close();
                if (fs != null)
                {
                    fs.Close();
                    fs.Dispose();
                }
                System.GC.Collect();
            }
            return true;
        }

        /// <summary>
        /// Writes on a background thread, so the call returns before the file is written; errors
        /// are ignored. The list is held through the semaphore while it is written.
        /// </summary>
        public void SaveContacts()
        {
            // Writes a root Options element holding one Contact element per contact, with uuid,
            // fax and name attributes, the layout GetSavedContacts reads back.
            new Thread(() =>
            {
                FileStream fs = null;
                XmlTextWriter writer = null;
                ContactsAccessDownload.WaitOne();
                try
                {
                    // FileMode.Create replaces any existing file, so a failure mid-write can leave
                    // a truncated file.
                    fs = File.Open(file + DorroLorUser.CurrentUser.Username + ".xml", FileMode.Create);
                    writer = new XmlTextWriter(fs, null);
                    writer.Formatting = Formatting.Indented;
                    writer.WriteStartDocument();
                    writer.WriteDocType("Options", null, null, "");
                    writer.WriteStartElement("Options");
                    ListSavedContacts.ForEach(item =>
                    {
                        writer.WriteStartElement("Contact");
                        writer.WriteAttributeString("uuid", item.Uuid);
                        writer.WriteAttributeString("fax", item.FaxNumber);
                        writer.WriteAttributeString("name", item.Name);
                        writer.WriteEndElement();
                        writer.Flush();
                    });
                    writer.WriteEndDocument();
                }
                catch
                {
                }
                finally
                {
                    if (writer != null)
                        writer.Close();
                    if (fs != null)
                    {
                        fs.Close();
                        fs.Dispose();
                    }
                    ContactsAccessDownload.Release();
                }
            })
            {
                // A background thread does not keep the process alive, so a save still running at
                // exit can be cut off.
                IsBackground = true,
                    Name = "ThreadSaveContacts"
            }.Start();
        }

        #endregion
    }
}
