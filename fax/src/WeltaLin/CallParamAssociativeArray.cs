using System;
using System.Collections.Generic;

namespace WeltaLin
{
    /// <summary>
    /// Dictionary for all switchesValues that are considered as an associative arrays of switchesValues
    /// </summary>
    public class CallParamAssociativeArray : SortedDictionary<string, object>, IApiCallParam
    {
        /// <summary>
        /// Keys are case-insensitive and sorted, so "Name" and "name" are the same entry and the
        /// output order is stable.
        /// </summary>
        public CallParamAssociativeArray()
            : base(StringComparer.CurrentCultureIgnoreCase)
        {

        }
        #region IApiCallParam Members

        public List<string> GetValues()
        {
            if (this.Count == 0)
            {
                return new List<string>();
            }
            List<string> retValue = new List<string>();
            foreach (KeyValuePair<string, object> data in this)
            {
                // Null values are skipped, here and in GetRequestString.
                if (data.Value != null)
                {
                    retValue.Add(data.Value.ToString());
                }
            }
            return retValue;
        }

        public string GetRequestString(string key)
        {
            string retValue = "";
            foreach (KeyValuePair<string, object> p in this)
            {
                //construct in form of param[x] = value
                if (p.Value != null)
                    retValue += key + "[" + p.Key + "]=" + ApiUtilities.GetRequestParamValue(p.Value,true) + "&";
            }
            return retValue;
        }
        #endregion

    }
}
