using System;
using System.Collections.Generic;

namespace WeltaLin
{
    /// <summary>
    /// Event arguments passed when call to processor has failed
    /// </summary>
    public class FailedApiCallEventArgs : EventArgs
    {
        private Exception _exception;
        private SortedDictionary<string, object> _requestData;
        private string _processor;

        /// <summary>
        /// Gets the name of failed processor
        /// </summary>
        public string Processor
        {
            get { return _processor; }
        }

        /// <summary>
        /// Gets the request data that caused the failure
        /// </summary>
        public SortedDictionary<string, object> RequestData
        {
            get { return _requestData; }
        }

        /// <summary>
        /// Gets the exception that caused the failure
        /// </summary>
        public Exception Exception
        {
            get { return _exception; }
        }

        /// <summary>
        /// The arguments are stored as given, with no null checks and no copy of the request
        /// dictionary.
        /// </summary>
        public FailedApiCallEventArgs(string processor, SortedDictionary<string, object> requestData,
            Exception ex)
        {
            _exception = ex;
            _processor = processor;
            _requestData = requestData;
        }
    }
}
