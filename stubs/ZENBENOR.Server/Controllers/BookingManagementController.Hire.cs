// Stands in for the product's API server: the hire details panel's calls under
// api/bookingmanagement/. The shared VehicleHireManager does the hire work.
using System.Linq.Expressions;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ZENBENOR.Shared;
using ZENBENOR.Shared.API;
using ZENBENOR.Shared.API.BookingManagement;
using ZENBENOR.Shared.Functions;
using ZENBENOR.Shared.Models;
using static ZENBENOR.Shared.API.BookingManagement.APIRespCheckExtendHire;
using static ZENBENOR.Shared.Functions.Enums;

namespace ZENBENOR.Server.Controllers;

public partial class BookingManagementController
{
    /// <summary>
    /// Runs one job of the shared VehicleHireManager for the booking; the manager commits it only
    /// when it succeeds, and a failure puts the manager's reason in the answer.
    /// </summary>
    bool HireJob(ResponseBase resp, int bookingID, Func<VehicleHireManager, bool> job)
    {
        using var vhm = new VehicleHireManager(Me.Id, Db, bookingID);
        if (job(vhm)) return true;
        resp.SetError(vhm.LastError?.Message ?? vhm.VehicleBookingCancelFailureText);
        return false;
    }

    /// <summary>Answers a call whose whole work is one hire job on the booking.</summary>
    ResponseBase HireJob(int bookingID, Func<VehicleHireManager, bool> job)
    {
        var resp = new ResponseBase();
        if (!SignedIn(resp) || !HireJob(resp, bookingID, job)) return resp;
        return Done(resp);
    }

    List<VehicleBooking> ShownVehicleBookings(Expression<Func<VehicleBooking, bool>> where)
    {
        var vbs = Db.VehicleBookings.AsNoTracking().Include(x => x.Vehicle).Include(x => x.CreateBy).Include(x => x.PreDeliveryEditableDoc).Include(x => x.CollectionEditableDoc)
            .Where(where).OrderBy(x => x.StartDate).ToList();
        vbs.ForEach(x => x.CreateBy = Named(x.CreateBy));
        return vbs;
    }

    List<Hire> ShownHires(Expression<Func<Hire, bool>> where)
    {
        var hires = Db.Hires.AsNoTracking().Include(x => x.VehicleBooking.Vehicle).Include(x => x.VehicleBooking.PreDeliveryEditableDoc).Include(x => x.VehicleBooking.CollectionEditableDoc)
            .Include(x => x.HireType).Include(x => x.CreatedBy).Where(where).OrderBy(x => x.StartDate).ToList();
        hires.ForEach(x => x.CreatedBy = Named(x.CreatedBy));
        return hires;
    }

    /// <summary>The booking's live hire and reservation bookings, its hires, and the bookings whose pre-delivery document was asked for.</summary>
    [HttpPost("GetHireData")]
    public APIRespGetHireData GetHireData([FromBody] APIReqGetHireData req)
    {
        var resp = new APIRespGetHireData();
        if (!SignedIn(resp)) return resp;
        resp.VehicleBookings = ShownVehicleBookings(x => x.BookingId == req.BookingID && !x.Cancelled && (x.ReasonId == (int)VehicleBookingReason.Hire || x.ReasonId == (int)VehicleBookingReason.Reservation));
        resp.Hires = ShownHires(x => x.BookingId == req.BookingID && !x.Cancelled);
        resp.PreDeliveriesDone = Db.EditableDocs.Where(x => x.BookingId == req.BookingID && x.DocTypeId == (int)EditableDocType.Pre_Start_Delivery).Select(x => x.RelationId).ToList();
        return Done(resp);
    }

