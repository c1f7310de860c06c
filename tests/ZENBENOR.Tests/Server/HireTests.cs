using Xunit;
using ZENBENOR.Shared.API;
using ZENBENOR.Shared.API.BookingManagement;
using ZENBENOR.Shared.API.CalView;
using ZENBENOR.Shared.API.FleetManagement;
using ZENBENOR.Shared.API.Landing;
using ZENBENOR.Shared.Models;
using static ZENBENOR.Shared.API.BookingManagement.APIRespCheckExtendHire;
using static ZENBENOR.Shared.Functions.Enums;

namespace ZENBENOR.Tests.Server
{
    /// <summary>The hire calls, the calendar, the fleet and the old landing page on a server of their own.</summary>
    public class HireTests : IDisposable
    {
        private static readonly DateTime Day = new(2030, 3, 4, 10, 0, 0);
        private readonly AuthTests _server = new();
        private string _token;

        public void Dispose() => _server.Dispose();

        /// <summary>Signs in and adds bookings 1 to count.</summary>
        private async Task Bookings(int count)
        {
            _token = await _server.SignIn();
            _server._app.Db(db => { AddBookings(db, count); return 0; });
        }

        /// <summary>Adds bookings 1 to count, all for one customer and a small WAV, from 4 March 2030 10:00 to ten days later.</summary>
        private static void AddBookings(ORADB db, int count)
        {
            var customer = new Customer { Forenames = "Ann", Surname = "Lee", AddressLine1 = "1 High St", Postcode = "M1 1AA", MobileNumber = "07000" };
            for (var i = 1; i <= count; i++)
                db.Bookings.Add(new Booking { Customer = customer, VehicleId = 2, RateId = db.VehicleRates.First(x => x.VehicleId == 2).Id, StatusId = 98, FileTypeId = 1192, BusOrInd = 56, CreatedStamp = DateTime.Now.AddSeconds(-i), StartDate = Day, EndDate = Day.AddDays(10) });
            db.SaveChanges();
        }

        private Task<T> Call<T>(string url, object body) => _server.Post<T>(url, body, _token);
        private Task<ResponseBase> Hire(string call, object body) => Call<ResponseBase>("api/bookingmanagement/" + call, body);

