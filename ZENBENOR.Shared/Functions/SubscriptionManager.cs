/*
 * Adds the next monthly payment to an open-ended subscription inside a database transaction that
 * stays open until the manager is disposed. AddNextMonthsPayment checks that the subscription, its
 * latest payment and its vehicle booking allow a new charge. It then prices the charge from the
 * vehicle's active rate and dates it with GetNextPaymentDate. The outcome is recorded in
 * _lastRunSuccess, and Dispose commits on success or rolls back otherwise, so callers must dispose
 * the manager.
 */
using Microsoft.EntityFrameworkCore;
using ZENBENOR.Shared.Models;
using System;
using System.Linq;

namespace ZENBENOR.Shared.Functions
{
    public class SubscriptionManager : IDisposable
    {
        public static readonly int SubscriptionPaymentStartOffset = 4;

        private int _loginID;
        private ORADB _db;

        public Exception? LastError { get; private set; }



        private bool _disposedValue;
        /// <summary>
        /// Set by each AddNextMonthsPayment run, so only the latest run decides whether Dispose
        /// commits or rolls back.
        /// </summary>
        private bool _lastRunSuccess;

        public SubscriptionManager(int loginID, ORADB db)
        {
            _loginID = loginID;
            _db = db;
        }

        public bool AddNextMonthsPayment(int subscriptionID)
        {
            bool res = false;
            LastError = null;
            // Every early return below leaves res false, so the finally block marks the run failed
            // and Dispose rolls back.
            BeginDBTransaction();
            try
            {
                Subscription sub = _db.Subscriptions.Include(x => x.SubscriptionPayments).First(x => x.Id == subscriptionID);

                if (sub.EndDate.HasValue)
                {
                    LastError = new Exception("The subscription is no longer active");
                    return res;
                }

                // The latest payment by due date must have been taken before another one is
                // queued.
                SubscriptionPayment lastPayment = sub.SubscriptionPayments.Where(x => x.SubscriptionId == subscriptionID).OrderBy(x => x.DueOn).Last();

                if (!lastPayment.TakenStamp.HasValue)
                {
                    LastError = new Exception("The last payment has not been processed. Cannot add a new payment");
                    return res;
                }


                VehicleBooking? vb = _db.GetActiveVehicleBooking(sub.BookingId);
                if (vb == null)
                {
                    LastError = new Exception("No active vehicle booking");
                    return res;
                }

                VehicleRate rates = _db.GetActiveRate(vb.VehicleId);
                // A VAT-exempt customer is charged the rate's amount excluding VAT; everyone else
                // pays the full monthly cost.
                decimal charge = _db.Bookings.Include(x => x.Customer).First(x => x.Id == sub.BookingId).Customer.Vatexempt ? rates.MonthlyCostExcVat : rates.MonthlyCost;

                // The earliest payment fixes the day of the month that later payments aim for.
                int firstPaymentDay = _db.SubscriptionPayments.Where(x => x.SubscriptionId == subscriptionID).OrderBy(x => x.DueOn).First().DueOn.Day;

                SubscriptionPayment nextPayment = new()
                {
                    BookingId = sub.BookingId,
                    SubscriptionId = sub.Id,
                    DueOn = GetNextPaymentDate(lastPayment.DueOn, firstPaymentDay),
                    Amount = (double)charge
                };
                _db.SubscriptionPayments.Add(nextPayment);
                _db.SubscriptionPayments.Entry(nextPayment).State = EntityState.Added;

                res = _db.Save();

            }
            catch (Exception ex)
            {
                LastError = ex;
                res = false;
            }
            finally
            {
                _lastRunSuccess = res;
            }

            return res;
        }

        public DateTime GetNextPaymentDate(DateTime lastPaymentDate, int initialPaymentDay)
        {
            // A month on, on the first payment's day where the month has it, else on its last day.
            DateTime next = lastPaymentDate.AddMonths(1);
            // For example, a payment on the 28th of February with a first day of 31 becomes the
            // 28th of March, then moves forward 3 days to the 31st.
            return next.AddDays(Math.Min(initialPaymentDay, DateTime.DaysInMonth(next.Year, next.Month)) - next.Day);
        }


        private void BeginDBTransaction()
        {
            // An open transaction is reused, so a transaction started before this manager existed
            // is still committed or rolled back by Dispose.
            if (_db.Database.CurrentTransaction == null)
            {
                _db.Database.BeginTransaction();
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                if (disposing && _db.Database.CurrentTransaction != null)
                {
                    if (_lastRunSuccess)
                    {
                        _db.Database.CommitTransaction();
                    }
                    else
                    {
                        _db.Database.RollbackTransaction();
                    }
                }
                _disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
