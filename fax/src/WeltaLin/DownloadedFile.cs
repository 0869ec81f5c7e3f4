using System;
using System.Linq;
using System.Text;
using System.Xml;
using System.IO;

namespace WeltaLin
{
    /// <summary>
    /// Data container for stored file data
    /// </summary>
    [Serializable]
    public class DownloadedFile : ApiResult
    {
        /// <summary>
        /// Gets binary data of stored file
        /// </summary>
        public byte[] FileData { get; private set; }
        /// <summary>
        /// Gets or sets the name of stored file (including extension)
        /// </summary>
        public string Filename { get; set; }
        /// <summary>
        /// Gets the MIME type - MIME type represents the type of data that the file contains,
        /// e.g. "text/xml; charset=utf-8" for an XML response
        /// </summary>
        public string MIMEType { get; private set; }
        

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="filename">Filename of stored file</param>
        /// <param name="data">Binary data of the stored file</param>
        /// <param name="mimeType">MIME type of the file</param>
        /// <param name="xml">XML response data</param>
        protected DownloadedFile(string filename, byte[] data, string mimeType, XmlDocument xml)
            :base(xml)
        {
            this.FileData = data;
            this.Filename = filename;
            this.MIMEType = mimeType;            
        }

        /// <summary>
        /// Saves stored data to file with the current file name in specified directory
        /// </summary>
        /// <param name="directory">Storage directory</param>        
        /// <param name="createDirectories">If true, non-existing storage directories will be created</param>
        /// <returns></returns>
        public bool SaveTo(string directory, bool createDirectories)
        {
            return SaveTo(Filename, directory,createDirectories);
        }

        /// <summary>
        /// Saves stored data to file to specified total file path
        /// </summary>
        /// <param name="fileName">Name of file (including extension)</param>
        /// <param name="directory">Storage directory</param>
        /// <param name="createDirectories">If true, non-existing storage directories will be created</param>
        /// <returns></returns>
        public bool SaveTo(string fileName, string directory, bool createDirectories)
        {
            try
            {
                if (Directory.Exists(directory) == false)
                {
                    if (createDirectories)
                    {
                        Directory.CreateDirectory(directory);
                    }
                    else
                    {
                        return false;
                    }
                }
                // An XML reply holds no file data, so there is nothing to save.
                if (FileData == null)
                    return false;
                // Saving under a new name also renames this object, so later SaveTo(directory,
                // ...) calls use that name.
                Filename = fileName;
                string finalName = Path.Combine(directory, fileName);
                using (FileStream fs = new FileStream(finalName,
                    FileMode.Create, FileAccess.Write))
                {                    
                    fs.Write(FileData, 0, FileData.Length);
                }
                if (File.Exists(finalName))
                {
                    return true;
                }
            }
            catch (UnauthorizedAccessException)
            {
                //if no access rights passed to this function
                throw;
            }
            catch (Exception ex)
            {
                // Only the message is kept; the original type and stack trace are lost, while
                // access errors are rethrown unchanged.
                throw new Exception(ex.Message);
            }
            return false;           
        }
        
        /// <summary>
        /// Creates an instance of class from downloaded file
        /// </summary>
        /// <param name="filename">Name of file</param>
        /// <param name="data">Raw data of file</param>        
        /// <param name="mimeType">MIME type</param>
        /// <returns></returns>
        public static DownloadedFile FromDownload(string filename, byte[] data, string mimeType)
        {
            // Only this exact MIME string is treated as an API XML reply; then FileData is null
            // and any error is read from the XML.
            if (mimeType.Equals("text/xml; charset=utf-8"))
            {
                string response = System.Text.Encoding.UTF8.GetString(data);
                XmlDocument xml = new XmlDocument();
                xml.LoadXml(response);
                return new DownloadedFile(filename, null, mimeType, xml);
            }
            // An empty XmlDocument has no root element, so ResponseData is null and State keeps
            // its default for real file downloads.
            return new DownloadedFile(filename, data, mimeType,new XmlDocument());
        }
    }
}
