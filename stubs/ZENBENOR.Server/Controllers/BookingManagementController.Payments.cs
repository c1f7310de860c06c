// Stands in for the product's API server: the payments and subscription panels' calls under
// api/bookingmanagement/.
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ZENBENOR.Shared;
using ZENBENOR.Shared.API;
using ZENBENOR.Shared.API.BookingManagement;
using ZENBENOR.Shared.Functions;
using ZENBENOR.Shared.Models;
using static ZENBENOR.Shared.Functions.Enums;

namespace ZENBENOR.Server.Controllers;

public partial class BookingManagementController
{
    const int SubscriptionFile = 1193;

    MoneyTransaction Log(MoneyTransaction t)
    {
        t.Id = 0;
        t.TakenById = Me.Id;
        t.TakenStamp = DateTime.Now;
        Db.MoneyTransactions.Add(t);
        Db.SaveChanges();
        return t;
    }

    /// <summary>
    /// Marks the payment taken by the transaction and adds the next month's payment, all in the
    /// manager's database transaction.
    /// </summary>
    string Took(SubscriptionManager subs, SubscriptionPayment payment, MoneyTransaction t)
    {
        payment.TakenStamp = t.TakenStamp;
        payment.MoneyTransactionId = t.Id;
        Db.SaveChanges();
        return subs.AddNextMonthsPayment(payment.SubscriptionId) ? null : subs.LastError.Message;
    }

    /// <summary>An editable document of the type for the booking, and the task that leads to it.</summary>
    void RequestDoc(int bookingID, EditableDocType doc, TaskType task, int relationID)
    {
        Db.TaskLists.Add(new TaskList { BookingId = bookingID, TaskTypeId = (int)task, SetById = Me.Id, SetStamp = DateTime.Now, RelationId = relationID });
        using var hire = new VehicleHireManager(Me.Id, Db, bookingID);
        hire.AddEditableDoc(doc, relationID);
    }

    /// <summary>
    /// For each uncancelled hire or reservation with an end date: its hire charges and full deposit
    /// (without VAT for a VAT-exempt customer) less the payments logged for them and not removed.
    /// </summary>
    [HttpPost("GetOutstandingCharges")]
    public APIRespGetOutstandingCharges GetOutstandingCharges([FromBody] APIReqGetOutstandingCharges req)
    {
        var resp = new APIRespGetOutstandingCharges();
        if (!SignedIn(resp)) return resp;
        var exempt = Db.Bookings.Where(x => x.Id == req.BookingID).Select(x => x.Customer.Vatexempt).First();
        var paid = Db.MoneyTransactions.Where(x => x.BookingId == req.BookingID && !x.Removed).ToList();
        var hires = Db.VehicleBookings.AsNoTracking().Include(x => x.Vehicle).Where(x => x.BookingId == req.BookingID && !x.Cancelled && x.EndDate != null
            && (x.ReasonId == (int)VehicleBookingReason.Hire || x.ReasonId == (int)VehicleBookingReason.Reservation)).OrderBy(x => x.StartDate).ToList();
        foreach (var vb in hires)
        {
            var c = new ChargesCalculator(vb.StartDate, vb.EndDate.Value, Db.GetActiveRate(vb.VehicleId));
            c.CalcCharges();
            Owed(TransactionFor.HireCharges, c.HireCharges, c.HireChargesExcVAT);
            Owed(TransactionFor.FullDeposit, c.FullDeposit, c.FullDepositExcVAT);

            void Owed(TransactionFor type, decimal charge, decimal excVat)
            {
                if (exempt) charge = excVat;
                var total = charge - Math.Round((decimal)paid.Where(x => x.VehicleBookingId == vb.Id && x.TransactionsForId == (int)type).Sum(x => x.Amount), 2);
                if (total <= 0) return;
                var net = Math.Round(total * excVat / charge, 2);
                resp.OutstandingPayments.Add(new ModelOutstandingPayment { TransactionFor = type, VehicleBooking = vb, Total = total, TotalExcVAT = net, VAT = total - net });
            }
        }
        return Done(resp);
    }

    [HttpPost("GetMoneyTransactions")]
    public APIRespGetMoneyTransactions GetMoneyTransactions([FromBody] APIReqGetMoneyTransactions req)
    {
        var resp = new APIRespGetMoneyTransactions();
        if (!SignedIn(resp)) return resp;
        resp.Transactions = Db.MoneyTransactions.AsNoTracking().Include(x => x.TransactionsFor).Include(x => x.TakenBy).Include(x => x.RemovedBy)
            .Include(x => x.VehicleBooking).ThenInclude(x => x.Vehicle).Where(x => x.BookingId == req.BookingID).OrderBy(x => x.TakenStamp).ToList();
        foreach (var t in resp.Transactions)
        {
            t.TakenBy = Named(t.TakenBy);
            t.RemovedBy = Named(t.RemovedBy);
        }
        return Done(resp);
    }

