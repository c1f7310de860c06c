/*
 * Pricing record for one vehicle, read by ChargesCalculator. DailyRate and DailyRateExcVat are
 * multiplied by hire days, while deposits and monthly costs are copied as they are.
 */
using System;
using System.Collections.Generic;

namespace ZENBENOR.Shared.Models
{
    public class VehicleRate
    {
        /// <summary>
        /// Bookings starts as an empty set, so it is not null on a new instance.
        /// </summary>
        public VehicleRate()
        {
            Bookings = new HashSet<Booking>();
        }

        public int Id { get; set; }
        public int VehicleId { get; set; }
        public decimal HoldingDeposit { get; set; }
        public decimal FullDeposit { get; set; }
        public decimal DailyRate { get; set; }
        public decimal DailyRateExcVat { get; set; }
        public int AddedById { get; set; }
        public DateTime AddedStamp { get; set; }
        public DateTime InceptionDate { get; set; }
        public decimal FullDepositExcVat { get; set; }
        public decimal MonthlyCost { get; set; }
        public decimal MonthlyCostExcVat { get; set; }

        public virtual Login AddedBy { get; set; }
        public virtual Vehicle Vehicle { get; set; }
        public virtual ICollection<Booking> Bookings { get; set; }
    }
}
