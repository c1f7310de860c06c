// Stands in for the product's API server: the locks that keep a booking to the one login that has
// it open, under api/bookingmanagement/.
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ZENBENOR.Shared.API;
using ZENBENOR.Shared.API.BookingManagement;
using ZENBENOR.Shared.Models;
using static ZENBENOR.Shared.Functions.Enums;

namespace ZENBENOR.Server.Controllers;

public partial class BookingManagementController
{
    [HttpGet("CheckForOpenBookings")]
    public APIRespCheckForOpenBookings CheckForOpenBookings()
    {
        var resp = new APIRespCheckForOpenBookings();
        if (!SignedIn(resp)) return resp;
        resp.OpenBookings = Db.BookingLocks.Where(x => x.LockedById == Me.Id).Select(x => x.BookingId).Distinct().ToList();
        return Done(resp);
    }

    [HttpGet("RemoveLocks")]
    public ResponseBase RemoveLocks()
    {
        var resp = new ResponseBase();
        if (!SignedIn(resp)) return resp;
        Db.BookingLocks.RemoveRange(Db.BookingLocks.Where(x => x.LockedById == Me.Id));
        Db.SaveChanges();
        return Done(resp);
    }

    /// <summary>Another login's lock answers AlreadyLocked with that login; otherwise the booking is the caller's.</summary>
    [HttpPost("LockBooking")]
    public APIRespLockBooking LockBooking([FromBody] APIReqLockBooking req)
    {
        var resp = new APIRespLockBooking();
        if (!SignedIn(resp)) return resp;
        var other = Db.BookingLocks.Include(x => x.LockedBy).FirstOrDefault(x => x.BookingId == req.BookingID && x.LockedById != Me.Id);
        if (other != null)
        {
            resp.LockOutcome = LockBookingOutcome.AlreadyLocked;
            resp.LockedBy = Named(other.LockedBy);
            return Done(resp);
        }
        if (!Db.Bookings.Any(x => x.Id == req.BookingID)) { resp.SetError("No such booking"); return resp; }
        if (!Db.BookingLocks.Any(x => x.BookingId == req.BookingID))
        {
            Db.BookingLocks.Add(new BookingLock { BookingId = req.BookingID, LockedById = Me.Id, Stamp = DateTime.Now });
            Db.SaveChanges();
        }
        resp.LockOutcome = LockBookingOutcome.Locked;
        return Done(resp);
    }

    [HttpPost("RemoveLockOnBooking")]
    public APIRespRemoveLockOnBooking RemoveLockOnBooking([FromBody] APIReqRemoveLockOnBooking req)
    {
        var resp = new APIRespRemoveLockOnBooking();
        if (!SignedIn(resp)) return resp;
        Db.BookingLocks.RemoveRange(Db.BookingLocks.Where(x => x.BookingId == req.BookingID));
        resp.Success = Db.SaveChanges() > 0;
        return Done(resp);
    }

    /// <summary>Names the login holding the booking when the caller no longer holds it.</summary>
    [HttpPost("GetBookingLockInformation")]
    public APIRespGetBookingLockInformation GetBookingLockInformation([FromBody] APIReqGetBookingLockInformation req)
    {
        var resp = new APIRespGetBookingLockInformation();
        if (!SignedIn(resp)) return resp;
        var locks = Db.BookingLocks.Include(x => x.LockedBy).Where(x => x.BookingId == req.BookingID).ToList();
        resp.HandlerName = locks.Any(x => x.LockedById == Me.Id) ? "" : locks.FirstOrDefault()?.LockedBy.DisplayName ?? "";
        return Done(resp);
    }

    /// <summary>Releases the caller's lock when the booking's tab is closed.</summary>
    [HttpPost("CloseBooking")]
    public ResponseBase CloseBooking([FromBody] APIReqCloseBooking req)
    {
        var resp = new ResponseBase();
        if (!SignedIn(resp)) return resp;
        Db.BookingLocks.RemoveRange(Db.BookingLocks.Where(x => x.BookingId == req.BookingID && x.LockedById == Me.Id));
        Db.SaveChanges();
        return Done(resp);
    }
}
