using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;

namespace WeltaLin
{
    /// <summary>
    /// Helper cache class used to cache method attributes of specific processor
    /// in order to avoid loading processor type and reflect each time, when this information
    /// is needed
    /// </summary>
    internal class ApiMethodAttributeCache : ApiCache<List<Attribute>>
    {
        protected override void PrepareCachingFolder()
        {
            // The cache file sits in the temporary folder (TMP where it is set).
            _fileName = "weltalin_attribute_cache.txt";
            _cacheFolder = Path.GetTempPath();
            _fullName = Path.Combine(this._cacheFolder, this._fileName);           
        }
        /// <summary>
        /// Detect the attributes of the processor function, and store them in cache
        /// </summary>
        /// <param name="processor">Processor, e.g. aor</param>
        public void DetectMethodAttributes(string processor)
        {
            RaiseOnLog("Caching method attributes for: " + processor);

            //lazy initialization of cache dictionary
            if (_cache == null)
            {
                // The cache is created on first use, so ContainsAttribute treats a null cache as
                // "not cached".
                _cache = new Dictionary<string, List<Attribute>>();                
            }

            //parse the type, method and its attributes
            String[] t = processor.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
            // A processor name like "a/b" gives the type "fax.Api.aApi" and the method "b"; with
            // fewer than two non-empty parts nothing is cached.
            if (t != null && t.Length >= 2)
            {
                String apiName = t[0] + "Api";
                // Type.GetType with only a namespace-qualified name searches the calling assembly
                // and mscorlib; if the type is not found, apiType is null and GetMethod throws.
                Type apiType = Type.GetType("fax.Api." + apiName);
                String mName = t[1];
                // GetMethod throws AmbiguousMatchException if the method is overloaded, and
                // returns null if there is no public method by that name.
                MethodInfo m = apiType.GetMethod(mName);
                object[] attributes = m.GetCustomAttributes(false);


                //collect the attributes in method :)
                List<Attribute> atts = new List<Attribute>();
                foreach (var attr in attributes)
                {
                    Attribute attr_ = attr as Attribute;
                    if (attr_ != null)
                    {
                        atts.Add(attr_);
                    }
                }

                //store in cache for later use
                _cache.Add(processor, atts);

                // Dictionary.Add throws on a processor that is already cached, so this method must
                // be called at most once per processor name.
                SerializeCache();
            }
        }

        /// <summary>
        /// Determines, whether the item with specified key has Attribute of given type
        /// </summary>
        /// <param name="processor"></param>
        /// <param name="attribute"></param>
        /// <returns></returns>
        public bool ContainsAttribute(string processor, Type attribute)
        {
            // The match uses the exact type, so an attribute derived from the requested type does
            // not count.
            RaiseOnLog("Processor: "+processor+" has attribute of type: "+attribute.ToString()+" ?");
            //checks if the item is in cache
            if ((_cache == null) || (_cache.ContainsKey(processor) == false))
            {
                RaiseOnLog("false");
                return false;
            }

            //checks whether attributes are assigned
            List<Attribute> atts = _cache[processor];
            if (atts.Count > 0)
            {
                //match if the attribute is of matching input type
                foreach (var a in atts)
                {
                    if (a.GetType().Equals(attribute))
                    {
                        RaiseOnLog("true");
                        return true;
                    }
                }
            }
            RaiseOnLog("false");
            return false;
        }

        /// <summary>
        /// Get concrete attribute from the cache for given processor name
        /// </summary>
        /// <param name="processor">processor name, e.g. aor</param>
        /// <param name="attrType">attribute type</param>
        /// <returns></returns>
        public Attribute GetAttributeFromCache(string processor, Type attrType)
        {
            RaiseOnLog("Retrieving attribute "+attrType.ToString()+" for processor: "+processor);
            //check if has the method asigned even one attribute
            if (ContainsAttribute(processor, attrType)==false)
            {
                // ContainsAttribute has already confirmed the key is present, so the indexer below
                // cannot throw.
                return null;
            }

            List<Attribute> atts = _cache[processor];
            foreach (var a in atts)
            {
                if (a.GetType().Equals(attrType))
                {
                    return a;
                }
            }
            return null;
        }
    }
}
