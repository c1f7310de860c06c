/*
 * Notes an issue with one vehicle on one booking at a given time; both ids are required.
 */
using System;

#nullable disable

namespace ZENBENOR.Shared.Models
{
    public class CollectionIssue
    {
        public int Id { get; set; }
        public int BookingId { get; set; }
        public int VehicleId { get; set; }
        public DateTime Stamp { get; set; }
        public string Notes { get; set; }

        public virtual Booking Booking { get; set; }
        public virtual Vehicle Vehicle { get; set; }
    }
}
