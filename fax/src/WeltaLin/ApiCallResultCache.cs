using System;
using System.IO;
using System.Net;

namespace WeltaLin
{
    internal class ApiCallResultCache : ApiCache<ApiCacheEntry>
    {
        protected override void PrepareCachingFolder()
        {
            _fileName = "weltalin_call_cache.txt";

            _cacheFolder = Path.GetTempPath();
            _fullName = Path.Combine(_cacheFolder, _fileName);
        }

        /// <summary>
        /// Deducts the expiration date of the data from the web response
        /// </summary>
        /// <param name="headers">represents the web response</param>
        /// <param name="expirationDate">date upon which the data from the web response expires</param>
        /// <returns>True if an expiration date was determined and false if not</returns>
        public bool TryGetExpirationDate(WebHeaderCollection headers, out DateTime expirationDate)
        {
            expirationDate = DateTime.Now;
            RaiseOnLog("Getting the expiration date of the web response");

            if (headers == null || headers.Count == 0) 
                return false;

            var cacheControl = headers[HttpResponseHeader.CacheControl];
            var expires = headers[HttpResponseHeader.Expires];

            if (DateTime.TryParse(expires, out expirationDate))
                return true;

            if (!String.IsNullOrEmpty(cacheControl) && cacheControl.Contains("max-age"))
            {
                var pair = cacheControl.Split(new[] { "max-age=" }, StringSplitOptions.RemoveEmptyEntries);
                if (pair.Length > 0)
                {
                    double maxAge;
                    // The seconds follow "max-age=" up to the next directive, e.g. "public, max-age=600, private".
                    if (Double.TryParse(pair[pair.Length - 1].Split(',')[0], out maxAge))
                    {
                        expirationDate = DateTime.Now.AddSeconds(maxAge);
                        return true;
                    }
                }
            }
            else
            {
                expirationDate = DateTime.Now.AddSeconds(3600);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Tries to handle the case when server wants to clear the whole cache
        /// </summary>
        /// <param name="headers">represents the web response</param>
        public void HandleClearCacheHeader(WebHeaderCollection headers)
        {
            if (headers == null || headers.Count == 0) return;
            RaiseOnLog("Checking For X-Clear-Cache header in \"response\"");
                
            foreach (var key in headers.AllKeys) {
                if (key.Equals("X-Clear-Cache"))
                {
                    this.Clear();
                    break;
                }
            }
        }

        /// <summary>
        /// Gets the call result from the cache based on processor description and data passed to that processor to get them
        /// </summary>
        /// <param name="processor">represents the processor from which the data should be fetched</param>
        /// <param name="data">represents the data that was send to the processor to process</param>
        /// <param name="res">data from the cache </param>
        /// <returns>True if valid data was found inside the cache and false if not</returns>
        public bool TryGetEntry(string processor, byte[] data, out ApiResult res)
        {
            string key = GenerateKey(processor, data);
            
            RaiseOnLog("Trying to get an entry from the cache..");
            if (Contains(key))
            {
                var entry = this[key];
                if (entry.IsExpired())
                    this.Remove(key);
                else
                {
                    if(!entry.IsDownloadedFile)
                        res = entry.ResponseData as ApiResult;
                    else
                        res = entry.ResponseData as DownloadedFile;
                    if (res != null)
                        return true;
                    this.Remove(key);
                    return false;
                }
            }
            res = default(ApiResult);
            return false;
        }

        /// <summary>
        /// Combines the processor description and data passed to that processor to the processor in order to generate the unique key for the cache
        /// </summary>
        /// <param name="processor">represents the processor from which the data should be fetched</param>
        /// <param name="data">represents the data that was send to the processor to process</param>
        /// <returns></returns>
        public string GenerateKey(string processor, byte[] data)
        {
            RaiseOnLog("Generating key for: " + processor);
            var list = new System.Collections.Generic.List<byte>(System.Text.Encoding.UTF8.GetBytes(processor));
            list.AddRange(data);
            return ApiUtilities.GenSha256Checksum(list.ToArray());
        }
    }
}
