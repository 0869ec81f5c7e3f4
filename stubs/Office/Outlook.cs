// Stand-in for Microsoft Outlook and its interop types (part of the Office stand-in): it holds
// the mails, meetings, attachments and contacts that the example or a test puts in, a contacts
// folder, and the selection of its explorer window. Only the members the Outlook add-in uses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlDefaultFolders { olFolderContacts = 10 }
    public enum OlSaveAsType { olHTML = 5 }

    public class Attachment
    {
        private readonly byte[] data;
        public Attachment(string fileName, byte[] data) { FileName = DisplayName = fileName; this.data = data; }
        public string FileName { get; private set; }
        public string DisplayName { get; private set; }
        public int Size { get { return data.Length; } }
        public void SaveAsFile(string path) { File.WriteAllBytes(path, data); }
    }

    /// <summary>A 1-based collection, as Outlook's are.</summary>
    public class Collection<T> : IEnumerable
    {
        protected readonly List<T> items = new List<T>();
        public Collection(IEnumerable<T> items) { this.items.AddRange(items); }
        public int Count { get { return items.Count; } }
        public T this[int index] { get { return items[index - 1]; } }
        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
    }

    public class Attachments : Collection<Attachment> { public Attachments(IEnumerable<Attachment> items) : base(items) { } }

    public interface _MailItem
    {
        string HTMLBody { get; }
        string Subject { get; }
        string SenderEmailAddress { get; }
    }

    public class MailItem : _MailItem
    {
        public MailItem(string subject, string sender, string htmlBody, params Attachment[] attachments)
        {
            // Parent is the item itself here; in Outlook a mail's Parent is the folder that holds
            // it.
            Subject = subject; SenderEmailAddress = sender; HTMLBody = htmlBody; Attachments = new Attachments(attachments); Sent = true; Parent = this;
        }
        public string HTMLBody { get; set; }
        public string Subject { get; set; }
        public string SenderEmailAddress { get; set; }
        public bool Sent { get; set; }
        public object Parent { get; set; }
        public Attachments Attachments { get; private set; }
    }

    public interface _MeetingItem
    {
        string Subject { get; }
        string SenderEmailAddress { get; }
    }

    public class MeetingItem : _MeetingItem
    {
        public MeetingItem(string subject, string sender, string body, params Attachment[] attachments)
        {
            Subject = subject; SenderEmailAddress = sender; Body = body; Attachments = new Attachments(attachments); Sent = true;
        }
        public string Subject { get; set; }
        public string SenderEmailAddress { get; set; }
        public string Body { get; set; }
        public bool Sent { get; set; }
        public Attachments Attachments { get; private set; }

        public void SaveAs(string path, OlSaveAsType type)
        {
            // The save type is ignored and HTML is always written; Outlook saves in the format
            // asked for.
            File.WriteAllText(path, "<html><body><h1>" + Subject + "</h1><p>" + Body + "</p></body></html>");
        }
    }

    public class ContactItem
    {
        public string EntryID { get; set; } = Guid.NewGuid().ToString("N");
        public string FullName { get; set; }
        public string CompanyName { get; set; }
        public string Email1DisplayName { get; set; }
        public string Email2DisplayName { get; set; }
        public string Email3DisplayName { get; set; }
        public string BusinessFaxNumber { get; set; }
        public string HomeFaxNumber { get; set; }
        public string OtherFaxNumber { get; set; }
    }

    public class Items : Collection<object>
    {
        public Items(IEnumerable<object> items) : base(items) { }

        /// <summary>Filters as "[Property] > '' OR ...": the items where any of the named properties is set.</summary>
        public Items Restrict(string filter)
        {
            // Only the bracketed property names are read: operators and values are ignored, and
            // each name means "is a non-empty string". Outlook parses the whole filter.
            string[] names = Regex.Matches(filter, @"\[(\w+)\]").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
            return new Items(items.Where(i => names.Any(n => !string.IsNullOrEmpty(i.GetType().GetProperty(n)?.GetValue(i) as string))));
        }
    }

    public class MAPIFolder
    {
        public MAPIFolder(string name) { Name = name; }
        public string Name { get; set; }
        public List<object> Contents { get; } = new List<object>();
        public List<MAPIFolder> Folders { get; } = new List<MAPIFolder>();
        public Items Items { get { return new Items(Contents); } }
    }

    public class Recipient
    {
        public string Address { get; set; }
    }

    public class Account
    {
        public string SmtpAddress { get; set; }
    }

    public class NameSpace
    {
        public Recipient CurrentUser { get; } = new Recipient { Address = "user@example.com" };
        public List<Account> Accounts { get; } = new List<Account> { new Account { SmtpAddress = "user@example.com" } };
        public MAPIFolder Contacts { get; } = new MAPIFolder("Contacts");

        /// <summary>
        /// Any folder type gives the contacts folder here; Outlook returns the folder asked for.
        /// </summary>
        public MAPIFolder GetDefaultFolder(OlDefaultFolders folder) { return Contacts; }
    }

    public class Selection : Collection<object> { public Selection(IEnumerable<object> items) : base(items) { } }

    /// <summary>The main window: its selection is what the user has selected.</summary>
    public class Explorer
    {
        public List<object> Selected { get; } = new List<object>();
        public Selection Selection { get { return new Selection(Selected); } }
    }

    /// <summary>A window showing one item.</summary>
    public class Inspector
    {
        public object CurrentItem { get; set; }
    }

    public class Inspectors : List<Inspector> { }

    public class Application
    {
        private static readonly NameSpace session = new NameSpace();
        public string Name { get; set; } = "Outlook";
        public string Version { get; set; } = "14.0.0.0";
        public NameSpace Session { get { return session; } }
        public Explorer Explorer { get; } = new Explorer();
        public Inspectors Inspectors { get; } = new Inspectors();

        public Explorer ActiveExplorer() { return Explorer; }
        public Inspector ActiveInspector() { return Inspectors.LastOrDefault(); }
        /// <summary>
        /// The type argument is ignored; Outlook accepts only "MAPI".
        /// </summary>
        public NameSpace GetNamespace(string type) { return session; }
    }
}
