/*
 * FaxJob keeps one current fax job in a static field. Create fills that field from the service's
 * response and StaticDispose clears it, so callers create a job first and then reach it through
 * Current. Instance methods add and remove recipients and files through FaxJobApi, and the local
 * lists change only when the service reports Success. Most calls that get a null result send a
 * diagnostic report, try again up to three more times and then return or throw a localized error.
 * Covers are gathered by GetCovers, first from saved settings and then from the service.
 * DownloadCover fetches a cover's preview and saves the cover for later sessions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using fax.Classes.Misc;
using fax.Classes.User;
using fax.Api;
using WeltaLin;

namespace fax.Classes.Fax
{
    public class FaxJob
    {
        /// <summary>
        /// Replaced by Create, including the new job that AddRecipient creates on a no_fax error,
        /// and cleared by StaticDispose.
        /// </summary>
        private static FaxJob _current;
        private ApiResponse _response;
        private List<FaxRecipient> _recipients;
        private List<Cover> _availableCovers = new List<Cover>();
        private List<File> _files;
        private FaxJobState _state;
        private string uuid;
        private DateTime created;
        private double Price;

        private SynchronizationContext _uiSynchContext = SynchronizationContext.Current;
        public static FaxJob Current { get { return _current; } }
        /// <summary>
        /// Returns "" on success, with the new job in Current. On failure Current keeps its earlier
        /// value. The service is called at most four times, and an exception from any of those
        /// calls is returned as its message.
        /// </summary>
        public static string Create()
        {
            ApiResponse response = null;
            try
            {
                response = FaxJobApi.Create(AppUtility.GetLocalIP());
                if (response == null)
                {
                    string file = "file: fax.Classes.Fax.FaxJob.cs\n";
                    string function = "function: FaxJobApi.Create(AppUtility.GetLocalIP());\n";
                    // GetLocalIP is called again here only to put the address into the report.
                    string valueName = "value: AppUtility.GetLocalIP() == " + AppUtility.GetLocalIP() + "\n";
                    string cause = "cause: faxContainer == null\n";
                    string line = "line: 113\n";
                    string message = file + function + valueName + cause + line;
                    AppUtility.SendErrorMessage(message, "");

                    for (int i = 0; i < 3; i++)
                    {
                        response = FaxJobApi.Create(AppUtility.GetLocalIP());
                        if (response != null)
                            break;
                    }

                    if (response == null)
                        return LanguageConstStrings.Current["TXT_ERROR_FAXJOBCREATE_INCORRECT_RESPONCE"];
                }
            }
            catch (Exception e)
            {
                return e.Message;
            }
            // Reached only with a non-null response, which the constructor needs.
            _current = new FaxJob(response);
            return "";
        }
        /// <summary>
        /// The service is called at most four times, stopping at the first non-null result. The
        /// result's state is not checked and nothing is returned to the caller.
        /// </summary>
        public  void Cancel()
        {
            ApiResult result = FaxJobApi.Cancel(uuid, false);

            if (result == null)
            {
                string file = "file: fax.Classes.Fax.FaxJob.cs\n";
                string function = "function: public string Cancel()\n";
                string valueName = "value: Uuid == " + uuid + "\n";
                string cause = "cause: result == null\n";
                string line = "line: 141\n";
                string message = file + function + valueName + cause + line;
                AppUtility.SendErrorMessage(message, "");

                for (int i = 0; i < 3; i++)
                {
                    result = FaxJobApi.Cancel(uuid, false);
                    if (result != null)
                        break;
                }
            }
        }
        /// <summary>
        /// These getters return the job's own lists, so the Add and Remove calls made through them
        /// change this job's state directly.
        /// </summary>
        public List<Cover> AvailableCovers { get { return _availableCovers; } }
        public List<FaxRecipient> Recipients { get { return _recipients; } }
        public List<File> Files { get { return _files; } }
        public string CoverID { get; set; }
        public Type TypeCurrentPage { get; set; }
        public string Error { get; private set; }
        public FaxJobState State { get { return _state; } }
        public event FaxJobFailedAddingRecipients FailedAddingRecipients;

        /// <summary>
        /// The price is parsed with the invariant culture, so "1.5" reads as 1.5 on any system
        /// locale, and a non-numeric value throws FormatException. A missing "created" value
        /// becomes the local time at construction.
        /// </summary>
        private FaxJob(ApiResponse resp)
        {
            _response = resp;
            _recipients = new List<FaxRecipient>();
            _files = new List<File>();

            this.uuid = resp.Get("uuid", "");
            this.created = resp.Get("created", DateTime.Now);
            this.Price = Double.Parse(resp.Get("price", "0.0"), System.Globalization.CultureInfo.InvariantCulture);
            SetState(resp.Get("state", ""));
        }

        /// <summary>
        /// A string that matches no case, including "", leaves _state unchanged; for a new job that
        /// means the enum's zero value.
        /// </summary>
        private void SetState(string state)
        {
            switch (state)
            {
                case "editing":
                {
                    _state = FaxJobState.Editing;
                    break;
                }
                case "ready_to_send":
                {
                    _state = FaxJobState.ReadyToSend;
                    break;
                }
                case "unpaid":
                {
                    _state = FaxJobState.Unpaid;
                    break;
                }
                case "sending":
                {
                    _state = FaxJobState.Sending;
                    break;
                }
                case "not_enough_credit":
                {
                    _state = FaxJobState.NotEnoughtCredit;
                    break;
                }


                case "in_queue":
                {
                    _state = FaxJobState.InQueue;
                    break;
                }
                case "delayed":
                {
                    _state = FaxJobState.Delayed;
                    break;
                }
                case "delivery_error":
                {
                    _state = FaxJobState.DeliveryError;
                    break;
                }
            }
        }
        /// <summary>
        /// The order matters: LoadCovers first adds the saved local covers, so that ListCovers can
        /// skip service covers equal to them. The result is whatever ListCovers returns.
        /// </summary>
        public string GetCovers()
        {
            LoadCovers();
            return ListCovers();
        }

        /// <summary>
        /// Saved entries that belong to another user are skipped, and entries with no "User" key
        /// are kept. If a kept entry's preview file is gone, the loop stops and the whole list is
        /// cleared. For example, with three saved covers whose second file was deleted, none stay,
        /// and ListCovers then adds all of them again from the service to be downloaded.
        /// </summary>
        private void LoadCovers()
        {
            List<Dictionary<string, string>> coversList = UserConstStrings.Current[ConstantManager.CultureID + "Cover"];
            if (coversList.Count == 0)
                return;
            bool isError = false;
            foreach (Dictionary<string, string> dct in coversList)
            {
                if (dct.ContainsKey("User"))
                    if (dct["User"] != DorroLorUser.CurrentUser.Username)
                        continue;
                Cover currentCover = new Cover(dct);
                // Preview comes from the saved dictionary, and File.Exists returns false for a
                // null or empty path.
                if (!System.IO.File.Exists(currentCover.Preview))
                {
                    isError = true;
                    break;
                }
                AvailableCovers.Add(currentCover);
            }

            if (isError)
                AvailableCovers.Clear();
        }
        /// <summary>
        /// An exception from the listing becomes the returned message, and a null list returns the
        /// literal text "result = null". Each cover from the service is added only if no equal
        /// saved cover is present, so a saved cover keeps its local preview and its IsDownload
        /// value of false.
        /// </summary>
        private string ListCovers()
        {
            ApiList result = null;
            try
            {
                result = UserInfoApi.ListCovers();
            }
            catch (Exception e)
            {
                return e.Message;
            }
            if (result == null)
            {
                return "result = null";
            }
            else
            {
                foreach (ApiResponse item in result)
                {
                    Cover currentCover = new Cover(item);
                    if (AvailableCovers.Count == 0 || !AvailableCovers.Contains(currentCover))
                        AvailableCovers.Add(currentCover);
                }
                return "";
            }
        }
        /// <summary>
        /// Saved covers return "" at once. For a service cover, its parameters are stored only
        /// after GetPreview returns "", so the next LoadCovers can find it with its local file. Any
        /// other text from GetPreview is passed back unchanged.
        /// </summary>
        public string DownloadCover(Cover cvr)
        {
            if (!cvr.IsDownload)
                return "";
            string resultDown = cvr.GetPreview();
            if (resultDown == "")
            {
                cvr.SaveParameters();
                return "";
            }
            return resultDown;
        }
        /// <summary>
        /// Only a Success result updates the state, read from the "state" field of the FaxContainer
        /// element. A null or failed result leaves State as it was.
        /// </summary>
        public void GetFaxState()
        {
            ApiResult result = FaxJobApi.GetFaxState();

            if (result == null)
                return;

            if (result.State == ApiResultState.Success)
            {
                SetState(result["FaxContainer", "state"]);
            }
        }
        /// <summary>
        /// Gives the error of Send, or "" when the fax was sent.
        /// </summary>
        public string Send()
        {
            return FaxJobApi.Send("", "");
        }
        /// <summary>
        /// The loop runs over a copy because RemoveRecipient takes items out of _recipients during
        /// the loop. A recipient is tried again only while the result is the incorrect-response
        /// text and DisplayWarning returns true. Any other error moves on to the next recipient.
        /// </summary>
        public void RemoveRecipients()
        {
            FaxRecipient[] rec = new FaxRecipient[_recipients.Count];
            _recipients.CopyTo(rec);
            rec.ToList().ForEach(item =>
                {
                    string output = "";
                    do
                    {
                        output = RemoveRecipient(item);
                    }
                    while (output == LanguageConstStrings.Current["TXT_ERROR_REMOVERECIPIENT_INCORRECT_RESPONCE"] && AppUtility.DisplayWarning(output));
                });
        }
        
        /// <summary>
        /// A recipient that is not in the list returns "" without calling the service. It is
        /// removed from the local list only when the service reports Success; otherwise the
        /// service's ErrorMessage is returned.
        /// </summary>
        public string RemoveRecipient(FaxRecipient recipient)
        {
            if (!_recipients.Contains(recipient))
                return "";
            // Spaces are stripped before the call, so "+49 30 1234" is sent as "+49301234".
            ApiResult res = FaxJobApi.RemoveRecipient(recipient.FaxNumber.Replace(" ", ""));

            string deleteResult = "";

            if (res == null)
            {
                string file = "file: fax.Classes.Fax.FaxJob.cs\n";
                string function = "function: FaxJobApi.RemoveRecipient(recipient.FaxNumber);\n";
                string valueName = "value: recipient.FaxNumber == " + recipient.FaxNumber + "\n";
                string cause = "cause: res == null\n";
                string line = "line: 419\n";
                string message = file + function + valueName + cause + line;
                AppUtility.SendErrorMessage(message, "");

                for (int i = 0; i < 3; i++)
                {
                    res = FaxJobApi.RemoveRecipient(recipient.FaxNumber.Replace(" ", ""));
                    if (res != null)
                        break;
                }

                if (res == null)
                    return LanguageConstStrings.Current["TXT_ERROR_REMOVERECIPIENT_INCORRECT_RESPONCE"];
            }
            if (res.State == ApiResultState.Success)
            {
                _recipients.Remove(recipient);
            }
            else
            {
                deleteResult = res.ErrorMessage;
            }
            return deleteResult;
        }
        /// <summary>
        /// Counts the no_fax retries. It is copied into each newly created job, so the cap holds
        /// across jobs.
        /// </summary>
        private int countAddRecipient = 0;
        /// <summary>
        /// Contains uses reference equality, because FaxRecipient does not override Equals, so only
        /// the same object counts as already added. Returns "" on success and error text otherwise.
        /// </summary>
        public string AddRecipient(FaxRecipient recipient, VersionOS os)
        {
            if (_recipients.Contains(recipient))
                return "";

            ApiResult addResult = FaxJobApi.AddRecipient(recipient.FaxNumber, recipient.Name, os, recipient.Type);

            if (addResult == null)
            {
                string file = "file: fax.Classes.Fax.FaxJob.cs\n";
                string function = "function: public string AddRecipient(FaxRecipient recipient, VersionOS os)\n";
                string valueName = "value: recipient.FaxNumber == " + recipient.FaxNumber + "\n"
                    + "value: recipient.Name == " + recipient.Name + "\n"
                    + "value: recipient.Type == " + recipient.Type + "\n"
                    + "value: os.VersionMajor == " + os.VersionMajor + "\n"
                    + "value: os.VersionMinor == " + os.VersionMinor + "\n"
                    + "value: os.Build == " + os.Build + "\n"
                    + "value: os.ServicePack == " + os.ServicePack + "\n"
                    + "value: os.Bits == " + os.Bits + "\n";
                string cause = "cause: res == null\n";
                string line = "line: 459\n";
                string message = file + function + valueName + cause + line;
                AppUtility.SendErrorMessage(message, "");

                for (int i = 0; i < 3; i++)
                {
                    addResult = FaxJobApi.AddRecipient(recipient.FaxNumber, recipient.Name, os, recipient.Type);
                    if (addResult != null)
                        break;
                }
                if (addResult == null)
                    return LanguageConstStrings.Current["TXT_ERROR_ADDRECIPIENT_INCORRECT_RESPONCE"];
            }
            
            // On success the Uuid and Country assigned by the service are copied onto the
            // recipient before it joins the list.
            if (addResult.State == ApiResultState.Success)
            {
                recipient.Uuid = addResult["FaxRecipient", "uuid"];
                recipient.Country = addResult["FaxRecipient", "country"];
                _recipients.Add(recipient);
            }
            else
            {
                // A "no_fax" code between <code> and </code> in the error response makes the
                // method create a new job and retry the recipient on it. The counter is handed on
                // to each new job and caps this at 49 retries.
                string str = addResult.ResponseData.XmlResponse.InnerXml;
                int codeBegin = str.IndexOf("<code>");
                int codeEnd = str.IndexOf("</code>");
                int noFaxInx = str.IndexOf("no_fax");
                // Worked example: in "<error><code>no_fax</code>", codeBegin is 7, noFaxInx is 13
                // and codeEnd is 19, so the test holds. When "no_fax" is absent, noFaxInx is -1
                // and the test fails. IndexOf finds only the first occurrence of each string.
                if (codeBegin >= 0 && codeBegin < noFaxInx
                    && noFaxInx < codeEnd)
                {
                    if (++countAddRecipient < 50)
                    {
                        // The text returned by Create is not checked. If Create fails, _current
                        // still holds the previous job, so the recipient is retried on that job
                        // and the counter is carried on.
                        Create();
                        if (_current != null)
                        {
                            _current.countAddRecipient = countAddRecipient;
                            // The result of the call on the new job becomes this call's result,
                            // and on success the recipient is added to the new job's list, not to
                            // this one.
                            return _current.AddRecipient(recipient, os);
                        }
                        else
                        {
                            return "";
                        }
                    }
                }
                return addResult.ErrorMessage;
            }
            return "";
        }
        /// <summary>
        /// Unlike the methods that return strings, this one throws: it throws the localized text
        /// after four null results, or the service's ErrorMessage when the call fails. On success
        /// it returns the File built from the FaxContainerFile element and adds it to Files.
        /// </summary>
        public File AddFile(string filename, string fileToUpload, string app = "", string appVersion = "")
        {
            ApiResult result = FaxJobApi.AddFile(filename, fileToUpload, app, appVersion);
            if (result == null)
            {
                string file = "file: fax.Classes.Fax.FaxJob.cs\n";
                string function = "function: public File AddFile(string filename, string fileToUpload, string app = \"\", string appVersion = \"\")\n";
                string valueName = "value: filename == " + filename + "\n";
                valueName += "value: fileToUpload == " + fileToUpload + "\n";
                valueName += "value: app == " + app + "\n";
                valueName += "value: appVersion == " + appVersion + "\n";
                string cause = "cause: res == null\n";
                string line = "line: 569\n";
                string message = file + function + valueName + cause + line;
                AppUtility.SendErrorMessage(message, "");

                for (int i = 0; i < 3; i++)
                {
                    result = FaxJobApi.AddFile(filename, fileToUpload, app, appVersion);
                    if (result != null)
                        break;
                }

                if (result == null)
                    throw new Exception(LanguageConstStrings.Current["TXT_ERROR_ADDFILE_INCORRECT_RESPONCE"]);
            }

            if (result.State == ApiResultState.Success)
            {
                File file = new File(result["FaxContainerFile"], fileToUpload, app, appVersion);
                Files.Add(file);
                return file;
            }
            else
            {
                throw new Exception(result.ErrorMessage);
            }
        }

        /// <summary>
        /// Follows the same throwing pattern as AddFile. The File gets an empty path because the
        /// content comes from online storage rather than from a local file.
        /// </summary>
        public File AddFileFromOnlineStorage(string provider, string uuid)
        {
            ApiResult result = FaxJobApi.AddFileFromOnlineStorage(provider, uuid);
            if (result == null)
            {
                string file = "file: fax.Classes.Fax.FaxJob.cs\n";
                string function = "function: FaxJobApi.AddFileFromOnlineStorage(provider, uuid);\n";
                string valueName = "value: provider == " + provider + "\n";
                valueName += "value: uuid == " + uuid + "\n";
                string cause = "cause: res == null\n";
                string line = "line: 608\n";
                string message = file + function + valueName + cause + line;
                AppUtility.SendErrorMessage(message, "");

                for (int i = 0; i < 3; i++)
                {
                    result = FaxJobApi.AddFileFromOnlineStorage(provider, uuid);
                    if (result != null)
                        break;
                }

                if (result == null)
                    throw new Exception(LanguageConstStrings.Current["TXT_ERROR_ADDONOINEFILE_INCORRECT_RESPONCE"]);
            }
            if (result.State == ApiResultState.Success)
            {
                File file = new File(result["FaxContainerFile"], "");
                Files.Add(file);
                return file;
            }
            else
            {
                throw new Exception(result.ErrorMessage);
            }
        }
        /// <summary>
        /// fileToRemove must not be null, because its FileUuid is read before the later check. The
        /// service is asked to remove the file even when the file is not in the local list.
        /// </summary>
        public string RemoveFile(File fileToRemove)
        {
            ApiResult result = FaxJobApi.RemoveFile(fileToRemove.FileUuid);
            string message = "";
            if (result == null)
            {
                string file = "file: fax.Classes.Fax.FaxJob.cs\n";
                string function = "function: FaxJobApi.RemoveFile(fileToRemove.FileUuid);\n";
                string valueName = "value: fileToRemove.FileUuid == " + fileToRemove.FileUuid + "\n";
                string cause = "cause: res == null\n";
                string line = "line: 650\n";
                message = file + function + valueName + cause + line;
                AppUtility.SendErrorMessage(message, "");

                for (int i = 0; i < 3; i++)
                {
                    result = FaxJobApi.RemoveFile(fileToRemove.FileUuid);
                    if (result != null)
                        break;
                }

                if (result == null)
                    return LanguageConstStrings.Current["TXT_ERROR_REMOVEFILE_INCORRECT_RESPONCE"];
            }

            // A file that is not in the local list returns "" whatever the service replied.
            if (fileToRemove == null || !_files.Contains(fileToRemove))
                return "";


            // The file leaves the local list only when the service removed it too.
            if (result.State == ApiResultState.Success)
            {
                _files.Remove(fileToRemove);
                return "";
            }
            else
            {
                return result.ErrorMessage;
            }
        }

        /// <summary>
        /// Passes the cover's Id and TemplateId together with the page text. The service's reply is
        /// not examined.
        /// </summary>
        public void SetCover(Cover selectedCover, string coverPageText)
        {
            FaxJobApi.SetCover(selectedCover.Id, coverPageText, selectedCover.TemplateId);
        }
        private void RaiseFailedAddingRecipients(List<FaxRecipient> failedRecipients)
        {
            if (FailedAddingRecipients != null)
                FailedAddingRecipients(failedRecipients);
        }

        /// <summary>
        /// Clears the "currentText" setting and drops the current job, then forces a garbage
        /// collection.
        /// </summary>
        public static void StaticDispose()
        {
            UserConstStrings.Current.Edit("currentText", "", null);
            _current = null;
            GC.Collect();
        }
    }
}
