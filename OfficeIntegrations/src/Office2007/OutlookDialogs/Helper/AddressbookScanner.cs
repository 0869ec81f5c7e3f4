/*
 * Finds Outlook contacts that have a fax number. It scans one contact folder and its direct
 * subfolders on a background thread. StartScanningFolders starts a thread that runs Scan, which
 * collects the folders and passes each to ScanFolder. ScanFolder filters each folder's items by
 * fax fields and raises RecipientFound for every usable contact. Static flags are shared by all
 * instances: the abort flag is polled between folders and between items, and at the end Scan sets
 * either FoldersScanned or RescanFolders. Dispose stops the scan before releasing the COM folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Threading;
using Microsoft.Office.Interop.Outlook;
using OfficeIntegrations;
using Exception = System.Exception;

namespace Office2007.OutlookDialogs.Helper
{
    public class AddressbookScanner : IDisposable
    {
        #region ATTRIBUTES
        /// <summary>
        /// Matches items where at least one of the three fax fields is greater than the empty
        /// string, i.e. not blank; each folder applies it with Items.Restrict.
        /// </summary>
        private const string _restrictFilter = "[BusinessFaxNumber]  > '' OR [OtherFaxNumber] > '' OR [HomeFaxNumber] > ''";
        private MAPIFolder _contactFolders = null;
        private Thread _scanner = null;
        /// <summary>
        /// Static, so it is shared across instances: stopping one scanner also makes the loop of
        /// any other running scanner return early.
        /// </summary>
        private static bool _abortScanning = false;
        private static bool _foldersScanned = false;
        private static bool _rescanFolders = false;
        /// <summary>
        /// Per instance and true only while Scan runs; it is written on the scanner thread and read
        /// elsewhere without a lock.
        /// </summary>
        private bool _scanning = false;
        #endregion

        #region PROPERTIES
        public bool Scanning
        {
            get { return _scanning; }
            set { _scanning = value; }
        }
        public static bool RescanFolders
        {
            get { return _rescanFolders; }
            set { _rescanFolders = value; }
        }
        public static bool FoldersScanned
        {
            get { return _foldersScanned; }
            set { _foldersScanned = value; }
        }
        public static bool AbortScanning
        {
            get { return _abortScanning; }
            set { _abortScanning = value; }
        }
        #endregion

        #region EVENTS
        /// <summary>
        /// The handler's bool result decides whether a contact counts toward the per-folder total
        /// that is logged; with several handlers attached, only the last one's return value is
        /// used.
        /// </summary>
        public event AddressbookScannerRecipientFound RecipientFound;
        #endregion

        #region CONSTRUCTORS-DESTRUCTORS
        public AddressbookScanner(MAPIFolder contactFolders)
        {
            _contactFolders = contactFolders;

            // These are static, so constructing a scanner also clears the state that any other
            // instance has reported.
            _foldersScanned = false;
            _abortScanning = false;
            _rescanFolders = false;
        }
        #endregion

        #region INTERFACE: IDisposable
        [SecurityPermission(SecurityAction.LinkDemand)]
        public void Dispose()
        {
            // Stopping first means the thread is joined or aborted before the folder it reads is
            // released below.
            StopScanningFolders();
            LogFile.Log("Releasing _scanner resources", true);
            _scanner = null;
            // release the _contactFolders
            try { Marshal.ReleaseComObject(_contactFolders); }
            catch (Exception ex) { LogFile.LogException(ex); }
        }
        #endregion

        #region METHODS: PUBLIC
        public void StopScanningFolders()
        {
            LogFile.Log("Stopping scanning", true);
            _abortScanning = true;
            if (_scanner != null)
            {
                // Waits up to 500 ms for the scan loop to see the abort flag, and aborts the
                // thread only if it is still alive after that.
                _scanner.Join(500);
                if (_scanner.IsAlive)
                { _scanner.Abort(); }
            }

            LogFile.Log("Scanning stopped", true);
        }
        /// <summary>
        /// Returns at once; thread start errors are logged, not thrown, so callers learn of failure
        /// only through the log.
        /// </summary>
        public void StartScanningFolders(MAPIFolder foldersToScan = null)
        {
            try
            {
                // A null argument keeps the folder from the constructor or from the previous
                // start. A stop that found no scan running leaves no abort for this one.
                _contactFolders = foldersToScan ?? _contactFolders;
                _abortScanning = false;

                _scanner = new Thread(Scan);
                // A background thread does not keep the process alive if the add-in shuts down
                // mid-scan.
                _scanner.IsBackground = true;
                _scanner.Name = "AddressbookScanner";
                _scanner.Start();
            }
            catch (Exception ex) { LogFile.LogException(ex); }
        }
        #endregion

        #region METHODS: PRIVATE
        private void Scan()
        {
            try
            {
                // Set before the null check; a null folder returns with FoldersScanned unchanged.
                _scanning = true;
                if (_contactFolders == null) return;
                _foldersScanned = false;
                var foldersToScan = new List<MAPIFolder>();
                foldersToScan.Add(_contactFolders);
                // Only one level of subfolders is added: for Contacts > A > B, Contacts and A are
                // scanned but B is not.
                var additionalFolders = _contactFolders.Folders.Cast<MAPIFolder>();
                if (additionalFolders != null) foldersToScan.AddRange(additionalFolders);
                foldersToScan.ForEach(ScanFolder);
                foldersToScan.Clear();
                // An abort seen here marks the run for a rescan and clears the flag so the next
                // start can proceed; only a full pass sets FoldersScanned.
                if (_abortScanning)
                {
                    _rescanFolders = true;
                    _abortScanning = false;
                }
                else
                {
                    _foldersScanned = true;
                    _rescanFolders = false;
                }
            }
            catch (Exception ex) { LogFile.LogException(ex); }
            // Reset on every way out, the early return and an error too.
            finally { _scanning = false; }
        }

        private void ScanFolder(MAPIFolder contactFolder)
        {
            try
            {
                if (_abortScanning)
                {
                    LogFile.Log("Scanning contact folder: " + contactFolder.Name + " has been aborted...", true);
                    return;
                }

                int cnt = 0;
                LogFile.Log("Searching for recipients in folder: " + contactFolder.Name, true);
                DateTime searchStartTime = DateTime.Now;
                // Outlook item collections are 1-based, which is why the loop below runs from 1 to
                // Count inclusive.
                var restrictedItems = contactFolder.Items.Restrict(_restrictFilter);
                LogFile.Log(contactFolder.Items.Count.ToString() + " contacts in folder " + contactFolder.Name, true);
                var itemCount = restrictedItems.Count;
                // With zero matches the loop is skipped and the log reports 0 recipients found.
                if (restrictedItems != null && itemCount > 0)
                {
                    for (var i = 1; i <= itemCount; i++)
                    {
                        ContactItem contactItem;
                        try
                        {
                            if (_abortScanning)
                            {
                                LogFile.Log("Scanning contact folder: " + contactFolder.Name + " has been aborted...", true);
                                return;
                            }
                            contactItem = restrictedItems[i] as ContactItem;
                            // Items in the folder that are not ContactItem are skipped.
                            if (contactItem == null) continue;
                            // get the fax number
                            string faxNumber = OutlookAddinHelper.GetFaxNumber(contactItem);
                            // A contact can pass the filter yet still be skipped here if the
                            // helper yields no number.
                            if (string.IsNullOrEmpty(faxNumber)) continue;
                            // name and company
                            string name = contactItem.FullName;
                            string company = contactItem.CompanyName;

                            if (RecipientFound != null)
                                if (RecipientFound(name, company, faxNumber, contactItem))
                                    cnt++;
                        }
                        catch (COMException ex) { LogFile.Log(ex.Message, true); }
                    }
                }

                // The count covers only contacts the handler accepted, and the time covers this
                // one folder.
                LogFile.Log("Finished searching, found: " + cnt.ToString() + " recipients and the search took: " + (DateTime.Now - searchStartTime).ToString(), true);
            }
            catch (COMException ex) { LogFile.Log(ex.Message, true); }
            catch (Exception ex) { LogFile.LogException(ex); }
        }
        #endregion
    }
}
