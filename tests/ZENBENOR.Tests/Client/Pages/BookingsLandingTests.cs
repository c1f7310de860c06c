/*
 * Runs the bookings landing page inside MainLayout against a real test server. The constructor
 * starts the server over a temporary .db file and registers the client API, the auth provider and
 * the client singleton in bUnit's services. It then logs in twice: the first call leaves an email
 * with a six-digit code, and the second sends that code. The session is handed to the page through
 * a stubbed localStorage.getItem. Tests seed data through the API or directly with Db, render with
 * RenderPage, drive the page with Click, Fill and Pick, and check both the markup and the
 * database.
 */
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using AngleSharp.Dom;
using Bunit;
using Bunit.Rendering;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using ZENBENOR.Client.Functions;
using ZENBENOR.Client.Pages.Bookings;
using ZENBENOR.Client.Pages.Bookings.BookingManagement;
using ZENBENOR.Client.Shared;
using ZENBENOR.Shared.API;
using ZENBENOR.Shared.API.Auth;
using ZENBENOR.Shared.API.BookingManagement;
using ZENBENOR.Shared.API.Enquiry;
using ZENBENOR.Shared.Models;
using ZENBENOR.Tests.Server;
using static ZENBENOR.Shared.Functions.Enums;

namespace ZENBENOR.Tests.Client.Pages
{
    /// <summary>
    /// The bookings page inside MainLayout, signed in as the seeded staff login, with the real API
    /// class over the test server's HttpClient; each test has a database of its own.
    /// </summary>
    public class BookingsLandingTests : BunitContext
    {
        /// <summary>
        /// The timeout for every wait on the page, which loads through several API calls to the
        /// test server.
        /// </summary>
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(15);
        /// <summary>
        /// A new GUID path for each instance, and xUnit makes one instance per test, so no two
        /// tests share a database file.
        /// </summary>
        private readonly string _db = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
        private readonly WebApplicationFactory<Program> _app;
        private readonly HttpClient _http;
        private readonly string _session;

        public BookingsLandingTests()
        {
            // TestServer.OnDatabase points the server at that file. The factory is disposed in
            // Dispose before the file is deleted.
            _app = TestServer.OnDatabase(_db);
            _http = _app.CreateClient();
            // Loose mode makes JS calls the test has not set up return defaults instead of
            // throwing. It also records them, which the consent report test relies on.
            JSInterop.Mode = JSRuntimeMode.Loose;
            // The factory's client is registered so that anything resolving HttpClient talks to
            // the test server.
            Services.AddSingleton(_http);
            Services.AddSingleton<ZENBENOR.Client.API.API>();
            Services.AddSingleton<AuthStateProvider>();
            Services.AddSingleton(new ZENBENOR.Client.Functions.ZENBENOR());
            // This first login, without a code, is made only so the server writes the email; its
            // response is discarded.
            Post<APIRespLogin>("api/auth/login", new APIReqLogin { Credential = "admin", Pwd = "Zenbenor#2026" });
            // The second login reads the six digits from the single email's body with the regex.
            // Single fails if there is not exactly one email.
            _session = Post<APIRespLogin>("api/auth/login", new APIReqLogin { Credential = "admin", Pwd = "Zenbenor#2026", Code = Db(db => Regex.Match(db.Emails.Single().EmailBody, @"\d{6}").Value) }).SessionID;
            // Any localStorage.getItem call for this key answers with the session, which is how
            // the rendered layout comes up signed in as the same login.
            JSInterop.Setup<string>("localStorage.getItem", "zenbenorSession").SetResult(_session);
        }

        protected override void Dispose(bool disposing)
        {
            // The action bar checks an open booking every 30 s on a timer that outlives the test;
            // with no booking set it stops.
            Renderer.Dispatcher.InvokeAsync(() => Services.GetRequiredService<ZENBENOR.Client.Functions.ZENBENOR>().Base.SetActionBarBookingID(0)).Wait();
            base.Dispose(disposing);
            _app.Dispose();
            // Deleted after the app is disposed, so the server is done with the file by then.
            System.IO.File.Delete(_db);
        }