    [HttpPost("LogMoneyTransaction")]
    public ResponseBase LogMoneyTransaction([FromBody] APIReqLogMoneyTransaction req)
    {
        var resp = new ResponseBase();
        if (!SignedIn(resp)) return resp;
        Log(req.Transaction);
        return Done(resp);
    }

    [HttpPost("RemovePayment")]
    public ResponseBase RemovePayment([FromBody] APIReqRemovePayment req)
    {
        var resp = new ResponseBase();
        if (!SignedIn(resp)) return resp;
        var t = Db.MoneyTransactions.First(x => x.Id == req.TransactionID);
        t.Removed = true;
        t.RemovedById = Me.Id;
        t.RemovedStamp = DateTime.Now;
        t.RemovedComments = req.Reason;
        Db.Save(Me.Id, t.BookingId);
        return Done(resp);
    }

    /// <summary>The invoice is an editable document made from the transaction; its task leads staff to it.</summary>
    [HttpPost("SendClientInvoice")]
    public ResponseBase SendClientInvoice([FromBody] APIReqSendClientInvoice req)
    {
        var resp = new ResponseBase();
        if (!SignedIn(resp)) return resp;
        var t = Db.MoneyTransactions.First(x => x.Id == req.TransactionID);
        t.InvoiceRequested = true;
        t.InvoiceRequestById = Me.Id;
        t.InvoiceRequestedStamp = DateTime.Now;
        Db.Save(Me.Id, t.BookingId);
        RequestDoc(t.BookingId, EditableDocType.ClientInvoiceRequest, TaskType.ClientInvoiceRequest, t.Id);
        return Done(resp);
    }

    /// <summary>The invoice's file once its document has been saved, else null.</summary>
    [HttpPost("GetTransactionFileID")]
    public APIRespGetTransactionFileID GetTransactionFileID([FromBody] APIReqGetTransactionFileID req)
    {
        var resp = new APIRespGetTransactionFileID();
        if (!SignedIn(resp)) return resp;
        resp.FileID = Db.MoneyTransactions.Where(x => x.Id == req.TransactionID).Select(x => x.InvoiceFileId).First()
            ?? Db.EditableDocs.Where(x => x.DocTypeId == (int)EditableDocType.ClientInvoiceRequest && x.RelationId == req.TransactionID && x.FileId != null).Select(x => x.FileId).FirstOrDefault();
        return Done(resp);
    }

    [HttpPost("AcceptedTermsAndConditions")]
    public ResponseBase AcceptedTermsAndConditions([FromBody] APIReqAcceptedTermsAndConditions req) =>
        SavedBooking(req.BookingID, b => b.AcceptedTermsAndConditions = true);

    [HttpPost("RequestRentalAgreement")]
    public ResponseBase RequestRentalAgreement([FromBody] APIReqRequestRentalAgreement req)
    {
        var resp = new ResponseBase();
        if (!SignedIn(resp)) return resp;
        RequestDoc(req.BookingID, EditableDocType.RentalAgreement, TaskType.RentalAgreement, req.BookingID);
        return Done(resp);
    }

    [HttpPost("RequestSubscriptionRentalAgreement")]
    public ResponseBase RequestSubscriptionRentalAgreement([FromBody] APIReqSubscriptionRequestRentalAgreement req)
    {
        var resp = new ResponseBase();
        if (!SignedIn(resp)) return resp;
        RequestDoc(req.BookingID, EditableDocType.SubscriptionRentalAgreement, TaskType.SubscriptionRentalAgreement, req.BookingID);
        return Done(resp);
    }

