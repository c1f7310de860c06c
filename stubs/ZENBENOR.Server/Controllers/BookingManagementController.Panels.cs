// Stands in for the product's API server: the calls of an open booking's panels (overview,
// requirements, drivers, additional info, story) under api/bookingmanagement/.
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ZENBENOR.Shared.API;
using ZENBENOR.Shared.API.BookingManagement;
using ZENBENOR.Shared.Functions;
using ZENBENOR.Shared.Models;
using static ZENBENOR.Shared.Functions.Enums;

namespace ZENBENOR.Server.Controllers;

public partial class BookingManagementController
{
    /// <summary>The BookingStatus id the overview gives a booking whose closure is approved.</summary>
    const int ClosedStatus = 92;

    ResponseBase SavedBooking(int bookingID, Action<Booking> change) => Saved(db => db.Bookings.Find(bookingID), b => b.Id, change);

    [HttpPost("GetBooking")]
    public APIRespGetBooking GetBooking([FromBody] APIReqGetBooking req)
    {
        var resp = new APIRespGetBooking();
        if (!SignedIn(resp)) return resp;
        resp.Booking = Db.Bookings.AsNoTracking().Include(x => x.Customer).FirstOrDefault(x => x.Id == req.ID);
        return Done(resp);
    }

    /// <summary>The booking with the staff who acted on it, the vehicle types to choose from, the booking's rate and the customer's other bookings.</summary>
    [HttpPost("GetOverviewData")]
    public APIRespGetOverviewData GetOverviewData([FromBody] APIReqGetOverviewData req)
    {
        var resp = new APIRespGetOverviewData();
        if (!SignedIn(resp)) return resp;
        var b = Db.Bookings.AsNoTracking().Include(x => x.Customer).Include(x => x.Vehicle).Include(x => x.Rate).Include(x => x.ClosureReason).Include(x => x.ClosureRequestReason)
            .Include(x => x.ClosedBy).Include(x => x.ClosureRequestedBy).Include(x => x.HandlerReviewRequestedBy).Include(x => x.HandlerReviewReviewedBy).Include(x => x.ReverseClosureBy)
            .Include(x => x.ReverseCeaseBy).Include(x => x.HireCeasedBy).Include(x => x.HireEndedBy).Include(x => x.InsurnaceCheckCompletedBy)
            .FirstOrDefault(x => x.Id == req.BookingID);
        if (b == null) { resp.SetError("Not found"); return resp; }
        (b.ClosedBy, b.ClosureRequestedBy, b.HandlerReviewRequestedBy, b.HandlerReviewReviewedBy, b.ReverseClosureBy) =
            (Named(b.ClosedBy), Named(b.ClosureRequestedBy), Named(b.HandlerReviewRequestedBy), Named(b.HandlerReviewReviewedBy), Named(b.ReverseClosureBy));
        (b.ReverseCeaseBy, b.HireCeasedBy, b.HireEndedBy, b.InsurnaceCheckCompletedBy) = (Named(b.ReverseCeaseBy), Named(b.HireCeasedBy), Named(b.HireEndedBy), Named(b.InsurnaceCheckCompletedBy));
        resp.Booking = b;
        resp.Rate = b.Rate;
        resp.Vehicles = Db.GetVehicleTypes();
        resp.BookingStatuses = Db.OptionValues.AsNoTracking().Where(x => x.OptionName == "BookingStatus").OrderBy(x => x.Id).ToList();
        resp.PreviousBookings = Db.Bookings.Where(x => x.CustomerId == b.CustomerId && x.CreatedStamp < b.CreatedStamp).OrderBy(x => x.CreatedStamp).Select(x => x.Id).ToList();
        resp.ShowCreateProclaimCase = string.IsNullOrEmpty(b.ProclaimRef) && !b.CreateProclaimCase;
        resp.BookingCountForCustomer = Db.GetBookingsCountForCustomer(b.CustomerId);
        return Done(resp);
    }

