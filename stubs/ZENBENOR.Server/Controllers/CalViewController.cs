// Stands in for the product's API server: the vehicle calendar under api/calview/.
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ZENBENOR.Shared;
using ZENBENOR.Shared.API.CalView;
using ZENBENOR.Shared.Models;
using static ZENBENOR.Shared.Functions.Enums;

namespace ZENBENOR.Server.Controllers;

[Route("api/calview")]
public class CalViewController(ORADB db) : ApiBase(db)
{
    /// <summary>
    /// Each active vehicle with one entry per day of the month for each of its live vehicle
    /// bookings (hires, reservations, buffers, MOTs, services, off-road days), earliest booking
    /// first; the vehicle's own references are those of its latest hire or reservation that month.
    /// </summary>
    [HttpPost("GetCalViewData")]
    public APIRespGetCalViewData GetCalViewData([FromBody] APIReqGetCalViewData req)
    {
        var resp = new APIRespGetCalViewData();
        if (!SignedIn(resp)) return resp;
        DateTime first = new(req.Year, req.Month, 1), last = first.AddMonths(1).AddDays(-1);
        var vbs = Db.VehicleBookings.AsNoTracking().Include(x => x.Booking.Customer).Include(x => x.CreateBy).Include(x => x.Hires)
            .Where(x => !x.Cancelled && x.StartDate < first.AddMonths(1) && (x.EndDate == null || x.EndDate >= first)).OrderBy(x => x.StartDate).ToList();
        resp.Data = Db.GetActiveVehicles(true).OrderBy(x => x.Id).Select(v =>
        {
            var row = new ModelCalanderData { VehicleID = v.Id, VRN = v.Vrn, VehicleMake = v.VehicleMake, VehicleModel = v.VehicleModel, BranchID = v.CurrentBranchId, Branch = v.CurrentBranch?.DisplayValue };
            foreach (var vb in vbs.Where(x => x.VehicleId == v.Id))
            {
                // Only the hire or reservation days carry the group, so that its dates are the booked ones without the buffers.
                var (c, hire) = (vb.Booking?.Customer, vb.ReasonId is (int)VehicleBookingReason.Hire or (int)VehicleBookingReason.Reservation);
                for (var day = vb.StartDate.Date < first ? first : vb.StartDate.Date; day <= (vb.EndDate == null || vb.EndDate > last ? last : vb.EndDate.Value.Date); day = day.AddDays(1))
                    row.BookedDateInfos.Add(new ModelCalanderData.ModelBookedDateInfo
                    {
                        BookedDate = day, Reason = (VehicleBookingReason)vb.ReasonId, InHire = vb.Hires.Any(h => !h.Cancelled), ZENBENORRef = vb.BookingId ?? 0, ProclaimRef = vb.Booking?.ProclaimRef,
                        CreatedBy = vb.CreateBy?.DisplayName, CreatedOn = vb.CreatedStamp, VehicleBookingGroupID = hire ? vb.BookingGroupId : null,
                        CustomerName = c?.ToCustomersName(), CustomerLandline = c?.LandlineNumber, CustomerMobile = c?.MobileNumber, CustomerEmail = c?.EmailAddress,
                        CustomerAddressLine1 = c?.AddressLine1, CustomerAddressLine2 = c?.AddressLine2, CustomerAddressLine3 = c?.AddressLine3, CustomerAddressLine4 = c?.AddressLine4, CustomerPostcode = c?.Postcode ?? "",
                        DeliveryName = vb.DeliveryName, DeliveryAddressLine1 = vb.DeliveryAddressLine1, DeliveryAddressLine2 = vb.DeliveryAddressLine2, DeliveryAddressLine3 = vb.DeliveryAddressLine3,
                        DeliveryAddressLine4 = vb.DeliveryAddressLine4, DeliveryPostcode = vb.DeliveryAddressLinePostcode, DeliveryLandline = vb.DeliveryLandline, DeliveryMobile = vb.DeliverMobile, DeliveryEmailAddress = vb.DeliveryEmailAddress,
                        CollectionName = vb.CollectionName, CollectionAddressLine1 = vb.CollecttionAddressLine1, CollectionAddressLine2 = vb.CollecttionAddressLine2, CollectionAddressLine3 = vb.CollecttionAddressLine3,
                        CollectionAddressLine4 = vb.CollecttionAddressLine4, CollectionPostcode = vb.CollecttionAddressLinePostcode, CollectionLandline = vb.CollectionLandline, CollectionMobile = vb.CollectionMobile, CollectionEmailAddress = vb.CollectionEmailAddress
                    });
                if (hire)
                    (row.ZENBENORRef, row.ProclaimRef, row.CeaseDate) = (vb.BookingId.Value, vb.Booking.ProclaimRef, vb.Booking.HireCeaseDate);
            }
            return row;
        }).ToList();
        return Done(resp);
    }
}
