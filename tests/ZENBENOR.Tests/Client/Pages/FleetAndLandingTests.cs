/*
 * Checks the fleet list and the old admin landing page over seeded data, ten rows a page, and the
 * landing page's live updates. The two paging tests add rows with Db, sign in, render the page,
 * wait for the first ten body rows, then click Next Page and check the rest and the "Page x of y"
 * label. The third test builds its own API, navigation manager and session over a separate
 * ServerApp, so the page's SignalR hub reaches a real endpoint. Cutting the Line handler fails
 * only the page's API calls, and disposing the server then drops the hub. Both failures are read
 * from the Errors collection.
 */
using System.Reflection;
using System.Text.RegularExpressions;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.SignalR.Client;
using Xunit;
using ZENBENOR.Client.Functions;
using ZENBENOR.Client.Pages.Admin;
using ZENBENOR.Shared.API.BookingManagement;
using ZENBENOR.Shared.Models;
using ZENBENOR.Tests.Client.Controls;
using ZENBENOR.Tests.Client.Panels;
using ZENBENOR.Tests.Server;

namespace ZENBENOR.Tests.Client.Pages
{
    /// <summary>The fleet and the old landing page, ten rows a page.</summary>
    public class FleetAndLandingTests : PanelTestBase
    {
        /// <summary>
        /// Loose mode makes JS interop calls that have no setup return defaults instead of
        /// throwing, so the pages' script calls do not break the render.
        /// </summary>
        public FleetAndLandingTests() => JSInterop.Mode = JSRuntimeMode.Loose;

        /// <summary>
        /// Returns the text of the given cell of each body row. nth-child counts from 1, so on the
        /// fleet's second page Column(cut, 1) gives {"EX6 WAV", "EX7 WAV"}.
        /// </summary>
        private static string[] Column<T>(IRenderedComponent<T> cut, int column) where T : IComponent =>
            cut.FindAll($"tbody tr td:nth-child({column})").Select(x => x.TextContent).ToArray();

        [Fact]
        public async Task TheFleetPagesThroughEveryVehicleWithItsRate()
        {
            Db(db =>
            {
                // Seven vehicles are added. The title expects 12 in all, so five are already in
                // the seed, and the split is ten on page one and two on page two.
                for (var i = 1; i <= 7; i++)
                    db.Vehicles.Add(new Vehicle { Vrn = $"EX{i} WAV", VehicleMake = "Ford", VehicleModel = "Transit", VehicleTypeId = 4, AddedStamp = DateTime.Now, VehicleRates = { new VehicleRate { DailyRate = 99, AddedById = 1, InceptionDate = DateTime.Today } } });
                return db.SaveChanges();
            });
            await SignIn();
            var cut = Render<FleetLanding>();
            // The list loads asynchronously, so the row count is retried until ten rows show or
            // Wait runs out.
            cut.WaitForAssertion(() => Assert.Equal(10, cut.FindAll("tbody tr").Count), Wait);
            // The title attribute holds the total and the text holds the position: 12 rows at ten
            // a page makes two pages.
            Assert.Equal("Page 1 of 2", cut.Find("[title='12 vehicles']").TextContent);
            // The first row is a seeded vehicle, not an added one. Its rate is shown gross and
            // net, and 55.0 / 1.2 = 45.83.
            Assert.Equal(("MA24 WAV", "Small WAV", "£55.0 (£45.83 exc. VAT)", "Yes"), (Column(cut, 1)[0], Column(cut, 5)[0], Column(cut, 7)[0], Column(cut, 9)[0]));

            // The click runs through InvokeAsync so its handler runs on the renderer's dispatcher.
            await cut.InvokeAsync(() => cut.Find("[title='Next Page']").Click());
            // Only the last two added vehicles reach page two, so the added rows are listed after
            // the seeded ones.
            cut.WaitForAssertion(() => Assert.Equal(new[] { "EX6 WAV", "EX7 WAV" }, Column(cut, 1)), Wait);
            // Index 1 of column 9 is the EX7 row, and it reads No where the seeded first row read
            // Yes.
            Assert.Equal(("Page 2 of 2", "No"), (cut.Find("[title='12 vehicles']").TextContent, Column(cut, 9)[1]));
        }

