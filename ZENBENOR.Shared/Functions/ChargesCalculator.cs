/*
 * Works out hire charges for a date range from a VehicleRate. The dates and rate come from the
 * three-argument constructor or CalcCharges overload. CalcCharges then counts hire days and fills
 * the public totals, which hold only the latest calculation. Rate must be set before CalcCharges
 * runs.
 */
using ZENBENOR.Shared.Models;
using System;

namespace ZENBENOR.Shared.Functions
{
    public class ChargesCalculator
    {
        public int HireDays { get; set; }
        public decimal HireCharges { get; set; }
        public decimal HireChargesExcVAT { get; set; }
        public decimal HoldingDeposit { get; set; }
        public decimal FullDeposit { get; set; }
        public decimal FullDepositExcVAT { get; set; }
        public decimal Total { get; set; }
        public decimal TotalExcVAT { get; set; }
        public decimal TotalVAT { get; set; }
        public decimal MonthlyRate { get; set; }
        public decimal MonthlyRateExcVAT { get; set; }
        public VehicleRate Rate { get; set; }

        private DateTime _startDate;
        private DateTime _endDate;

        /// <summary>
        /// Constructor to calcualte charges
        /// </summary>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="rate"></param>
        public ChargesCalculator(DateTime startDate, DateTime endDate, VehicleRate rate)
        {
            _startDate = startDate;
            _endDate = endDate;
            Rate = rate;
        }

        /// <summary>
        /// With this constructor the dates stay at DateTime.MinValue, so CalcHireDays gives 0
        /// unless dates are set through an overload.
        /// </summary>
        public ChargesCalculator()
        {
        }

        public void CalcCharges(DateTime startDate, DateTime endDate, VehicleRate rate)
        {
            _startDate = startDate;
            _endDate = endDate;
            Rate = rate;

            CalcCharges();
        }

        public void CalcCharges()
        {
            // Calculate the hire days based on the dates set
            CalcHireDays();

            // Based on the hire days, calculate the hire charges
            HireCharges = HireDays * Rate.DailyRate;
            HireChargesExcVAT = HireDays * Rate.DailyRateExcVat;
            HoldingDeposit = Rate.HoldingDeposit;
            FullDeposit = Rate.FullDeposit;
            FullDepositExcVAT = Rate.FullDepositExcVat;
            // Example: 3 days at DailyRate 60 and DailyRateExcVat 50 with FullDeposit 500 give
            // HireCharges 180, HireChargesExcVAT 150, Total 680, TotalExcVAT 650 and TotalVAT 30.
            Total = HireCharges + FullDeposit;
            TotalExcVAT = HireChargesExcVAT + FullDeposit;
            TotalVAT = Total - TotalExcVAT;
            MonthlyRate = Rate.MonthlyCost;
            MonthlyRateExcVAT = Rate.MonthlyCostExcVat;
        }

        public void CalcHireDays(DateTime startDate, DateTime endDate)
        {
            _startDate = startDate;
            _endDate = endDate;

            CalcHireDays();
        }

        public void CalcHireDays()
        {
            HireDays = GetHireDays(_startDate, _endDate);
        }

        /// <summary>
        /// Any part of a day counts as a whole day. For 25 hours, 1500 minutes / 1440 gives 1, plus
        /// 1 for the remainder, so the result is 2. Exactly 48 hours gives 2, and an end before the
        /// start gives 0 or less.
        /// </summary>
        public static int GetHireDays(DateTime startDate, DateTime endDate)
        {
            int result = 0;

            double minutes = (endDate - startDate).TotalMinutes;
            result = ((int)minutes) / 1440;
            if(minutes % 1440 > 0)
                result++;

            return result;
        }
    }
}
