/*
 * Per-booking detail row inside a ProclaimMonitorLog run, joined by ProclaimMonitorLogId, with an
 * optional free-text Outcome.
 */
namespace ZENBENOR.Shared.Models;

public partial class ProclaimMonitorLogInfo
{
    public int Id { get; set; }

    public int ProclaimMonitorLogId { get; set; }

    public int BookingId { get; set; }

    public string? Outcome { get; set; }

    public virtual Booking Booking { get; set; } = null!;

    public virtual ProclaimMonitorLog ProclaimMonitorLog { get; set; } = null!;
}