        [Fact]
        public async Task TheOldLandingPagesThroughTheBookingsNewestFirstAndCountsAllOfToday()
        {
            Db(db =>
            {
                // Stamps fall one second as i grows: i = 3 gets midnight plus nine seconds and i =
                // 12 gets midnight itself. Newest first therefore lists the added rows in the
                // order they were added.
                for (var i = 3; i <= 12; i++)
                    db.Bookings.Add(new Booking { CustomerId = 1, VehicleId = 2, RateId = 1, StatusId = 98, FileTypeId = 1192, BusOrInd = 56, CreatedStamp = DateTime.Today.AddSeconds(12 - i), StartDate = Start });
                return db.SaveChanges();
            });
            await SignIn();
            var cut = Render<ZENBENORAdminLanding>();
            cut.WaitForAssertion(() => Assert.Equal(10, cut.FindAll("tbody tr").Count), Wait);
            // Booking 2 comes first, ahead of every added row, so it is newer than midnight plus
            // nine seconds.
            Assert.Equal(("Page 1 of 2", "2", "Ann Lee", "Small", "Open"), (cut.Find("[title='12 bookings']").TextContent, Column(cut, 1)[0], Column(cut, 2)[0], Column(cut, 4)[0], Column(cut, 5)[0]));
            // The card's text is spread over whitespace, which is collapsed before comparing. 11
            // of the 12 bookings count as today's.
            Assert.Equal("Bookings Today 11", Regex.Replace(cut.Find(".bookingsCardWrapper small").TextContent, @"\s+", " ").Trim());

            await cut.InvokeAsync(() => cut.Find("[title='Next Page']").Click());
            // Page two holds the midnight-stamped booking and then booking 1, the one not made
            // today.
            cut.WaitForAssertion(() => Assert.Equal(new[] { "12", "1" }, Column(cut, 1)), Wait);
            Assert.Equal("Page 2 of 2", cut.Find("[title='12 bookings']").TextContent);
        }

        /// <summary>Stands at the live server's address, so the page's hub connects to it.</summary>
        private sealed class At : NavigationManager
        {
            /// <summary>
            /// The base and current URI are both the live server's address, so relative URIs the
            /// page builds resolve against it.
            /// </summary>
            public At(Uri uri) => Initialize(uri.ToString(), uri.ToString());
            /// <summary>
            /// Navigation is ignored, so a redirect from the page neither throws nor changes the
            /// address.
            /// </summary>
            protected override void NavigateToCore(string uri, NavigationOptions options) { }
        }

        /// <summary>A connection to the server that can be cut.</summary>
        private sealed class Line() : DelegatingHandler(new HttpClientHandler())
        {
            /// <summary>
            /// While set, every request through this handler throws before it is sent. Only the
            /// HttpClient given to the API uses it, so the hub keeps its own connection.
            /// </summary>
            public bool Down;
            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken token) =>
                Down ? throw new HttpRequestException("No connection") : base.SendAsync(request, token);
        }

        /// <summary>Over a server on a port of its own, so the page's hub connects.</summary>
        [Fact]
        public async Task TheOldLandingShowsAFailedReloadAfterANewBookingAndAsksForARefreshOnceItsHubIsLost()
        {
            var live = new ServerApp();
            var line = new Line();
            var nav = new At(live.Http.BaseAddress);
            // The session the auth provider reads from localStorage is answered with the live
            // server's token, so the page's calls are signed in there.
            JSInterop.Setup<string>("localStorage.getItem", "zenbenorSession").SetResult(live.Token);
            var api = new ZENBENOR.Client.API.API();
            await api.Init(new HttpClient(line) { BaseAddress = live.Http.BaseAddress }, nav, new AuthStateProvider(JSInterop.JSRuntime));
            Zen.Init(nav, api, JSInterop.JSRuntime);
            Zen.SetBase(this);
            var cut = Render<ZENBENORAdminLanding>();
            // The hub is a private field of the page, read by reflection. The test waits for
            // Connected so the page is listening before the booking is created.
            var hub = typeof(ZENBENORAdminLanding).GetField("_hub", BindingFlags.NonPublic | BindingFlags.Instance);
            cut.WaitForState(() => (hub.GetValue(cut.Instance) as HubConnection)?.State == HubConnectionState.Connected, Wait);

            // The line is cut first. The booking itself is posted through live.Http, which does
            // not pass through Line, so it is created and the hub tells the page, whose reload
            // then fails.
            line.Down = true;
            await live.Http.Post<APIRespCreateBooking>("api/bookingmanagement/CreateBooking", new APIReqCreateBooking { Customer = new Customer { Title = "Ms", Forenames = "Ann", Surname = "New", Postcode = "M1 1AA" },
                Booking = new Booking { VehicleId = 2, FileTypeId = 1192, BusOrInd = 56, StartDate = Start, EndDate = Start.AddDays(7) } });
            // The hub's calls come from outside the renderer, so the list is watched rather than the markup.
            Assert.True(SpinWait.SpinUntil(() => Errors.Contains("error"), Wait));

            // Disposing the server ends the hub connection, which the page reports as lost.
            live.Dispose();
            Assert.True(SpinWait.SpinUntil(() => Errors.Contains("Connection lost, please refresh"), Wait));
        }
    }
}
