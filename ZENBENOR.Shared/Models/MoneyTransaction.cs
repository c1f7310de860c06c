/*
 * Describes one money amount tied to a required Booking and a required TransactionsFor option. It
 * also has optional links to a vehicle booking, an invoice file and the logins that took it,
 * requested its invoice or removed it. The constructor only gives SubscriptionPayments an empty
 * set. Removal is held as a Removed flag beside a separate id, stamp and comments, and nothing in
 * the class sets these together.
 */
using System;
using System.Collections.Generic;

namespace ZENBENOR.Shared.Models
{
    public class MoneyTransaction
    {
        public MoneyTransaction()
        {
            SubscriptionPayments = new HashSet<SubscriptionPayment>();
        }

        public int Id { get; set; }
        public int BookingId { get; set; }
        public int TransactionsForId { get; set; }
        /// <summary>
        /// Amount is a double, so it holds binary floating-point values: adding 0.1 and 0.2 gives
        /// 0.30000000000000004, and computed totals compared for equality can differ from the
        /// expected decimal figure.
        /// </summary>
        public double Amount { get; set; }
        public string? TransactionId { get; set; }
        public string? TransactionDescription { get; set; }
        public int? TakenById { get; set; }
        public DateTime TakenStamp { get; set; }
        public bool Vatincluded { get; set; }
        public bool IsReduced { get; set; }
        public string? ReducedNotes { get; set; }
        public string? Last4Digits { get; set; }
        public bool InvoiceRequested { get; set; }
        public int? InvoiceRequestById { get; set; }
        public DateTime? InvoiceRequestedStamp { get; set; }
        public int? InvoiceFileId { get; set; }
        public int? VehicleBookingId { get; set; }
        public bool Removed { get; set; }
        public int? RemovedById { get; set; }
        public DateTime? RemovedStamp { get; set; }
        public string? RemovedComments { get; set; }

        public virtual Booking Booking { get; set; } = null!;
        public virtual File? InvoiceFile { get; set; }
        public virtual Login? InvoiceRequestBy { get; set; }
        public virtual Login? RemovedBy { get; set; }
        public virtual Login? TakenBy { get; set; }
        public virtual OptionValue TransactionsFor { get; set; } = null!;
        public virtual VehicleBooking? VehicleBooking { get; set; }
        public virtual ICollection<SubscriptionPayment> SubscriptionPayments { get; set; }
    }
}
