/*
 * Holds one list entry as three strings (title, number and date-time text) plus layout state,
 * Bounds and Index, which callers set freely. The three strings are fixed once constructed, and
 * cloning and serialization carry only them, so a copy or a deserialized item starts with an empty
 * Bounds and an Index of 0.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Runtime.Serialization;
using System.Windows.Forms.Design;


namespace fax.Ui.Controls
{
    [DefaultProperty("Title")]
    [TypeConverter(typeof(FaxListBoxItemConverter))]
    [Serializable, ToolboxItem(false), DesignTimeVisible(false)]
    public class FaxListBoxItem : ICloneable, ISerializable
    {
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Localizable(true)]
        public string Title { get; private set; }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Localizable(true)]
        public string Number { get; private set; }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Localizable(true)]
        public string DateTimeDo { get; private set; }

        [Browsable(false)]
        public Rectangle Bounds { get; set; }
        [Browsable(false)]
        public int Index { get; set; }

        /// <summary>
        /// The three text values can only be set here or by the serialization constructor, because
        /// their setters are private.
        /// </summary>
        public FaxListBoxItem(string title, string number, string dateTime)
        {
            Title = title;
            Number = number;
            DateTimeDo = dateTime;
        }
        #region ICloneable Members
        public object Clone()
        {
            // Bounds and Index are not copied, so the clone starts with a default Rectangle and
            // Index 0.
            return new FaxListBoxItem(Title, Number, DateTimeDo);
        }
        #endregion
        #region ISerializable Members

        /// <summary>
        /// Reads back the keys written by GetObjectData; renaming a key in one method but not the
        /// other makes GetValue throw a SerializationException.
        /// </summary>
        public FaxListBoxItem(SerializationInfo info, StreamingContext context)
        {
            Title = (string)info.GetValue("Title", typeof(string));
            Number = (string)info.GetValue("Number", typeof(string));
            DateTimeDo = (string)info.GetValue("DateTimeDo", typeof(string));
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Title", Title);
            info.AddValue("Number", Number);
            info.AddValue("DateTimeDo", DateTimeDo);
        }

        #endregion

        public override string ToString()
        {
            // Example: Title "Office", Number "555" and DateTimeDo "10:30" give "Item: {Office 555
            // 10:30}"; a null string adds nothing between the spaces.
            return "Item: {" + Title + " " + Number + " " + DateTimeDo + "}";
        }
    }
}
