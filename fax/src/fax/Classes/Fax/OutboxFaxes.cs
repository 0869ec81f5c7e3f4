/*
 * Outbox entry that adds recipient name, creation time, state and price to the base fields. Its
 * Title is the name and its Timestamp the creation time, so an entry without created shows an
 * empty Date.
 */
using System;
using System.Globalization;
using WeltaLin;

namespace fax.Classes.Fax
{
    /// <summary>
    /// A fax waiting to be sent.
    /// </summary>
    public sealed class OutboxFaxes : Base.Fax
    {
        public string RecipientName { get; private set; }
        public DateTime Created { get; private set; }
        public string State { get; private set; }
        public double Price { get; private set; }
        public override string Title { get { return RecipientName; } }
        public override DateTime Timestamp { get { return Created; } }

        public OutboxFaxes(ApiResponse fax) : base(fax)
        {
            RecipientName = fax.Get("name", "");
            Created = fax.Get("created", DateTime.MinValue);
            State = fax.Get("state", "");
            // Parsed with the invariant culture, so 1.5 reads the same under any locale; a missing
            // price reads as 0.
            Price = double.Parse(fax.Get("price", "0"), CultureInfo.InvariantCulture);
        }

        public override string GetDetailsEvent()
        {
            return "outboxdetails";
        }
    }
}
