/*
 * Sent-fax entry built through ProcessedFax that adds recipient name, send time, state and price.
 * Title shows the name and Timestamp the send time, so a missing sent attribute leaves Date empty.
 */
using System;
using System.Globalization;
using WeltaLin;
using fax.Classes.Fax.Base;

namespace fax.Classes.Fax
{
    /// <summary>
    /// A sent fax.
    /// </summary>
    public sealed class SentFaxes : ProcessedFax
    {
        public string RecipientName { get; private set; }
        public DateTime Sent { get; private set; }
        public string State { get; private set; }
        public double Price { get; private set; }
        public override string Title { get { return RecipientName; } }
        public override DateTime Timestamp { get { return Sent; } }

        public SentFaxes(ApiResponse fax) : base(fax)
        {
            RecipientName = fax.Get("name", "");
            Sent = fax.Get("sent", DateTime.MinValue);
            State = fax.Get("state", "");
            // Parsed with the invariant culture, so 1.5 reads the same under any locale; a missing
            // price reads as 0.
            Price = double.Parse(fax.Get("price", "0"), CultureInfo.InvariantCulture);
        }

        public override string GetDetailsEvent()
        {
            return "sentdetails";
        }
    }
}
