using System;
using System.Collections.Generic;

namespace WeltaLin
{
    /// <summary>
    /// List for all switchesValues that are considered as an array of switchesValues
    /// </summary>
    public class CallParamArray : List<string>, IApiCallParam
    {
        #region IApiCallParam Members

        public List<string> GetValues()
        {
            return this;
        }

        public string GetRequestString(string key)
        {
            string retValue = "";
            //sort is required in order to get the currect v[] indexes
            Sort();
            foreach (string param in this)
            {
                // Each value is sent as "key[]=value&", so ["b","a"] becomes "key[]=a&key[]=b&",
                // with a trailing '&'.
                retValue += key + "[]=" + ApiUtilities.GetRequestParamValue(param, true) + "&";
            }
            return retValue;
        }
        #endregion

        /// <summary>
        /// Adds the specified item to the list
        /// </summary>
        /// <param name="item">Item to be added to the list</param>
        public void Add(Object item)
        {
            // Null items are dropped without error, and other items are stored as their ToString()
            // text.
            if (item != null)
            {
                base.Add(item.ToString());
            }
        }

    }
}
