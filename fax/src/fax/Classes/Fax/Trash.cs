/*
 * Deleted-fax entry built through ProcessedFax that reads every date it might have and leaves the
 * missing ones at default(DateTime). Title and FaxNumber come from its own name and number fields.
 */
using System;
using WeltaLin;
using fax.Classes.Fax.Base;

namespace fax.Classes.Fax
{
    /// <summary>
    /// A deleted fax, received or sent; the dates it lacks stay default.
    /// </summary>
    public sealed class Trash : ProcessedFax
    {
        public string Number { get; private set; }
        public string Name { get; private set; }
        public DateTime Received { get; private set; }
        public DateTime Sent { get; private set; }
        public DateTime Created { get; private set; }
        public override string Title { get { return Name; } }
        public override string FaxNumber { get { return Number; } }
        /// <summary>
        /// Uses the first date that is set, in the order received, sent, created. A deleted sent
        /// fax without received shows its send time; with no dates at all, default equals
        /// DateTime.MinValue, so Date is empty.
        /// </summary>
        public override DateTime Timestamp { get { return Received != default(DateTime) ? Received : Sent != default(DateTime) ? Sent : Created; } }

        public Trash(ApiResponse fax) : base(fax)
        {
            Number = fax.Get("formatted_number", "");
            Name = fax.Get("name", "");
            Received = fax.Get("received", default(DateTime));
            Sent = fax.Get("sent", default(DateTime));
            Created = fax.Get("created", default(DateTime));
        }

        public override string GetDetailsEvent()
        {
            return "trashdetails";
        }
    }
}
