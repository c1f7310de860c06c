/*
 * Tests the payments and subscription panels inside MainLayout against the running server of
 * ControlTest. The constructor gives the server's booking a vehicle hire from a month ago to three
 * days ahead and builds one ModelBooking that the test and the rendered panel share. Panel renders
 * the layout with the panel as its body, then initialises the layout, loads the overview and loads
 * the panel's data, in that order. Tests log transactions through the client API and read results
 * back from the markup and from the server's database. One test makes the server's card gateway
 * decline and then accept.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using ZENBENOR.Client.Pages.Bookings;
using ZENBENOR.Client.Pages.Bookings.BookingManagement;
using ZENBENOR.Client.Shared;
using ZENBENOR.Server;
using ZENBENOR.Shared.Models;
using ZENBENOR.Tests.Client.Controls;
using ZENBENOR.Tests.Server;
using static ZENBENOR.Shared.Functions.Enums;

namespace ZENBENOR.Tests.Client.Panels
{
    /// <summary>
    /// The payments and subscription panels in the main layout over the running server, whose
    /// booking hires its vehicle (£500 deposit, £1150 a month) from a month ago.
    /// </summary>
    public class MoneyPanelTests : ControlTest
    {
        /// <summary>
        /// The layout's body reads this model on each render, so anything loaded into it shows at
        /// the next render.
        /// </summary>
        private readonly ModelBooking _model;

        public MoneyPanelTests()
        {
            Server.Db(db =>
            {
                var b = db.Bookings.Find(Server.BookingID);
                // The hire began a month ago, so the subscription already has a payment due.
                db.VehicleBookings.Add(new VehicleBooking { BookingId = b.Id, VehicleId = b.VehicleId, ReasonId = 111, StartDate = DateTime.Today.AddMonths(-1), EndDate = DateTime.Today.AddDays(3), CreateById = 1, CreatedStamp = DateTime.Now });
                return db.SaveChanges();
            });
            _model = new ModelBooking(Server.BookingID, Services.GetRequiredService<ZENBENOR.Client.Functions.ZENBENOR>());
        }

        private ZENBENOR.Client.API.API API => Services.GetRequiredService<ZENBENOR.Client.Functions.ZENBENOR>().API;

        /// <summary>
        /// The panel as the bookings page shows it: in the main layout, once the booking is open,
        /// loaded by its tab.
        /// </summary>
        private async Task<IRenderedComponent<MainLayout>> Panel<TPanel>(Func<ModelBooking, Task> load) where TPanel : Base
        {
            var cut = Render<MainLayout>(p => p.Add(x => x.Body, b =>
            {
                // Nothing renders until LoadOverview has filled Booking, so the panel never sees a
                // null booking.
                if (_model.Booking == null) return;
                b.OpenComponent<TPanel>(0);
                b.AddAttribute(1, "Model", _model);
                b.AddAttribute(2, "Display", true);
                b.CloseComponent();
            }));
            // Init runs before the loads, and the loads run in order, because the panel's data
            // hangs on the opened booking.
            await cut.InvokeAsync(cut.Instance.Init);
            await cut.InvokeAsync(_model.LoadOverview);
            await cut.InvokeAsync(() => load(_model));
            // The loads ran outside any event handler, so a render is forced to show them.
            cut.Render();
            return cut;
        }

        private Task<IRenderedComponent<MainLayout>> Subs()
        {
            Server.Db(db =>
            {
                // The file type is changed before the subscription data loads.
                db.Bookings.Find(Server.BookingID).FileTypeId = 1193;
                return db.SaveChanges();
            });
            return Panel<Subs>(m => m.LoadSubscriptions(false));
        }

        /// <summary>
        /// Takes the first row whose first cell is the type and parses its third cell without the
        /// £, so "£500" gives 500.
        /// </summary>
        private static decimal Owed(IRenderedComponent<MainLayout> cut, string type) =>
            decimal.Parse(cut.FindAll("tr").First(r => r.FirstElementChild?.TextContent == type).Children[2].TextContent.TrimStart('£'));

        private static string[] Row(IRenderedComponent<MainLayout> cut, int i) =>
            cut.FindAll(".subPaymentsWrapper tbody tr")[i].Children.Select(x => x.TextContent).ToArray();

        /// <summary>Clicks Take Payment, whose handler runs on while its questions wait for an answer.</summary>
        private static Task TakePayment(IRenderedComponent<MainLayout> cut) => cut.InvokeAsync(() => { _ = cut.Find("[title='Take Payment']").ClickAsync(new()); });

        /// <summary>
        /// Single requires exactly one Yes button in the shown modal.
        /// </summary>
        private static Task Yes(IRenderedComponent<MainLayout> cut) => cut.InvokeAsync(() => cut.FindAll(".modal.show button").Single(x => x.TextContent == "Yes").ClickAsync(new()));

        [Fact]
        public async Task ADepositLoggedLowersTheOutstandingChargesAndItsRemovalRestoresThem()
        {
            var cut = await Panel<Payments>(m => m.LoadPayments());
            Assert.Equal(500m, Owed(cut, "Full Deposit"));

            await cut.FindAll("tr").First(r => r.TextContent.StartsWith("Full Deposit")).QuerySelector(".paymentCard").ClickAsync(new());
            // The logging form opens with the amount owed, 500, filled in.
            cut.WaitForAssertion(() => Assert.Equal("500", cut.Find("input[aria-label='Amount to log']").GetAttribute("value")));
            await cut.Find("input[aria-label='Amount to log']").InputAsync(new ChangeEventArgs { Value = "200" });
            await cut.Find("input[aria-label='Sage pay transaction ID']").InputAsync(new ChangeEventArgs { Value = "SAGE-1" });
            await cut.Find("input[aria-label='Sage pay payment description']").InputAsync(new ChangeEventArgs { Value = "Deposit part" });
            await cut.Find("button[aria-label='Select to save new transaction log']").ClickAsync(new());
            // Logging 200 of the 500 leaves 300 owed.
            cut.WaitForAssertion(() => Assert.Equal(300m, Owed(cut, "Full Deposit")));

            await cut.Find(".removeIcon").ClickAsync(new());
            await cut.Find("textarea[aria-label='Reason why the transaction is being remove']").ChangeAsync(new ChangeEventArgs { Value = "Logged twice" });
            await cut.Find("button[aria-label='Select to remove transaction']").ClickAsync(new());
            cut.WaitForAssertion(() => Assert.Equal(500m, Owed(cut, "Full Deposit")));
            // Removal keeps the transaction row and stores the reason on it.
            Assert.Equal("Logged twice", Server.Db(db => db.MoneyTransactions.Single().RemovedComments));
        }

        [Fact]
        public async Task EnterOnAFullDepositRowRequestsNoInvoice()
        {
            var cut = await Panel<Payments>(async m =>
            {
                await API.BookingManagement.LogPaymentAsync(new MoneyTransaction { BookingId = Server.BookingID, Amount = 500, TransactionsForId = (int)TransactionFor.FullDeposit, TransactionId = "SAGE-1" });
                await m.LoadPayments();
            });
            // The row with a remove icon is the logged deposit, and Enter is sent as a key up.
            await cut.FindAll("tr").Single(r => r.QuerySelector(".removeIcon") != null).KeyUpAsync(new KeyboardEventArgs { Code = "Enter" });
            Assert.False(Server.Db(db => db.MoneyTransactions.Single().InvoiceRequested));
        }

        [Fact]
        public async Task ASubscriptionPaymentsAmountIsEdited()
        {
            var cut = await Subs();
            Assert.Equal("£1150", Row(cut, 0)[1]);

            await cut.Find("[title='Edit Amount']").ClickAsync(new());
            await cut.Find(".modal.show input").InputAsync(new ChangeEventArgs { Value = "999.5" });
            await cut.FindAll(".modal.show button").Single(x => x.TextContent == "Save").ClickAsync(new());
            cut.WaitForAssertion(() => Assert.Equal("£999.5", Row(cut, 0)[1]));
            // The database keeps the edited amount as 999.5.
            Assert.Equal(999.5, Server.Db(db => db.SubscriptionPayments.Single().Amount));
        }

        [Fact]
        public async Task APaymentRepeatedOnTheLastCardIsDeclinedThenTakenOnceTheGatewayAcceptsAndTheNextMonthFollows()
        {
            // The gateway service is taken from the server's container. Transactions ties the
            // EARLIER transaction to the card ending 4242, and the first attempt is expected to be
            // declined.
            var gateway = Server.App.Services.GetRequiredService<OpayoStandIn.Gateway>();
            gateway.Transactions["EARLIER"] = "4242";
            var cut = await Subs();
            // Last month's payment was taken on that card, which brings this month's.
            await cut.InvokeAsync(async () =>
            {
                await API.BookingManagement.LogPaymentAsync(new MoneyTransaction { BookingId = Server.BookingID, Amount = 1150, TransactionsForId = (int)TransactionsFor.SubscriptionPayment, TransactionId = "EARLIER", Last4Digits = "4242" });
                // Reloading with true brings in this month's payment that the logged one leads to.
                await _model.LoadSubscriptions(true);
            });

            async Task TakeOnLastCard()
            {
                await TakePayment(cut);
                cut.WaitForAssertion(() => Assert.Contains("The card ended in 4242.", cut.Find(".modal.show .modal-body").TextContent));
                await Yes(cut);
            }
            await TakeOnLastCard();
            cut.WaitForAssertion(() => Assert.Contains("Transaction has been rejected by the card issuer", cut.Find(".modal.show .modal-body").TextContent));
            // The latest payment by due date is still untaken after the decline.
            Assert.Null(Server.Db(db => db.SubscriptionPayments.OrderBy(x => x.DueOn).Last().TakenStamp));

            await cut.InvokeAsync(() => cut.Find(".modal.show button[aria-label='Close']").ClickAsync(new()));
            // Once Accept is set, the same attempt succeeds.
            gateway.Accept = true;
            await TakeOnLastCard();
            // Three rows show: last month's, today's now taken, and next month's now scheduled.
            cut.WaitForAssertion(() => Assert.Equal(3, cut.FindAll(".subPaymentsWrapper tbody tr").Count));
            Assert.Equal(new[] { DateTime.Today.ToShortDateString(), "£1150", DateTime.Today.ToString("dd/MM/yyyy"), "4242" }, Row(cut, 1));
            Assert.Equal(DateTime.Today.AddMonths(1).ToShortDateString(), Row(cut, 2)[0]);
        }

        [Fact]
        public async Task APaymentNotDueYetOpensTheCardFormOnceConfirmed()
        {
            // The hire now starts five days ahead, so its first payment is not yet due.
            Server.Db(db => { db.VehicleBookings.Single().StartDate = DateTime.Today.AddDays(5); return db.SaveChanges(); });
            var cut = await Subs();
            // The next month is scheduled too, and neither has been taken, so there is no last card.
            Server.Db(db =>
            {
                var p = db.SubscriptionPayments.Single();
                db.SubscriptionPayments.Add(new SubscriptionPayment { BookingId = p.BookingId, SubscriptionId = p.SubscriptionId, DueOn = p.DueOn.AddMonths(1), Amount = p.Amount });
                return db.SaveChanges();
            });
            // Reloading shows the added month, and with nothing taken there is no last card to
            // offer.
            await cut.InvokeAsync(() => _model.LoadSubscriptions(true));
            await TakePayment(cut);
            cut.WaitForAssertion(() => Assert.Contains("The payment is not due yet", cut.Find(".modal.show .modal-body").TextContent));
            await Yes(cut);
            // At once, not at some later render.
            cut.WaitForElement(".modal.show .cardPaymentForm", TimeSpan.FromSeconds(5));
        }

        [Fact]
        public async Task ASentInvoiceIsViewed()
        {
            var cut = await Panel<Payments>(async m =>
            {
                // The logged transaction's Id is what the invoice is sent for.
                var t = await API.BookingManagement.LogPaymentAsync(new MoneyTransaction { BookingId = Server.BookingID, Amount = 200, TransactionsForId = (int)TransactionFor.HireCharges, TransactionId = "SAGE-1" });
                await API.BookingManagement.SendClientInvoiceAsync(t.Id);
                // The invoice document has to be saved before it can be viewed.
                await ActionBarTests.SaveDoc(Server, Server.Db(db => db.EditableDocs.Single().Id));
                await m.LoadPayments();
            });
            // The icon whose title starts with "Sent on" marks the sent invoice and opens it.
            await cut.Find("[title^='Sent on']").ClickAsync(new());
            var link = cut.WaitForElement(".modal.show .invoiceViewWrapper iframe").GetAttribute("src");
            // The iframe's source is fetched to read the saved invoice's text.
            Assert.Contains("Please invoice the hire", await new HttpClient().GetStringAsync(link));
        }
    }
}
