/*
 * Entity row recording a required Outcome text for one booking and subscription within a
 * SubscriptionRun, joined by the three foreign key ids.
 */
namespace ZENBENOR.Shared.Models;

public partial class SubscriptionRunLog
{
    public int Id { get; set; }

    public int SubscriptionRunId { get; set; }

    public int BookingId { get; set; }

    public int SubscriptionId { get; set; }

    public string Outcome { get; set; } = null!;

    public virtual Booking Booking { get; set; } = null!;

    public virtual Subscription Subscription { get; set; } = null!;

    public virtual SubscriptionRun SubscriptionRun { get; set; } = null!;
}
