using System.Net.Http.Headers;
using System.Text;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using ZENBENOR.Shared.Models;

namespace ZENBENOR.Tests.Server
{
    /// <summary>
    /// The server on a database and documents folder of its own, with the staff login signed in and
    /// one booking of a customer born on 1 May 1980 at ZZ1 1AA, as AuthTests starts it. Files go to
    /// Azurite.
    /// </summary>
    public sealed class Office : IDisposable
    {
        public const string Token = "staff-session";
        private readonly string _dir = Directory.CreateTempSubdirectory().FullName;
        public readonly WebApplicationFactory<Program> App;
        public readonly HttpClient Http;
        public readonly int BookingID, CustomerID;

        public Office()
        {
            App = new WebApplicationFactory<Program>().WithWebHostBuilder(b => b.UseSetting("ConnectionStrings:ORADB", "Data Source=" + Path.Combine(_dir, "test.db"))
                .UseSetting("EditableDocs", Path.Combine(_dir, "docs")));
            Http = App.CreateClient();
            var booking = Db(db =>
            {
                var admin = db.Logins.First();
                (admin.SessionId, admin.SessionExpiry) = (Token, DateTime.Now.AddHours(1));
                var rate = db.VehicleRates.First(x => x.VehicleId == 5);
                var b = new Booking
                {
                    Customer = new Customer { Title = "Ms", Forenames = "Alex", Surname = "Sample", MobileNumber = "07700900123", EmailAddress = "alex@example.com", Dob = new DateTime(1980, 5, 1), AddressLine1 = "1 Example Court", Postcode = "ZZ1 1AA" },
                    VehicleId = 5, RateId = rate.Id, StatusId = 95, FileTypeId = 1192, BusOrInd = 56, StartDate = DateTime.Today, EndDate = DateTime.Today.AddDays(7), CreatedStamp = DateTime.Now
                };
                db.Bookings.Add(b);
                db.SaveChanges();
                return b;
            });
            (BookingID, CustomerID) = (booking.Id, booking.CustomerId);
        }

        public T Db<T>(Func<ORADB, T> work)
        {
            using var scope = App.Services.CreateScope();
            return work(scope.ServiceProvider.GetRequiredService<ORADB>());
        }

        public async Task<T> Post<T>(string url, object body, string token = Token)
        {
            var msg = new HttpRequestMessage(body == null ? HttpMethod.Get : HttpMethod.Post, url);
            if (body != null) msg.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            if (token != null) msg.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            return JsonConvert.DeserializeObject<T>(await (await Http.SendAsync(msg)).Content.ReadAsStringAsync());
        }

        public void Dispose()
        {
            App.Dispose();
            Directory.Delete(_dir, true);
        }
    }
}
