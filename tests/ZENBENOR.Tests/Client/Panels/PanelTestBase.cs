/*
 * Base class for bUnit panel tests that runs the real server on a database file of its own and
 * seeds one customer with two bookings. The order of calls matters: SignIn must come before Open
 * or Show, because it gives Zen the API, the navigation manager and the session. Open loads a new
 * model from the server each time, and Show renders a panel over that model. The class is also its
 * own ILayout, so every message box goes into Errors and every yes/no modal answers yes. Dispose
 * stops the server, then removes the database file and its .docs folder.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using ZENBENOR.Client.Controls.ActionBar;
using ZENBENOR.Client.Controls.Selrora;
using ZENBENOR.Client.Functions;
using ZENBENOR.Client.Pages.Bookings;
using ZENBENOR.Client.Shared;
using ZENBENOR.Shared.Models;
using ZENBENOR.Tests.Server;
using Auth = ZENBENOR.Client.API.Controllers.Auth;

namespace ZENBENOR.Tests.Client.Panels
{
    /// <summary>
    /// Renders booking panels against the server on a database, documents folder and blob
    /// container of its own, signed in as the seeded staff login; the layout answers yes to every
    /// question and keeps the errors shown.
    /// Customer 1 holds booking 1 (closure and handler review requested) and, opened later, booking 2.
    /// </summary>
    public abstract class PanelTestBase : BunitContext, ILayout
    {
        /// <summary>
        /// A new Guid names each database, so instances running side by side never share data.
        /// </summary>
        private readonly string _db = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
        private readonly WebApplicationFactory<Program> _app;
        protected readonly ZENBENOR.Client.Functions.ZENBENOR Zen = new();
        protected readonly List<string> Errors = new();
        /// <summary>
        /// Static, so every derived class sees one value for the run: three days ahead at 10:00.
        /// Booking 2 starts here, and booking 1 runs from 30 to 20 days before it.
        /// </summary>
        protected static readonly DateTime Start = DateTime.Today.AddDays(3).AddHours(10);
        protected static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);

        protected PanelTestBase()
        {
            // Zen is registered before anything renders, so the container hands out the same
            // instance that SignIn configures later.
            Services.AddSingleton(Zen);
            _app = TestServer.OnDatabase(_db);
            using var scope = _app.Services.CreateScope();
            var db = scope.ServiceProvider.GetRequiredService<ORADB>();
            var customer = new Customer { Forenames = "Ann", Surname = "Lee", EmailAddress = "ann@example.com", MobileNumber = "07000 000001", AddressLine1 = "1 High St", Postcode = "M1 1AA" };
            // On a fresh database these two bookings get ids 1 and 2, which Open relies on. Both
            // reference one Customer instance, so the context stores a single customer row.
            db.Bookings.Add(new Booking { Customer = customer, VehicleId = 2, RateId = 1, StatusId = 98, FileTypeId = 1192, BusOrInd = 56, CreatedStamp = DateTime.Now.AddDays(-40), StartDate = Start.AddDays(-30), EndDate = Start.AddDays(-20), ReasonForHireId = 66,
                ClosureRequestedById = 1, ClosureRequstedOn = DateTime.Now.AddDays(-1), ClosureRequestReasonId = 75, ClosureRequestNotes = "Hire went ahead elsewhere",
                HandlerReviewRequestedById = 1, HandlerReviewRequestedOn = DateTime.Now.AddDays(-2), HandlerReviewNotes = "Please check the rate" });
            db.Bookings.Add(new Booking { Customer = customer, VehicleId = 2, RateId = 1, StatusId = 98, FileTypeId = 1192, BusOrInd = 56, CreatedStamp = DateTime.Now, StartDate = Start, EndDate = Start.AddDays(3) });
            db.SaveChanges();
        }

        /// <summary>Signs in through the client's own calls, the e-mailed code included.</summary>
        protected async Task SignIn()
        {
            var http = _app.CreateClient();
            var nav = Services.GetRequiredService<NavigationManager>();
            var auth = new Auth(http, null, null, nav);
            // The first call, without a code, causes a code to be e-mailed. The second call sends
            // that code and returns the session.
            await auth.LoginAsync("admin", "Zenbenor#2026", null);
            // The database is new, so the first stored e-mail is the one holding the code, and the
            // first run of six digits is taken.
            var code = Db(db => System.Text.RegularExpressions.Regex.Match(db.Emails.First().EmailBody, @"\d{6}").Value);
            var session = (await auth.LoginAsync("admin", "Zenbenor#2026", code)).SessionID;
            // The client reads its session through JS interop, so this localStorage lookup is
            // answered with the session just obtained.
            JSInterop.Setup<string>("localStorage.getItem", "zenbenorSession").SetResult(session);
            JSInterop.Setup<string>("localStorage.getItem", "zenbenorSessionExpiry").SetResult("");
            var api = new ZENBENOR.Client.API.API();
            await api.Init(http, nav, new AuthStateProvider(JSInterop.JSRuntime));
            Zen.Init(nav, api, JSInterop.JSRuntime);
            // SetBase(this) makes this class the layout that the client reports errors and asks
            // questions through.
            Zen.SetBase(this);
        }

        /// <summary>Opens the booking as the bookings page does: a new model with its overview loaded.</summary>
        protected async Task<ModelBooking> Open(int bookingID)
        {
            // A new model each time, so a reopened booking reflects only what the server stored.
            var model = new ModelBooking(bookingID, Zen);
            await model.LoadOverview();
            return model;
        }

        protected IRenderedComponent<T> Show<T>(ModelBooking model) where T : ZENBENOR.Client.Pages.Bookings.BookingManagement.Base =>
            Render<T>(p => p.Add(x => x.Model, model).Add(x => x.Display, true));

        protected T Db<T>(Func<ORADB, T> read) => _app.Db(read);

        protected override void Dispose(bool disposing)
        {
            // The server is disposed before the file is deleted, because it may still hold the
            // database open.
            base.Dispose(disposing);
            _app.Dispose();
            System.IO.File.Delete(_db);
            // The .docs folder exists only if some call stored documents.
            if (Directory.Exists(_db + ".docs")) Directory.Delete(_db + ".docs", true);
        }

        #region ILayout
        public void DisplayLoadingSpinner() { }
        public void CloseLoadingSpinner() { }
        public Task Init() => Task.CompletedTask;
        public Task DisplaySaved() => Task.CompletedTask;
        public void SetIsLoading(bool loading) { }
        public void SetIsError(bool error) { }
        public void SetAccessDenied(bool denied) { }
        /// <summary>
        /// Every message the client would show goes into Errors, so tests can check that none came
        /// up.
        /// </summary>
        public void ShowMessageBox(string message, ILayout.MessageBoxType type) => Errors.Add(message);
        public void ShowMessageBox(string message) => Errors.Add(message);
        public void ShowErrorMessage(string message) => Errors.Add(message);
        public void ShowErrorMessage() => Errors.Add("error");
        /// <summary>
        /// Always yes, so any confirmation the panel asks for goes ahead without user input.
        /// </summary>
        public Task<bool?> ShowYesNoModal(string questionText) => Task.FromResult<bool?>(true);
        public Task<bool?> ShowYesNoModal(string questionText, string header) => Task.FromResult<bool?>(true);
        public void YesNoModalPicked(bool answer) { }
        public void ToggleActionBar(bool show) { }
        public void ToggleActionBar(bool show, bool showTaskManager) { }
        public void SetActionBarBookingID(int id) { }
        public ActionBar ActionBar => null;
        public Selrora Selrora => null;
        #endregion
    }
}