        /// <summary>
        /// Runs a read or write on the test server's database. The helper needs a result, so the
        /// write lambdas return SaveChanges' count.
        /// </summary>
        private T Db<T>(Func<ORADB, T> read) => _app.Db(read);

        /// <summary>
        /// Blocks on the async post so it can be called from the constructor and from synchronous
        /// tests. With session left null, the request goes out unsigned, as the public enquiry form
        /// sends it.
        /// </summary>
        private T Post<T>(string url, object body, string session = null) => _http.Post<T>(url, body, session).Result;

        /// <summary>
        /// Creates a booking through the API as the signed-in login and returns its id. The booking
        /// runs from tomorrow to eight days on, seven days in all.
        /// </summary>
        private int NewBooking(string surname, bool consent = false, string email = null) => Post<APIRespCreateBooking>("api/bookingmanagement/CreateBooking", new APIReqCreateBooking
        {
            Customer = new Customer { Title = "Ms", Forenames = "Ann", Surname = surname, Postcode = "M1 1AA", MarketingConsent = consent, EmailAddress = email },
            Booking = new Booking { VehicleId = (int)VehicleSize.SmallWAV, FileTypeId = 1192, BusOrInd = 56, StartDate = DateTime.Today.AddDays(1), EndDate = DateTime.Today.AddDays(8) }
        }, _session).Booking.Id;

        /// <summary>
        /// The page goes into the layout once the layout is signed in, so one page runs. Its loading
        /// renders it four times: first, after the option values, after the open-bookings check and
        /// when done.
        /// </summary>
        private IRenderedComponent<MainLayout> RenderPage()
        {
            var cut = Render<MainLayout>();
            // Init signs the layout in. The hamburger menu appearing shows that has finished
            // before the page is set as Body.
            cut.InvokeAsync(cut.Instance.Init).Wait();
            cut.WaitForElement(".hamburger", Wait);
            cut.Render(p => p.Add(x => x.Body, b => { b.OpenComponent<BookingsLanding>(0); b.CloseComponent(); }));
            // A RenderCount of at least four means every loading step listed above has rendered.
            cut.WaitForAssertion(() => Assert.True(cut.FindComponent<BookingsLanding>().RenderCount >= 4), Wait);
            return cut;
        }

        /// <summary>
        /// Matches trimmed text by its start, so "Initial Contact" also finds "Initial Contact
        /// (1)". First throws when nothing matches, which lets callers use ByText as an assertion.
        /// </summary>
        private static IElement ByText(IRenderedComponent<MainLayout> cut, string selector, string text) =>
            cut.FindAll(selector).First(x => x.TextContent.Trim().StartsWith(text));

        /// <summary>
        /// Clicks and waits until the handler, and the render after it, are done. The layout's own
        /// calls re-render it at any time, so a click that finds its element already replaced is
        /// made again on the new one.
        /// </summary>
        private static async Task Click(IRenderedComponent<MainLayout> cut, string selector, string text)
        {
            // Tries 1 to 4 swallow a stale-handler exception and retry. The fifth failure is not
            // caught and fails the test.
            for (var tries = 1; ; tries++)
                try { await ByText(cut, selector, text).ClickAsync(new()); return; }
                catch (UnknownEventHandlerIdException) when (tries < 5) { }
        }

        /// <summary>
        /// Finds the input by its placeholder and raises oninput with the value, as typing would.
        /// </summary>
        private static Task Fill(IRenderedComponent<MainLayout> cut, string placeholder, string value) => cut.Find($"input[placeholder='{placeholder}']").InputAsync(new() { Value = value });

        /// <summary>
        /// Raises onchange, for the selects, dates, checkboxes and textareas that bind on change.
        /// </summary>
        private static Task Pick(IRenderedComponent<MainLayout> cut, string selector, object value) => cut.Find(selector).ChangeAsync(new() { Value = value });

