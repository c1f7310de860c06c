/*
 * Runs VehicleHireManager operations for booking 1 on a fresh TestDb database and checks the rows
 * they leave: vehicle booking groups with their buffer rows, hires, audit and history rows, tasks,
 * editable documents, monitor jobs and queued Wq jobs. Run gives each step its own manager, so
 * every step is ended before the database is read back. Book and then Hire set up a booking from
 * Day to Day + 10 and the hire on it.
 */
using Xunit;
using ZENBENOR.Shared.Functions;
using ZENBENOR.Shared.Models;
using static ZENBENOR.Shared.Functions.VehicleHireManager;
using static ZENBENOR.Tests.Shared.TestDb;

namespace ZENBENOR.Tests.Shared
{
    public class VehicleHireManagerTests
    {
        private readonly ORADB db = Create();

        /// <summary>Runs one job in its own manager, which commits or rolls back on dispose.</summary>
        private bool Run(Func<VehicleHireManager, bool> job, int bookingID = 1)
        {
            // bookingID defaults to 1. The manager is disposed as Run returns, before the caller
            // reads the database.
            using var manager = new VehicleHireManager(1, db, bookingID);
            return job(manager);
        }

        private int Book(int vehicleID = 1, int bookingID = 1)
        {
            int id = 0;
            // The result is asserted here so that a failed booking stops the test at once instead
            // of yielding id 0.
            Assert.True(Run(m => m.BookVehicle(vehicleID, Day, Day.AddDays(10), null, true, false, out id), bookingID));
            return id;
        }

        private int Hire(int vbID)
        {
            int id = 0;
            Assert.True(Run(m => m.StartHire(vbID, Day, Day.AddDays(10), out id)));
            return id;
        }

        /// <summary>
        /// Returns every vehicle booking sharing vbID's BookingGroupId in start order, so the
        /// buffer that starts earlier comes first and the one that starts later comes last.
        /// </summary>
        private List<VehicleBooking> Group(int vbID) => db.VehicleBookings.Where(x => x.BookingGroupId == db.VehicleBookings.Find(vbID).BookingGroupId).OrderBy(x => x.StartDate).ToList();
        private int[] Jobs() => db.Wqs.OrderBy(x => x.Id).Select(x => x.JobId).ToArray();

        [Fact]
        public void ReserveVehicleWritesBuffersAroundTheReservationAndMarksTheBookingReserved()
        {
            int id = 0;
            // The reservation runs from 09:00 on Day to Day + 10. The rows around it start at
            // midnight on Day − 2 and on Day + 11.
            Assert.True(Run(m => m.ReserveVehicle(1, Day.AddHours(9), Day.AddDays(10), out id)));

            var group = Group(id);
            Assert.Equal(new[] { 1183, 1177, 1184 }, group.Select(x => x.ReasonId));
            Assert.Equal(new[] { Day.AddDays(-2), Day.AddHours(9), Day.AddDays(11) }, group.Select(x => x.StartDate));
            Assert.Equal("1 High St", group[1].DeliveryAddressLine1);
            // The status change goes through the audit: from 1 to 1178, the Reserved value.
            Assert.Equal((int)Enums.BookingStatusType.Reserved, db.Bookings.Find(1).StatusId);
            Assert.Contains(db.AuditTrails, x => x.FieldName == "StatusId" && x.OldValue == "1" && x.NewValue == "1178");
        }

        [Fact]
        public void CancelReservationCancelsTheWholeGroup()
        {
            int id = 0;
            Run(m => m.ReserveVehicle(1, Day, Day.AddDays(10), out id));
            Assert.True(Run(m => m.CancelReservation(db.VehicleBookings.Find(id).BookingGroupId)));

            // All three rows, buffers included, are cancelled with CancelledById 1.
            Assert.All(Group(id), x => Assert.True(x.Cancelled && x.CancelledById == 1));
        }

        [Fact]
        public void ConvertReservationToBookingMakesItAHireAndQueuesTheCase()
        {
            int id = 0;
            Run(m => m.ReserveVehicle(1, Day, Day.AddDays(10), out id));
            Assert.True(Run(m => m.ConvertReservationToBooking(id)));

            Assert.Equal(111, db.VehicleBookings.Find(id).ReasonId);
            // Job 150's RelationId is the converted vehicle booking's id.
            Assert.Equal(id, db.Wqs.Single(x => x.JobId == 150).RelationId);
        }

