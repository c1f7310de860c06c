/*
 * Checks ChargesCalculator's arithmetic for a daily hire and a monthly hire against one fixed
 * rate. It also checks CSVBuilder's output, once from headers plus rows made by ToMailChimpCSVRow
 * and once from a raw row that needs quoting.
 */
using System.Text;
using Xunit;
using ZENBENOR.Shared;
using ZENBENOR.Shared.Functions;
using ZENBENOR.Shared.Models;

namespace ZENBENOR.Tests.Shared
{
    public class ChargesAndReportTests
    {
        /// <summary>
        /// The figures with VAT are 1.2 times those without, except the full deposit, which is 500
        /// either way.
        /// </summary>
        private static VehicleRate Rate() => new VehicleRate
        {
            DailyRate = 120m, DailyRateExcVat = 100m, HoldingDeposit = 50m, FullDeposit = 500m,
            FullDepositExcVat = 500m, MonthlyCost = 1200m, MonthlyCostExcVat = 1000m
        };

        [Fact]
        public void DailyRateChargesEveryStartedDayAndAddsTheDeposit()
        {
            // 09:00 on 1 January to 10:00 on 3 January is two days and an hour, so three started
            // days: 3 × 120 = 360 and 3 × 100 = 300. The total of 860 matches 360 plus the 500
            // full deposit, not the 50 holding deposit, and VAT is 860 − 800 = 60.
            var calc = new ChargesCalculator(new DateTime(2026, 1, 1, 9, 0, 0), new DateTime(2026, 1, 3, 10, 0, 0), Rate());
            calc.CalcCharges();

            Assert.Equal(3, calc.HireDays);
            Assert.Equal(360m, calc.HireCharges);
            Assert.Equal(300m, calc.HireChargesExcVAT);
            Assert.Equal(50m, calc.HoldingDeposit);
            Assert.Equal(860m, calc.Total);
            Assert.Equal(800m, calc.TotalExcVAT);
            Assert.Equal(60m, calc.TotalVAT);
        }

        [Fact]
        public void MonthlyRateComesFromTheRateAndWholeDaysCountExactly()
        {
            // Here the dates go to CalcCharges instead of the constructor. February 2026 has 28
            // days, and equal start and end dates give 0 days.
            var calc = new ChargesCalculator();
            calc.CalcCharges(new DateTime(2026, 2, 1), new DateTime(2026, 3, 1), Rate());

            Assert.Equal(28, calc.HireDays);
            Assert.Equal(1200m, calc.MonthlyRate);
            Assert.Equal(1000m, calc.MonthlyRateExcVAT);
            Assert.Equal(500m, calc.FullDepositExcVAT);
            Assert.Equal(0, ChargesCalculator.GetHireDays(new DateTime(2026, 1, 1), new DateTime(2026, 1, 1)));
        }

        [Fact]
        public void ConsentReportHasHeadersThenOneRowPerCustomer()
        {
            var customers = new List<Customer>
            {
                new Customer { EmailAddress = "ann@example.com", Forenames = "Ann", Surname = "Lee", Dob = new DateTime(1980, 3, 7), MarketingConsent = true },
                new Customer { Forenames = "Bob", Surname = "Ray, Jr", MarketingConsent = false }
            };

            byte[] csv = new CSVBuilder()
                .AddHeaders(new[] { "Email", "FirstName", "LastName", "Birthday", "Consent" })
                .AddRows(Ext.ToMailChimpCSVRow(customers))
                .Build();

            // The birthday is written as day/month and consent as Yes or No. A missing email or
            // birthday becomes an empty field, a surname holding a comma is quoted, and each line
            // ends in \n.
            Assert.Equal("Email,FirstName,LastName,Birthday,Consent\nann@example.com,Ann,Lee,07/03,Yes\n,Bob,\"Ray, Jr\",,No\n", Encoding.UTF8.GetString(csv));
        }

        [Fact]
        public void AddRowQuotesAValueHoldingACommaQuoteOrLineBreak()
        {
            byte[] csv = new CSVBuilder().AddRow("1 High St, Leeds", "The \"Van\"", "Line 1\nLine 2", "Plain").Build();

            // Inner quotes are doubled. This row ends in Environment.NewLine, while the
            // header-and-rows path above ends its lines in \n.
            Assert.Equal("\"1 High St, Leeds\",\"The \"\"Van\"\"\",\"Line 1\nLine 2\",Plain" + Environment.NewLine, Encoding.UTF8.GetString(csv));
        }
    }
}
