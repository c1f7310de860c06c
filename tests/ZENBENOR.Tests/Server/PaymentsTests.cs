/*
 * Checks the booking-management payment calls on one booking built per test. Booking signs in,
 * stores the session used by Post and adds a booking on vehicle 5 with that vehicle's first rate.
 * It also adds a vehicle booking from today for three days. Change runs an action on the server's
 * database and saves, and it serves both for edits and for reads. The tests cover charges owed, a
 * payment refused on an ended subscription, and an invoice request whose file appears only once
 * its document has a file.
 */
using Xunit;
using ZENBENOR.Shared.API;
using ZENBENOR.Shared.API.BookingManagement;
using ZENBENOR.Shared.Models;
using static ZENBENOR.Shared.Functions.Enums;

namespace ZENBENOR.Tests.Server
{
    /// <summary>
    /// On a server of their own: booking 1 hires vehicle 5 (£55 a day, £45.83 without VAT, £500
    /// deposit, £1150 a month) from today for three days.
    /// </summary>
    public class PaymentsTests : IDisposable
    {
        private readonly AuthTests _server = new();
        private string _token;

        public void Dispose() => _server.Dispose();

        private async Task Booking(int fileType = 1192, bool exempt = false)
        {
            _token = await _server.SignIn();
            // The database is new, so this booking is booking 1, which every request below names.
            Change(db => db.Bookings.Add(new Booking
            {
                Customer = new Customer { Forenames = "Ann", Surname = "Lee", AddressLine1 = "1 High St", Postcode = "M1 1AA", Vatexempt = exempt }, VehicleId = 5, RateId = db.VehicleRates.First(x => x.VehicleId == 5).Id,
                StatusId = 98, FileTypeId = fileType, BusOrInd = 56, CreatedStamp = DateTime.Now,
                VehicleBookings = { new VehicleBooking { VehicleId = 5, ReasonId = 111, StartDate = DateTime.Today, EndDate = DateTime.Today.AddDays(3), CreatedStamp = DateTime.Now } }
            }));
        }

        private Task<T> Post<T>(string call, object body) => _server.Post<T>("api/bookingmanagement/" + call, body, _token);

        /// <summary>
        /// The result of change is returned after SaveChanges, so keys set on save can be read from
        /// it, as with the File below.
        /// </summary>
        private T Change<T>(Func<ORADB, T> change) => _server._app.Db(db =>
        {
            var r = change(db);
            db.SaveChanges();
            return r;
        });

        private Task<APIRespGetSubscriptionData> Subscription() => Post<APIRespGetSubscriptionData>("GetSubscriptionData", new APIReqGetSubscriptionData { BookingID = 1 });

        private MoneyTransaction Paid(double amount) => new() { BookingId = 1, Amount = amount, TransactionsForId = (int)TransactionsFor.SubscriptionPayment, TransactionId = "T1", Last4Digits = "4242" };

        /// <summary>
        /// Three days at £55 make £165, and three at £45.83 make £137.49. The VAT is the
        /// difference, £27.51. A VAT-exempt customer owes the net £137.49 with no VAT, and the £500
        /// deposit carries no VAT in either case.
        /// </summary>
        [Theory]
        [InlineData(false, 165, 137.49, 27.51)]
        [InlineData(true, 137.49, 137.49, 0)]
        public async Task HireChargesOwedSplitOffTheirVatAndAVatExemptCustomerOwesNone(bool exempt, decimal total, decimal net, decimal vat)
        {
            await Booking(exempt: exempt);
            var owed = await Post<APIRespGetOutstandingCharges>("GetOutstandingCharges", new APIReqGetOutstandingCharges { BookingID = 1 });
            Assert.Equal(APIResponse.Success, owed.Outcome);
            Assert.Equal(new[] { (TransactionFor.HireCharges, total, net, vat), (TransactionFor.FullDeposit, 500m, 500m, 0m) },
                owed.OutstandingPayments.Select(x => (x.TransactionFor, x.Total, x.TotalExcVAT, x.VAT)));
        }

        [Fact]
        public async Task APaymentOnAnEndedSubscriptionIsRefusedAndNothingIsLogged()
        {
            await Booking(1193);
            var id = (await Subscription()).SubscriptionPayments.Single().Id;
            // An end date of today counts as ended for the payment call below.
            Change(db => db.Subscriptions.First().EndDate = DateTime.Today);

            var resp = await Post<APIRespTakeSubscriptionPayment>("TakeSubscriptionPayment", new APIReqTakeSubscriptionPayment { Transaction = Paid(1150), SubscriptionPaymentID = id });
            Assert.Equal((APIResponse.Error, "The subscription is no longer active"), (resp.Outcome, resp.ErrorMessage));
            // No transaction row and a null TakenStamp show the refused payment changed nothing.
            Assert.Equal((0, (DateTime?)null), Change(db => (db.MoneyTransactions.Count(), db.SubscriptionPayments.Single().TakenStamp)));
        }

        [Fact]
        public async Task AnInvoiceRequestSetsATaskAndItsFileIsFoundOnceItsDocumentIsSaved()
        {
            await Booking();
            await Post<ResponseBase>("LogMoneyTransaction", new APIReqLogMoneyTransaction { Transaction = new MoneyTransaction { BookingId = 1, Amount = 165, TransactionsForId = (int)TransactionFor.HireCharges, TransactionId = "S1", TransactionDescription = "Hire" } });
            var t = Change(db => db.MoneyTransactions.Single().Id);
            Assert.Equal(APIResponse.Success, (await Post<ResponseBase>("SendClientInvoice", new APIReqSendClientInvoice { TransactionID = t })).Outcome);
            // The task's RelationId links it to the logged transaction.
            Assert.Equal(t, Change(db => db.TaskLists.Single(x => x.TaskTypeId == (int)TaskType.ClientInvoiceRequest).RelationId));

            var file = new APIReqGetTransactionFileID { TransactionID = t };
            Assert.Null((await Post<APIRespGetTransactionFileID>("GetTransactionFileID", file)).FileID);
            // The assignment gives back the new File, and after SaveChanges its Id is set, so it
            // can be compared with the id the endpoint returns.
            var saved = Change(db => db.EditableDocs.Single(x => x.RelationId == t).File = new ZENBENOR.Shared.Models.File { BookingId = 1, BlobPath = "invoice.html", AddedStamp = DateTime.Now });
            Assert.Equal(saved.Id, (await Post<APIRespGetTransactionFileID>("GetTransactionFileID", file)).FileID);
        }
    }
}
