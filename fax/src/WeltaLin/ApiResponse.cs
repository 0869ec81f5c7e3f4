using System;
using System.Globalization;
using System.Runtime.Serialization;
using System.Xml;

namespace WeltaLin
{
    /// <summary>
    /// One element of the API response; child elements are reached by relative XPath
    /// and values are read from attributes
    /// </summary>
    [Serializable]
    public class ApiResponse : IResponseDataAccess, ISerializable
    {
        //the wrapped element; XmlElement is not serializable, so its XML text is stored instead
        private XmlElement _element;

        /// <summary>
        /// Gets the wrapped XML element
        /// </summary>
        public XmlElement XmlResponse
        {
            get { return _element; }
        }

        public ApiResponse(XmlElement e)
        {
            _element = e;
        }

        protected ApiResponse(SerializationInfo info, StreamingContext context)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(info.GetString("xml"));
            _element = doc.DocumentElement;
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("xml", _element.OuterXml);
        }

        /// <summary>
        /// Gets the child element at the relative xpath, or null if there is none
        /// </summary>
        public ApiResponse this[string name]
        {
            get
            {
                XmlElement e = _element.SelectSingleNode(name) as XmlElement;
                return e == null ? null : new ApiResponse(e);
            }
        }

        /// <summary>
        /// Gets the attribute of the element at the relative xpath, its inner text if attrName is empty,
        /// or "" if there is none
        /// </summary>
        public string this[string name, string attrName]
        {
            get
            {
                ApiResponse e = this[name];
                if (e == null)
                {
                    return "";
                }
                return e.Get(attrName, "");
            }
        }

        public ApiResponse Get(string name)
        {
            return this[name];
        }

        /// <summary>
        /// Gets the attribute of this element (its inner text if attributeName is empty) or defValue
        /// </summary>
        public string Get(string attributeName, string defValue)
        {
            if (String.IsNullOrEmpty(attributeName))
            {
                return _element.InnerText;
            }
            return _element.HasAttribute(attributeName) ? _element.GetAttribute(attributeName) : defValue;
        }

        public int Get(string attributeName, int defValue)
        {
            int value;
            return int.TryParse(Get(attributeName, ""), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defValue;
        }

        public DateTime Get(string attributeName, DateTime defValue)
        {
            DateTime value;
            return DateTime.TryParse(Get(attributeName, ""), CultureInfo.InvariantCulture, DateTimeStyles.None, out value) ? value : defValue;
        }

        /// <summary>
        /// Gets the list of the element at the relative xpath; empty if there is none
        /// </summary>
        public ApiList GetList(string name)
        {
            XmlElement e = _element.SelectSingleNode(name) as XmlElement;
            return new ApiList(e ?? _element.OwnerDocument.CreateElement("list"));
        }

        /// <summary>
        /// Gets the list of the children of this element
        /// </summary>
        public ApiList GetList()
        {
            return new ApiList(_element);
        }

        public override string ToString()
        {
            return _element.OuterXml;
        }
    }
}
