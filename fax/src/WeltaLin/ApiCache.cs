using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace WeltaLin
{
    /// <summary>
    /// Abstract class that defines some methods commun to all caching classes
    /// </summary>
    /// <typeparam name="TValue">the type of values that will be stored in the cache</typeparam>
    public abstract class ApiCache<TValue> where TValue : class
    {
        /// <summary>
        /// Event handler that notifies the subscribers when new msg should be logged
        /// </summary>
        public event WeltaLinLogHandler OnLog;

        /// <summary>
        /// Event handler that notifies the subscribers when errors happen during the caching process
        /// </summary>
        public event ExecutionError OnError;

        protected Dictionary<string, TValue> _cache = new Dictionary<string, TValue>();
        protected string _cacheFolder = "";
        protected string _fileName = "";
        protected string _fullName = "";

        /// <summary>
        /// Constructor -  Sets the cache from disk if existing, if not it will create a new one
        /// </summary>
        protected ApiCache()
        {
            // The derived override runs before the derived constructor body, so it must set
            // _fullName without relying on anything that body assigns. LoadCache reads _fullName
            // right after.
            PrepareCachingFolder();
            LoadCache();
        }

        /// <summary>
        /// Handles the way the caching folder is created
        /// </summary>
        protected abstract void PrepareCachingFolder();

        /// <summary>
        /// Notifies subscribers that an error should be handled
        /// </summary>
        /// <param name="ex">The exception that should be handled</param>
        protected void RaiseOnError(Exception ex)
        {
            // The event is null while nobody subscribes, so errors and messages are dropped
            // silently.
            if (OnError != null)
                OnError(ex);
        }

        /// <summary>
        /// Notify subscribers that new msg should be logged
        /// </summary>
        /// <param name="msg">the msg to be logged</param>
        protected void RaiseOnLog(string msg)
        {
            if (OnLog != null)
                OnLog(msg);
        }

        /// <summary>
        /// Serializes the cache in to file
        /// </summary>
        public virtual void SerializeCache()
        {
            try
            {
                RaiseOnLog("Serializing Api Cache");

                // FileMode.Truncate throws when the file is missing, so an empty file is created
                // first and its handle closed at once.
                if (!File.Exists(_fullName))
                    File.Create(_fullName).Dispose();

                // Truncate empties the file before writing, so a smaller dictionary leaves no
                // trailing bytes of the previous one.
                using (var stream = new FileStream(_fullName, FileMode.Truncate, FileAccess.Write))
                {
                    var binaryFormatter = new BinaryFormatter();
                    binaryFormatter.Serialize(stream, _cache);
                }
            }
            catch(Exception ex)
            {
                // Failures are reported through OnError rather than thrown, and the file may then
                // hold a partial write.
                RaiseOnError(ex);
            }
        }

        /// <summary>
        /// Deserializes the cache
        /// </summary>
        public virtual void LoadCache()
        {
            RaiseOnLog("Loading cache");
            try
            {
                if (File.Exists(_fullName))
                {
                    var fileInfo = new FileInfo(_fullName);
                    // once a day delete the cache
                    if (fileInfo.LastWriteTime.AddDays(1) < DateTime.Now)
                    {
                        this.Clear();
                    }
                    using (var stream = fileInfo.Open(FileMode.Open, FileAccess.Read))
                    {
                        var binaryFormatter = new BinaryFormatter();
                        _cache = (Dictionary<string, TValue>)binaryFormatter.Deserialize(stream);
                    }
                }
                else
                    _cache = new Dictionary<string, TValue>();
            }
            catch (SerializationException)
            {
                // Unreadable content is discarded and the cache starts empty. Any other exception
                // leaves _cache as it was before the call.
                File.Delete(_fullName);
                _cache = new Dictionary<string, TValue>();
            }
            catch (Exception ex)
            {
                RaiseOnError(ex);
            }
        }
   
        /// <summary>
        /// Evaluates if a certain key exists in the cache
        /// </summary>
        /// <param name="key">the value of the entry in the cache</param>
        /// <returns>True if key exists and false if not</returns>
        public bool Contains(string key)
        {
            // Null and empty keys are never stored, because Add refuses them.
            if (string.IsNullOrEmpty(key)) return false;
            if (_cache != null && _cache.ContainsKey(key))
                return true;
            return false;
        }

        /// <summary>
        /// Cleares all the entries in the cache
        /// </summary>
        public void Clear()
        {
            RaiseOnLog("Clearing api cache");
            if (_cache != null)
            {
                _cache.Clear();
                SerializeCache();
            }
        }

        /// <summary>
        /// Gets the value from the pair with the given key
        /// </summary>
        public TValue this[string key]
        {
            get
            {
                // A missing non-empty key throws KeyNotFoundException, so callers check Contains
                // first.
                if (string.IsNullOrEmpty(key)) return default(TValue);
                return _cache[key];
            }
        }

        /// <summary>
        /// Adds a new entry to cache
        /// </summary>
        /// <param name="key">it's value represents the key in the cache</param>
        /// <param name="entry">it's value will be added to the cache under the given key</param>
        /// <returns>True or False upon addition</returns>
        public bool Add<T>(string key, T entry) where T : TValue
        {
            RaiseOnLog("Trying to a new entry to the cache with the key: " + key);
            // An existing key is kept and not overwritten. Adding only changes memory; the file
            // changes only through SerializeCache or Clear.
            if (!string.IsNullOrEmpty(key) && !_cache.ContainsKey(key))
            {
                _cache.Add(key, entry);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Removes an entry from the cache
        /// </summary>
        /// <param name="key">the key of the entry that should be removed from the cache</param>
        public void Remove(string key)
        {
            // Contains filters null keys, which Dictionary.Remove would reject with an exception.
            if (Contains(key))
                _cache.Remove(key);
        }
    }
}
