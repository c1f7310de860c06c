/*
 * Exercises ORADB's query and save helpers on a fresh TestDb database for each test, because xUnit
 * makes a new instance, and so a new db, per test. Most tests add rows with SaveChanges, call one
 * helper and compare its result with the rows they expect. GetLatestFailedLogs runs on an
 * in-memory list instead.
 */
using Microsoft.EntityFrameworkCore;
using Xunit;
using ZENBENOR.Shared;
using ZENBENOR.Shared.Functions;
using ZENBENOR.Shared.Models;
using static ZENBENOR.Tests.Shared.TestDb;

namespace ZENBENOR.Tests.Shared
{
    public class ORADBExtTests
    {
        private readonly ORADB db = Create();

        /// <summary>
        /// Saves at once so the returned row carries its database Id; VehicleId is always 1.
        /// </summary>
        private VehicleBooking AddVehicleBooking(int bookingID, int reason, DateTime start, bool cancelled = false)
        {
            var vb = new VehicleBooking { VehicleId = 1, BookingId = bookingID, ReasonId = reason, StartDate = start, Cancelled = cancelled, CreatedStamp = DateTime.Now };
            db.VehicleBookings.Add(vb);
            db.SaveChanges();
            return vb;
        }

        [Fact]
        public void SaveWritesOneAuditRowPerChangedFieldAndNoneForAnUnchangedOne()
        {
            var booking = db.Bookings.Find(1);
            booking.StatusId = 96;
            booking.AdditionalInfo = "Needs a ramp";
            // StatusId goes from 1 to 96, and AdditionalInfo goes from null, recorded as an empty
            // OldValue, to the new text. That gives two audit rows, compared here in field name
            // order.
            Assert.True(db.Save(1, 1));

            var rows = db.AuditTrails.OrderBy(x => x.FieldName).ToList();
            Assert.Equal(new[] { "AdditionalInfo", "StatusId" }, rows.Select(x => x.FieldName));
            Assert.Equal(("Booking", 1, 1, "1", "96"), (rows[1].TableName, rows[1].RelationId, rows[1].BookingId, rows[1].OldValue, rows[1].NewValue));
            Assert.Equal(("", "Needs a ramp", 1), (rows[0].OldValue, rows[0].NewValue, rows[0].CreatedById));

            // Booking 2 is marked Modified with no value changed, so Save still returns true but
            // writes no audit row, and the count stays at 2.
            db.Bookings.Attach(db.Bookings.Find(2)).State = EntityState.Modified;
            Assert.True(db.Save(1, 2));
            Assert.Equal(2, db.AuditTrails.Count());
        }

        [Fact]
        public void GetActiveRateIsTheLatestRateAlreadyStarted()
        {
            // Vehicle 1 already has a rate from 30 days ago. Of the three rates, the latest one
            // not in the future, yesterday's 1500, wins.
            db.VehicleRates.Add(new VehicleRate { VehicleId = 1, AddedById = 1, InceptionDate = DateTime.Today.AddDays(-1), MonthlyCost = 1500m });
            db.VehicleRates.Add(new VehicleRate { VehicleId = 1, AddedById = 1, InceptionDate = DateTime.Today.AddDays(5), MonthlyCost = 1800m });
            db.SaveChanges();

            Assert.Equal(1500m, db.GetActiveRate(1).MonthlyCost);
        }

        [Fact]
        public void GetActiveVehiclesLeavesOutInactiveVehiclesAndVehicleTypes()
        {
            // Only vehicle 4 is made inactive in TestDb, and the result is 1 and 5 with or without
            // the true argument.
            Assert.Equal(new[] { 1, 5 }, db.GetActiveVehicles().Select(x => x.Id).Order());
            Assert.Equal(new[] { 1, 5 }, db.GetActiveVehicles(true).Select(x => x.Id).Order());
        }

        [Fact]
        public void GetNextBookingIsTheEarliestFromTodayWithItsReason()
        {
            // The row from three days ago is before today, so the reason-112 row on Day is the
            // earliest one that counts.
            AddVehicleBooking(1, 111, DateTime.Today.AddDays(-3));
            AddVehicleBooking(1, 111, Day.AddDays(5));
            var mot = AddVehicleBooking(1, 112, Day);
            // Clearing the tracker means GetNextBooking must load Reason itself, instead of having
            // it filled in from OptionValue rows still tracked from setup.
            db.ChangeTracker.Clear();

            var next = db.GetNextBooking(1);
            Assert.Equal((mot.Id, "Option 112"), (next.Id, next.Reason.DisplayValue));
            Assert.Null(db.GetNextBooking(5));
        }

        [Fact]
        public void GetBookingContactsListsTheCustomerContactsAndDriversWithoutACustomer()
        {
            db.AuthorisedContacts.Add(new AuthorisedContact { BookingId = 1, AddedById = 1, Forename = "Sam", Surname = "Lee" });
            db.Drivers.Add(new Driver { BookingId = 1, CreatedById = 1, Forenames = "Jo", Surname = "Ray" });
            // This driver is customer 1, Ann Lee, who already heads the list as the customer, so
            // the driver is left out. The order is customer, then authorised contact, then driver.
            db.Drivers.Add(new Driver { BookingId = 1, CreatedById = 1, CustomerId = 1, Forenames = "Ann", Surname = "Lee" });
            db.SaveChanges();

            var contacts = db.GetBookingContacts(1);
            Assert.Equal(new[] { Enums.BookingContactType.Customer, Enums.BookingContactType.AuthorisedContact, Enums.BookingContactType.Driver }, contacts.Select(x => x.ContactType));
            Assert.Equal(new[] { "Ann Lee", "Sam Lee", "Jo Ray" }, contacts.Select(x => x.Name));
        }

        [Fact]
        public void GetActiveVehicleBookingPrefersTheLatestHireOverAReservation()
        {
            // Booking 1's reservation starts latest, and its cancelled hire at Day + 9 is later
            // than Day + 5, yet the Day + 5 hire is the one expected. Booking 2 has only its
            // reservation, so that is returned.
            AddVehicleBooking(1, 1177, Day.AddDays(20));
            AddVehicleBooking(1, 111, Day);
            var latest = AddVehicleBooking(1, 111, Day.AddDays(5));
            AddVehicleBooking(1, 111, Day.AddDays(9), cancelled: true);
            var reservation = AddVehicleBooking(2, 1177, Day);

            Assert.Equal(latest.Id, db.GetActiveVehicleBooking(1).Id);
            Assert.Equal(reservation.Id, db.GetActiveVehicleBooking(2).Id);
        }

        [Fact]
        public void GetLatestFailedLogsSkipsALogWithNoOutcome()
        {
            var outbound = new OptionValue { DisplayValue = "Outbound" };
            var failed = new CallLog { Stamp = Day.AddHours(2), Succesful = false, Direction = outbound };
            // In time order the logs are successful, no outcome (Succesful left null) and failed;
            // only the failed one is expected back.
            var logs = new List<CallLog> { new CallLog { Stamp = Day, Succesful = true, Direction = outbound }, new CallLog { Stamp = Day.AddHours(1), Direction = outbound }, failed };

            Assert.Equal(new[] { failed }, logs.GetLatestFailedLogs());
        }

        [Fact]
        public void GetBookingsCountForCustomerCountsEndedHires()
        {
            // Both bookings belong to customer 1, but only booking 1 gets an end date, giving a
            // count of 1.
            db.Bookings.Find(1).HireEndedDate = DateTime.Today;
            db.SaveChanges();

            Assert.Equal(1, db.GetBookingsCountForCustomer(1));
        }
    }
}