        [Fact]
        public void BookVehicleCancelsAnotherBookingsReservationAndTellsThatBooking()
        {
            int reservation = 0;
            // Booking 2 reserves vehicle 1 for the same dates that booking 1 then books.
            Run(m => m.ReserveVehicle(1, Day, Day.AddDays(10), out reservation), 2);
            int id = Book();

            Assert.All(Group(reservation), x => Assert.True(x.Cancelled));
            Assert.Equal(new[] { 1183, 111, 1184 }, Group(id).Select(x => x.ReasonId));
            // Booking 2 is told through one task of type 166 and one history row. Job 150 is the
            // only job queued.
            Assert.Equal(166, db.TaskLists.Single(x => x.BookingId == 2).TaskTypeId);
            Assert.Single(db.Histories, x => x.BookingId == 2);
            Assert.Equal(new[] { 150 }, Jobs());
        }

        [Fact]
        public void StartHireIsInitialThenSwapOnAnotherVehicleAndCompletesMonitorJobs()
        {
            // A type 142 monitor job waits on booking 1 so that StartHire can be seen completing
            // it.
            db.ProclaimMoinitorJobs.Add(new ProclaimMoinitorJob { BookingId = 1, MonitorTypeId = 142, AddedStamp = DateTime.Now });
            db.SaveChanges();
            int first = Hire(Book());
            // Hiring vehicle 5 over the same dates gives hire type 131 and sets the first hire's
            // status to 120.
            int second = Hire(Book(5));

            Assert.Equal(130, db.Hires.Find(first).HireTypeId);
            Assert.Equal(131, db.Hires.Find(second).HireTypeId);
            Assert.Equal(120, db.Hires.Find(first).StatusId);
            Assert.NotNull(db.ProclaimMoinitorJobs.Single().CompletedStamp);
        }

        [Fact]
        public void ExtendHireBooksOnWithoutABeforeBufferAndCancelsTheOldAfterBuffer()
        {
            int vb = Book();
            Hire(vb);
            int hireID = 0;
            // The extension starts where the first hire ends, at Day + 10. Its group is the hire
            // (111) and a new after buffer (1184). The delivery address carries over and job 155
            // is queued last.
            Assert.True(Run(m => m.ExtendHire(Day.AddDays(10), Day.AddDays(20), out hireID)));

            var hire = db.Hires.Find(hireID);
            Assert.Equal(132, hire.HireTypeId);
            Assert.Equal(new[] { 111, 1184 }, Group(hire.VehicleBookingId).Select(x => x.ReasonId));
            Assert.Equal("1 High St", db.VehicleBookings.Find(hire.VehicleBookingId).DeliveryAddressLine1);
            Assert.True(Group(vb).Last().Cancelled);
            Assert.Equal(155, Jobs().Last());
        }

        [Fact]
        public void SwapVehicleCutsBackTheHireAndBooksTheNewVehicle()
        {
            int vb = Book();
            int hire = Hire(vb);
            int swap = 0;
            // Swapping to vehicle 5 on Day + 5 ends the old hire and vehicle booking there, and
            // moves their last buffer's end two days on, to Day + 7. An editable document of type
            // 176 points at the old vehicle booking.
            Assert.True(Run(m => m.SwapVehicle(5, Day.AddDays(5), Day.AddDays(10), out swap)));

            Assert.Equal(Day.AddDays(5), db.Hires.Find(hire).EndDate);
            Assert.Equal(Day.AddDays(5), db.VehicleBookings.Find(vb).EndDate);
            Assert.Equal(Day.AddDays(7), Group(vb).Last().EndDate);
            Assert.Equal(vb, db.EditableDocs.Single(x => x.DocTypeId == 176).RelationId);
            Assert.Equal(5, db.VehicleBookings.Find(swap).VehicleId);
        }

        [Fact]
        public void CeaseMovesTheHireEndThenReverseCeaseClearsTheBooking()
        {
            int vb = Book();
            int hire = Hire(vb);
            // Ceasing at Day + 6 likewise puts the buffer end two days on, at Day + 8. It adds
            // document type 177 for the hire and leaves a single monitor job, of type 143.
            Assert.True(Run(m => m.Cease(Day.AddDays(6))));

            Assert.Equal(Day.AddDays(6), db.Hires.Find(hire).EndDate);
            Assert.Equal(Day.AddDays(8), Group(vb).Last().EndDate);
            Assert.Equal(Day.AddDays(6), db.Bookings.Find(1).HireCeaseDate);
            Assert.Equal(hire, db.EditableDocs.Single(x => x.DocTypeId == 177).RelationId);
            Assert.Equal(143, db.ProclaimMoinitorJobs.Single().MonitorTypeId);

            Assert.True(Run(m => m.ReverseCease("Customer kept the van")));
            var booking = db.Bookings.Find(1);
            Assert.Null(booking.HireCeaseDate);
            Assert.Equal("Customer kept the van", booking.ReverseCeaseNotes);
            // Besides Book's job 150, only 153 and 154 are queued across the hire, the cease and
            // its reversal.
            Assert.Equal(new[] { 150, 153, 154 }, Jobs());
        }

