/*
 * Helpers for an Outlook add-in that turn the current Outlook selection and contacts into a
 * command-line argument string and pass it, with a files string, to Common.StartDorroLor.
 * Selections are first filtered by GetCurrentSelectionAsList, then AddAttachmentsToList gathers
 * their attachments, asking the user about file names TypeFiles rejects. Contact fax numbers are
 * stripped to digits and plus signs, and names are escaped, before being joined into
 * recipient="number";"name" parts. The contact write and delete handlers keep the RecipientManager
 * singleton and its shared Contacts list in step, locking that list for every change.
 */
using AddinUtils;
using Office2007.OutlookDialogs.Dialogs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using OfficeIntegrations;

namespace Office2007.OutlookDialogs.Helper {
    public static class OutlookAddinHelper {

        /// <summary>
        /// Returns the CurrentUser address unless the version check below finds an account with a
        /// non-empty SmtpAddress, in which case the first such address wins. The Application is
        /// created and CurrentUser is read outside the try, so failures there reach the caller
        /// rather than being logged.
        /// </summary>
        public static string GetUsername() {

            Microsoft.Office.Interop.Outlook.Application olApp = new Microsoft.Office.Interop.Outlook.Application();
            string username = olApp.Session.CurrentUser.Address;

            try {
                // The version string is parsed with System.Version, so "12.0.6425.1000" gives
                // Major 12. A string that cannot be parsed throws, is logged below, and the
                // CurrentUser address is returned.
                System.Version version = new System.Version(olApp.Version);
                // Only major versions 12 and 14 read the accounts through late binding. Every
                // other version, or no account with an SMTP address, gives the CurrentUser address
                // read above.
                if ((version.Major == 14) || (version.Major == 12)) {
                    NameSpace ns = olApp.Session;
                    // Accounts, its enumerator and SmtpAddress are all reached through reflection
                    // rather than typed interop members.
                    object accounts = ns.GetType().InvokeMember(
                        "Accounts",
                        System.Reflection.BindingFlags.GetProperty,
                        null,
                        ns,
                        null);

                    if (accounts != null) {
                        System.Collections.IEnumerator enumerator =
                            accounts.GetType().InvokeMember(
                            "GetEnumerator",
                            System.Reflection.BindingFlags.InvokeMethod,
                            null,
                            accounts,
                            null) as System.Collections.IEnumerator;

                        if (enumerator != null) {
                            while (enumerator.MoveNext()) {
                                object account = enumerator.Current;

                                if (account != null) {
                                    string str = (string)account.GetType()
                                        .InvokeMember(
                                        "SmtpAddress",
                                        System.Reflection.BindingFlags.GetProperty,
                                        null,
                                        account,
                                        null);

                                    if (!String.IsNullOrEmpty(str)) {
                                        return str;
                                    }
                                }
                            }
                        }
                    }
                }
            } catch (System.Exception ex) {
                OfficeIntegrations.LogFile.LogException(ex);
            }
            return username;
        }

