// Stands in for the product's API server: the bookings page's new-booking, closure, handler-review
// and enquiry calls under api/bookingmanagement/.
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.SignalR;
using Microsoft.EntityFrameworkCore;
using ZENBENOR.Shared;
using ZENBENOR.Shared.API;
using ZENBENOR.Shared.API.BookingManagement;
using ZENBENOR.Shared.Models;

namespace ZENBENOR.Server.Controllers;

public partial class BookingManagementController
{
    /// <summary>Customers by name, e-mail, postcode or number, with their completed bookings; Motability customers by name or postcode.</summary>
    [HttpPost("GetCustomersFromSearchTerm")]
    public APIRespGetCustomersFromName GetCustomersFromSearchTerm([FromBody] APIReqGetCustomersFromName req)
    {
        var resp = new APIRespGetCustomersFromName();
        if (!SignedIn(resp)) return resp;
        var t = (req.SearchTerm ?? "").Trim().ToLower();
        if (t == "") return Done(resp);
        resp.Customers = Db.Customers.AsNoTracking().Where(c => (c.Forenames + " " + c.Surname).ToLower().Contains(t) || c.EmailAddress.ToLower() == t
            || c.Postcode.ToLower().Replace(" ", "") == t.Replace(" ", "") || c.MobileNumber == t || c.LandlineNumber == t).Take(50).ToList();
        resp.ModelCustomers = resp.Customers.Select(c => new ModelCustomerBookingCount { CustomerId = c.Id, BookingCount = Db.GetBookingsCountForCustomer(c.Id) }).ToList();
        resp.MotabilityCustomers = Db.MotabilityCustomers.AsNoTracking().Where(c => (c.ClientForename + " " + c.ClientName).ToLower().Contains(t)
            || c.ClientPostcode.ToLower().Replace(" ", "") == t.Replace(" ", "")).Take(50).ToList();
        return Done(resp);
    }

    /// <summary>Makes the customer too when it has no id; the booking takes its vehicle type's active rate.</summary>
    [HttpPost("CreateBooking")]
    public async Task<APIRespCreateBooking> CreateBooking([FromBody] APIReqCreateBooking req)
    {
        var resp = new APIRespCreateBooking();
        if (!SignedIn(resp)) return resp;
        var b = req.Booking;
        if (req.Customer.Id == 0)
        {
            req.Customer.CreatedById = Me.Id;
            req.Customer.CreatedStamp = DateTime.Now;
            b.Customer = req.Customer;
        }
        else b.CustomerId = req.Customer.Id;
        b.RateId = Db.GetActiveRate(b.VehicleId).Id;
        b.StatusId = OpenStatus;
        // Business or individual left unpicked on the new-booking form counts as individual.
        if (b.BusOrInd == 0) b.BusOrInd = 56;
        b.CreatedById = Me.Id;
        b.CreatedStamp = DateTime.Now;
        Db.Bookings.Add(b);
        Db.SaveChanges();
        await Hub.Clients.All.SendAsync("NewBooking", b.Id);
        resp.Booking = new Booking { Id = b.Id, CustomerId = b.CustomerId };
        return Done(resp);
    }

    [HttpPost("ClosureRequest")]
    public ResponseBase ClosureRequest([FromBody] APIReqClosureRequest req) => SavedBooking(req.BookingID, b =>
    {
        b.ClosureRequestedById = Me.Id;
        b.ClosureRequstedOn = DateTime.Now;
        b.ClosureRequestReasonId = req.ClosureReason;
        b.ClosureRequestNotes = req.ClosureNotes;
    });

    /// <summary>Re-opens the booking: its closure and closure request are cleared and the reversal recorded.</summary>
    [HttpPost("ReverseClosure")]
    public ResponseBase ReverseClosure([FromBody] APIReqReverseClosure req) => SavedBooking(req.BookingID, b =>
    {
        b.ClosedById = null; b.ClosedDate = null; b.ClosureReasonId = null; b.ClosureNotes = null;
        b.ClosureRequestedById = null; b.ClosureRequstedOn = null; b.ClosureRequestReasonId = null; b.ClosureRequestNotes = null;
        b.ReverseClosureById = Me.Id; b.ReverseClosureStamp = DateTime.Now; b.ReverseClosureNotes = req.Notes;
    });

    [HttpPost("SubmitHandlerReview")]
    public ResponseBase SubmitHandlerReview([FromBody] APIReqSubmitHandlerReview req) => SavedBooking(req.BookingID, b =>
    {
        b.HandlerReviewRequestedById = Me.Id;
        b.HandlerReviewRequestedOn = DateTime.Now;
        b.HandlerReviewNotes = req.Notes;
    });

    [HttpPost("GetEnquiry")]
    public APIRespGetEnquiry GetEnquiry([FromBody] APIReqGetEnquiry req)
    {
        var resp = new APIRespGetEnquiry();
        if (!SignedIn(resp)) return resp;
        resp.Enquiry = Db.Enquiries.AsNoTracking().Include(e => e.EnquiryContactAttempts).ThenInclude(a => a.AttemptBy).FirstOrDefault(e => e.Id == req.EnquiryID);
        if (resp.Enquiry == null) { resp.SetError("No such enquiry"); return resp; }
        foreach (var a in resp.Enquiry.EnquiryContactAttempts) a.AttemptBy = Named(a.AttemptBy);
        return Done(resp);
    }

    [HttpPost("LogEnquiryContactAttempt")]
    public APIRespLogEnquiryContactAttempt LogEnquiryContactAttempt([FromBody] APIReqLogEnquiryContactAttempt req)
    {
        var resp = new APIRespLogEnquiryContactAttempt();
        if (!SignedIn(resp)) return resp;
        var a = req.Attempt;
        a.AttemptById = Me.Id;
        a.AttemptStamp = DateTime.Now;
        Db.EnquiryContactAttempts.Add(a);
        Db.SaveChanges();
        a.AttemptBy = Named(Me);
        resp.Attempt = a;
        return Done(resp);
    }

    [HttpPost("CloseEnquiry")]
    public ResponseBase CloseEnquiry([FromBody] APIReqCloseEnquiry req)
    {
        var resp = new ResponseBase();
        if (!SignedIn(resp)) return resp;
        var e = Db.Enquiries.Find(req.EnquiryID);
        if (e == null) { resp.SetError("No such enquiry"); return resp; }
        e.ClosedStamp = DateTime.Now;
        e.ClosedById = Me.Id;
        e.ClosedNotes = req.ClosureNotes;
        Db.SaveChanges();
        return Done(resp);
    }
}