        [Fact]
        public void CancelVehicleBookingCancelsItsBuffersAndQueuesTheNotices()
        {
            int vb = Book();
            Assert.True(Run(m => m.CancelVehicleBooking(vb, "No longer needed")));

            Assert.All(Group(vb), x => Assert.True(x.Cancelled));
            // Cancelling queues 151 and 152 after Book's 150, adds one task of type 166 and brings
            // booking 1 to two history rows.
            Assert.Equal(new[] { 150, 151, 152 }, Jobs());
            Assert.Equal(2, db.Histories.Count(x => x.BookingId == 1));
            Assert.Equal(166, db.TaskLists.Single().TaskTypeId);
        }

        [Fact]
        public void CancelVehicleBookingGroupCancelsEveryBookingInIt()
        {
            int vb = Book();
            Assert.True(Run(m => m.CancelVehicleBookingGroup(db.VehicleBookings.Find(vb).BookingGroupId, "Changed plans")));

            Assert.All(Group(vb), x => Assert.True(x.Cancelled && x.CancelledNotes == "Changed plans"));
            // The group cancel queues job 152 once, and it points at vb.
            Assert.Equal(vb, db.Wqs.Single(x => x.JobId == 152).RelationId);
        }

        [Fact]
        public void AddEditableDocAddsADocumentForTheBooking()
        {
            Assert.True(Run(m => m.AddEditableDoc(Enums.EditableDocType.Pre_Start_Delivery, 7)));

            var doc = db.EditableDocs.Single();
            // RelationId is the 7 passed in. BookingId and RequestedById are both 1, as is every
            // number the manager was built with.
            Assert.Equal((1, 170, 7, 1), (doc.BookingId, doc.DocTypeId, doc.RelationId, doc.RequestedById));
        }

        [Theory]
        [InlineData(112, VehicleBookingCancelFailedReason.MOT, "Due a MOT")]
        [InlineData(113, VehicleBookingCancelFailedReason.Service, "Due a service")]
        [InlineData(114, VehicleBookingCancelFailedReason.OffRoad, "Off the road")]
        public void CancelVehicleBookingRefusesMotServiceAndOffRoad(int reason, VehicleBookingCancelFailedReason failure, string text)
        {
            // This vehicle booking has no BookingId and a reason of 112, 113 or 114. Cancelling it
            // fails with the matching reason and text.
            var vb = new VehicleBooking { VehicleId = 1, ReasonId = reason, StartDate = Day, CreatedStamp = DateTime.Now };
            db.VehicleBookings.Add(vb);
            db.SaveChanges();
            using var manager = new VehicleHireManager(1, db, 1);

            Assert.False(manager.CancelVehicleBooking(vb.Id, "Try"));
            Assert.Equal(failure, manager.CancellationFailureReason);
            Assert.Equal(text, manager.VehicleBookingCancelFailureText);
        }

        [Fact]
        public void ABookingAlreadyInHireCannotBeCancelledOrBookedOver()
        {
            int vb = Book();
            Hire(vb);
            // A manager for booking 2 meets booking 1's vehicle booking, which is already in hire.
            using var manager = new VehicleHireManager(1, db, 2);

            Assert.False(manager.CancelVehicleBooking(vb, "Try"));
            Assert.Equal(VehicleBookingCancelFailedReason.AlreadyInHire, manager.CancellationFailureReason);
            Assert.False(manager.CancelVehicleBookingGroup(db.VehicleBookings.Find(vb).BookingGroupId, "Try"));
            // Booking the same vehicle and dates fails as well, unlike booking over a reservation,
            // and sets the text to Already in hire.
            Assert.False(manager.BookVehicle(1, Day, Day.AddDays(10), null, true, false, out _));
            Assert.Equal("Already in hire", manager.VehicleBookingCancelFailureText);
        }
    }
}
