using System;
using System.Collections;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;

namespace WeltaLin
{
    /// <summary>
    /// List of ApiResponse made of the child elements of one element;
    /// a child with type="list" is itself an ApiList
    /// </summary>
    [Serializable]
    public class ApiList : ApiResponse, IEnumerable
    {
        public ApiList(XmlElement e)
            : base(e)
        {
        }

        protected ApiList(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        private XmlElement[] Items
        {
            get { return XmlResponse.ChildNodes.OfType<XmlElement>().ToArray(); }
        }

        /// <summary>
        /// Gets the number of child elements
        /// </summary>
        public int Count
        {
            get { return Items.Length; }
        }

        /// <summary>
        /// Gets the child element at index; throws IndexOutOfRangeException past the end
        /// </summary>
        public ApiResponse this[int index]
        {
            get
            {
                XmlElement e = Items[index];
                return e.GetAttribute("type") == "list" ? new ApiList(e) : new ApiResponse(e);
            }
        }

        public IEnumerator GetEnumerator()
        {
            return new ApiListEnumerator(this);
        }
    }
}
