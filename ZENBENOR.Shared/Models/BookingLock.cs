/*
 * Marks a booking as locked by one login at a stamped time; nothing here releases or expires the
 * lock.
 */
using System;

#nullable disable

namespace ZENBENOR.Shared.Models
{
    public class BookingLock
    {
        public int Id { get; set; }
        public int BookingId { get; set; }
        public int LockedById { get; set; }
        public DateTime Stamp { get; set; }

        public virtual Booking Booking { get; set; }
        public virtual Login LockedBy { get; set; }
    }
}
