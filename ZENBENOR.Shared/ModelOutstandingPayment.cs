/*
 * Describes a payment still owed: what it is for, the linked vehicle booking when there is one,
 * and the amount as total, net and VAT.
 */
using static ZENBENOR.Shared.Functions.Enums;
using ZENBENOR.Shared.Models;

namespace ZENBENOR.Shared
{
    public class ModelOutstandingPayment
    {
        public TransactionFor TransactionFor { get; set; }

        // If the transaction type is VEHILCE BOOKING
        public VehicleBooking? VehicleBooking { get; set; }
        public decimal Total { get; set; }
        public decimal TotalExcVAT { get; set; }
        public decimal VAT { get; set; }
    }
}
