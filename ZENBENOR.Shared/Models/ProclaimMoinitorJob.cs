/*
 * Entity row tying one booking to a monitor type option, with the time it was added and a nullable
 * completion time.
 */
using System;

namespace ZENBENOR.Shared.Models;

public partial class ProclaimMoinitorJob
{
    public int Id { get; set; }

    public int BookingId { get; set; }

    public int MonitorTypeId { get; set; }

    public DateTime AddedStamp { get; set; }

    public DateTime? CompletedStamp { get; set; }

    public virtual Booking Booking { get; set; } = null!;

    public virtual OptionValue MonitorType { get; set; } = null!;
}