        /// <summary>Opens the new-booking modal, unless open already, on a new customer and fills every field Validate asks for.</summary>
        private static async Task FillNewCustomer(IRenderedComponent<MainLayout> cut, string surname, bool open = false)
        {
            // With open set, the caller has already reached the modal, as after converting an
            // enquiry.
            if (!open) await Click(cut, ".landingMenu span", "New Booking");
            await Fill(cut, "Customer name, e-mail or postcode", surname);
            await Click(cut, "button", "Search");
            await Click(cut, "button", "New Customer");
            foreach (var (field, value) in new[] { ("Title", "Mr"), ("Forenames", "Sam"), ("Surname", surname), ("Email", "sam@example.test"), ("Mobile", "07700900000"),
                ("Driving licence number", "MORGA657054SM9IJ"), ("Address Line 1", "1 High Street"), ("Postcode", "M1 1AA") })
                await Fill(cut, field, value);
            await Pick(cut, "input[aria-label='Date of birth']", "1980-05-04");
            await Pick(cut, "select[aria-label='Occupation']", "50");
            await Pick(cut, "select[aria-label='Business or individual']", "56");
            // The vehicle-size button is found by the enum name's text, and the saved booking's
            // VehicleId is later compared with MediumWAV.
            await Click(cut, "button", VehicleSize.MediumWAV.ToString());
            // The end date is given in datetime-local format, ten days from today.
            await Pick(cut, "input[aria-label='End date']", DateTime.Today.AddDays(10).ToString("yyyy-MM-ddTHH:mm"));
        }

        [Fact]
        public async Task ABookingForANewCustomerShowsUnderItsTabAndRaisesItsCount()
        {
            var cut = RenderPage();
            // The tab starts at a count of zero, so the (1) after saving can only come from this
            // booking.
            await Click(cut, ".landingMenu li", "Initial Contact (0)");
            await FillNewCustomer(cut, "Newcombe");
            await Click(cut, "button", "Save");

            // The saved booking is opened in its tab, which locks it; the strip's first tab goes back to the list.
            Assert.Equal((VehicleSize.MediumWAV, 1), Db(db => ((VehicleSize)db.Bookings.Single().VehicleId, db.BookingLocks.Count())));
            await Click(cut, ".bookingTab", "Bookings");
            // The list reloads after the tab switch, so the count and the row are waited for
            // rather than read at once.
            cut.WaitForAssertion(() =>
            {
                ByText(cut, ".landingMenu li", "Initial Contact (1)");
                Assert.Contains("Sam Newcombe", cut.Find(".bookingsTable tbody").TextContent);
            }, Wait);
        }

        [Fact]
        public async Task ANewBookingWithABlankSurnameShowsThatErrorAndIsNotSent()
        {
            var cut = RenderPage();
            await FillNewCustomer(cut, "Blank");
            // Blanking one field after all were filled checks that only that field's message
            // shows.
            await Fill(cut, "Surname", "");
            await Click(cut, "button", "Save");

            Assert.Contains("Surname Must be Provied", cut.Markup);
            Assert.DoesNotContain("Forename Must be Provied", cut.Markup);
            // No booking row shows validation stopped the save before any request was made.
            Assert.Equal(0, Db(db => db.Bookings.Count()));
        }

        [Fact]
        public async Task SearchFindsABookingByReferenceAndBySurname()
        {
            // The second booking checks that search narrows the list to one row rather than
            // showing every booking.
            var id = NewBooking("Searchwell");
            NewBooking("Other");
            var cut = RenderPage();
            // The reference is searched as the number's text, and the surname in lower case, so
            // the name match must ignore case.
            foreach (var term in new[] { id.ToString(), "searchwell" })
            {
                await Fill(cut, "Search by reference, name, postcode, e-mail or phone", term);
                await Click(cut, ".landingSearch span", "Search");
                Assert.Equal("Search Results", cut.Find(".landingBody h2").TextContent);
                // Children[0] is each row's reference column.
                Assert.Equal(new[] { id.ToString() }, cut.FindAll(".bookingsTable tbody tr").Select(r => r.Children[0].TextContent));
            }

            // A tab picked while the term stands shows its search's results too.
            await Click(cut, ".landingMenu li", "All");
            Assert.Equal("Search Results", cut.Find(".landingBody h2").TextContent);
            Assert.Equal(new[] { id.ToString() }, cut.FindAll(".bookingsTable tbody tr").Select(r => r.Children[0].TextContent));
        }

