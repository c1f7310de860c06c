using Microsoft.EntityFrameworkCore;
using ZENBENOR.Shared.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZENBENOR.Shared.Functions
{
    /// <summary>
    /// One instance acts on one booking. The caller must dispose it to end the transaction, and
    /// only the result of the last operation run decides between commit and rollback.
    /// </summary>
    public class VehicleHireManager : IDisposable
    {
        /// <summary>
        /// Raw reason ID. CancelVehicleBooking protects it, and also uses it with the two buffer
        /// reasons to choose which other rows of a group it cancels with the requested row.
        /// </summary>
        private const int OffRoadReasonID = 115;
        /// <summary>
        /// Reason for the row placed in the two days before a reservation or hire starts.
        /// </summary>
        private const int CounterBeforeReasonID = (int)Enums.VehicleBookingReason.DeliveryBuffer;
        /// <summary>
        /// Reason for the row placed in the two days after a reservation or hire ends. ExtendHire,
        /// SwapVehicle and Cease look up a group's row by this reason.
        /// </summary>
        private const int CounterAfterReasonID = (int)Enums.VehicleBookingReason.CollectionBuffer;

        /// <summary>
        /// Written as the creator, editor or canceller on every row this class adds or changes.
        /// </summary>
        private int _loginID;
        private ORADB _db;
        /// <summary>
        /// The booking every operation acts on. It is also the second argument of each audited Save
        /// call.
        /// </summary>
        private int _bookingID;
        private bool _disposedValue;
        /// <summary>
        /// Dispose reads this to choose commit or rollback. Nested calls overwrite it too, but the
        /// outer call's finally block runs last.
        /// </summary>
        private bool _lastRunSuccess;
        /// <summary>
        /// Read once in the constructor from the booking's CreateProclaimCase flag. It gates every
        /// Proclaim work-queue job.
        /// </summary>
        private bool _updateProclaim;

        /// <summary>
        /// Turns CancellationFailureReason into a short label. Before any cancellation has run, the
        /// property still holds Error, so the label is "Error".
        /// </summary>
        public string VehicleBookingCancelFailureText
        {
            get
            {
                switch (CancellationFailureReason)
                {
                    case VehicleBookingCancelFailedReason.AlreadyInHire: return "Already in hire";
                    case VehicleBookingCancelFailedReason.MOT: return "Due a MOT";
                    case VehicleBookingCancelFailedReason.Service: return "Due a service";
                    case VehicleBookingCancelFailedReason.OffRoad: return "Off the road";
                    case VehicleBookingCancelFailedReason.None: return "OK";
                    default: return "Error";
                }
            }
        }

        /// <summary>
        /// CancelVehicleBooking resets this to None on entry and sets a specific reason only when
        /// it refuses. CancelVehicleBookingGroup sets AlreadyInHire but never resets it, and no
        /// other operation touches it.
        /// </summary>
        public VehicleBookingCancelFailedReason CancellationFailureReason { get; private set; } = VehicleBookingCancelFailedReason.Error;

        /// <summary>
        /// Each public operation clears this on entry. Because nested operations also clear it,
        /// after a nested call it only holds an exception caught by the outer call or by the latest
        /// nested call.
        /// </summary>
        public Exception LastError { get; private set; }

        /// <summary>
        /// The constructor opens no transaction. The first operation opens it. First throws if no
        /// booking has this ID, so construction fails for an unknown booking.
        /// </summary>
        public VehicleHireManager(int loginID, ORADB db, int bookingID)
        {
            _loginID = loginID;
            _db = db;
            _bookingID = bookingID;
            // The flag is captured once, so a later change to the booking's CreateProclaimCase has
            // no effect on this instance.
            _updateProclaim = _db.Bookings.First(x => x.Id == _bookingID).CreateProclaimCase;
        }

        /// <summary>
        /// Clears the vehicle's conflicting hires and reservations in the period, adds the
        /// three-row group with the Reservation reason, then marks the booking Reserved with the
        /// anticipated dates. reservationID is the ID of the middle row on success and 0 otherwise.
        /// </summary>
        public bool ReserveVehicle(int vehicleID, DateTime startDate, DateTime endDate, out int reservationID)
        {
            bool _result = false;
            BeginDBTransaction();
            reservationID = 0;
            LastError = null;
            try
            {
                // Only Hire and Reservation rows that lie wholly inside the period are found here
                // (see GetVehicleBookingsInPeriod). Buffers, partial overlaps and other reasons
                // are left alone.
                List<VehicleBooking> vbs = GetVehicleBookingsInPeriod(vehicleID, startDate, endDate);
                if (vbs.Any())
                {
                    foreach (VehicleBooking vb in vbs)
                    {
                        // CancelVehicleBooking can refuse, for example when the row already has a
                        // hire. Cancellations made before the refusal stay pending in the
                        // transaction, and this call's finally block records false, so a Dispose
                        // right after rolls them back.
                        if(!CancelVehicleBooking(vb.Id, $"Cancelling for booking on {_bookingID}"))
                        {
                            return _result;
                        }
                    }
                }
                // The group ID is what later lets CancelReservation, CancelVehicleBookingGroup and
                // the buffer look-ups find all the rows together.
                string groupID = Guid.NewGuid().ToString().ToUpper();
                Customer customer = _db.Bookings.Include(x => x.Customer).First(x => x.Id == _bookingID).Customer;
                // The before buffer uses whole days. A start on day 10 at 09:00 gives a row from
                // day 8 to day 9, both at midnight.
                VehicleBooking vbBefore = new() { VehicleId = vehicleID, BookingId = _bookingID, CreateById = _loginID, CreatedStamp = DateTime.Now, StartDate = startDate.AddDays(-2).Date, EndDate = startDate.AddDays(-1).Date, ReasonId = CounterBeforeReasonID, BookingGroupId = groupID };
                // Unlike the buffers, the middle row keeps the exact start and end times passed
                // in. It copies the customer's name, address and contact details into both the
                // delivery and the collection fields.
                VehicleBooking vbDuring = new()
                {
                    VehicleId = vehicleID,
                    BookingId = _bookingID,
                    CreateById = _loginID,
                    CreatedStamp = DateTime.Now,
                    StartDate = startDate,
                    EndDate = endDate,
                    ReasonId = (int)Enums.VehicleBookingReason.Reservation,
                    BookingGroupId = groupID,
                    DeliveryName = customer.ToCustomersName(),
                    DeliveryAddressLine1 = customer.AddressLine1,
                    DeliveryAddressLine2 = customer.AddressLine2,
                    DeliveryAddressLine3 = customer.AddressLine3,
                    DeliveryAddressLine4 = customer.AddressLine4,
                    DeliveryAddressLinePostcode = customer.Postcode,
                    DeliveryLandline = customer.LandlineNumber,
                    DeliverMobile = customer.MobileNumber,
                    DeliveryEmailAddress = customer.EmailAddress,
                    CollectionName = customer.ToCustomersName(),
                    CollecttionAddressLine1 = customer.AddressLine1,
                    CollecttionAddressLine2 = customer.AddressLine2,
                    CollecttionAddressLine3 = customer.AddressLine3,
                    CollecttionAddressLine4 = customer.AddressLine4,
                    CollecttionAddressLinePostcode = customer.Postcode,
                    CollectionLandline = customer.LandlineNumber,
                    CollectionMobile = customer.MobileNumber,
                    CollectionEmailAddress = customer.EmailAddress
                };
                // The after buffer is also whole days. An end on day 20 at 17:00 gives a row from
                // day 21 to day 22, both at midnight.
                VehicleBooking vbAfter = new() { VehicleId = vehicleID, BookingId = _bookingID, CreateById = _loginID, CreatedStamp = DateTime.Now, StartDate = endDate.AddDays(1).Date, EndDate = endDate.AddDays(2).Date, ReasonId = CounterAfterReasonID, BookingGroupId = groupID };
                _db.VehicleBookings.Add(vbBefore).State = EntityState.Added;
                _db.VehicleBookings.Add(vbDuring).State = EntityState.Added;
                _db.VehicleBookings.Add(vbAfter).State = EntityState.Added;
                // The parameterless Save runs first so vbDuring has its database ID before it is
                // handed back through reservationID.
                if (!_db.Save())
                {
                    return _result;
                }
                // The booking is read again after the first save, and only its dates and status
                // are changed.
                Booking booking = _db.Bookings.First(x => x.Id == _bookingID);
                booking.AnticipatedHireStartDate = startDate;
                booking.AnticipatedHireEndDate = endDate;
                booking.StatusId = (int)Enums.BookingStatusType.Reserved;
                _db.Bookings.Attach(booking).State = EntityState.Modified;
                // A failure here returns false after the three rows were saved. They stay in the
                // open transaction until Dispose rolls them back.
                if (!_db.Save(_loginID, _bookingID))
                {
                    return _result;
                }
                _result = true;
                // Set only after both saves have succeeded, so callers see 0 on every failure
                // path.
                reservationID = vbDuring.Id;
            }
            catch (Exception ex)
            {
                // The return inside catch still runs the finally block, so _lastRunSuccess becomes
                // false.
                LastError = ex;
                _result = false;
                return _result;
            }
            finally { _lastRunSuccess = _result; }

            return _result;
        }

        /// <summary>
        /// Cancels every row carrying groupID, whatever its reason, with no hire check and no
        /// history or work-queue jobs. An unknown group changes nothing, and the result is whatever
        /// Save returns.
        /// </summary>
        public bool CancelReservation(string groupID)
        {
            bool _result = false;
            BeginDBTransaction();
            LastError = null;
            try
            {
                // ToList runs the query first, because ForEach is a List method. Each row is then
                // marked as modified.
                _db.VehicleBookings.Where(x => x.BookingGroupId == groupID).ToList().ForEach(x =>
                {
                    x.Cancelled = true;
                    x.CancelledById = _loginID;
                    x.CancelledNotes = "Reservation cancelled";
                    x.CancelledStamp = DateTime.Now;
                    _db.VehicleBookings.Attach(x).State = EntityState.Modified;
                });
                // The save result is the whole result, so a false here leaves the rows modified
                // but uncommitted once Dispose rolls back.
                _result = _db.Save(_loginID, _bookingID);
            }
            catch (Exception ex)
            {
                LastError = ex;
                _result = false;
                return _result;
            }
            finally
            {
                _lastRunSuccess = _result;
            }

            return _result;
        }

        /// <summary>
        /// Only the reason changes, from reservation to hire. Dates, group and buffer bookings stay
        /// as they were reserved. The create job is queued only after the save succeeds, and only
        /// when the booking has a case.
        /// </summary>
        public bool ConvertReservationToBooking(int vehicleBookingID)
        {
            bool _result = false;
            BeginDBTransaction();
            LastError = null;
            try
            {
                // First throws for an unknown ID. The exception is caught and stored in LastError.
                VehicleBooking vb = _db.VehicleBookings.First(x => x.Id == vehicleBookingID);
                vb.ReasonId = (int)Enums.VehicleBookingReason.Hire;
                _db.VehicleBookings.Attach(vb).State = EntityState.Modified;
                _result = _db.Save(_loginID, _bookingID);
                if (_result && _updateProclaim)
                {
                    // The queue result replaces the save result, so a failed queue insert makes
                    // the whole call fail.
                    _result = AddToWorkQueue(Enums.WQJobType.ProclaimCreateVehicleBooking, vb.Id);
                }
            }
            catch (Exception ex)
            {
                LastError = ex;
                _result = false;
                return _result;
            }
            finally
            {
                _lastRunSuccess = _result;
            }

            return _result;
        }

        /// <summary>
        /// Like ReserveVehicle, but the middle row gets the Hire reason and the booking's status is
        /// left unchanged. previousHireVehicleBookingID copies that row's delivery, collection and
        /// ProclaimHirePeriod values over the customer's. isExtension drops the before buffer.
        /// createVehicleBookingInProclaim asks for a Proclaim create job.
        /// </summary>
        public bool BookVehicle(int vehicleID, DateTime startDate, DateTime endDate, int? previousHireVehicleBookingID, bool createVehicleBookingInProclaim, bool isExtension, out int vehicleBookingHireID)
        {
            bool _result = false;
            BeginDBTransaction();
            vehicleBookingHireID = 0;
            LastError = null;
            try
            {
                // Same clearing of whole-period Hire and Reservation rows as in ReserveVehicle. A
                // refusal from CancelVehicleBooking stops the booking before anything is added.
                List<VehicleBooking> vbs = GetVehicleBookingsInPeriod(vehicleID, startDate, endDate);
                if (vbs.Any())
                {
                    foreach (VehicleBooking vb in vbs)
                    {
                        if (!CancelVehicleBooking(vb.Id, $"Cancelling for booking on {_bookingID}"))
                        {
                            return _result;
                        }
                    }
                }
                string groupID = Guid.NewGuid().ToString().ToUpper();
                Customer customer = _db.Bookings.Include(x => x.Customer).First(x => x.Id == _bookingID).Customer;
                VehicleBooking vbBefore = new() { VehicleId = vehicleID, BookingId = _bookingID, CreateById = _loginID, CreatedStamp = DateTime.Now, StartDate = startDate.AddDays(-2).Date, EndDate = startDate.AddDays(-1).Date, ReasonId = CounterBeforeReasonID, BookingGroupId = groupID };
                VehicleBooking vbDuring = new()
                {
                    VehicleId = vehicleID,
                    BookingId = _bookingID,
                    CreateById = _loginID,
                    CreatedStamp = DateTime.Now,
                    StartDate = startDate,
                    EndDate = endDate,
                    ReasonId = (int)Enums.VehicleBookingReason.Hire,
                    BookingGroupId = groupID,
                    DeliveryName = customer.ToCustomersName(),
                    DeliveryAddressLine1 = customer.AddressLine1,
                    DeliveryAddressLine2 = customer.AddressLine2,
                    DeliveryAddressLine3 = customer.AddressLine3,
                    DeliveryAddressLine4 = customer.AddressLine4,
                    DeliveryAddressLinePostcode = customer.Postcode,
                    DeliveryLandline = customer.LandlineNumber,
                    DeliverMobile = customer.MobileNumber,
                    DeliveryEmailAddress = customer.EmailAddress,
                    CollectionName = customer.ToCustomersName(),
                    CollecttionAddressLine1 = customer.AddressLine1,
                    CollecttionAddressLine2 = customer.AddressLine2,
                    CollecttionAddressLine3 = customer.AddressLine3,
                    CollecttionAddressLine4 = customer.AddressLine4,
                    CollecttionAddressLinePostcode = customer.Postcode,
                    CollectionLandline = customer.LandlineNumber,
                    CollectionMobile = customer.MobileNumber,
                    CollectionEmailAddress = customer.EmailAddress
                };
                VehicleBooking vbAfter = new() { VehicleId = vehicleID, BookingId = _bookingID, CreateById = _loginID, CreatedStamp = DateTime.Now, StartDate = endDate.AddDays(1).Date, EndDate = endDate.AddDays(2).Date, ReasonId = CounterAfterReasonID, BookingGroupId = groupID };
                // First throws if the ID is given but missing, so the call fails rather than
                // falling back to the customer's details.
                if (previousHireVehicleBookingID is not null)
                {
                    VehicleBooking previousHire = _db.VehicleBookings.First(x => x.Id == previousHireVehicleBookingID.Value);
                    vbDuring.DeliveryName = previousHire.DeliveryName;
                    vbDuring.DeliveryAddressLine1 = previousHire.DeliveryAddressLine1;
                    vbDuring.DeliveryAddressLine2 = previousHire.DeliveryAddressLine2;
                    vbDuring.DeliveryAddressLine3 = previousHire.DeliveryAddressLine3;
                    vbDuring.DeliveryAddressLine4 = previousHire.DeliveryAddressLine4;
                    vbDuring.DeliveryAddressLinePostcode = previousHire.DeliveryAddressLinePostcode;
                    vbDuring.DeliveryLandline = previousHire.DeliveryLandline;
                    vbDuring.DeliverMobile = previousHire.DeliverMobile;
                    vbDuring.DeliveryEmailAddress = previousHire.DeliveryEmailAddress;
                    vbDuring.CollectionName = previousHire.CollectionName;
                    vbDuring.CollecttionAddressLine1 = previousHire.CollecttionAddressLine1;
                    vbDuring.CollecttionAddressLine2 = previousHire.CollecttionAddressLine2;
                    vbDuring.CollecttionAddressLine3 = previousHire.CollecttionAddressLine3;
                    vbDuring.CollecttionAddressLine4 = previousHire.CollecttionAddressLine4;
                    vbDuring.CollecttionAddressLinePostcode = previousHire.CollecttionAddressLinePostcode;
                    vbDuring.CollectionLandline = previousHire.CollectionLandline;
                    vbDuring.CollectionMobile = previousHire.CollectionMobile;
                    vbDuring.CollectionEmailAddress = previousHire.CollectionEmailAddress;
                    vbDuring.ProclaimHirePeriod = previousHire.ProclaimHirePeriod;
                }
                // An extension adds only the middle row and the after buffer. vbBefore is built
                // but never added, so that group has two rows.
                if (isExtension)
                {
                    _db.VehicleBookings.Add(vbDuring).State = EntityState.Added;
                    _db.VehicleBookings.Add(vbAfter).State = EntityState.Added;
                }
                else
                {
                    _db.VehicleBookings.Add(vbBefore).State = EntityState.Added;
                    _db.VehicleBookings.Add(vbDuring).State = EntityState.Added;
                    _db.VehicleBookings.Add(vbAfter).State = EntityState.Added;
                }
                // This save gives vbDuring its database ID, which the Proclaim job and the out
                // parameter both need.
                if (!_db.Save())
                {
                    return _result;
                }
                // Only the anticipated dates change. The status set by ReserveVehicle is not
                // touched here.
                Booking booking = _db.Bookings.First(x => x.Id == _bookingID);
                booking.AnticipatedHireStartDate = startDate;
                booking.AnticipatedHireEndDate = endDate;
                _db.Bookings.Attach(booking).State = EntityState.Modified;
                if (!_db.Save(_loginID, _bookingID))
                {
                    return _result;
                }
                // Both flags must be true. ExtendHire passes false and queues
                // ProclaimUpdateHireEnd itself, while SwapVehicle passes true.
                if (createVehicleBookingInProclaim && _updateProclaim)
                {
                    if (!AddToWorkQueue(Enums.WQJobType.ProclaimCreateVehicleBooking, vbDuring.Id))
                    {
                        return _result;
                    }
                }
                _result = true;
                // Set only on full success. Earlier returns leave it at 0.
                vehicleBookingHireID = vbDuring.Id;
            }
            catch (Exception ex)
            {
                LastError = ex;
                _result = false;
                return _result;
            }
            finally { _lastRunSuccess = _result; }

            return _result;
        }

        /// <summary>
        /// Checks in order: a hire on this row gives AlreadyInHire, then an OffRoad, Service or MOT
        /// reason outside the protected list is refused. Otherwise the row is cancelled, then its
        /// group's buffer and OffRoadReasonID rows, then history, a task and queue jobs follow,
        /// depending on whether the row was a hire or a reservation.
        /// </summary>
        public bool CancelVehicleBooking(int vehicleBookingID, string cancelledNotes)
        {
            bool _result = false;
            BeginDBTransaction();
            CancellationFailureReason = VehicleBookingCancelFailedReason.None;
            LastError = null;
            try
            {
                //check we arent already in hire
                if(_db.Hires.Any(x => x.VehicleBookingId == vehicleBookingID))
                {
                    // Returns before any change, so nothing in the transaction is altered by this
                    // refusal.
                    CancellationFailureReason = VehicleBookingCancelFailedReason.AlreadyInHire;
                    return _result;
                }
                //get this vehicle booking
                VehicleBooking vb = _db.VehicleBookings.First(x => x.Id == vehicleBookingID);
                //our protected reasons
                List<int> protectedReasons = new()
                {
                    OffRoadReasonID,
                    CounterBeforeReasonID,
                    CounterAfterReasonID,
                    (int)Enums.VehicleBookingReason.Hire,
                    (int)Enums.VehicleBookingReason.Reservation
                };
                // When vb.ReasonId is outside protectedReasons, the switch refuses three reasons
                // by name. Any other reason falls through to the default and is cancelled like a
                // protected one.
                if (vb.ReasonId.NotIn(protectedReasons.ToArray()))
                {
                    switch ((Enums.VehicleBookingReason)vb.ReasonId)
                    {
                        case Enums.VehicleBookingReason.OffRoad:
                            CancellationFailureReason = VehicleBookingCancelFailedReason.OffRoad;
                            return _result;
                        case Enums.VehicleBookingReason.Service:
                            CancellationFailureReason = VehicleBookingCancelFailedReason.Service;
                            return _result;
                        case Enums.VehicleBookingReason.MOT:
                            CancellationFailureReason = VehicleBookingCancelFailedReason.MOT;
                            return _result;
                        default: break;
                    }
                }
                //cancel the booking
                vb.Cancelled = true;
                vb.CancelledById = _loginID;
                vb.CancelledStamp = DateTime.Now;
                vb.CancelledNotes = cancelledNotes;
                // The first save commits the requested row's cancellation before its group
                // siblings are looked up.
                _db.VehicleBookings.Attach(vb).State = EntityState.Modified;
                //save
                if (!_db.Save(_loginID, _bookingID))
                {
                    return _result;
                }
                //now cancel the other bookings in the group
                foreach (VehicleBooking v in _db.VehicleBookings.Where(x => x.BookingGroupId == vb.BookingGroupId && (x.ReasonId == OffRoadReasonID || x.ReasonId == CounterBeforeReasonID || x.ReasonId == CounterAfterReasonID) && x.Id != vehicleBookingID).ToList())
                {
                    // Only buffer and OffRoadReasonID rows of the same group are cancelled with
                    // it. A hire or reservation row in that group is left as it is.
                    v.Cancelled = true;
                    v.CancelledById = _loginID;
                    v.CancelledStamp = DateTime.Now;
                    v.CancelledNotes = cancelledNotes;
                    _db.VehicleBookings.Attach(v).State = EntityState.Modified;
                }
                if (!_db.Save(_loginID, _bookingID))
                {
                    return _result;
                }
                // The registration is read only to word the history notes below.
                string vrn = _db.Vehicles.First(x => x.Id == vb.VehicleId).Vrn;
                // For a cancelled hire, the note and the ReArrangeVehicle task go to the booking
                // that owned the row (vb.BookingId), not to this manager's booking. The Proclaim
                // cancel job and the branch notification use the row's ID.
                if (vb.ReasonId == (int)Enums.VehicleBookingReason.Hire)
                {
                    if(!AddToHistory(Enums.HistoryType.Notes, $"{vrn} booking cancelled for ZENBENOR booking {_bookingID}", vb.BookingId.Value)) { return _result; }
                    if(!AddTask(Enums.TaskType.ReArrangeVehicle, $"Vehicle is now being used for {_bookingID}.", vb.BookingId.Value, null)) { return _result; }
                    if (_updateProclaim)
                    {
                        if (!AddToWorkQueue(Enums.WQJobType.ProclaimCancelVehicleBooking, vb.Id)) { return _result; }
                    }
                    if (!AddToWorkQueue(Enums.WQJobType.BranchNotification_VehicleBookingCancelled, vb.Id)) { return _result; }
                }
                // A cancelled reservation gets the same note and task, but no work-queue jobs.
                if(vb.ReasonId == (int)Enums.VehicleBookingReason.Reservation)
                {
                    if (!AddToHistory(Enums.HistoryType.Notes, $"{vrn} booking cancelled for ZENBENOR booking {_bookingID}", vb.BookingId.Value)) { return _result; }
                    if (!AddTask(Enums.TaskType.ReArrangeVehicle, $"Vehicle is now being used for {_bookingID}.", vb.BookingId.Value, null)) { return _result; }
                }
                // This note goes to this manager's booking. The caller's notes are HTML-encoded
                // before they are stored.
                if (!AddToHistory(Enums.HistoryType.Notes, vrn + " booking cancelled - " + System.Net.WebUtility.HtmlEncode(cancelledNotes))) { return _result; }

                _result = true;
            }
            catch (Exception ex)
            {
                LastError = ex;
                _result = false;
                return _result;
            }
            finally
            {
                _lastRunSuccess = _result;
            }
            return _result;
        }

        /// <summary>
        /// Requires a Hire row in the group. If there is none, First throws, the exception goes to
        /// LastError and the call returns false. If that hire row already has a hire, nothing is
        /// cancelled.
        /// </summary>
        public bool CancelVehicleBookingGroup(string groupID, string notes)
        {
            bool _result = false;
            BeginDBTransaction();
            LastError = null;
            try
            {
                //get this vehicle booking group
                List<VehicleBooking> vbs = _db.VehicleBookings.Where(x => x.BookingGroupId == groupID).ToList();
                //has there been a hire on this?
                int vbHireID = vbs.First(x => x.ReasonId == (int)Enums.VehicleBookingReason.Hire).Id;
                if (_db.Hires.Any(x => x.VehicleBookingId == vbHireID))
                {
                    CancellationFailureReason = VehicleBookingCancelFailedReason.AlreadyInHire;
                    return _result;
                }
                // Every row in the group is cancelled, buffers and any other reason included,
                // unlike CancelVehicleBooking.
                foreach (VehicleBooking vb in vbs)
                {
                    vb.Cancelled = true;
                    vb.CancelledById = _loginID;
                    vb.CancelledStamp = DateTime.Now;
                    vb.CancelledNotes = notes;
                    _db.VehicleBookings.Attach(vb).State = EntityState.Modified;
                }
                //save
                if (!_db.Save(_loginID, _bookingID))
                {
                    return _result;
                }
                if (_updateProclaim)
                {
                    // Both jobs refer to the hire row's ID, not the group ID.
                    if (!AddToWorkQueue(Enums.WQJobType.ProclaimCancelVehicleBooking, vbHireID)) { return _result; }
                }
                if (!AddToWorkQueue(Enums.WQJobType.BranchNotification_VehicleBookingCancelled, vbHireID)) { return _result; }
                _result = true;
            }
            catch (Exception ex)
            {
                LastError = ex;
                _result = false;
                return _result;
            }
            finally
            {
                _lastRunSuccess = _result;
            }

            return _result;
        }

        /// <summary>
        /// Adds a Hired hire row for an existing vehicle booking, then marks this booking's
        /// matching Proclaim monitor jobs as completed. hireID is the new hire's ID on success and
        /// 0 otherwise.
        /// </summary>
        public bool StartHire(int vehicleBookingID, DateTime startDate, DateTime endDate, out int hireID)
        {
            bool _result = false;
            BeginDBTransaction();
            hireID = 0;
            LastError = null;
            try
            {
                //get last hire - to work out it this is a swap
                Hire previousHire = _db.Hires.Include(x => x.VehicleBooking).Where(x => x.BookingId == _bookingID && !x.Cancelled).OrderByDescending(x => x.EndDate).FirstOrDefault();
                Enums.HireType hireType = Enums.HireType.InitialHire;
                if (previousHire is not null && previousHire.Id > 0)
                {
                    // Only a change of vehicle makes a Swap. A previous hire on the same vehicle
                    // still leaves the type as InitialHire. For example, a previous hire on
                    // vehicle 7 and a new booking on vehicle 9 gives Swap.
                    if (_db.VehicleBookings.First(x => x.Id == vehicleBookingID).VehicleId != previousHire.VehicleBooking.VehicleId)
                    {
                        hireType = Enums.HireType.Swap;
                    }
                }
                //create our hire
                Hire newHire = new() { BookingId = _bookingID, VehicleBookingId = vehicleBookingID, CreatedById = _loginID, CreatedStamp = DateTime.Now, StartDate = startDate, EndDate = endDate, StatusId = (int)Enums.HireStatus.Hired, HireTypeId = (int)hireType };
                _db.Hires.Add(newHire).State = EntityState.Added;
                // The parameterless save gives newHire its ID before the monitor jobs are touched.
                if (!_db.Save())
                {
                    return _result;
                }
                //check for any monitor jobs for going onto hire
                List<int> jobTypes = new() { (int)Enums.ProclaimMonitorType.ExtensionSent, (int)Enums.ProclaimMonitorType.TransactionApproved, (int)Enums.ProclaimMonitorType.VehicleBookingApproved };
                // Every matching job of the three types on this booking gets the current time as
                // CompletedStamp, including any that already had one.
                if (_db.ProclaimMoinitorJobs.Any(x => x.BookingId == _bookingID && jobTypes.Contains(x.MonitorTypeId)))
                {
                    _db.ProclaimMoinitorJobs.Where(x => x.BookingId == _bookingID && jobTypes.Contains(x.MonitorTypeId)).ToList().ForEach(x =>
                    {
                        x.CompletedStamp = DateTime.Now;
                        _db.ProclaimMoinitorJobs.Attach(x).State = EntityState.Modified;
                    });
                    if (!_db.Save())
                    {
                        return _result;
                    }
                }
                hireID = newHire.Id;
                _result = true;
            }
            catch (Exception ex)
            {
                LastError = ex;
                _result = false;
                return _result;
            }
            finally
            {
                _lastRunSuccess = _result;
            }

            return _result;
        }

        /// <summary>
        /// Books the same vehicle for the new period as a two-row extension group and copies the
        /// latest hire's delivery details. It then cancels the old group's after buffer, which the
        /// new period now covers, and adds an Extended hire row.
        /// </summary>
        public bool ExtendHire(DateTime startDate, DateTime endDate, out int hireID)
        {
            bool _result = false;
            hireID = 0;
            BeginDBTransaction();
            LastError = null;
            try
            {
                //get our current vehicle from the last actual hire
                int vehicleID = _db.Hires.Include(x => x.VehicleBooking).OrderByDescending(x => x.EndDate).First(x => x.BookingId == _bookingID).VehicleBooking.VehicleId;
                //get the latest hire
                int vbHireID = _db.Hires.Where(x => !x.Cancelled && x.BookingId == _bookingID).OrderByDescending(x => x.EndDate).First().VehicleBookingId;
                //create our vehicle booking
                if (!BookVehicle(vehicleID, startDate, endDate, vbHireID, false, true, out int newVehicleBookingID)) { return _result; }
                //get the vehicle booking group of the latest hire
                string vbGroupID = _db.Hires.Include(x => x.VehicleBooking).Where(x => !x.Cancelled && x.BookingId == _bookingID).OrderByDescending(x => x.EndDate).First().VehicleBooking.BookingGroupId;
                // The old after buffer would otherwise block the days right after the old end,
                // which the extension now uses.
                if (_db.VehicleBookings.Any(x => x.BookingGroupId == vbGroupID && x.ReasonId == CounterAfterReasonID))
                {
                    VehicleBooking vb = _db.VehicleBookings.First(x => x.BookingGroupId == vbGroupID && x.ReasonId == CounterAfterReasonID);
                    vb.Cancelled = true;
                    vb.CancelledById = _loginID;
                    vb.CancelledStamp = DateTime.Now;
                    vb.CancelledNotes = "Cancelled for an extension";
                    _db.VehicleBookings.Attach(vb).State = EntityState.Modified;
                    if (!_db.Save(_loginID, _bookingID)) { return _result; }
                }
                //create our hire
                Hire hire = new() { BookingId = _bookingID, VehicleBookingId = newVehicleBookingID, CreatedById = _loginID, CreatedStamp = DateTime.Now, StartDate = startDate, EndDate = endDate, StatusId = (int)Enums.HireStatus.Hired, HireTypeId = (int)Enums.HireType.Extended };
                // The parameterless save gives the hire its ID for the Proclaim job and the out
                // parameter.
                _db.Hires.Add(hire).State = EntityState.Added;
                if (!_db.Save()) { return _result; }

                if (_updateProclaim)
                {
                    // The job refers to the new hire's ID.
                    if (!this.AddToWorkQueue(Enums.WQJobType.ProclaimUpdateHireEnd, hire.Id)) { return _result; }
                }
                hireID = hire.Id;
                _result = true;
            }
            catch (Exception ex)
            {
                LastError = ex;
                _result = false;
                return _result;
            }
            finally
            {
                _lastRunSuccess = _result;
            }
            return _result;
        }

        /// <summary>
        /// Moves the customer onto another vehicle from startDate. If the current hire runs past
        /// startDate, the hire, its vehicle booking and its after buffer are cut back, and a
        /// SwapCollection document is requested. The swap vehicle is then booked through
        /// BookVehicle. vehicleBookingID is the new hire row's ID.
        /// </summary>
        public bool SwapVehicle(int swapVehicleID, DateTime startDate, DateTime endDate, out int vehicleBookingID)
        {
            bool _result = false;
            vehicleBookingID = 0;
            BeginDBTransaction();
            LastError = null;
            try
            {
                // GetLatestHire throws if the booking has no non-cancelled hire. The exception is
                // caught into LastError.
                Hire lastHire = GetLatestHire();
                // A hire that already ends on or before startDate is left untouched, and only the
                // new booking is made.
                if (lastHire.EndDate > startDate)
                {
                    //chance our current hire end date and VB
                    lastHire.EndDate = startDate;
                    lastHire.EditedById = _loginID;
                    lastHire.EditedStamp = DateTime.Now;
                    lastHire.EditedNotes = "End date changed due to swap";
                    _db.Hires.Attach(lastHire).State = EntityState.Modified;
                    if (!_db.Save(_loginID, _bookingID)) { return _result; }
                    VehicleBooking vb = _db.VehicleBookings.First(x => x.Id == lastHire.VehicleBookingId);
                    vb.EndDate = startDate;
                    _db.VehicleBookings.Attach(vb).State = EntityState.Modified;
                    if (!_db.Save(_loginID, _bookingID)) { return _result; }
                    //if we have any counter booking after this hire - also change them
                    string groupID = _db.Hires.Include(x => x.VehicleBooking).First(x => x.Id == lastHire.Id).VehicleBooking.BookingGroupId;
                    // The after buffer moves to begin on the swap day itself and keeps startDate's
                    // time. A swap on day 15 at 10:00 gives a buffer from day 15 at 10:00 to day
                    // 17 at 10:00. First throws if the group has no after buffer.
                    VehicleBooking vbClose = _db.VehicleBookings.First(x => x.BookingGroupId == groupID && x.ReasonId == CounterAfterReasonID);
                    vbClose.StartDate = startDate;
                    vbClose.EndDate = startDate.AddDays(2);
                    vbClose.EditedById = _loginID;
                    vbClose.EditedStamp = DateTime.Now;
                    _db.VehicleBookings.Attach(vbClose).State = EntityState.Modified;
                    if (!_db.Save(_loginID, _bookingID)) { return _result; }
                    //add a task / doc!
                    if (!AddEditableDoc(Enums.EditableDocType.SwapCollection, lastHire.VehicleBookingId)) { return _result; }
                }
                //book our swap vehicle out and start
                if (!BookVehicle(swapVehicleID, startDate, endDate, null, true, false, out vehicleBookingID)) { return _result; }

                _result = true;
            }
            catch (Exception ex)
            {
                LastError = ex;
                _result = false;
                return _result;
            }
            finally { _lastRunSuccess = _result; }

            return _result;
        }
        
        /// <summary>
        /// Sets the booking's cease date. If the latest hire's end date differs from it, the hire
        /// end and its group's after buffer move to the cease date first. It then queues the
        /// Proclaim update, requests a Collection document and adds a HireEnded monitor job.
        /// </summary>
        public bool Cease(DateTime ceaseDate)
        {
            bool _result = false;
            BeginDBTransaction();
            LastError = null;
            try
            {
                //check to see if we have the correct hire end date
                Hire latestHire = GetLatestHire();
                // The comparison is exact, time included. A cease date equal to the end date in
                // every part skips the hire and buffer changes.
                if (latestHire.EndDate != ceaseDate)
                {
                    latestHire.EndDate = ceaseDate;
                    latestHire.EditedById = _loginID;
                    latestHire.EditedStamp = DateTime.Now;
                    latestHire.EditedNotes = "Altering end date to match cease date";
                    _db.Hires.Attach(latestHire).State = EntityState.Modified;
                    if (!_db.Save(_loginID, _bookingID)) { return _result; }
                    //if we have any counter booking after this hire - also change them
                    string vbGroupID = _db.Hires.Include(x => x.VehicleBooking).First(x => x.Id == latestHire.Id).VehicleBooking.BookingGroupId;
                    // The buffer becomes the cease date to two days later, with the same time of
                    // day. First throws if the group has no after buffer.
                    VehicleBooking vbClose = _db.VehicleBookings.First(x => x.BookingGroupId == vbGroupID && x.ReasonId == CounterAfterReasonID);
                    vbClose.StartDate = ceaseDate;
                    vbClose.EndDate = ceaseDate.AddDays(2);
                    vbClose.EditedById = _loginID;
                    vbClose.EditedStamp = DateTime.Now;
                    _db.VehicleBookings.Attach(vbClose).State = EntityState.Modified;
                    if (!_db.Save(_loginID, _bookingID)) { return _result; }
                }

                //update the booking ceased properties
                Booking booking = _db.Bookings.First(x => x.Id == _bookingID);
                booking.HireCeaseDate = ceaseDate;
                booking.HireCeasedById = _loginID;
                booking.HireCeasedOn = DateTime.Now;
                _db.Bookings.Attach(booking).State = EntityState.Modified;
                if (!_db.Save(_loginID, _bookingID)) { return _result; }
                //update the proclaim case
                if (_updateProclaim)
                {
                    // The job refers to the booking ID, here taken from the hire.
                    if (!AddToWorkQueue(Enums.WQJobType.ProclaimUpdateCeaseDate, latestHire.BookingId)) { return _result; }
                }
                //add an editable doc
                if (!AddEditableDoc(Enums.EditableDocType.Collection, latestHire.Id)) { return _result; }
                //set a monitor job to watch for hire ended
                if (!AddMonitorJob(Enums.ProclaimMonitorType.HireEnded)) { return _result; }
                
                _result = true;
            }
            catch (Exception ex)
            {
                LastError = ex;
                _result = false;
                return _result;
            }
            finally { _lastRunSuccess = _result; }

            return _result;
        }

        /// <summary>
        /// Clears the three cease fields and records who reversed the cease and why. Hire and
        /// buffer dates that Cease moved are left as they are.
        /// </summary>
        public bool ReverseCease(string notes)
        {
            bool _result = false;
            BeginDBTransaction();
            LastError = null;
            try
            {
                Booking booking = _db.Bookings.First(x => x.Id == _bookingID);
                booking.ReverseCeaseById = _loginID;
                booking.ReverseCeaseStamp = DateTime.Now;
                booking.ReverseCeaseNotes = notes;
                booking.HireCeaseDate = null;
                booking.HireCeasedById = null;
                booking.HireCeasedOn = null;
                _db.Bookings.Attach(booking).State = EntityState.Modified;
                _result = _db.Save(_loginID, _bookingID);
                if (_result && _updateProclaim)
                {
                    // The queue result replaces the save result.
                    _result = AddToWorkQueue(Enums.WQJobType.ProclaimReverseCeaseDate, booking.Id);
                }
            }
            catch (Exception ex)
            {
                LastError = ex;
                _result = false;
                return _result;
            }
            finally { _lastRunSuccess = _result; }

            return _result;
        }

        #region Helpers

        /// <summary>
        /// Nested calls, such as BookVehicle from ExtendHire or CancelVehicleBooking from
        /// ReserveVehicle, reuse the open transaction. Each nested call still sets
        /// _lastRunSuccess, so the outer call's result must be the last one written.
        /// </summary>
        private void BeginDBTransaction()
        {
            if (_db.Database.CurrentTransaction == null)
            {
                _db.Database.BeginTransaction();
            }
        }

        /// <summary>
        /// The short overload writes the note against this manager's booking.
        /// </summary>
        private bool AddToHistory(Enums.HistoryType historyType, string notes) => AddToHistory(historyType, notes, _bookingID);
        /// <summary>
        /// Each helper saves at once, so its row is stored inside the open transaction and is
        /// undone by a rollback along with everything else.
        /// </summary>
        private bool AddToHistory(Enums.HistoryType historyType, string notes, int bookingID)
        {
            History history = new() { CreatedById = _loginID, Stamp = DateTime.Now, Notes = notes, HistoryTypeId = (int)historyType, BookingId = bookingID };
            _db.Histories.Add(history).State = EntityState.Added;
            return _db.Save();
        }

        /// <summary>
        /// RelationId is whatever the caller passes: a vehicle booking ID, a hire ID or a booking
        /// ID, depending on the job type.
        /// </summary>
        private bool AddToWorkQueue(Enums.WQJobType jobType, int relationID)
        {
            Wq wq = new() { JobId = (int)jobType, SetById = _loginID, SetStamp = DateTime.Now, RelationId = relationID };
            _db.Wqs.Add(wq).State = EntityState.Added;
            return _db.Save();
        }

        /// <summary>
        /// The two shorter overloads set the task on this manager's booking. The second one sets no
        /// due date.
        /// </summary>
        private bool AddTask(Enums.TaskType taskType, string notes, DateTime dueDate) => AddTask(taskType, notes, _bookingID, dueDate);
        private bool AddTask(Enums.TaskType taskType, string notes) => AddTask(taskType, notes, _bookingID, null);
        private bool AddTask(Enums.TaskType taskType, string notes, int bookingID, DateTime? dueDate)
        {
            TaskList task = new() { TaskTypeId = (int)taskType, Notes = notes, BookingId = bookingID, DueDate = dueDate, SetById = _loginID, SetStamp = DateTime.Now };
            _db.TaskLists.Add(task).State = EntityState.Added;
            return _db.Save();
        }

        /// <summary>
        /// Public and without a transaction check of its own. RelationId is a vehicle booking ID
        /// for SwapCollection and a hire ID for Collection.
        /// </summary>
        public bool AddEditableDoc(Enums.EditableDocType docType, int relationID)
        {
            EditableDoc doc = new() { BookingId = _bookingID, DocTypeId = (int)docType, RequestedById = _loginID, RequestedOn = DateTime.Now, RelationId = relationID };
            _db.EditableDocs.Add(doc).State = EntityState.Added;
            return _db.Save();
        }

        /// <summary>
        /// Finds the vehicle's non-cancelled Hire and Reservation rows that lie inside the period
        /// by whole days. The row must start on or after startDate's day, and end on or before
        /// endDate's day or have no end. For a period of day 10 to day 20, a row from day 12 to day
        /// 15 is found, but one from day 8 to day 12 is not.
        /// </summary>
        private List<VehicleBooking> GetVehicleBookingsInPeriod(int vehicleID, DateTime startDate, DateTime endDate)
        {
            List<VehicleBooking> vbs = _db.VehicleBookings.Where(x => x.VehicleId == vehicleID && !x.Cancelled && x.StartDate.Date >= startDate.Date && (!x.EndDate.HasValue || x.EndDate.Value.Date <= endDate.Date) && (x.ReasonId == (int)Enums.VehicleBookingReason.Hire || x.ReasonId == (int)Enums.VehicleBookingReason.Reservation)).ToList();
            if (vbs == null) { vbs = new(); }
            return vbs;
        }

        /// <summary>
        /// The non-cancelled hire on this booking with the latest end date. First throws if there
        /// is none.
        /// </summary>
        private Hire GetLatestHire()
        {
            return _db.Hires.OrderByDescending(x => x.EndDate).First(x => !x.Cancelled && x.BookingId == _bookingID);
        }

        /// <summary>
        /// At most one job per booking and monitor type. An existing job, completed or not, means
        /// nothing is added, and the method reports success without saving.
        /// </summary>
        private bool AddMonitorJob(Enums.ProclaimMonitorType monitorType)
        {
            if (!_db.ProclaimMoinitorJobs.Any(x => x.BookingId == _bookingID && x.MonitorTypeId == (int)monitorType))
            {
                ProclaimMoinitorJob job = new() { BookingId = _bookingID, MonitorTypeId = (int)monitorType, AddedStamp = DateTime.Now };
                _db.ProclaimMoinitorJobs.Add(job).State = EntityState.Added;
                return _db.Save();
            }
            return true;
        }

        #endregion

        #region IDisposable
        /// <summary>
        /// This runs only once. When disposing, a successful last call commits, and anything else
        /// rolls back. With no transaction open (no operation ran, or only AddEditableDoc, which
        /// saves at once) there is nothing to end.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                if (disposing && _db.Database.CurrentTransaction != null)
                {
                    if (_lastRunSuccess)
                    {
                        _db.Database.CommitTransaction();
                    }
                    else
                    {
                        _db.Database.RollbackTransaction();
                    }
                }

                _disposedValue = true;
            }
        }

        /// <summary>
        /// Commits or rolls back the open transaction through Dispose(bool), and further calls do
        /// nothing.
        /// </summary>
        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
        #endregion

        #region Enums
        /// <summary>
        /// Error is the starting value of CancellationFailureReason. None means
        /// CancelVehicleBooking did not refuse, and the other four match the refusals in the cancel
        /// methods.
        /// </summary>
        public enum VehicleBookingCancelFailedReason
        {
            AlreadyInHire, MOT, Service, OffRoad, None,Error
        }
        #endregion
    }
}