    /// <summary>The booking's Proclaim reference and the hire started on a vehicle booking, when asked for and present.</summary>
    [HttpPost("GetBookingUpdates")]
    public APIRespGetBookingUpdates GetBookingUpdates([FromBody] APIReqGetBookingUpdates req)
    {
        var resp = new APIRespGetBookingUpdates();
        if (!SignedIn(resp)) return resp;
        if (req.CheckForRef) resp.ProclaimRef = Db.Bookings.Where(x => x.Id == req.BookingID).Select(x => x.ProclaimRef).FirstOrDefault();
        if (req.VehicleBookingHireStartID.HasValue) resp.Hire = Db.Hires.AsNoTracking().FirstOrDefault(x => x.VehicleBookingId == req.VehicleBookingHireStartID && !x.Cancelled);
        return Done(resp);
    }

    /// <summary>Prices the vehicle's active rate over the dates; the booking is not touched.</summary>
    [HttpPost("ReCalcCharges")]
    public APIRespReCalcCharges ReCalcCharges([FromBody] APIReqReCalcCharges req)
    {
        var resp = new APIRespReCalcCharges();
        if (!SignedIn(resp)) return resp;
        if (!Db.Vehicles.Any(x => x.Id == req.VehicleID)) { resp.SetError("Not found"); return resp; }
        // The rate is read untracked so it carries no link to the signed-in login.
        Db.ChangeTracker.QueryTrackingBehavior = QueryTrackingBehavior.NoTracking;
        resp.Charges = new ChargesCalculator();
        resp.Charges.CalcCharges(req.StartDate, req.EndDate, Db.GetActiveRate(req.VehicleID));
        return Done(resp);
    }

    /// <summary>Saves what the overview and requirements panels edit; a new vehicle takes its active rate.</summary>
    [HttpPost("SaveOverview")]
    public ResponseBase SaveOverview([FromBody] APIReqSaveOverview req) => SavedBooking(req.Booking.Id, b =>
    {
        var n = req.Booking;
        if (b.VehicleId != n.VehicleId) b.RateId = Db.GetActiveRate(n.VehicleId).Id;
        if (b.StatusId != n.StatusId) b.StatusChangedStamp = DateTime.Now;
        (b.VehicleId, b.StartDate, b.EndDate, b.StatusId, b.OnHoldReasonId, b.FileTypeId) = (n.VehicleId, n.StartDate, n.EndDate, n.StatusId, n.OnHoldReasonId, n.FileTypeId);
        (b.ApplySpecialRates, b.SpecialRatesAppliedById, b.SpecialRatesAppliedStamp, b.SpecialRatesAppliedNotes) = (n.ApplySpecialRates, n.SpecialRatesAppliedById, n.SpecialRatesAppliedStamp, n.SpecialRatesAppliedNotes);
        (b.InsuranceChecksCompleted, b.InsuranceCheckCompletedStamp, b.InsurnaceCheckCompletedById) = (n.InsuranceChecksCompleted, n.InsuranceCheckCompletedStamp, n.InsurnaceCheckCompletedById);
        if (Db.Entry(b).Properties.Any(p => p.IsModified)) (b.EditedById, b.EditedStamp) = (Me.Id, DateTime.Now);
    });

    /// <summary>Approving closes the booking with the reason and notes; denying clears the request.</summary>
    [HttpPost("ApporveDenyClosureRequest")]
    public ResponseBase ApporveDenyClosureRequest([FromBody] APIReqApporveDenyClosureRequest req) => SavedBooking(req.BookingID, b =>
    {
        if (req.Approve)
        {
            (b.ClosedById, b.ClosedDate, b.ClosureReasonId, b.ClosureNotes) = (Me.Id, DateTime.Now, req.ClosureReason, req.ClosureNotes);
            (b.StatusId, b.StatusChangedStamp) = (ClosedStatus, DateTime.Now);
        }
        else (b.ClosureRequestedById, b.ClosureRequestNotes, b.ClosureRequestReasonId, b.ClosureRequstedOn) = (null, null, null, null);
    });

    [HttpPost("SubmitHandlerReviewReviewed")]
    public ResponseBase SubmitHandlerReviewReviewed([FromBody] APIReqSubmitHandlerReviewReviewed req) => SavedBooking(req.BookingID, b =>
        (b.HandlerReviewReviewedById, b.HandlerReviewReviewedOn, b.HandlerReviewReviewedNotes) = (Me.Id, DateTime.Now, req.Notes));

