/*
 * Checks that SubscriptionManager adds the next monthly payment at the vehicle's active rate, with
 * or without VAT. It also checks the refusal when the subscription has ended or the last payment
 * was not taken. Subscribed builds the database that each case starts from.
 */
using Xunit;
using ZENBENOR.Shared.Functions;
using ZENBENOR.Shared.Models;
using static ZENBENOR.Tests.Shared.TestDb;

namespace ZENBENOR.Tests.Shared
{
    public class SubscriptionManagerTests
    {
        /// <summary>Booking 1 hires vehicle 5 on subscription 1, which has one payment.</summary>
        private static ORADB Subscribed(bool vatExempt = false, DateTime? ended = null, bool taken = true)
        {
            var db = Create(vatExempt);
            db.VehicleBookings.Add(new VehicleBooking { VehicleId = 5, BookingId = 1, ReasonId = 111, StartDate = Day, CreatedStamp = DateTime.Now });
            db.Subscriptions.Add(new Subscription { Id = 1, BookingId = 1, StartDate = Day, EndDate = ended });
            db.SubscriptionPayments.Add(new SubscriptionPayment { BookingId = 1, SubscriptionId = 1, DueOn = Day, Amount = 1200, TakenStamp = taken ? Day : null });
            db.SaveChanges();
            return db;
        }

        [Theory]
        [InlineData(false, 1200.0)]
        [InlineData(true, 1000.0)]
        public void AddNextMonthsPaymentChargesTheActiveRate(bool vatExempt, double amount)
        {
            using var db = Subscribed(vatExempt);
            using (var manager = new SubscriptionManager(1, db))
            {
                Assert.True(manager.AddNextMonthsPayment(1));
                // After a short month the payment goes back to the first payment's day.
                Assert.Equal(new DateTime(2027, 3, 31), manager.GetNextPaymentDate(new DateTime(2027, 2, 28), 31));
            }

            // This is read after the manager is disposed: payment 2, not yet taken, due one month
            // after the first.
            var next = db.SubscriptionPayments.OrderBy(x => x.Id).Last();
            Assert.Equal((2, amount, (DateTime?)null, Day.AddMonths(1)), (next.Id, next.Amount, next.TakenStamp, next.DueOn));
        }

        [Theory]
        [InlineData(true, true, "The subscription is no longer active")]
        [InlineData(false, false, "The last payment has not been processed. Cannot add a new payment")]
        public void AddNextMonthsPaymentRefusesAClosedSubscriptionOrAnUntakenLastPayment(bool ended, bool taken, string error)
        {
            // An end date of Day closes the subscription, and a null TakenStamp leaves the last
            // payment unprocessed.
            using var db = Subscribed(ended: ended ? Day : null, taken: taken);
            using (var manager = new SubscriptionManager(1, db))
            {
                Assert.False(manager.AddNextMonthsPayment(1));
                Assert.Equal(error, manager.LastError.Message);
            }

            // A refusal adds no payment, so only the one from Subscribed remains.
            Assert.Equal(1, db.SubscriptionPayments.Count());
        }
    }
}
