/*
 * Entity row for a booking's subscription with a start date and a nullable end date. It owns its
 * SubscriptionPayment rows and the SubscriptionRunLog entries recorded against it.
 */
using System;
using System.Collections.Generic;

namespace ZENBENOR.Shared.Models;

public partial class Subscription
{
    public int Id { get; set; }

    public int BookingId { get; set; }

    public DateTime StartDate { get; set; }

    public DateTime? EndDate { get; set; }

    public virtual Booking Booking { get; set; } = null!;

    public virtual ICollection<SubscriptionPayment> SubscriptionPayments { get; set; } = new HashSet<SubscriptionPayment>();

    public virtual ICollection<SubscriptionRunLog> SubscriptionRunLogs { get; set; } = new HashSet<SubscriptionRunLog>();
}