        /// <summary>Another staff login takes the booking, as the page does when it kicks its holder out.</summary>
        private void OtherTakes(int id)
        {
            // Login 2 is given the session id "other", which Post then sends as its session. The
            // lambda returns the SaveChanges count because Db needs a result.
            Db(db => { db.Logins.Add(new Login { Id = 2, Username = "other", DisplayName = "Other Staff", EmailAddress = "other@zenbenor.local", StatusId = 10, AccessGroupId = 2, AddedById = 1, Code = "", Pwd = "", Salt = "", SessionId = "other", SessionExpiry = DateTime.Now.AddHours(1) }); return db.SaveChanges(); });
            // Any existing lock is removed first, so login 2's LockBooking must take it outright
            // with the Locked outcome.
            Post<APIRespRemoveLockOnBooking>("api/bookingmanagement/RemoveLockOnBooking", new APIReqRemoveLockOnBooking { BookingID = id }, "other");
            Assert.Equal(LockBookingOutcome.Locked, Post<APIRespLockBooking>("api/bookingmanagement/LockBooking", new APIReqLockBooking { BookingID = id }, "other").LockOutcome);
        }

        private static string[] Refs(IRenderedComponent<MainLayout> cut) => cut.FindAll(".bookingsTable tbody tr").Select(r => r.Children[0].TextContent).ToArray();

        [Fact]
        public void ThePageOpensOnReadyToStartWithItsBookingsListed()
        {
            var id = NewBooking("Ready");
            NewBooking("Waiting");
            // Only the first booking gets a vehicle booking, and the page's opening list is
            // expected to hold that booking alone.
            Db(db => { db.VehicleBookings.Add(new VehicleBooking { BookingId = id, VehicleId = 5, ReasonId = (int)VehicleBookingReason.Hire, StartDate = DateTime.Today, CreatedStamp = DateTime.Now }); return db.SaveChanges(); });
            var cut = RenderPage();
            Assert.Equal(new[] { id.ToString() }, Refs(cut));
        }

        [Fact]
        public async Task SortingSearchResultsOrdersTheRowsShown()
        {
            var first = NewBooking("Sortwell").ToString();
            // Both bookings share a surname so one search returns both, and they are created one
            // after the other.
            var second = NewBooking("Sortwell").ToString();
            var cut = RenderPage();
            await Fill(cut, "Search by reference, name, postcode, e-mail or phone", "sortwell");
            await Click(cut, ".landingSearch span", "Search");
            // The first click on Created puts the newer booking on top, and the second click
            // reverses the order.
            await Click(cut, ".bookingsTable th", "Created");
            Assert.Equal(new[] { second, first }, Refs(cut));
            await Click(cut, ".bookingsTable th", "Created");
            Assert.Equal(new[] { first, second }, Refs(cut));
        }

        [Fact]
        public async Task ABookingLockedByOneLoginAnswersAlreadyLockedToAnother()
        {
            var id = NewBooking("Locked");
            OtherTakes(id);

            var cut = RenderPage();
            await Click(cut, ".landingMenu li", "All");
            // Answered No, or closed with no answer, the prompt leaves the booking shut.
            foreach (var (button, text) in new[] { ("button", "No"), (".modal.show button.close", "") })
            {
                // The click is not awaited yet, because its handler waits on the prompt. It is
                // awaited only after the prompt is answered.
                var opening = cut.Find(".bookingsTable tbody tr").ClickAsync(new());
                cut.WaitForAssertion(() => Assert.Contains("The booking is locked by Other Staff", cut.Find(".modal.show .modal-body").TextContent), Wait);
                await Click(cut, button, text);
                await opening.WaitAsync(Wait);
                // Only the list tab remains, so no booking tab was opened.
                Assert.Equal(new[] { "Bookings" }, cut.FindAll(".bookingTab").Select(x => x.TextContent.Trim()));
            }
            // The lock still belongs to login 2 after both refusals.
            Assert.Equal(new[] { 2 }, Db(db => db.BookingLocks.Select(x => x.LockedById).ToArray()));
        }