    /// <summary>Marks the case requested and queues its creation for the Proclaim worker; the reference comes back through GetBookingUpdates.</summary>
    [HttpPost("CreateProclaimCase")]
    public ResponseBase CreateProclaimCase([FromBody] APIReqCreateProclaimCase req) => SavedBooking(req.BookingID, b =>
    {
        b.CreateProclaimCase = true;
        Db.Wqs.Add(new Wq { JobId = (int)WQJobType.ProclaimCreateCase, SetById = Me.Id, SetStamp = DateTime.Now, RelationId = b.Id });
    });

    /// <summary>The booking's requirements, or a new unsaved row for it.</summary>
    [HttpPost("GetRequirements")]
    public APIRespGetRequirements GetRequirements([FromBody] APIReqGetRequirements req)
    {
        var resp = new APIRespGetRequirements();
        if (!SignedIn(resp)) return resp;
        resp.Requirements = Db.BookingVehicleRequirements.AsNoTracking().FirstOrDefault(x => x.BookingId == req.BookingID) ?? new BookingVehicleRequirement { BookingId = req.BookingID };
        return Done(resp);
    }

    /// <summary>One requirements row a booking: the first save adds it, later ones update it.</summary>
    [HttpPost("SaveRequirements")]
    public APIRespSaveRequirements SaveRequirements([FromBody] APIReqSaveRequirements req)
    {
        var resp = new APIRespSaveRequirements();
        if (!SignedIn(resp)) return resp;
        var n = req.Requirement;
        var row = Db.BookingVehicleRequirements.FirstOrDefault(x => x.BookingId == n.BookingId);
        if (row == null)
            Db.BookingVehicleRequirements.Add(row = new BookingVehicleRequirement { BookingId = n.BookingId, CreatedById = Me.Id, CreatedStamp = DateTime.Now });
        else
            (n.EditedById, n.EditedStamp) = (Me.Id, DateTime.Now);
        (n.Id, n.CreatedById, n.CreatedStamp) = (row.Id, row.CreatedById, row.CreatedStamp);
        Db.Entry(row).CurrentValues.SetValues(n);
        Db.Save(Me.Id, n.BookingId);
        resp.Requirements = Db.BookingVehicleRequirements.AsNoTracking().First(x => x.Id == row.Id);
        return Done(resp);
    }

    /// <summary>Readings from the booking's first and last hires, and its collection issues.</summary>
    [HttpPost("GetAddtionalInfo")]
    public APIRespGetAddtionalInfo GetAddtionalInfo([FromBody] APIReqGetAddtionalInfo req)
    {
        var resp = new APIRespGetAddtionalInfo();
        if (!SignedIn(resp)) return resp;
        var hires = Db.Hires.AsNoTracking().Where(x => x.BookingId == req.BookingID && !x.Cancelled).OrderBy(x => x.StartDate).ToList();
        (resp.MileageOnDelivery, resp.FuelOnDelivery) = (hires.FirstOrDefault()?.MileageOnDelivery, hires.FirstOrDefault()?.FuelOnDelivery);
        (resp.MileageOnCollection, resp.FuelOnCollection) = (hires.LastOrDefault()?.MileageOnCollection, hires.LastOrDefault()?.FuelOnCollection);
        resp.CollectionIssues = Db.CollectionIssues.AsNoTracking().Include(x => x.Vehicle).Where(x => x.BookingId == req.BookingID).OrderBy(x => x.Stamp).ToList();
        return Done(resp);
    }

    [HttpPost("SaveAditionalInfo")]
    public ResponseBase SaveAditionalInfo([FromBody] APIReqSaveAditionalInfo req) =>
        Saved(db => db.Customers.Find(req.CustomerID), _ => req.BookingID, c => c.MarketingConsent = req.CustomerMarketingConsent);

    [HttpPost("UpdateCategoryLead")]
    public ResponseBase UpdateCategoryLead([FromBody] APIReqUpdateCategoryLead req) => SavedBooking(req.BookingID, b => b.LeadCategoryId = req.LeadCategoryID);

