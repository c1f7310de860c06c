/*
 * Records one change as a table name, a field name and old and new text values, tied to a booking
 * and optionally to the login that made it.
 */
using System;

#nullable disable

namespace ZENBENOR.Shared.Models
{
    public class AuditTrail
    {
        public int Id { get; set; }
        public int? CreatedById { get; set; }
        public DateTime CreatedStamp { get; set; }
        public string TableName { get; set; }
        public string FieldName { get; set; }
        public string OldValue { get; set; }
        public string NewValue { get; set; }
        public int RelationId { get; set; }
        public int BookingId { get; set; }

        public virtual Booking Booking { get; set; }
        public virtual Login CreatedBy { get; set; }
    }
}
