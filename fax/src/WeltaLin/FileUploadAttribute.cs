using System;

namespace WeltaLin
{
    /// <summary>
    /// Indicator attribute class, that the method call contains multipart upload
    /// and it should be treated as a multipart upload
    /// </summary>
    [Serializable()]           
    [AttributeUsage(System.AttributeTargets.Method,AllowMultiple=false)]    
    public class FileUploadAttribute : System.Attribute
    {
        /// <summary>
        /// Gets the name of key for file data to be uploaded
        /// </summary>
        public string KeyName { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="keyName">Name of key for file data to be uploaded</param>
        public FileUploadAttribute(string keyName)
        {
            // This names the request key that carries the uploaded file data on methods marked
            // with this attribute.
            KeyName = keyName;
        }
    }
}