    /// <summary>
    /// A subscription booking with a hire or reservation and no subscription yet starts one with
    /// the vehicle, its first month due on the day the vehicle is booked from.
    /// </summary>
    [HttpPost("GetSubscriptionData")]
    public APIRespGetSubscriptionData GetSubscriptionData([FromBody] APIReqGetSubscriptionData req)
    {
        var resp = new APIRespGetSubscriptionData();
        if (!SignedIn(resp)) return resp;
        var booking = Db.Bookings.Include(x => x.Customer).First(x => x.Id == req.BookingID);
        var vb = Db.GetActiveVehicleBooking(req.BookingID);
        if (booking.FileTypeId == SubscriptionFile && vb != null && !Db.Subscriptions.Any(x => x.BookingId == req.BookingID))
        {
            var rate = Db.GetActiveRate(vb.VehicleId);
            Db.Subscriptions.Add(new Subscription
            {
                BookingId = booking.Id, StartDate = vb.StartDate,
                SubscriptionPayments = { new SubscriptionPayment { BookingId = booking.Id, DueOn = vb.StartDate.Date, Amount = (double)(booking.Customer.Vatexempt ? rate.MonthlyCostExcVat : rate.MonthlyCost) } }
            });
            Db.SaveChanges();
        }
        resp.Subscription = Db.Subscriptions.AsNoTracking().Where(x => x.BookingId == req.BookingID).OrderBy(x => x.Id).LastOrDefault();
        var subID = resp.Subscription?.Id;
        resp.SubscriptionPayments = Db.SubscriptionPayments.AsNoTracking().Include(x => x.MoneyTransaction).Where(x => x.SubscriptionId == subID).OrderBy(x => x.DueOn).ToList();
        resp.DepositPayment = Db.MoneyTransactions.AsNoTracking().Where(x => x.BookingId == req.BookingID && !x.Removed && x.TransactionsForId == (int)TransactionsFor.BookingDeposit).OrderBy(x => x.Id).FirstOrDefault();
        return Done(resp);
    }

    /// <summary>
    /// Logs a card payment; a subscription payment takes the subscription's latest payment due.
    /// </summary>
    [HttpPost("LogPayment")]
    public APIRespLogPayment LogPayment([FromBody] APIReqLogPayment req)
    {
        var resp = new APIRespLogPayment();
        if (!SignedIn(resp)) return resp;
        var sub = req.Transaction.TransactionsForId == (int)TransactionsFor.SubscriptionPayment;
        using var subs = sub ? new SubscriptionManager(Me.Id, Db) : null;
        if (sub) Db.Database.BeginTransaction();
        var t = Log(req.Transaction);
        var error = sub ? Took(subs, Db.SubscriptionPayments.Where(x => x.BookingId == t.BookingId).OrderBy(x => x.DueOn).Last(), t) : null;
        if (error != null)
        {
            resp.SetError(error);
            return resp;
        }
        resp.Transaction = Db.MoneyTransactions.AsNoTracking().First(x => x.Id == t.Id);
        return Done(resp);
    }

    /// <summary>Logs a payment already charged against the gateway and takes the subscription payment.</summary>
    [HttpPost("TakeSubscriptionPayment")]
    public APIRespTakeSubscriptionPayment TakeSubscriptionPayment([FromBody] APIReqTakeSubscriptionPayment req)
    {
        var resp = new APIRespTakeSubscriptionPayment();
        if (!SignedIn(resp)) return resp;
        using var subs = new SubscriptionManager(Me.Id, Db);
        Db.Database.BeginTransaction();
        var error = Took(subs, Db.SubscriptionPayments.First(x => x.Id == req.SubscriptionPaymentID), Log(req.Transaction));
        if (error != null)
        {
            resp.SetError(error);
            return resp;
        }
        return Done(resp);
    }

    /// <summary>The authorised card goes on the subscription's payments not yet taken.</summary>
    [HttpPost("SubAuthCard")]
    public ResponseBase SubAuthCard([FromBody] APIReqSubAuthCard req)
    {
        var resp = new ResponseBase();
        if (!SignedIn(resp)) return resp;
        foreach (var p in Db.SubscriptionPayments.Where(x => x.BookingId == req.BookingID && x.TakenStamp == null))
        {
            p.CardAuthorisationId = req.TransactionID;
            p.CardAuthorisationLast4Digits = req.Last4Digits;
        }
        Db.Save(Me.Id, req.BookingID);
        return Done(resp);
    }

    [HttpPost("EditSubscriptionPaymentAmount")]
    public ResponseBase EditSubscriptionPaymentAmount([FromBody] APIReqEditSubscriptionPaymentAmount req)
    {
        var resp = new ResponseBase();
        if (!SignedIn(resp)) return resp;
        var p = Db.SubscriptionPayments.First(x => x.Id == req.ID);
        p.Amount = req.Amount;
        p.EditedById = Me.Id;
        p.EditedStamp = DateTime.Now;
        Db.Save(Me.Id, p.BookingId);
        return Done(resp);
    }
}