    /// <summary>The customer's bookings, oldest first, each with its hires' vehicles and its reason for hire.</summary>
    [HttpPost("GetStory")]
    public APIRespGetStory GetStory([FromBody] APIReqGetStory req)
    {
        var resp = new APIRespGetStory();
        if (!SignedIn(resp)) return resp;
        var customerID = Db.Bookings.Where(x => x.Id == req.BookingID).Select(x => x.CustomerId).FirstOrDefault();
        resp.Bookings = Db.Bookings.AsNoTracking().Include(x => x.ReasonForHire).Include(x => x.Hires).ThenInclude(x => x.VehicleBooking).ThenInclude(x => x.Vehicle)
            .Where(x => x.CustomerId == customerID).OrderBy(x => x.CreatedStamp).ToList();
        return Done(resp);
    }

    #region drivers

    IQueryable<Driver> DriversWithData => Db.Drivers.AsNoTracking().Include(x => x.Customer).Include(x => x.LicData);

    [HttpPost("GetDrivers")]
    public APIRespGetDrivers GetDrivers([FromBody] APIReqGetDrivers req)
    {
        var resp = new APIRespGetDrivers();
        if (!SignedIn(resp)) return resp;
        resp.Drivers = DriversWithData.Where(x => x.BookingId == req.BookingID).OrderBy(x => x.Id).ToList();
        return Done(resp);
    }

    [HttpPost("SaveDrivers")]
    public ResponseBase SaveDrivers([FromBody] APIReqSaveDrivers req) => SavedBooking(req.BookingID, b =>
        (b.IsClientMainDriver, b.ClientConfirmedTheirLicence, b.ClientAgreeToDvlastatement) = (req.IsClientMainDriver, req.ClientConfirmLicence, req.ClientAgreeDVLA));

    /// <summary>Drivers on any booking whose name, licence number or postcode holds the term.</summary>
    [HttpPost("GetDriversFromSearchTerm")]
    public APIRespGetDriversFromSearchTerm GetDriversFromSearchTerm([FromBody] APIReqGetDriversFromSearchTerm req)
    {
        var resp = new APIRespGetDriversFromSearchTerm();
        if (!SignedIn(resp)) return resp;
        var t = (req.SearchTerm ?? "").Trim().ToLower();
        resp.Drivers = DriversWithData.Where(x => (x.Forenames + " " + x.Surname).ToLower().Contains(t) || x.LicenceNumber.ToLower() == t || x.Postcode.ToLower() == t
            || (x.Customer.Forenames + " " + x.Customer.Surname).ToLower().Contains(t)).OrderBy(x => x.Surname).Take(50).ToList();
        return Done(resp);
    }

    /// <summary>
    /// The agreed ways of sending the licence-check link are kept on the driver's licence data,
    /// made for it when first agreed; a save that agrees neither leaves them as they were.
    /// </summary>
    void SetAgreements(Driver d, bool email, bool sms)
    {
        if (!email && !sms) return;
        if (d.LicData == null)
        {
            var c = d.CustomerId.HasValue ? Db.Customers.Find(d.CustomerId) : null;
            d.LicData = new LicDatum { BookingId = d.BookingId, Forenames = c?.Forenames ?? d.Forenames ?? "", Surname = c?.Surname ?? d.Surname ?? "", LicenceNumber = d.LicenceNumber, Stamp = DateTime.Now };
        }
        (d.LicData.EmailAgreement, d.LicData.Smsagreement) = (email, sms);
    }

    /// <summary>Adds the driver (a new person or a copy of one found by search) to the booking.</summary>
    [HttpPost("AddDriver")]
    public APIRespAddDriver AddDriver([FromBody] APIReqAddDriver req)
    {
        var resp = new APIRespAddDriver();
        if (!SignedIn(resp)) return resp;
        var d = new Driver();
        Db.Entry(d).CurrentValues.SetValues(req.Driver);
        (d.Id, d.LicDataId, d.LicenceCheckLinkSent, d.Active, d.CreatedById, d.CreatedStamp) = (0, null, false, true, Me.Id, DateTime.Now);
        Db.Drivers.Add(d);
        SetAgreements(d, req.EmailAgreement, req.SMSAgreement);
        Db.Save(Me.Id, d.BookingId);
        resp.Driver = DriversWithData.First(x => x.Id == d.Id);
        return Done(resp);
    }

