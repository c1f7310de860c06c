/*
 * Entity row for a message sent under a booking by a Login to ToNumber, optionally tied to a
 * Customer or described by OtherNumberInfo. SentStamp and TwillioId are nullable, and History rows
 * can reference it.
 */
using System;
using System.Collections.Generic;

namespace ZENBENOR.Shared.Models;

public partial class Sm
{
    public int Id { get; set; }

    public int BookingId { get; set; }

    public int SentById { get; set; }

    public string ToNumber { get; set; } = null!;

    public string Message { get; set; } = null!;

    public DateTime? SentStamp { get; set; }

    public string? TwillioId { get; set; }

    public int? CustomerId { get; set; }

    public string? OtherNumberInfo { get; set; }

    public virtual Booking Booking { get; set; } = null!;

    public virtual Customer? Customer { get; set; }

    public virtual Login SentBy { get; set; } = null!;

    public virtual ICollection<History> Histories { get; set; } = new HashSet<History>();
}
