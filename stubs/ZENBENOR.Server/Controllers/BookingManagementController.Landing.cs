// Stands in for the product's API server: the bookings page's tabs, counts, alerts, search and
// consent report under api/bookingmanagement/.
using System.Linq.Expressions;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ZENBENOR.Shared;
using ZENBENOR.Shared.API.BookingManagement;
using ZENBENOR.Shared.Functions;
using ZENBENOR.Shared.Models;
using static ZENBENOR.Shared.Functions.Enums;

namespace ZENBENOR.Server.Controllers;

public partial class BookingManagementController
{
    /// <summary>The BookingStatus ids a new booking starts with, a booking with its vehicle booked has, and a booking on hold has.</summary>
    const int OpenStatus = 98, BookedStatus = 93, OnHoldStatus = 97;

    static readonly int[] NamedTasks = { (int)TaskType.PreDelivery, (int)TaskType.Collection, (int)TaskType.SwapCollection };

    /// <summary>Which bookings a tab holds, as its name says; a task counts while neither completed nor removed.</summary>
    Expression<Func<Booking, bool>> Filter(BookingOverviewTab tab) => tab switch
    {
        BookingOverviewTab.All => b => true,
        BookingOverviewTab.ReadyToStart => b => b.ClosedDate == null && b.VehicleBookings.Any(v => v.ReasonId == (int)VehicleBookingReason.Hire) && !b.Hires.Any(),
        BookingOverviewTab.InitialContact => b => b.ClosedDate == null && !b.CallLogs.Any(),
        BookingOverviewTab.ReArrangement => b => b.TaskLists.Any(t => t.CompletedById == null && t.RemovedById == null && t.TaskTypeId == (int)TaskType.ReArrangeVehicle),
        BookingOverviewTab.HandlerRequests => b => b.HandlerReviewRequestedOn != null && b.HandlerReviewReviewedOn == null,
        BookingOverviewTab.HandlerRequestReview => b => b.HandlerReviewReviewedOn != null && !b.HandlerReviewFeedbackSeen,
        BookingOverviewTab.ClientPortal => b => b.RentalAgreements.Any(r => r.ClientAgreedStamp == null),
        BookingOverviewTab.Admin => b => b.ClosedDate == null && b.HandlerId == null,
        BookingOverviewTab.InUse => b => b.BookingLocks.Any(),
        BookingOverviewTab.InsuranceCheck => b => b.ClosedDate == null && b.VehicleBookings.Any() && b.InsuranceChecksCompleted != true,
        BookingOverviewTab.LicenceDataReceived => b => b.ClosedDate == null && b.LicData.Any() && b.InsuranceChecksCompleted != true,
        BookingOverviewTab.OutstandingPayments => b => b.ClosedDate == null && b.VehicleBookings.Any() && !b.MoneyTransactions.Any(m => !m.Removed && m.TransactionsForId == (int)TransactionFor.HireCharges),
        BookingOverviewTab.Arranged => b => b.ClosedDate == null && (b.StatusId == (int)BookingStatusType.Reserved || b.StatusId == BookedStatus),
        BookingOverviewTab.InHire => b => b.ClosedDate == null && b.Hires.Any() && b.HireEndedDate == null,
        BookingOverviewTab.HireEnded => b => b.ClosedDate == null && b.HireEndedDate != null,
        BookingOverviewTab.OnHold => b => b.ClosedDate == null && b.StatusId == OnHoldStatus,
        BookingOverviewTab.ClosedCases => b => b.ClosedDate != null,
        BookingOverviewTab.ReviewForClosure => b => b.ClosureRequstedOn != null && b.ClosedDate == null,
        BookingOverviewTab.AdHocTasks => b => b.TaskLists.Any(t => t.CompletedById == null && t.RemovedById == null && !NamedTasks.Contains(t.TaskTypeId)),
        BookingOverviewTab.PreDeliveryTasks => b => b.TaskLists.Any(t => t.CompletedById == null && t.RemovedById == null && t.TaskTypeId == (int)TaskType.PreDelivery),
        BookingOverviewTab.CollectionTasks => b => b.TaskLists.Any(t => t.CompletedById == null && t.RemovedById == null && (t.TaskTypeId == (int)TaskType.Collection || t.TaskTypeId == (int)TaskType.SwapCollection)),
        BookingOverviewTab.HandlerTasks => b => b.HandlerId == Me.Id && b.TaskLists.Any(t => t.CompletedById == null && t.RemovedById == null),
        BookingOverviewTab.HotCategory => b => b.ClosedDate == null && b.LeadCategoryId == (int)LeadCategory.Hot,
        BookingOverviewTab.WarmCategory => b => b.ClosedDate == null && b.LeadCategoryId == (int)LeadCategory.Warm,
        BookingOverviewTab.ColdCategory => b => b.ClosedDate == null && b.LeadCategoryId == (int)LeadCategory.Cold,
        BookingOverviewTab.DeadCategory => b => b.ClosedDate == null && b.LeadCategoryId == (int)LeadCategory.Dead,
        BookingOverviewTab.DisqualifiedCategory => b => b.ClosedDate == null && b.LeadCategoryId == (int)LeadCategory.Disqualified,
        _ => b => false
    };

    /// <summary>Open enquiries that no booking has come from yet wait under Initial Contact.</summary>
    IQueryable<Enquiry> OpenEnquiries() => Db.Enquiries.Where(e => e.ClosedStamp == null && !e.Bookings.Any());

