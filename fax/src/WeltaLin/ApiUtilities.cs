using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace WeltaLin
{
    /// <summary>
    /// All checksums come out as lowercase hex: MD5 gives 32 characters and SHA-256 gives 64.
    /// </summary>
    public static class ApiUtilities
    {
        /// <summary>
        /// Gets the value of request parameter as string, e.g. 1, 1.3, teststring etc.
        /// </summary>
        /// <param name="param">Parameter of call function</param>
        /// <param name="uriEncode">TRUE if the value should be encoded</param>
        /// <returns>Param value</returns>
        public static string GetRequestParamValue(object param, bool uriEncode)
        {
            // Bool.ToString() gives "True", so a boxed bool is lowercased first.
            string s = param is bool ? param.ToString().ToLower() : param.ToString();            
            //reformat bool value to numeric value
            if (s.Equals("true"))
            {
                s = "1";       
            }
            else if (s.Equals("false"))
            {
                s = "0";
            }

            if (uriEncode)
            {
                // EscapeDataString percent-encodes reserved characters, so "a b&c" becomes
                // "a%20b%26c".
                return Uri.EscapeDataString(s);              
            }
            else
            {
                return s;
            }
        }
        /// <summary>
        /// Generates MD5 checksum of specified data
        /// </summary>
        /// <param name="data">Data</param>
        /// <returns>MD5 checksum</returns>
        public static string GenMD5Checksum(string data)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] md5Data = md5.ComputeHash(Encoding.UTF8.GetBytes(data));
                StringBuilder str = new StringBuilder();
                for (int i = 0; i < md5Data.Length; i++)
                {
                    str.Append(md5Data[i].ToString("x2"));
                }
                md5.Clear();
                return str.ToString();
            }
        }

        public static string CalcMD5Data(byte[] data)
        {
            MD5 m = MD5.Create();
            string sRes = "";
            try
            {
                byte[] res = m.ComputeHash(data);
                foreach (byte a in res)
                    sRes += a.ToString("x2");
            }
            catch (Exception)
            {
                // Any hashing failure returns an empty string, the same as for a missing file, so
                // callers cannot tell them apart.
                return "";
            }
            return sRes;
        }
        /// <summary>
        /// Calculates MD5 checksum for specific file
        /// </summary>
        /// <param name="fileName">Full path of file</param>
        /// <returns>MD5 chcksum</returns>        
        public static string CalcMD5File(string fileName)
        {
            MD5 m = MD5.Create();
            string sRes = "";
            if (!File.Exists(fileName))
                return sRes;
            try
            {
                // If ComputeHash throws, the stream is not closed here and the file handle stays
                // open until it is finalized.
                FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                fs.Position = 0;
                byte[] res = m.ComputeHash(fs);
                fs.Close();
                foreach (byte a in res)
                    sRes += a.ToString("x2");
            }
            catch (Exception)
            {
                return "";
            }
            return sRes;
        }

        /// <summary>
        /// Generates the SHA-256 checksum for specified data
        /// </summary>
        /// <param name="data">Plain data</param>        
        /// <returns>String with SHA-256 checksum (crypted in lowercase ASCII) formatted in hexadecimal</returns>
        public static string GenSha256Checksum(String data)
        {
            return GenSha256Checksum(Encoding.UTF8.GetBytes(data));
        }

        /// <summary>
        /// Generates the SHA-256 checksum
        /// </summary>
        /// <param name="data">Data as byte array</param>        
        /// <returns>String with SHA-256 checksum (crypted in lowercase ASCII) formatted in hexadecimal</returns>
        public static string GenSha256Checksum(byte[] data)
        {
            using (SHA256 hash = SHA256.Create())
            {
                byte[] sha256Data = hash.ComputeHash(data, 0, data.Length);
                StringBuilder str = new StringBuilder();
                for (int i = 0; i < sha256Data.Length; i++)
                {
                    str.Append(sha256Data[i].ToString("x2"));
                }
                return str.ToString();
            }
        }

    }
}
