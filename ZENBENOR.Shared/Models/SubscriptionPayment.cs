/*
 * Entity row for one amount due under a Subscription on DueOn. It has nullable fields for when the
 * amount was taken, the linked MoneyTransaction, card authorisation details and the last edit.
 */
using System;

namespace ZENBENOR.Shared.Models;

public partial class SubscriptionPayment
{
    public int Id { get; set; }

    /// <summary>
    /// BookingId is stored alongside SubscriptionId, so the row also links to the booking directly.
    /// </summary>
    public int BookingId { get; set; }

    public int SubscriptionId { get; set; }

    public DateTime DueOn { get; set; }

    public double Amount { get; set; }

    public DateTime? TakenStamp { get; set; }

    public int? MoneyTransactionId { get; set; }

    public string? CardAuthorisationId { get; set; }

    public int? EditedById { get; set; }

    public DateTime? EditedStamp { get; set; }

    public string? CardAuthorisationLast4Digits { get; set; }

    public virtual Booking Booking { get; set; } = null!;

    public virtual Login? EditedBy { get; set; }

    public virtual MoneyTransaction? MoneyTransaction { get; set; }

    public virtual Subscription Subscription { get; set; } = null!;
}