        /// <summary>The page's closure calls need an open booking; here the API takes them and the page counts the tab.</summary>
        [Fact]
        public async Task AClosureRequestShowsForReviewUntilItIsReversed()
        {
            var id = NewBooking("Closing");
            var cut = RenderPage();
            var api = Services.GetRequiredService<ZENBENOR.Client.API.API>().BookingManagement;
            ByText(cut, ".landingMenu li", "Review For Closure (0)");

            Assert.True(await api.ClosureRequestAsync(id, 76, "Customer cancelled"));
            // The tab is clicked so the page reloads and its count can show the request made
            // through the API.
            await Click(cut, ".landingMenu li", "Review For Closure");
            ByText(cut, ".landingMenu li", "Review For Closure (1)");
            // The tuple pairs the reason id that was sent with the requesting login's id.
            Assert.Equal((76, 1), Db(db => db.Bookings.AsEnumerable().Select(b => (b.ClosureRequestReasonId.Value, b.ClosureRequestedById.Value)).Single()));

            Assert.True(await api.ReverseClosureAsync(id, "Customer came back"));
            await Click(cut, ".landingMenu li", "All");
            ByText(cut, ".landingMenu li", "Review For Closure (0)");
            // Reversal stores its notes and clears the requested-on stamp.
            Assert.Equal(("Customer came back", (DateTime?)null), Db(db => db.Bookings.AsEnumerable().Select(b => (b.ReverseClosureNotes, b.ClosureRequstedOn)).Single()));
        }

