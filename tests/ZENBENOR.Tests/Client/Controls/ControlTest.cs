using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using ZENBENOR.Client.Functions;
using ZENBENOR.Client.Shared;
using ZENBENOR.Shared.Models;
using ZENBENOR.Tests.Server;

namespace ZENBENOR.Tests.Client.Controls
{
    /// <summary>
    /// The server on a real port (its stand-ins are called over HTTP by the shared helpers), on a
    /// database, documents folder and blob container of its own, with a signed-in staff session
    /// and one booking.
    /// </summary>
    public sealed class ServerApp : IDisposable
    {
        private readonly string _dir = Directory.CreateTempSubdirectory().FullName;
        public readonly WebApplicationFactory<Program> App;
        public readonly HttpClient Http;
        public readonly string Token = Guid.NewGuid().ToString();
        public readonly int BookingID;

        public ServerApp()
        {
            App = TestServer.OnDatabase(Path.Combine(_dir, "test.db")).WithWebHostBuilder(b => b.UseSetting("Urls", "http://127.0.0.1:0"));
            App.UseKestrel();
            App.StartServer();
            Http = App.CreateClient();
            Http.DefaultRequestHeaders.Authorization = new("Bearer", Token);
            using var scope = App.Services.CreateScope();
            var db = scope.ServiceProvider.GetRequiredService<ORADB>();
            var admin = db.Logins.First();
            admin.SessionId = Token;
            admin.SessionExpiry = DateTime.Now.AddHours(1);
            var customer = new Customer { Title = "Ms", Forenames = "Alex", Surname = "Sample", AddressLine1 = "1 Example Court", AddressLine2 = "Sampleton", Postcode = "ZZ1 1AA" };
            var rate = db.VehicleRates.First();
            var booking = new Booking { Customer = customer, VehicleId = rate.VehicleId, RateId = rate.Id, StatusId = 98, FileTypeId = 1192, BusOrInd = 56, StartDate = DateTime.Today, EndDate = DateTime.Today.AddDays(7), CreatedStamp = DateTime.Now };
            db.Bookings.Add(booking);
            db.SaveChanges();
            BookingID = booking.Id;
        }

        public T Db<T>(Func<ORADB, T> read) => App.Db(read);

        public void Dispose()
        {
            App.Dispose();
            Directory.Delete(_dir, true);
        }
    }

    /// <summary>
    /// A control rendered in the client's layout, with the client's services, over the real API
    /// of the server; the browser's local storage holds the staff session.
    /// </summary>
    public abstract class ControlTest : BunitContext
    {
        protected readonly ServerApp Server = new();

        protected ControlTest()
        {
            // The server answers over HTTP on a machine that may be busy.
            DefaultWaitTimeout = TimeSpan.FromSeconds(30);
            JSInterop.Mode = JSRuntimeMode.Loose;
            JSInterop.Setup<string>("localStorage.getItem", "zenbenorSession").SetResult(Server.Token);
            Services.AddSingleton(Server.Http);
            Services.AddScoped<ZENBENOR.Client.API.API>();
            Services.AddScoped<AuthStateProvider>();
            Services.AddScoped<ZENBENOR.Client.Functions.ZENBENOR>();
        }

        /// <summary>Returns once the control has had the layout sign in, as its user waits for the page.</summary>
        protected IRenderedComponent<ClientLayout> RenderInLayout(RenderFragment body)
        {
            var cut = Render<ClientLayout>(p => p.Add(x => x.Body, body));
            var zenbenor = Services.GetRequiredService<ZENBENOR.Client.Functions.ZENBENOR>();
            cut.WaitForState(() => zenbenor.API?.Login != null);
            // Lets the controls finish their own start, queued behind the sign-in, before the test acts.
            cut.InvokeAsync(() => { }).Wait();
            return cut;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            Server.Dispose();
        }
    }
}
