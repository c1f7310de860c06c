/*
 * Builds the starting database for the Shared tests. Each Create call gives a separate database,
 * and Day gives every test the same date ten days ahead, so the dates they book fall after today.
 */
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using ZENBENOR.Shared.Models;

namespace ZENBENOR.Tests.Shared
{
    /// <summary>
    /// An ORADB on a private in-memory SQLite database built by EnsureCreated, holding option
    /// values 1-200 and 1177-1220, login 1, customer 1, vehicles 1-5 with rate 1 each (1 and 5 active),
    /// and bookings 1 and 2 on vehicle 1.
    /// </summary>
    internal static class TestDb
    {
        /// <summary>
        /// This is set once when the type is first used, so every test in the run compares against
        /// the same day.
        /// </summary>
        public static readonly DateTime Day = DateTime.Today.AddDays(10);

        public static ORADB Create(bool vatExempt = false)
        {
            // An in-memory SQLite database lives only while its connection stays open, so the
            // connection is opened here, before the context and EnsureCreated use it.
            var connection = new SqliteConnection("Data Source=:memory:");
            connection.Open();
            var db = new ORADB(new DbContextOptionsBuilder<ORADB>().UseSqlite(connection).Options);
            db.Database.EnsureCreated();
            // The range 1177 to 1220 is 44 values. Each DisplayValue is "Option" followed by the
            // id, which is the text tests compare against.
            db.OptionValues.AddRange(Enumerable.Range(1, 200).Concat(Enumerable.Range(1177, 44)).Select(i => new OptionValue { Id = i, OptionName = "Test", DisplayValue = $"Option {i}", Active = true }));
            db.AccessGroups.Add(new AccessGroup { Id = 1, GroupName = "Staff", Active = true });
            db.Logins.Add(new Login { Id = 1, AddedById = 1, StatusId = 1, AccessGroupId = 1, EmailAddress = "staff@example.com", Code = "", Pwd = "", Salt = "" });
            db.Customers.Add(new Customer { Id = 1, Forenames = "Ann", Surname = "Lee", AddressLine1 = "1 High St", Postcode = "AB1 2CD", MobileNumber = "07000", Vatexempt = vatExempt });
            for (int i = 1; i <= 5; i++)
            {
                // Only vehicle 4 is inactive. Each rate started 30 days ago at 1200 with VAT and
                // 1000 without.
                db.Vehicles.Add(new Vehicle { Id = i, Vrn = $"VRN{i}", VehicleMake = "Ford", VehicleModel = "Transit", Active = i != 4, VehicleTypeId = 1, AddedStamp = DateTime.Now });
                db.VehicleRates.Add(new VehicleRate { Id = i, VehicleId = i, AddedById = 1, InceptionDate = DateTime.Today.AddDays(-30), MonthlyCost = 1200m, MonthlyCostExcVat = 1000m });
            }
            for (int i = 1; i <= 2; i++)
            {
                db.Bookings.Add(new Booking { Id = i, CustomerId = 1, VehicleId = 1, RateId = 1, StatusId = 1, FileTypeId = 1, BusOrInd = 1, CreatedStamp = DateTime.Now, CreateProclaimCase = true });
            }
            db.SaveChanges();
            return db;
        }
    }
}
