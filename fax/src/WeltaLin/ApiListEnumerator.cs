using System;
using System.Collections.Generic;
using System.Collections;

namespace WeltaLin
{
    /// <summary>
    /// Helper class to allow to be parsed a collection of ApiResponse out of the Response XML
    /// </summary>
    internal class ApiListEnumerator : IEnumerator
    {
        //keep the reference to the parent collection
        private ApiList _list;

        //index of the current instance of parsed ApiResponse - default is -1,
        //so on first access it will be automatically set to 0
        private int _position = -1;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="list"></param>
        public ApiListEnumerator(ApiList list)
        {
            // The enumerator reads the list live through the indexer and Count, so items added or
            // removed during a loop change what it yields.
            _list = list;
        }

        /// <summary>
        /// Gets the next item in collection
        /// </summary>
        public object Current
        {
            get
            {
                try
                {
                    // Before the first MoveNext the index is -1, and after the last one it equals
                    // Count; both reach the indexer out of range.
                    return _list[_position];
                }
                catch (IndexOutOfRangeException)
                {
                    // Only IndexOutOfRangeException is turned into InvalidOperationException; any
                    // other exception from the indexer passes through unchanged.
                    throw new InvalidOperationException();
                }
            }
        }

        /// <summary>
        /// Reset the collection - not usable since this method is never called 
        /// within foreach loop
        /// </summary>
        public void Reset()
        {
            _position = -1;
        }

        /// <summary>
        /// Move to next element
        /// </summary>
        /// <returns></returns>
        public bool MoveNext()
        {
            // The index keeps growing on every call past the end, so MoveNext stays false until
            // Reset sets it back to -1.
            _position++;            
            return _position < _list.Count;
        }
    }
}
