using System;
using System.Linq;
using System.Xml;

namespace WeltaLin
{
    /// <summary>
    /// Result of executed API function
    /// </summary>
    [Serializable]
    public class ApiResult : IResponseDataAccess
    {
        //defines the result state
        private ApiResultState _state;

        /// <summary>
        /// Gets the value indicating whether the API call has been successful
        /// </summary>
        public ApiResultState State
        {
            get { return _state; }
            protected set { _state = value; }
        }

        /// <summary>
        /// The error code starts at 1, so a reply with no numeric code still reports 1 instead of
        /// 0.
        /// </summary>
        private int _errorCode = 1;
        /// <summary>
        /// Gets the error code number
        /// </summary>
        public int ErrorCode
        {
            get { return _errorCode; }
        }

        private string _errorMessage = String.Empty;
        /// <summary>
        /// Gets the error message
        /// </summary>
        public string ErrorMessage
        {
            get { return _errorMessage; }
            protected set { _errorMessage = value; }
        }

        //Response data returned by the API call - if any
        private ApiResponse _responseData;
        /// <summary>
        /// Gets the response data model
        /// or null, if no response data set
        /// </summary>
        public ApiResponse ResponseData
        {
            get { return _responseData; }
        }

        /// <summary>
        /// Gets the value of parameter with specific name
        /// </summary>
        /// <param name="name">Name of parameter</param>        
        public ApiResponse this[string name]
        {
            get
            {
                return _responseData[name];
            }
        }

        /// <summary>
        /// Gets the value of parameter with specific name and its attribute with specific name
        /// </summary>
        /// <param name="name">Name of parameter</param>
        /// <param name="attributeName">Name of attribute</param>
        /// <returns></returns>
        public string this[string name, string attributeName]
        {
            get
            {
                return _responseData[name, attributeName];
            }
        }

        /// <summary>
        /// Protected constructor parsing the BASE API response
        /// </summary>
        /// <param name="resultData">Raw data</param>
        protected ApiResult(XmlDocument resultData)
        {
            XmlElement e = resultData.DocumentElement;
            if (e != null)
            {
                //checks whether there is <Result> element
                XmlNode node = e.FirstChild;
                // FirstChild is assumed to be non-null; an empty root element throws
                // NullReferenceException here. The name match is case-sensitive.
                if (node.Name.Equals("result"))
                {
                    foreach (XmlNode resultNode in node.ChildNodes)
                    {
                        if (resultNode.Name.Equals("code"))
                        {
                            // <code>success</code> means that everything went  OK
                            if (resultNode.InnerText.Equals("success"))
                            {
                                // The break stops the scan at "success", so a message or type
                                // given after it is never read.
                                _state = ApiResultState.Success;
                                break;
                            }
                            else
                            {
                                // If the code is not a number, TryParse sets the error code to 0
                                // and the default 1 is lost.
                                int.TryParse(resultNode.InnerText, out _errorCode);
                            }
                        }
                        else if (resultNode.Name.Equals("message"))
                        {
                            _errorMessage = resultNode.InnerText;
                        }
                        else if (resultNode.Name.Equals("type") && resultNode.InnerText.Equals("error"))
                        {
                            // State keeps its default value unless it is set from the code or the
                            // type node.
                            _state = ApiResultState.Failure;
                        }
                        else if (resultNode.Name.Equals("type") && resultNode.InnerText.Equals("warning"))
                        {
                            _state = ApiResultState.Warning;
                        }
                    }
                }
                if (_state == ApiResultState.Success)
                {
                    // The result block is removed only on success, so ResponseData never holds it
                    // on success but still includes it on failure or warning.
                    e.RemoveChild(node);
                }

                _responseData = new ApiResponse(e);
            }
            else
            {
                // With no root element, ResponseData is null and every indexer and Get/GetList
                // call on this object throws NullReferenceException.
                _responseData = null;
            }
        }

        /// <summary>
        /// Parse the Response provided in XML and automatically try to parse
        /// the standard <result> element and <Response> element
        /// </summary>
        /// <param name="xmlData">XML data</param>
        public static ApiResult FromXML(string xmlData)
        {
            if (String.IsNullOrEmpty(xmlData))
            {
                // Both null and "" are reported as ArgumentNullException; malformed XML throws
                // XmlException from LoadXml.
                throw new ArgumentNullException("xmlData");
            }
            XmlDocument retValue = new XmlDocument();
            retValue.LoadXml(xmlData);
            return new ApiResult(retValue);
        }

        public override string ToString()
        {
            if (_responseData != null)
            {
                return _responseData.ToString();
            }
            return base.ToString();
        }

        public ApiResponse Get(string name)
        {
            return this[name];
        }

        public string Get(string name, string attrName)
        {
            return this[name, attrName];
        }
        /// <summary>
        /// Gets either the response data, or attribute with specific name of response named element as int
        /// (determined by xpath) or parameter default value in case that the attribute or element data cannot be parsed
        /// as an integer
        /// </summary>
        /// <param name="attributeName">Name of attribute, from which the integer value will be parsed. If empty, inner text of response element will be used.</param>        
        /// <param name="defValue">Parameter default value</param>
        /// <returns>Either response data or attribute data, or defValue</returns>
        public int Get(string attributeName, int defValue)
        {
            return _responseData.Get(attributeName, defValue);
        }
 
        /// <summary>
        /// Gets either the response data, or attribute with specific name of response named element as DateTime
        /// (determined by xpath) or parameter default value in case that the attribute or element data cannot be parsed
        /// as a DateTime
        /// </summary>
        /// <param name="attributeName">Name of attribute, from which the DateTime value will be parsed. If empty, inner text of response element will be used.</param>        
        /// <param name="defValue">Parameter default value</param>
        /// <returns>Either response data or attribute data, or defValue</returns>
        public DateTime Get(string attributeName, DateTime defValue)
        {
            return _responseData.Get(attributeName, defValue);
        }

        /// <summary>
        /// Get list of ApiResponse for element with specific name
        /// </summary>
        /// <param name="name">Name of element, for which the list of ApiResponse should be retrieved</param>
        /// <returns></returns>
        public ApiList GetList(string name)
        {
            return _responseData.GetList(name);
        }

        /// <summary>
        /// Gets the list of APiResponse for <Response> element
        /// </summary>
        /// <returns></returns>
        public ApiList GetList()
        {
            return _responseData.GetList();
        }   
    }
}
