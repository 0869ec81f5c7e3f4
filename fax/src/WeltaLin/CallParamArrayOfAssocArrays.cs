using System;
using System.Collections.Generic;

namespace WeltaLin
{
    /// <summary>
    /// List for all switchesValues that are considered as an array of assocArray switchesValues.
    /// <para>
    /// The submitted recipients data rows might contain following switchesValues (for example):
    /// </para>
    /// <para>Recipient - xxxxxxxxxxxx</para>
    /// <para>Company - xxxxxxxxxxxx</para>
    /// <para>Country - xxxxxxxxxxxx</para>
    /// <para> ...</para>
    /// <para> ...</para>
    /// </summary>
    public class CallParamArrayOfAssocArrays : List<SortedList<string, object>>, IApiCallParam
    {
        #region IApiCallParam Members

        public List<string> GetValues()
        {
            List<string> retValue = new List<string>();
            foreach (SortedList<string, object> rowData in this)
            {
                foreach (KeyValuePair<string, object> columnData in rowData)
                {
                    // Null column values are skipped, as in GetRequestString.
                    if (columnData.Value != null)
                        retValue.Add(columnData.Value.ToString());
                }
            }
            return retValue;
        }

        /// <summary>
        /// Constructs the string of associative arrays and its values is suitable
        /// for passing it into request.
        /// <para>
        /// All special characters are encoded - escaped
        /// </para>
        /// </summary>
        /// <param name="key">Key name (to be passed as prefix to each element</param>        
        /// <returns>Value of param escaped so it can be passed via request uri</returns>
        public string GetRequestString(string key)
        {
            string retValue = "";
            for (int i = 0; i < this.Count; i++)
            {
                SortedList<string, object> rowData = this[i];
                foreach (KeyValuePair<string, object> columnData in rowData)
                {
                    // Null and empty values are left out, so a row may send fewer keys than it
                    // holds.
                    if (columnData.Value != null && !String.IsNullOrEmpty(columnData.Value.ToString()))
                    {
                        // Rows are indexed by their position in the list, for example
                        // "r[0][Company]=X&r[1][Recipient]=Y&".
                        retValue += key + "[" + i.ToString() + "]" +
                                    "["+columnData.Key+ "]" +
                                    "=" + ApiUtilities.GetRequestParamValue( columnData.Value, true) + "&";
                    }
                }
            }
            return retValue;
        }
        #endregion

        /// <summary>
        /// Adds associative array of data to the user array list
        /// </summary>
        /// <param name="data">Data to be added, e.g. recipient information - sorted by key name</param>
        public void Add(SortedList<string, object> data)
        {
            // Each row is copied into a list that ignores case, so keys differing only by case
            // throw ArgumentException in Add.
            SortedList<string, object> rowData = new SortedList<string, object>(StringComparer.CurrentCultureIgnoreCase);
            foreach (KeyValuePair<string, object> col in data)
            {
                rowData.Add(col.Key, col.Value);
            }
            base.Add(rowData);
        }
    }
}
