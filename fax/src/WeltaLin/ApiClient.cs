/*
 * Sends API calls through one shared client created by Init. Each call builds a form-encoded
 * string from the sorted parameters plus the app id and user token, may answer from a result cache
 * keyed by route and request bytes, and otherwise POSTs it, as multipart/form-data when the route
 * has a FileUploadAttribute. The body is parsed as an XML ApiResult, or for downloads wrapped as a
 * DownloadedFile. The instance lock guards the token and both caches, which concurrent calls
 * share. Any exception raises OnApiCallFailed and yields null instead of propagating.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;

namespace WeltaLin
{
    /// <summary>
    /// Calls the API: an HTTP POST of the form-encoded data to base url + processor,
    /// with the app id and the user token as form fields; multipart when the route uploads a file
    /// </summary>
    public class ApiClient
    {
        /// <summary>
        /// Replaced whole by each Init; GetInstance returns null until the first Init.
        /// </summary>
        private static ApiClient _instance;
        /// <summary>
        /// Guards _userToken, _resultCache and _attributeCache; network I/O and parsing run outside
        /// it.
        /// </summary>
        private readonly object _lock = new object();

        private string _appId;
        private string _apiSecret;
        private string _baseUrl;
        /// <summary>
        /// Starts empty, so requests made before SetApiUserToken still end with user_token=.
        /// </summary>
        private string _userToken = "";
        private ApiCallResultCache _resultCache = new ApiCallResultCache();
        private ApiMethodAttributeCache _attributeCache = new ApiMethodAttributeCache();

        /// <summary>
        /// Raised before a failed call returns null
        /// </summary>
        public event ApiCallFailed OnApiCallFailed;

        /// <summary>
        /// Initializes the client; the appSettings entry ApiUrl overrides baseUrl
        /// </summary>
        public static void Init(string appId, string apiSecret, string baseUrl)
        {
            ApiClient client = new ApiClient();
            client._appId = appId;
            client._apiSecret = apiSecret;
            // Only a missing ApiUrl key falls back to the baseUrl argument.
            client._baseUrl = ConfigurationManager.AppSettings["ApiUrl"] ?? baseUrl;
            _instance = client;
        }

        public static ApiClient GetInstance()
        {
            return _instance;
        }

        /// <summary>
        /// Sets the session token sent with every later call
        /// </summary>
        public static void SetApiUserToken(string token)
        {
            lock (_instance._lock)
            {
                _instance._userToken = token;
            }
        }

        /// <summary>
        /// Both overloads differ only in parameter order; this one passes download=false and
        /// returns the parsed XML result.
        /// </summary>
        public static ApiResult StaticApiCall(string processor, SortedDictionary<string, object> data, bool useCache)
        {
            return _instance.Call(processor, data, useCache, false);
        }

        /// <summary>
        /// The cast uses as, so a failed call or a result that is not a DownloadedFile gives null.
        /// </summary>
        public static DownloadedFile StaticApiCall(SortedDictionary<string, object> data, string processor, bool useCache)
        {
            return _instance.Call(processor, data, useCache, true) as DownloadedFile;
        }

        /// <summary>
        /// Gets the GET url of the call, with the app id and the user token
        /// </summary>
        public string GetUrl(string processor, SortedDictionary<string, object> data)
        {
            return _baseUrl + processor + "?" + GetRequestString(data);
        }

        /// <summary>
        /// Keys come out in sorted order, each plain value as key=value&amp;, with app id and token
        /// always last. For example, {b=true, a=false} gives
        /// a=0&amp;b=1&amp;app_id=…&amp;user_token=…. The same text is POSTed, used as the cache
        /// key and split again by WriteMultipart.
        /// </summary>
        private string GetRequestString(SortedDictionary<string, object> data)
        {
            StringBuilder request = new StringBuilder();
            foreach (KeyValuePair<string, object> pair in data)
            {
                // Parameter objects render themselves and must end with their own & separator,
                // because nothing is appended after them.
                IApiCallParam param = pair.Value as IApiCallParam;
                if (param != null)
                {
                    request.Append(param.GetRequestString(pair.Key));
                }
                else
                {
                    request.Append(pair.Key + "=" + GetValue(pair.Value) + "&");
                }
            }
            lock (_lock)
            {
                // The token is read under the same lock that SetApiUserToken takes, so each
                // request sees the latest token that was set.
                request.Append("app_id=" + Uri.EscapeDataString(_appId) + "&user_token=" + Uri.EscapeDataString(_userToken));
            }
            return request.ToString();
        }

        private static string GetValue(object value)
        {
            // A null value becomes an empty value, which gives key=&.
            if (value == null)
            {
                return "";
            }
            // Booleans are sent as 1 or 0, not as True or False.
            if (value is bool)
            {
                return (bool)value ? "1" : "0";
            }
            // Numbers and dates are formatted with the invariant culture, so 1.5 stays 1.5 rather
            // than 1,5 under a German locale, before the shared value encoding is applied.
            IFormattable formattable = value as IFormattable;
            if (formattable != null)
            {
                return ApiUtilities.GetRequestParamValue(formattable.ToString(null, CultureInfo.InvariantCulture), true);
            }
            return ApiUtilities.GetRequestParamValue(value, true);
        }

        /// <summary>
        /// Detects a route's attributes once and then reads them from the cache. The lock covers
        /// both the check and the detection, so two threads never detect the same route together.
        /// </summary>
        private FileUploadAttribute GetUploadAttribute(string processor)
        {
            lock (_lock)
            {
                if (!_attributeCache.Contains(processor))
                {
                    _attributeCache.DetectMethodAttributes(processor);
                }
                return _attributeCache.GetAttributeFromCache(processor, typeof(FileUploadAttribute)) as FileUploadAttribute;
            }
        }

        private ApiResult Call(string processor, SortedDictionary<string, object> data, bool useCache, bool download)
        {
            try
            {
                // The request is built before the cache lookup, so the lookup uses exactly the
                // bytes that would be sent.
                FileUploadAttribute upload = GetUploadAttribute(processor);
                string request = GetRequestString(data);
                byte[] requestBytes = Encoding.UTF8.GetBytes(request);
                ApiResult result;
                if (useCache)
                {
                    lock (_lock)
                    {
                        // A cache hit returns without any network call and without raising
                        // OnApiCallFailed.
                        if (_resultCache.TryGetEntry(processor, requestBytes, out result))
                        {
                            return result;
                        }
                    }
                }

                HttpWebRequest web = (HttpWebRequest)WebRequest.Create(_baseUrl + processor);
                web.Method = "POST";
                if (upload != null)
                {
                    // An upload route needs the local file path under fileToUpload; without it the
                    // call drops into the outer catch and returns null.
                    if (!data.ContainsKey("fileToUpload"))
                    {
                        throw new MissingKeyException("fileToUpload");
                    }
                    WriteMultipart(web, request, upload.KeyName, data["fileToUpload"].ToString());
                }
                else
                {
                    web.ContentType = "application/x-www-form-urlencoded";
                    using (Stream stream = web.GetRequestStream())
                    {
                        stream.Write(requestBytes, 0, requestBytes.Length);
                    }
                }

                HttpWebResponse response;
                try
                {
                    // HTTP error statuses still carry a body, so taking ex.Response lets the API's
                    // XML error be parsed. Only transport failures with no response are rethrown
                    // to the outer catch.
                    response = (HttpWebResponse)web.GetResponse();
                }
                catch (WebException ex)
                {
                    if (ex.Response == null)
                    {
                        throw;
                    }
                    response = (HttpWebResponse)ex.Response;
                }
                using (response)
                using (MemoryStream body = new MemoryStream())
                {
                    response.GetResponseStream().CopyTo(body);
                    if (download)
                    {
                        // Without a Content-Disposition header the name falls back to the last
                        // segment of the route; for example, files/get yields get.
                        string filename = new System.Net.Mime.ContentDisposition(response.Headers["Content-Disposition"] ?? "attachment; filename=" + Path.GetFileName(processor)).FileName;
                        result = DownloadedFile.FromDownload(filename, body.ToArray(), response.ContentType);
                    }
                    else
                    {
                        result = ApiResult.FromXML(Encoding.UTF8.GetString(body.ToArray()));
                    }
                    lock (_lock)
                    {
                        // A clear-cache header is honoured on every response, even uncached or
                        // failed ones, before any new entry is added.
                        _resultCache.HandleClearCacheHeader(response.Headers);
                        DateTime expires;
                        // Only successful results that carry an expiration date are stored, and
                        // the cache is written out after each addition.
                        if (useCache && result.State == ApiResultState.Success && _resultCache.TryGetExpirationDate(response.Headers, out expires))
                        {
                            _resultCache.Add(_resultCache.GenerateKey(processor, requestBytes), new ApiCacheEntry(processor, result, expires));
                            _resultCache.SerializeCache();
                        }
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                if (OnApiCallFailed != null)
                {
                    OnApiCallFailed(this, new FailedApiCallEventArgs(processor, data, ex));
                }
                return null;
            }
        }

        /// <summary>
        /// Writes the fields of the request text and the file as multipart/form-data
        /// </summary>
        private static void WriteMultipart(HttpWebRequest web, string request, string keyName, string path)
        {
            // A new GUID boundary is made for each request, so it is unlikely to occur in the file
            // bytes.
            string boundary = "----" + Guid.NewGuid().ToString("N");
            web.ContentType = "multipart/form-data; boundary=" + boundary;
            using (Stream stream = web.GetRequestStream())
            {
                // The encoded request is split back into fields and unescaped, so each part
                // carries raw text. For example, b=1&app_id=x gives parts b and app_id. The
                // fileToUpload path is left out here because the file goes in its own part.
                foreach (string field in request.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] pair = field.Split(new[] { '=' }, 2);
                    if (pair[0] == "fileToUpload")
                    {
                        continue;
                    }
                    WriteText(stream, "--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + pair[0] + "\"\r\n\r\n"
                        + Uri.UnescapeDataString(pair.Length > 1 ? pair[1] : "") + "\r\n");
                }
                // The file part is named by the attribute's KeyName and carries only the bare file
                // name; the whole file is read into memory.
                WriteText(stream, "--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + keyName + "\"; filename=\""
                    + Path.GetFileName(path) + "\"\r\nContent-Type: application/octet-stream\r\n\r\n");
                byte[] file = System.IO.File.ReadAllBytes(path);
                stream.Write(file, 0, file.Length);
                // The closing boundary with a trailing -- ends the multipart body.
                WriteText(stream, "\r\n--" + boundary + "--\r\n");
            }
        }

        private static void WriteText(Stream stream, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