    /// <summary>
    /// The active vehicles of the type, each rated against the requirements and with its
    /// bookings over the dates; one that misses a requirement or is booked is only a Maybe.
    /// </summary>
    [HttpPost("VehicleSearch")]
    public APIRespVehicleSearch VehicleSearch([FromBody] APIReqVehicleSearch req)
    {
        var resp = new APIRespVehicleSearch();
        if (!SignedIn(resp)) return resp;
        var booked = Db.VehicleBookings.AsNoTracking().Include(x => x.Reason)
            .Where(x => !x.Cancelled && x.StartDate <= req.HireEndDate && (x.EndDate == null || x.EndDate >= req.HireStartDate)).OrderBy(x => x.StartDate).ToList();
        foreach (var v in Db.GetActiveVehicles(true).Where(x => x.VehicleTypeId == req.VehicleType).OrderBy(x => x.Id))
        {
            var found = new ModelVehicleSearch { Vehicle = v, Bookings = booked.Where(x => x.VehicleId == v.Id).ToList() };
            // A requirement counts when it is asked for: a ticked adaptation, a least size or count, a transmission.
            foreach (var p in typeof(BookingVehicleRequirement).GetProperties().Where(p => !p.Name.EndsWith("Id")))
            {
                object wanted = p.GetValue(req.Requirements), got = typeof(Vehicle).GetProperty(p.Name.StartsWith("Min") ? p.Name[3..] : p.Name)?.GetValue(v);
                if (wanted is true) found.Rating.AddRequirement(got is true, p.Name.SplitWithSpacesAtUpperChar());
                else if (wanted is decimal or int) found.Rating.AddRequirement(Convert.ToDecimal(got ?? 0) >= Convert.ToDecimal(wanted), p.Name.SplitWithSpacesAtUpperChar());
            }
            if (req.Requirements.TransmissionId != null) found.Rating.AddRequirement(v.TransmissionId == req.Requirements.TransmissionId, "Transmission");
            found.IsNotSuitableReasons.AddRange(found.Rating.RequirementsMissing.Select(x => "Missing " + x));
            found.IsNotSuitableReasons.AddRange(found.Bookings.Select(x => $"{x.Reason.DisplayValue} from {x.StartDate:d}"));
            found.IsSuitable = found.IsNotSuitableReasons.Any() ? VehicleSuitableForHire.Maybe : VehicleSuitableForHire.Yes;
            resp.Results.Add(found);
        }
        return Done(resp);
    }

    [HttpPost("ReserveVehicle")]
    public APIRespReserveVehicle ReserveVehicle([FromBody] APIReqReserveVehicle req)
    {
        var resp = new APIRespReserveVehicle();
        int id = 0;
        if (!SignedIn(resp) || !HireJob(resp, req.BookingID, m => m.ReserveVehicle(req.VehicleID, req.StartDate, req.EndDate, out id))) return resp;
        resp.Revervation = ShownVehicleBookings(x => x.Id == id).Single();
        return Done(resp);
    }

    [HttpPost("CancelReservation")]
    public ResponseBase CancelReservation([FromBody] APIReqCancelReservation req) => HireJob(req.BookingID, m => m.CancelReservation(
        Db.VehicleBookings.Where(x => x.BookingId == req.BookingID && x.ReasonId == (int)VehicleBookingReason.Reservation && !x.Cancelled).Select(x => x.BookingGroupId).FirstOrDefault()));

    [HttpPost("ReservationToHire")]
    public ResponseBase ReservationToHire([FromBody] APIReqReservationToHire req) =>
        HireJob(Db.VehicleBookings.Find(req.VehicleBookingID).BookingId.Value, m => m.ConvertReservationToBooking(req.VehicleBookingID));

    [HttpPost("CancelBooking")]
    public ResponseBase CancelBooking([FromBody] APIReqCancelBooking req) =>
        HireJob(Db.VehicleBookings.First(x => x.BookingGroupId == req.BookingGroupID).BookingId.Value, m => m.CancelVehicleBookingGroup(req.BookingGroupID, req.CancelledNotes));

    /// <summary>Starts the hire over the vehicle booking's own dates.</summary>
    [HttpPost("StartHire")]
    public APIRespStartHire StartHire([FromBody] APIReqStartHire req)
    {
        var resp = new APIRespStartHire();
        var vb = Db.VehicleBookings.Find(req.VehicleBookingID);
        int id = 0;
        if (!SignedIn(resp) || !HireJob(resp, vb.BookingId.Value, m => m.StartHire(vb.Id, vb.StartDate, vb.EndDate.Value, out id))) return resp;
        resp.Hire = ShownHires(x => x.Id == id).Single();
        return Done(resp);
    }

    /// <summary>What the vehicle has over the dates: hires, reservations, buffers, MOTs and services.</summary>
    [HttpPost("CheckExtendHire")]
    public APIRespCheckExtendHire CheckExtendHire([FromBody] APIReqCheckExtendHire req)
    {
        var resp = new APIRespCheckExtendHire();
        if (!SignedIn(resp)) return resp;
        var outcomes = new Dictionary<int, ExtensionRequestOutcome>
        {
            [(int)VehicleBookingReason.Hire] = ExtensionRequestOutcome.OnHire, [(int)VehicleBookingReason.Reservation] = ExtensionRequestOutcome.Reservation,
            [(int)VehicleBookingReason.MOT] = ExtensionRequestOutcome.DueForMOT, [(int)VehicleBookingReason.Service] = ExtensionRequestOutcome.DueForService,
            [(int)VehicleBookingReason.Buffer] = ExtensionRequestOutcome.Buffer, [(int)VehicleBookingReason.DeliveryBuffer] = ExtensionRequestOutcome.Buffer,
            [(int)VehicleBookingReason.CollectionBuffer] = ExtensionRequestOutcome.Buffer
        };
        resp.Outcomes = Db.VehicleBookings.Where(x => x.VehicleId == req.VehicleID && !x.Cancelled && x.StartDate < req.ExtendTo && (x.EndDate == null || x.EndDate > req.ExtendFrom))
            .OrderBy(x => x.StartDate).ToList().Where(x => outcomes.ContainsKey(x.ReasonId))
            .Select(x => new CheckHireExtend { BookingID = x.BookingId ?? 0, Outcome = outcomes[x.ReasonId], CanHire = outcomes[x.ReasonId] is ExtensionRequestOutcome.Buffer or ExtensionRequestOutcome.Reservation, StartDate = x.StartDate, EndDate = x.EndDate })
            .ToList();
        return Done(resp);
    }

