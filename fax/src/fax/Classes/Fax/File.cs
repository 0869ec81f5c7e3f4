/*
 * File describes either a file attached to a fax job, built from a service response, or an entry
 * in a storage browser, built from a dictionary with a FileType. The response constructor fills in
 * the uuid, name, MIME type, local path and source application. The dictionary constructor sets
 * only the name, uuid, type and an icon chosen by the type. ToString lists the fields for
 * diagnostic reports.
 */
using System;
using System.Collections.Generic;

using WeltaLin;
using System.Drawing;
using fax.Properties;

namespace fax.Classes.Fax
{
    public class File
    {
        public enum FileType
        {
            HOME,
            FOLDER,
            FILE
        };
        ApiResponse _response;
        public string FileUuid { get; private set; }
        public string Name { get; private set; }
        public string Path { get; private set; }
        public string MimeType { get; private set; }
        public Image IconFile { get; private set; }
        public FileType Type { get; private set; }
        public string App { get; private set; }
        public string AppVersion { get; private set; }
        /// <summary>
        /// A null response throws ArgumentNullException. "file_uuid" is preferred, and "uuid" is
        /// used only when it is missing or empty. Type keeps its zero value, HOME, and IconFile
        /// stays null.
        /// </summary>
        public File(ApiResponse response, string path, string app = "", string appVersion = "")
        {
            if (response == null)
                throw new ArgumentNullException();

            _response = response;
            FileUuid = _response.Get("file_uuid", "");
            if (string.IsNullOrEmpty(FileUuid))
            {
                FileUuid = _response.Get("uuid", "");
            }
            Name = _response.Get("name", "");
            MimeType = _response.Get("mimetype", "");
            Path = path;
            this.App = app;
            this.AppVersion = appVersion;
        }
        /// <summary>
        /// A missing "name" or "uuid" becomes "". Path, MimeType, App and AppVersion stay null.
        /// HOME and FOLDER get their own icons, and any other type gets the document icon.
        /// </summary>
        public File(Dictionary<string, string> kv, FileType type)
        {
            if (kv == null)
                throw new ArgumentNullException();
            this.Name = kv.ContainsKey("name") ? kv["name"] : "";
            this.FileUuid = kv.ContainsKey("uuid") ? kv["uuid"] : "";
            this.Type = type;
            if (type == FileType.HOME)
                this.IconFile = Resources.ico_home;
            else if (type == FileType.FOLDER)
                this.IconFile = Resources.ico_folder;
            else
                this.IconFile = Resources.ico_document;

        }
        public override string ToString()
        {
            return "File.FileUuid == " + FileUuid + "\n" +
                "File.Name == " + Name + "\n" +
                "File.MimeType == " + MimeType + "\n" +
                "File.Path == " + Path + "\n" +
                "File.App == " + App + "\n" +
                "File.AppVersion == " + AppVersion + "\n";
        }
    }
}
