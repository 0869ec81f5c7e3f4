using System;

namespace WeltaLin
{
    /// <summary>
    /// Represents an exception that is thrown when some required parameter is not found in array
    /// </summary>
    public class MissingKeyException : Exception
    {
        /// <summary>
        /// Gets the name of the key that is missing
        /// </summary>
        public string MissingKey { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="missingKeyName">Name of the key that is missing</param>
        public MissingKeyException(string missingKeyName)
            :base("Missing Key: "+missingKeyName+" in data array")
        {
            // The missing key's name is both kept here and included in the message text.
            MissingKey = missingKeyName;
        }
    }
}