    [HttpPost("EditDriver")]
    public ResponseBase EditDriver([FromBody] APIReqEditDriver req) =>
        Saved(db => db.Drivers.Include(x => x.LicData).FirstOrDefault(x => x.Id == req.Driver.Id), d => d.BookingId, d =>
        {
            var n = req.Driver;
            (n.BookingId, n.LicDataId, n.CreatedById, n.CreatedStamp, n.EditedById, n.EditedStamp) = (d.BookingId, d.LicDataId, d.CreatedById, d.CreatedStamp, Me.Id, DateTime.Now);
            Db.Entry(d).CurrentValues.SetValues(n);
            SetAgreements(d, req.EmailAgreement, req.SMSAgreement);
        });

    [HttpPost("GetFullLicenceData")]
    public APIRespGetFullLicenceData GetFullLicenceData([FromBody] APIReqGetFullLicenceData req)
    {
        var resp = new APIRespGetFullLicenceData();
        if (!SignedIn(resp)) return resp;
        resp.LicenceData = Db.LicData.AsNoTracking().Include(x => x.LicDataCategories).ThenInclude(x => x.LicDataCategoryRestrictions).Include(x => x.LicDataCategoryEndorsments)
            .FirstOrDefault(x => x.Id == req.LicenceDataID);
        if (resp.LicenceData == null) { resp.SetError("Not found"); return resp; }
        return Done(resp);
    }

    /// <summary>
    /// Sends the driver the link to the licence check by the ways agreed: an e-mail (an Email row),
    /// a text (sent as every other text is) or both.
    /// </summary>
    [HttpPost("SendLicenceCheckLink")]
    public ResponseBase SendLicenceCheckLink([FromBody] APIReqSendLicenceCheckLink req, [FromServices] Mailer mailer, [FromServices] SmsSender sms)
    {
        var resp = new ResponseBase();
        if (!SignedIn(resp)) return resp;
        var d = Db.Drivers.Include(x => x.LicData).Include(x => x.Customer).FirstOrDefault(x => x.Id == req.DriverID);
        if (d?.LicData == null || !d.LicData.EmailAgreement && !d.LicData.Smsagreement) { resp.SetError("Please choose if the driver wants the link via email or SMS"); return resp; }
        var text = $"Please complete your driving licence check for booking {d.BookingId}: {Request.Scheme}://{Request.Host}/licencecheck/{d.Id}";
        if (d.LicData.Smsagreement) sms.Send(new Sm { BookingId = d.BookingId, CustomerId = d.CustomerId, ToNumber = d.Customer?.MobileNumber ?? d.MobileNumber, Message = text }, Me.Id);
        d.LicenceCheckLinkSent = true;
        Db.Save(Me.Id, d.BookingId);
        if (d.LicData.EmailAgreement) mailer.Send(d.Customer?.EmailAddress ?? d.EmailAddress, "Your driving licence check", text, d.BookingId);
        return Done(resp);
    }

    [HttpPost("UpdateDriverInsurable")]
    public ResponseBase UpdateDriverInsurable([FromBody] APIReqUpdateDriverInsurable req) => Saved(db => db.Drivers.Find(req.DriverID), d => d.BookingId, d =>
    {
        (d.InsuranceCriteriaPassed, d.AnyPointsConvictions, d.DisqualifiedPast3Years, d.MoreThen2FaultClaimsIn3Years) = (req.CanInsure, req.AnyPointsConvictions, req.DisqualifiedPast3Years, req.MoreThen2FaultClaimsIn3Years);
        (d.MedicalRestrictions, d.AddressMatchLicence, d.AddressMatchLicenceNotes) = (req.MedicalRestrictions, req.AddressMatch, req.AddressMatchNotes);
    });

    /// <summary>The licence checks the booking's drivers have completed (those with a licence expiry date).</summary>
    [HttpPost("GetAllLicenceChecksForBooking")]
    public APIRespGetAllLicenceChecksForBooking GetAllLicenceChecksForBooking([FromBody] APIReqGetAllLicenceChecksForBooking req)
    {
        var resp = new APIRespGetAllLicenceChecksForBooking();
        if (!SignedIn(resp)) return resp;
        resp.LicenceHistory = Db.LicData.AsNoTracking().Where(x => x.BookingId == req.BookingID && x.ExpiryDate != null).OrderByDescending(x => x.Stamp).ToList();
        return Done(resp);
    }

    #endregion
}