        /// <summary>
        /// Copies non-null selection items into a new list. Unsent meeting items are always
        /// dropped, and unsent mail items are dropped when reading Parent throws. Items of any
        /// other type are kept, and a null selection gives an empty list.
        /// </summary>
        public static List<object> GetCurrentSelectionAsList(Selection sel) {
            List<object> list = new List<object>();
            if (sel != null) {
                foreach (object item in sel) {
                    if (item != null) {
                        if (item is MailItem && !((MailItem)item).Sent) {
                            try {
                                // The Parent value is not used; the read only tests whether the
                                // item can still be accessed, and a throw skips the item.
                                object parent = ((MailItem)item).Parent;
                            } catch (System.Exception) {
                                continue;
                            }
                        }
                        if (item is MeetingItem && !((MeetingItem)item).Sent) {

                            continue;
                        }
                        list.Add(item);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Adds the accepted attachments of each mail or meeting item to list and returns true.
        /// Answering No to the prompt for a rejected file name returns false, but attachments added
        /// before that stay in list. Any other exception, including one from the prompt or COM
        /// access, also returns false.
        /// </summary>
        public static bool AddAttachmentsToList(List<Attachment> list, List<object> selection) {
            try {
                selection.ForEach(delegate(object item) {
                    Attachments attachments = null;
                    if (item == null) {
                        return;
                    }
                    if (item is MailItem) {
                        attachments = (item as MailItem).Attachments;
                    }
                    if (item is MeetingItem) {
                        attachments = (item as MeetingItem).Attachments;
                    }
                    if (attachments == null) {
                        return;
                    }
                    // Outlook collections are indexed from 1, so i runs from 1 to Count inclusive.
                    for (int i = 1; i <= attachments.Count; i++) {
                        if (TypeFiles.Contains(attachments[i].FileName)) {
                            list.Add(attachments[i]);
                        } else if (MessageBox.Show((ConstStrings.MSG_UNSUPPORTED_ATTACHMENT_PROMPT).Replace("{filename}", attachments[i].FileName), "Question",
                            MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No) {
                                // A plain return would only leave the delegate for this item;
                                // throwing stops the whole ForEach, and the catch below turns it
                                // into false.
                                throw new System.Exception();
                            }
                    }
                });
            } catch (System.Exception ex) {
                LogFile.LogException(ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Picks the first non-empty value in this order: full name, company name, then the three
        /// e-mail display names; returns "" when all are empty.
        /// </summary>
        public static string GetDisplayName(ContactItem contact) {

            if (!String.IsNullOrEmpty(contact.FullName))
                return contact.FullName;
            else if (!String.IsNullOrEmpty(contact.CompanyName))
                return contact.CompanyName;
            else if (!String.IsNullOrEmpty(contact.Email1DisplayName))
                return contact.Email1DisplayName;
            else if (!String.IsNullOrEmpty(contact.Email2DisplayName))
                return contact.Email2DisplayName;
            else if (!String.IsNullOrEmpty(contact.Email3DisplayName))
                return contact.Email3DisplayName;
            else
                return "";
        }

        /// <summary>
        /// Returns a recipient argument, "" when no usable number exists, or "cancel" when the user
        /// closes the dialog. Numbers are sanitized before the checks, so a field holding only
        /// letters counts as missing. Exactly one number is used directly: a business fax of "+1
        /// (555) 010-0199" alone gives recipient="+15550100199";"Name" with a trailing space.
        /// </summary>
        public static string HandleSingleSelectedContact(
            ContactItem contact) {

            string homeFax = contact.HomeFaxNumber;
            homeFax = SanitizeFaxNumber(homeFax);

            bool hasHomeFax = !String.IsNullOrEmpty(homeFax);

            string otherFax = contact.OtherFaxNumber;
            otherFax = SanitizeFaxNumber(otherFax);

            bool hasOtherFax = !String.IsNullOrEmpty(otherFax);

            string businessFax = contact.BusinessFaxNumber;
            businessFax = SanitizeFaxNumber(businessFax);

            bool hasBusinessFax = !String.IsNullOrEmpty(businessFax);

            string name = GetDisplayName(contact);
            string quotedName = EscapeQuotedArgumentPart(name);

            if (!hasHomeFax && hasBusinessFax && !hasOtherFax)
                return "recipient=\""
                    + businessFax + "\";\"" + quotedName + "\" ";

            else if (!hasHomeFax && !hasBusinessFax && hasOtherFax)
                return "recipient=\""
                    + otherFax + "\";\"" + quotedName + "\" ";

            else if (hasHomeFax && !hasBusinessFax && !hasOtherFax) {
                return "recipient=\""
                    + homeFax + "\";\"" + quotedName + "\" ";
            }

            // Reached when there are no numbers at all or at least two of them.
            if (!hasOtherFax && !hasHomeFax && !hasBusinessFax) {

                LogFile.Log("No valid Fax Number Found", true);
                return "";
            }
            // The dialog is only shown when two or three numbers remain. Pressing OK while the
            // current control is not a SelectFaxNumber falls through to the "" return below.
            using (Dialog contactDialog = new Dialog()) {

                contactDialog.DisplaySelectNumbersControl(businessFax, homeFax, otherFax, name);

                if (contactDialog.ShowDialog() == DialogResult.OK) {
                    if (contactDialog.CurrentControl is SelectFaxNumber) {

                        return (contactDialog.CurrentControl as SelectFaxNumber).GetCmdArg();
                    }
                } else {
                    LogFile.Log("Canceling User Action", true);
                    return "cancel";
                }
            }
            LogFile.Log("No valid Fax Number Found", true);
            return "";
        }

        /// <summary>
        /// Returns the first non-empty number in the order business, home, other. The value is not
        /// sanitized, and it can be null or empty when all three are.
        /// </summary>
        public static string GetFaxNumber(ContactItem c) {

            string faxnumber = c.BusinessFaxNumber;

            if (String.IsNullOrEmpty(faxnumber)) {

                faxnumber = c.HomeFaxNumber;

                if (String.IsNullOrEmpty(faxnumber)) {
                    faxnumber = c.OtherFaxNumber;
                }
            }
            return faxnumber;
        }

        /// <summary>
        /// Each pair becomes recipient="key";"value" followed by a space, with the key escaped
        /// first and the value second. The files string is appended after one more space without
        /// escaping, so an empty dictionary passes " " plus files.
        /// </summary>
        public static void PrepareArguments(Dictionary<string, string> recipients,
            string files) {

            LogFile.Log("PrepareArguments..", true);

            string cmdArgument = "";

            recipients.ToList().ForEach(kv => {
                cmdArgument += "recipient=\"" + EscapeQuotedArgumentPart(kv.Key) + "\";\"" + EscapeQuotedArgumentPart(kv.Value) + "\" ";
            });
              
            Common.StartDorroLor(cmdArgument + " " + files);
        }

        /// <summary>
        /// Items that are not contacts are ignored. For a contact, every entry with the same
        /// EntryID is removed from the manager and from Contacts.
        /// </summary>
        public static void ContactBeforeDelete(object item, ref bool cancel) {
            LogFile.Log("OutlookAddinHelper.ContactBeforeDelete", true);
            ContactItem contact = item as ContactItem;

            if (contact != null) {
                var manager = RecipientManager.GetInstance();
                manager.RemoveRecipientFromList(contact.EntryID);

                lock (manager.Contacts)
                    manager.Contacts.RemoveAll(c => c.EntryID == contact.EntryID);
            }
        }


        /// <summary>
        /// Works on the item in the active inspector, not on an item passed in. Removing the
        /// contact before adding it again replaces any earlier entry, and Contacts ends up with
        /// this object only when AddRecipientToList returns true.
        /// </summary>
        public static void ContactWrite(ref bool cancel) {
            LogFile.Log("OutlookAddinHelper.ContactWrite", true);

            Inspector ins = new Microsoft.Office.Interop.Outlook.Application().ActiveInspector();
            ContactItem contact = null;
            var manager = RecipientManager.GetInstance();

            if (ins != null) {
                contact = ins.CurrentItem as ContactItem;

                try {
                    if (contact != null) {
                        manager.RemoveRecipientFromList(contact.EntryID);

                        var add = manager.AddRecipientToList(contact);

                        lock (manager.Contacts) {
                            LogFile.Log("Removing all recipients with the entry id: " + contact.EntryID, true);

                            manager.Contacts.RemoveAll(c => c.EntryID == contact.EntryID);

                            if (add) {
                                manager.Contacts.Add(contact);
                                LogFile.Log("Contact : " + contact.EntryID + " added to list", true);
                            } else {
                                LogFile.Log("Recipient was not added to list{" + contact.EntryID + "}", true);
                            }
                        }
                        
                    }
                } catch(System.Runtime.InteropServices.COMException cex) {
                    // The error code is written as hex, so a negative HRESULT appears in its
                    // two's-complement form. Uppercasing the text lets the substring test match
                    // regardless of letter case.
                    string errorCode = string.Format("{0:x}", cex.ErrorCode);
                    if (errorCode.ToUpper().Contains("4010A") && contact != null) {
                        try {
                            lock (manager.Contacts) {
                                manager.Contacts.Remove(contact);
                            }
                        }
                        catch (System.Runtime.InteropServices.COMException cex2) {
                            LogFile.LogException(cex2);
                        }
                    }

                } catch (System.Exception e) {
                    LogFile.LogException(e);
                }
            } else
                LogFile.Log("No Active Inspector available!", true);
        }

        /// <summary>
        /// Matches every character other than a digit or a plus sign; it is shared by all
        /// sanitizing calls.
        /// </summary>
        private static Regex _numberSanitizer = new Regex("[^0-9+]");

        /// <summary>
        /// Prepares text to sit between double quotes. Each quote gets a backslash, and backslashes
        /// directly before it are doubled, so a\"b becomes a\\\"b. Trailing backslashes are doubled
        /// as well so the closing quote added later stays a quote: a\ becomes a\\. Null or empty
        /// input gives "".
        /// </summary>
        internal static string EscapeQuotedArgumentPart(string value) {
            if (String.IsNullOrEmpty(value))
                return "";

            string escaped = Regex.Replace(value, @"(\\*)""", @"$1$1\""");
            return Regex.Replace(escaped, @"(\\+)$", "$1$1");
        }

        /// <summary>
        /// A null array gives an empty array; otherwise each element is sanitized in order, with
        /// null elements becoming "".
        /// </summary>
        public static string[] SanitizeFaxNumbers(params string[] numbers) {
            if (numbers == null)
                return new string[0];

            return numbers.Select(n => SanitizeFaxNumber(n)).ToArray();
        }

        /// <summary>
        /// Deletes every character except digits and plus signs, wherever they appear: "+1 (555)
        /// 010-0199" becomes "+15550100199". Null or empty input gives "".
        /// </summary>
        public static string SanitizeFaxNumber(string number) {
            if (String.IsNullOrEmpty(number))
                return "";

            return _numberSanitizer.Replace(number, "");
        }
    }
}
