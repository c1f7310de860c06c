/*
 * Entity row logging one call made for a booking: the API name, the payload sent, and an optional
 * response.
 */
using System;

namespace ZENBENOR.Shared.Models;

public partial class ProclaimSyncLog
{
    public int Id { get; set; }

    public DateTime Stamp { get; set; }

    public int BookingId { get; set; }

    public string Payload { get; set; } = null!;

    public string? Response { get; set; }

    public string Apiname { get; set; } = null!;

    public virtual Booking Booking { get; set; } = null!;
}