    [HttpPost("ExtendHire")]
    public APIRespExtendHire ExtendHire([FromBody] APIReqExtendHire req)
    {
        var resp = new APIRespExtendHire();
        int id = 0;
        if (!SignedIn(resp) || !HireJob(resp, req.BookingID, m => m.ExtendHire(req.StartDate, req.EndDate, out id))) return resp;
        resp.Hire = ShownHires(x => x.Id == id).Single();
        return Done(resp);
    }

    [HttpPost("CeaseHire")]
    public ResponseBase CeaseHire([FromBody] APIReqCeaseHire req) => HireJob(req.BookingID, m => m.Cease(req.CeaseDate));

    [HttpPost("ReverseCease")]
    public ResponseBase ReverseCease([FromBody] APIReqReverseCease req) => HireJob(req.BookingID, m => m.ReverseCease(req.Notes));

    [HttpPost("SwapVehicle")]
    public ResponseBase SwapVehicle([FromBody] APIReqSwapVehicle req) => HireJob(req.BookingID, m => m.SwapVehicle(req.VehicleID, req.StartDate, req.EndDate, out _));

    /// <summary>Records when the hire ended and who ended it.</summary>
    [HttpPost("EndHire")]
    public ResponseBase EndHire([FromBody] APIReqEndHire req) =>
        SavedBooking(req.BookingID, b => (b.HireEndedDate, b.HireEndedById, b.HiredEndedOn) = (req.HireEndDate, Me.Id, DateTime.Now));

    /// <summary>Asks for the vehicle booking's pre-delivery document, which becomes its pre-delivery document once saved to its file (SaveEditableDoc), and sets a task to send it.</summary>
    [HttpPost("RequestPreDelivery")]
    public ResponseBase RequestPreDelivery([FromBody] APIReqRequestPreDelivery req)
    {
        var resp = new ResponseBase();
        if (!SignedIn(resp)) return resp;
        var vb = Db.VehicleBookings.Find(req.VehicleBookingID);
        using (var vhm = new VehicleHireManager(Me.Id, Db, vb.BookingId.Value))
            if (!vhm.AddEditableDoc(EditableDocType.Pre_Start_Delivery, vb.Id)) { resp.SetError(); return resp; }
        Db.TaskLists.Add(new TaskList { BookingId = vb.BookingId.Value, TaskTypeId = (int)TaskType.PreDelivery, Notes = "Pre-delivery document to send", DueDate = vb.StartDate, SetById = Me.Id, SetStamp = DateTime.Now });
        if (!Db.Save(Me.Id, vb.BookingId.Value)) { resp.SetError(); return resp; }
        return Done(resp);
    }

    /// <summary>Saves the delivery and collection names, addresses and contact details of the vehicle booking.</summary>
    [HttpPost("UpdateD_C")]
    public ResponseBase UpdateD_C([FromBody] APIReqUpdateD_C req) => Saved(db => db.VehicleBookings.Find(req.VehicleBooking.Id), vb => vb.BookingId.Value, vb =>
    {
        var v = req.VehicleBooking;
        (vb.DeliveryName, vb.DeliveryAddressLine1, vb.DeliveryAddressLine2, vb.DeliveryAddressLine3, vb.DeliveryAddressLine4, vb.DeliveryAddressLinePostcode, vb.DeliveryLandline, vb.DeliverMobile, vb.DeliveryEmailAddress) =
            (v.DeliveryName, v.DeliveryAddressLine1, v.DeliveryAddressLine2, v.DeliveryAddressLine3, v.DeliveryAddressLine4, v.DeliveryAddressLinePostcode, v.DeliveryLandline, v.DeliverMobile, v.DeliveryEmailAddress);
        (vb.CollectionName, vb.CollecttionAddressLine1, vb.CollecttionAddressLine2, vb.CollecttionAddressLine3, vb.CollecttionAddressLine4, vb.CollecttionAddressLinePostcode, vb.CollectionLandline, vb.CollectionMobile, vb.CollectionEmailAddress) =
            (v.CollectionName, v.CollecttionAddressLine1, v.CollecttionAddressLine2, v.CollecttionAddressLine3, v.CollecttionAddressLine4, v.CollecttionAddressLinePostcode, v.CollectionLandline, v.CollectionMobile, v.CollectionEmailAddress);
        (vb.EditedById, vb.EditedStamp) = (Me.Id, DateTime.Now);
    });
}
