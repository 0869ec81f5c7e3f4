/*
 * Builds a provider from an API response: its name, a title override, and an authenticated flag
 * that is true only for the trimmed value "1". It then fetches the provider logo by name. A null
 * response gives empty name and title, false Authenticated and no logo. A null download is
 * reported as an error, and a download that fails leaves ImageFile null.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing;

using fax.Api;
using fax.Classes.Misc;

using WeltaLin;

namespace fax.Classes
{
    public class Provider
    {
        public string Name { get; private set; }
        public string Title { get; private set; }
        public Bitmap ImageFile { get; private set; }

        private ApiResponse _response;
        public bool Authenticated { get; private set; }

        public Provider(ApiResponse response)
        {
            if (response == null)
            {
                Name = "";
                Title = "";
                return;
            }

            _response = response;

            Name = _response.Get("name", "");
            Title = _response.Get("title_override", "");
            Authenticated = _response.Get("authenticated", "").Trim() == "1";

            DownloadedFile dFile = OnlineStorageApi.GetProviderLogo(Name);

            string msg = "";
            if (dFile == null)
            {
                msg = "file: fax.Class.Provider.cs\nfunction: OnlineStorageApi.GetProviderLogo(Name);\ncause: dFile == null\nline: 60\n";
                AppUtility.SendErrorMessage(msg, "");
                return;
            }
            if (dFile.State != ApiResultState.Success) return;
            UpdateImagePath(dFile);            
        }

        private void UpdateImagePath(DownloadedFile dFile)
        {
                if (dFile != null && dFile.FileData != null && dFile.Filename != null)
                {
                    try
                    {
                        // The decoded image is copied into a new Bitmap so it stays usable after
                        // the stream and source image are disposed; data that cannot be decoded
                        // leaves ImageFile null.
                        using (MemoryStream ms = new MemoryStream(dFile.FileData))
                        using (Image img = Image.FromStream(ms))
                            ImageFile = new Bitmap(img);
                    }
                    catch
                    {
                    }
                }
        }
    }
}
