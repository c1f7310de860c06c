/*
 * Records one call on a booking: who logged it, when, its direction option, its outcome and notes,
 * and the customer, driver or authorised contact involved, with linked history entries.
 */
using System;
using System.Collections.Generic;

#nullable disable

namespace ZENBENOR.Shared.Models
{
    public class CallLog
    {
        public CallLog()
        {
            Histories = new HashSet<History>();
        }

        public int Id { get; set; }
        public int LoggedById { get; set; }
        public DateTime Stamp { get; set; }
        public int DirectionId { get; set; }
        /// <summary>
        /// Nullable, so an unknown outcome stays apart from a failed one.
        /// </summary>
        public bool? Succesful { get; set; }
        public string Notes { get; set; }
        public string CommunicationWith { get; set; }
        public int BookingId { get; set; }
        /// <summary>
        /// All three party ids are optional, and nothing here requires exactly one of them to be
        /// set.
        /// </summary>
        public int? CustomerId { get; set; }
        public int? DriverId { get; set; }
        public int? AuthroisedContactId { get; set; }

        public virtual AuthorisedContact AuthroisedContact { get; set; }
        public virtual Booking Booking { get; set; }
        public virtual Customer Customer { get; set; }
        public virtual OptionValue Direction { get; set; }
        public virtual Driver Driver { get; set; }
        public virtual Login LoggedBy { get; set; }
        public virtual ICollection<History> Histories { get; set; }
    }
}