        [Fact]
        public async Task AVehicleFoundBySearchIsReservedHiredExtendedCeasedSwappedAndEndedAndTheCalendarShowsIt()
        {
            await Bookings(2);
            var found = (await Call<APIRespVehicleSearch>("api/bookingmanagement/VehicleSearch", new APIReqVehicleSearch { HireStartDate = Day, HireEndDate = Day.AddDays(10), VehicleType = 2, Requirements = new() { Ramp = true, TransmissionId = 36 } })).Results;
            Assert.Equal(new[] { ("MA24 WAV", VehicleSuitableForHire.Maybe, "Missing Transmission"), ("LE23 WAV", VehicleSuitableForHire.Yes, null) }, found.Select(x => (x.Vehicle.Vrn, x.IsSuitable, x.IsNotSuitableReasons.SingleOrDefault())));

            var vb = (await Call<APIRespReserveVehicle>("api/bookingmanagement/ReserveVehicle", new APIReqReserveVehicle { BookingID = 1, VehicleID = 6, StartDate = Day, EndDate = Day.AddDays(10) })).Revervation;
            Assert.Equal((1177, "LE23 WAV", "Office Admin"), (vb.ReasonId, vb.Vehicle.Vrn, vb.CreateBy.DisplayName));
            Assert.Equal(APIResponse.Success, (await Hire("ReservationToHire", new APIReqReservationToHire { VehicleBookingID = vb.Id })).Outcome);
            Assert.Equal(APIResponse.Success, (await Hire("RequestPreDelivery", new APIReqRequestPreDelivery { VehicleBookingID = vb.Id })).Outcome);
            var data = await Call<APIRespGetHireData>("api/bookingmanagement/GetHireData", new APIReqGetHireData { BookingID = 1 });
            Assert.Equal(new[] { vb.Id }, data.PreDeliveriesDone);
            Assert.Equal(111, data.VehicleBookings.Single().ReasonId);
            // Not its pre-delivery document until written (saved to its file).
            Assert.Null(data.VehicleBookings.Single().PreDeliveryEditableDocId);
            Assert.Equal((int)HireType.InitialHire, (await Call<APIRespStartHire>("api/bookingmanagement/StartHire", new APIReqStartHire { VehicleBookingID = vb.Id })).Hire.HireTypeId);

            // Booking 2 reserves the vehicle after the hire: the extension check names it, and the extension takes the vehicle from it.
            await Call<APIRespReserveVehicle>("api/bookingmanagement/ReserveVehicle", new APIReqReserveVehicle { BookingID = 2, VehicleID = 6, StartDate = Day.AddDays(14), EndDate = Day.AddDays(18) });
            var check = await Call<APIRespCheckExtendHire>("api/bookingmanagement/CheckExtendHire", new APIReqCheckExtendHire { ExtendFrom = Day.AddDays(10), ExtendTo = Day.AddDays(20), VehicleID = 6 });
            Assert.Contains(check.Outcomes, x => x.Outcome == ExtensionRequestOutcome.Reservation && x.BookingID == 2 && x.StartDate == Day.AddDays(14));
            var extension = (await Call<APIRespExtendHire>("api/bookingmanagement/ExtendHire", new APIReqExtendHire { BookingID = 1, StartDate = Day.AddDays(10), EndDate = Day.AddDays(20) })).Hire;
            Assert.Equal(((int)HireType.Extended, "LE23 WAV"), (extension.HireTypeId, extension.VehicleBooking.Vehicle.Vrn));
            Assert.Empty((await Call<APIRespGetHireData>("api/bookingmanagement/GetHireData", new APIReqGetHireData { BookingID = 2 })).VehicleBookings);

            Assert.Equal(APIResponse.Success, (await Hire("CeaseHire", new APIReqCeaseHire { BookingID = 1, CeaseDate = Day.AddDays(16) })).Outcome);
            Assert.Equal(APIResponse.Success, (await Hire("ReverseCease", new APIReqReverseCease { BookingID = 1, Notes = "Wants it longer" })).Outcome);
            Assert.Equal(APIResponse.Success, (await Hire("SwapVehicle", new APIReqSwapVehicle { BookingID = 1, VehicleID = 5, StartDate = Day.AddDays(16), EndDate = Day.AddDays(20) })).Outcome);
            Assert.Equal(APIResponse.Success, (await Hire("EndHire", new APIReqEndHire { BookingID = 1, HireEndDate = Day.AddDays(20) })).Outcome);

            data = await Call<APIRespGetHireData>("api/bookingmanagement/GetHireData", new APIReqGetHireData { BookingID = 1 });
            Assert.Equal(new[] { ("LE23 WAV", Day), ("LE23 WAV", Day.AddDays(10)), ("MA24 WAV", Day.AddDays(16)) }, data.VehicleBookings.Select(x => (x.Vehicle.Vrn, x.StartDate)));
            Assert.Equal(new[] { Day.AddDays(10), Day.AddDays(16) }, data.Hires.Select(x => x.EndDate));

            var month = (await Call<APIRespGetCalViewData>("api/calview/GetCalViewData", new APIReqGetCalViewData { Year = 2030, Month = 3 })).Data;
            var days = month.Single(x => x.VRN == "LE23 WAV").BookedDateInfos;
            Assert.Equal((VehicleBookingReason.DeliveryBuffer, VehicleBookingReason.Hire, VehicleBookingReason.CollectionBuffer), (days[0].Reason, days.First(x => x.BookedDate == Day.Date.AddDays(16)).Reason, days.Last().Reason));
            Assert.True(days[2].InHire);
            Assert.Equal(("Ann Lee", 1), (days[2].CustomerName, month.Single(x => x.VRN == "MA24 WAV").ZENBENORRef));
        }

        [Fact]
        public async Task FleetAndLandingPagesCountWhatTheDatabaseHolds()
        {
            await Bookings(3);
            var fleet = await Call<APIRespGetFleetLandingPage>("api/fleetmanagement/GetFleetLandingPage", new APIReqGetFleetLandingPage { Index = 1, Take = 2 });
            Assert.Equal((5, "BM24 WAV, MA22 WAV"), (fleet.Total, string.Join(", ", fleet.Vehicles.Select(x => x.Vrn))));
            Assert.Equal(("Medium WAV", 70m), (fleet.Vehicles[0].VehicleType.DisplayValue, fleet.Vehicles[0].VehicleRates.Single().DailyRate));

            var landing = await Call<APIRespGetLandingPage>("api/landing/GetLandingPage", new APIReqGetLandingPage { Index = 1, Take = 2 });
            Assert.Equal((3, 3), (landing.TotalRecords, landing.Bookings.Single().Id));
            Assert.Equal(("Ann", "Small", "Open"), (landing.Bookings[0].Customer.Forenames, landing.Bookings[0].Vehicle.VehicleMake, landing.Bookings[0].Status.DisplayValue));
        }
    }
}
