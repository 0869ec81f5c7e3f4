/*
 * Holds one cached response together with the name of the processor that produced it and the time
 * after which it counts as stale. It implements ISerializable, so BinaryFormatter writes and reads
 * the three fields under fixed names.
 */
using System;
using System.Runtime.Serialization;

namespace WeltaLin
{
    /// <summary>
    /// Represents a cache entry that should be stored in the WeltaLin cache
    /// </summary>
    [Serializable]
    public class ApiCacheEntry : ISerializable
    {
        private string _processor;
        private object _responseData;
        private DateTime _expires;

        /// <summary>
        /// True only when the stored object is a DownloadedFile; the call-result cache uses this to
        /// decide which type to cast ResponseData to.
        /// </summary>
        public bool IsDownloadedFile { get { return _responseData is DownloadedFile; } }
        public object ResponseData
        {
            get
            {
                return _responseData;
            }
            set
            {
                _responseData = value;
            }
        }
        public DateTime Expires
        {
            get
            {
                return _expires;
            }
            set
            {
                _expires = value;
            }
        }
        public string Processor
        {
            get
            {
                return _processor;
            }
            set
            {
                _processor = value;
            }
        }

        /// <summary>
        /// Null data is rejected here, so an entry built this way always has a ResponseData; the
        /// processor name may still be null.
        /// </summary>
        public ApiCacheEntry(string processor, object dataToCache, DateTime expirationDate)
        {
            if (dataToCache == null) throw new ArgumentNullException("dataToCache");
            _processor = processor;
            _responseData = dataToCache;
            _expires = expirationDate;
        }

        /// <summary>
        /// Deserialization constructor. It reads the same keys GetObjectData writes, so renaming a
        /// key on one side stops existing cache files from loading.
        /// </summary>
        public ApiCacheEntry(SerializationInfo info, StreamingContext context)
        {
            _processor = info.GetString("processor");
            _responseData = info.GetValue("responseData", typeof(object));
            _expires = info.GetDateTime("expires");
        }

        public virtual void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            info.AddValue("responseData", _responseData);
            info.AddValue("expires", _expires);
            info.AddValue("processor", _processor);
        }

        /// <summary>
        /// Evaluates if the data from the cache is expired
        /// </summary>
        /// <returns>True if expired and false if not</returns>
        public bool IsExpired()
        {
            // Compares against local time, matching the DateTime.Now-based dates the cache
            // assigns. The test is strict, so an entry whose Expires equals now is still valid.
            return DateTime.Now > _expires;
        }
    }
}