        /// <summary>
        /// A booking shown twice is taken by another login while a second one is in view: its tab
        /// alone closes, once, with the message. Its check, made every 30 s, is made at once here.
        /// </summary>
        [Fact]
        public async Task ABookingShownTwiceThenKickedOutClosesItsOwnTabOnce()
        {
            var kicked = NewBooking("Kicked");
            var kept = NewBooking("Kept");
            var cut = RenderPage();
            await Click(cut, ".landingMenu li", "All");
            // This booking's model is kept so its check can be run later, while another booking is
            // in view.
            await Click(cut, ".bookingsTable tbody tr", kicked.ToString());
            var model = cut.FindComponent<BookingOverview>().Instance.Model;
            await Click(cut, ".bookingTab", "Bookings");
            await Click(cut, ".bookingsTable tbody tr", kept.ToString());
            // Switching to the kicked tab and back leaves the kept booking in view when the check
            // runs.
            await Click(cut, ".bookingTab", kicked.ToString());
            await Click(cut, ".bookingTab", kept.ToString());

            OtherTakes(kicked);
            // The private timer handler is called by reflection on the renderer's dispatcher, with
            // a null sender and args, instead of waiting 30 s.
            await cut.InvokeAsync(() => typeof(ModelBooking).GetMethod("_checkTimer_Elapsed", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(model, new object[] { null, null }));
            cut.WaitForAssertion(() => Assert.Contains("You were kicked out of the booking by Other Staff", cut.Markup), Wait);
            // Only the list tab and the kept booking's tab remain, the latter labelled with the
            // reference and the customer's name.
            Assert.Equal(new[] { "Bookings", kept + " Ann Kept" }, cut.FindAll(".bookingTab").Select(x => x.TextContent.Trim()));
            Assert.Equal(kept, cut.FindComponent<BookingOverview>().Instance.Model.Booking.Id);
        }

        /// <summary>The booking's one hire is cancelled elsewhere, then its hire details are reloaded.</summary>
        [Fact]
        public async Task HireDetailsReloadedAfterTheHireIsCancelledShowNoError()
        {
            var id = NewBooking("Hired");
            // The hire and its vehicle booking are added in one SaveChanges, before the page
            // loads.
            Db(db => { db.Hires.Add(new Hire { BookingId = id, CreatedById = 1, CreatedStamp = DateTime.Now, StartDate = DateTime.Today, EndDate = DateTime.Today.AddDays(7), StatusId = (int)HireStatus.Hired, HireTypeId = (int)HireType.InitialHire,
                VehicleBooking = new VehicleBooking { BookingId = id, VehicleId = 5, ReasonId = (int)VehicleBookingReason.Hire, StartDate = DateTime.Today, CreatedStamp = DateTime.Now } }); return db.SaveChanges(); });
            var cut = RenderPage();
            await Click(cut, ".landingMenu li", "All");
            await Click(cut, ".bookingsTable tbody tr", id.ToString());
            await Click(cut, ".bookingMenu span", "Hire Details");
            // The hire is cancelled directly in the database, so the page still holds the hire it
            // loaded earlier.
            Db(db => { db.Hires.Single().Cancelled = true; return db.SaveChanges(); });
            await cut.InvokeAsync(() => cut.FindComponent<HireDetails>().Instance.Model.LoadHireDetails(true));
            // The page's generic error text appears in the markup if the reload fails.
            Assert.DoesNotContain("Oops, something went wrong!", cut.Markup);
        }

        /// <summary>The page is left while its alerts are asked for: their answer comes to a page gone, and nothing throws.</summary>
        [Fact]
        public async Task LeavingThePageWhileItsAlertsAreAskedForThrowsNothing()
        {
            NewBooking("Alerted");
            var cut = RenderPage();
            var page = cut.FindComponent<BookingsLanding>().Instance;
            // What an async handler throws after its awaits goes to the renderer's dispatcher.
            var thrown = new List<object>();
            // Dispatcher's UnhandledException event is not public, so the handler is attached by
            // calling the event's add method through reflection.
            typeof(Microsoft.AspNetCore.Components.Dispatcher).GetEvent("UnhandledException", BindingFlags.NonPublic | BindingFlags.Instance).AddMethod.Invoke(Renderer.Dispatcher, new object[] { (UnhandledExceptionEventHandler)((_, e) => thrown.Add(e.ExceptionObject)) });
            // The alerts handler starts and the page is taken out of Body in the same dispatcher
            // turn, so the answer reaches a page already removed.
            await cut.InvokeAsync(() => { typeof(BookingsLanding).GetMethod("_alertsTimer_Elapsed", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page, new object[] { null, null }); cut.Render(p => p.Add(x => x.Body, b => { })); });
            // The flag turning true shows the answer has been applied. SpinUntil returns false on
            // timeout, which fails the assertion.
            Assert.True(SpinWait.SpinUntil(() => (bool)typeof(BookingsLanding).GetProperty("OutstandingInitialContacts", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page), Wait));
            // The answer's handler ends, then what it threw, if anything, runs on the renderer.
            await cut.InvokeAsync(() => { });
            await cut.InvokeAsync(() => { });
            Assert.Empty(thrown);
        }

        [Fact]
        public async Task CreateProclaimCaseAsksForTheBookingsCase()
        {
            var id = NewBooking("Proclaim");
            var cut = RenderPage();
            await Click(cut, ".landingMenu li", "All");
            await Click(cut, ".bookingsTable tbody tr", id.ToString());
            // Once asked for, the flag is set on the booking and the button no longer renders.
            await Click(cut, ".bookingMenu button", "Create Proclaim Case");
            Assert.True(Db(db => db.Bookings.Single().CreateProclaimCase));
            Assert.DoesNotContain("Create Proclaim Case", cut.Markup);
        }

        /// <summary>The public site's form sends the enquiry with no session; the enquiry is then booked with its lead category.</summary>
        [Fact]
        public async Task AnEnquirySubmittedIsListedUnderInitialContactAndConverted()
        {
            var enquiry = new Enquiry { FullName = "Eve Enquirer", EmailAddress = "eve@example.test", PhoneNumber = "07700900001" };
            // Posted with no session, as the public form sends it; Outcome must be Success.
            Assert.Equal(APIResponse.Success, Post<ResponseBase>("api/enquiry/SubmitEnquiry", new APIReqSubmitEnquiry { Enquiry = enquiry }).Outcome);
            var cut = RenderPage();
            await Click(cut, ".landingMenu li", "Initial Contact (1)");
            await Click(cut, ".bookingsTable tbody tr", "Enquiry");
            Assert.Contains("Eve Enquirer, eve@example.test, 07700900001", cut.Markup);

            await Click(cut, "button", "Hot");
            // Not awaited until Yes is clicked, since the convert handler waits on the
            // confirmation.
            var converting = ByText(cut, "button", "Convert To Booking").ClickAsync(new());
            cut.WaitForAssertion(() => Assert.Contains("convert this enquiry to a booking", cut.Markup), Wait);
            await Click(cut, "button", "Yes");
            await converting;
            // open is true because the conversion has already brought up the new-booking form.
            await FillNewCustomer(cut, "Enquirer", open: true);
            await Click(cut, "button", "Save");
            // The booking is linked to the first enquiry, carries the Hot lead category picked
            // above, and has inquiry path 121.
            Assert.Equal((1, (int)LeadCategory.Hot, 121), Db(db => db.Bookings.AsEnumerable().Select(b => (b.EnqiuryId.Value, b.LeadCategoryId.Value, b.InquiryPathId.Value)).Single()));
        }

        [Fact]
        public async Task AnEnquiryAttemptIsLoggedThenTheEnquiryClosed()
        {
            Db(db => { db.Enquiries.Add(new Enquiry { FullName = "Eve Enquirer", EmailAddress = "eve@example.test", PhoneNumber = "07700900001", Stamp = DateTime.Now }); return db.SaveChanges(); });
            var cut = RenderPage();
            await Click(cut, ".landingMenu li", "Initial Contact");
            await Click(cut, ".bookingsTable tbody tr", "Enquiry");

            // Pick sends true as the checkbox's change value.
            await Pick(cut, "input[aria-label='Call attempted']", true);
            await Pick(cut, "textarea[aria-label='Attempt notes']", "No answer");
            await Click(cut, "button", "Log Attempt");
            // The logged attempt is shown as the call's result followed by the typed notes.
            Assert.Contains("call not answered - No answer", cut.Markup);

            await Pick(cut, "textarea[aria-label='Closure notes']", "Booked elsewhere");
            await Click(cut, "button", "Close Enquiry");
            Assert.Equal("Booked elsewhere", Db(db => db.Enquiries.Single().ClosedNotes));
            Assert.True(Db(db => db.EnquiryContactAttempts.Single().CallAttempted));
            // With the enquiry closed, no open enquiry is left, so the tab's count is back to
            // zero.
            ByText(cut, ".landingMenu li", "Initial Contact (0)");
        }

        [Fact]
        public async Task TheConsentReportListsEachCustomerWithAnEmailAndTheirConsent()
        {
            // Four customers: one with an email and consent, one with an email and no consent, one
            // with consent and no email, and one whose test address the report must leave out.
            NewBooking("Yes", consent: true, email: "yes@example.com");
            NewBooking("No", email: "no@example.com");
            NewBooking("NoEmail", consent: true);
            NewBooking("ClaimsAppTest", consent: true, email: "test@example.com");
            var cut = RenderPage();
            await Click(cut, ".hamMenuItem", "Generate Consent Report");
            // The report reaches the browser through the downloadFile JS call, which loose
            // JSInterop records. Its second argument is the file body as base64.
            var file = (string)JSInterop.Invocations["downloadFile"].Single().Arguments[1];
            // The first line is a header and is skipped, and empty entries from a trailing newline
            // are dropped.
            var rows = Encoding.UTF8.GetString(Convert.FromBase64String(file)).Split('\n', StringSplitOptions.RemoveEmptyEntries).Skip(1);
            // Only two of the four customers are expected, in this order, each row reduced to its
            // third and fifth columns.
            Assert.Equal(new[] { "No,No", "Yes,Yes" }, rows.Select(r => r.Split(',')[2] + "," + r.Split(',')[4]));
        }
    }
}
