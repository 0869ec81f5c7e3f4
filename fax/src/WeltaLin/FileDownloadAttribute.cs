using System;

namespace WeltaLin
{
    /// <summary>
    /// INDICATOR class that the method expect the binary file data to be returned
    /// </summary>
    [Serializable()]           
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]    
    public class FileDownloadAttribute : System.Attribute
    {
              
    }
}