    /// <summary>A row per booking, newest first, with its first open task by due date.</summary>
    List<ModelLandingPage> Rows(IQueryable<Booking> q) => q
        .Include(b => b.Customer).Include(b => b.CreatedBy).Include(b => b.EditedBy).Include(b => b.BookingLocks).ThenInclude(l => l.LockedBy)
        .Include(b => b.TaskLists.Where(t => t.CompletedById == null && t.RemovedById == null).OrderBy(t => t.DueDate)).ThenInclude(t => t.SetBy)
        .AsSplitQuery().AsNoTracking().OrderByDescending(b => b.CreatedStamp).AsEnumerable().Select(b =>
        {
            var task = b.TaskLists.FirstOrDefault();
            var row = new ModelLandingPage
            {
                BookingID = b.Id, ClientName = $"{b.Customer.Forenames} {b.Customer.Surname}", ClientPostcode = b.Customer.Postcode,
                ClientPhoneNumber = b.Customer.MobileNumber ?? b.Customer.LandlineNumber, IsBusiness = b.Customer.IsCompany, CompanyName = b.Customer.CompanyName,
                BookingCreatedStamp = b.CreatedStamp, BookingCreatedBy = b.CreatedBy?.DisplayName, BookingLastEditedStamp = b.EditedStamp, BookingLastUpdatedBy = b.EditedBy?.DisplayName,
                BookingInUseBy = b.BookingLocks.FirstOrDefault()?.LockedBy.DisplayName, CeasedDate = b.HireCeaseDate, LeadCategoryID = b.LeadCategoryId
            };
            if (task != null) { row.TaskType = (TaskType)task.TaskTypeId; row.TaskDueDate = task.DueDate; row.TaskSetOn = task.SetStamp; row.TaskSetBy = task.SetBy?.DisplayName; }
            return row;
        }).ToList();

    [HttpPost("GetBookingsByFilter")]
    public APIRespGetBookingsByFilter GetBookingsByFilter([FromBody] APIReqGetBookingsByFilter req)
    {
        var resp = new APIRespGetBookingsByFilter();
        if (!SignedIn(resp)) return resp;
        if (req.SelectedTab == BookingOverviewTab.InitialContact)
            resp.Bookings.AddRange(OpenEnquiries().AsNoTracking().OrderByDescending(e => e.Stamp).AsEnumerable().Select(e => new ModelLandingPage
            { IsEnquiry = true, EnquiryID = e.Id, ClientName = e.FullName, ClientPostcode = e.Postcode, ClientEmailAddress = e.EmailAddress, ClientPhoneNumber = e.PhoneNumber, BookingCreatedStamp = e.Stamp }));
        resp.Bookings.AddRange(Rows(Db.Bookings.Where(Filter(req.SelectedTab))));
        return Done(resp);
    }

    [HttpGet("GetTabCounts")]
    public APIRespGetTabCounts GetTabCounts()
    {
        var resp = new APIRespGetTabCounts();
        if (!SignedIn(resp)) return resp;
        foreach (var tab in Enum.GetValues<BookingOverviewTab>().Distinct())
            resp.TabCounts[tab] = Db.Bookings.Count(Filter(tab));
        resp.TabCounts[BookingOverviewTab.InitialContact] += OpenEnquiries().Count();
        return Done(resp);
    }

    [HttpGet("GetLandingAlerts")]
    public APIRespGetLandingAlerts GetLandingAlerts()
    {
        var resp = new APIRespGetLandingAlerts();
        if (!SignedIn(resp)) return resp;
        resp.OutstandingInitialContacts = OpenEnquiries().Any() || Db.Bookings.Any(Filter(BookingOverviewTab.InitialContact));
        resp.OutstandingReArrangements = Db.Bookings.Any(Filter(BookingOverviewTab.ReArrangement));
        resp.OutstandingHandlerReviewFeedbacks = Db.Bookings.Any(Filter(BookingOverviewTab.HandlerRequestReview));
        resp.CollectionIssues = Db.CollectionIssues.Any(c => c.Booking.ClosedDate == null);
        resp.LicenceDataReceived = Db.Bookings.Any(Filter(BookingOverviewTab.LicenceDataReceived));
        return Done(resp);
    }

    /// <summary>The term is matched against the reference, the customer's name, postcode, e-mail and numbers.</summary>
    [HttpPost("SearchBooking")]
    public APIRespSearchBooking SearchBooking([FromBody] APIReqSearchBooking req)
    {
        var resp = new APIRespSearchBooking();
        if (!SignedIn(resp)) return resp;
        var q = Db.Bookings.Where(b => req.CreatedBy == null || b.CreatedById == req.CreatedBy);
        var t = (req.SearchTerm ?? "").Trim().ToLower();
        if (t != "")
        {
            int.TryParse(t, out var id);
            q = q.Where(b => b.Id == id || (b.Customer.Forenames + " " + b.Customer.Surname).ToLower().Contains(t) || b.Customer.Postcode.ToLower().Replace(" ", "") == t.Replace(" ", "")
                || b.Customer.EmailAddress.ToLower() == t || b.Customer.MobileNumber == t || b.Customer.LandlineNumber == t);
        }
        resp.Bookings = Rows(q);
        return Done(resp);
    }

    /// <summary>The customers who consent to marketing, for the consent report.</summary>
    [HttpGet("GetCustomersForMailChimp")]
    public APIRespGetCustomersForMailChimp GetCustomersForMailChimp()
    {
        var resp = new APIRespGetCustomersForMailChimp();
        if (!SignedIn(resp)) return resp;
        resp.Customers = Db.Customers.AsNoTracking().Where(DatabaseQueries._consentReport).OrderBy(c => c.Surname).ToList();
        return Done(resp);
    }
}
