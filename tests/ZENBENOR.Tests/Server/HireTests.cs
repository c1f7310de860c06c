/*
 * Runs the vehicle search against the seeded vehicles on a server of its own, signed in through
 * AuthTests, over a fixed hire window.
 */
using Xunit;
using ZENBENOR.Shared.API.BookingManagement;
using static ZENBENOR.Shared.Functions.Enums;

namespace ZENBENOR.Tests.Server
{
    /// <summary>The vehicle search on a server of its own.</summary>
    public class HireTests : IDisposable
    {
        private static readonly DateTime Day = new(2030, 3, 4, 10, 0, 0);
        private readonly AuthTests _server = new();

        public void Dispose() => _server.Dispose();

        [Fact]
        public async Task TheVehicleSearchMarksAVehicleMissingARequirementAsMaybe()
        {
            // The search asks for a ramp and transmission 36. MA24 WAV lacks the transmission, so
            // it is Maybe with exactly that one reason. LE23 WAV has no reasons, so
            // SingleOrDefault gives null, and the results must come in this order.
            var found = (await _server.Post<APIRespVehicleSearch>("api/bookingmanagement/VehicleSearch", new APIReqVehicleSearch { HireStartDate = Day, HireEndDate = Day.AddDays(10), VehicleType = 2, Requirements = new() { Ramp = true, TransmissionId = 36 } }, await _server.SignIn())).Results;
            Assert.Equal(new[] { ("MA24 WAV", VehicleSuitableForHire.Maybe, "Missing Transmission"), ("LE23 WAV", VehicleSuitableForHire.Yes, null) }, found.Select(x => (x.Vehicle.Vrn, x.IsSuitable, x.IsNotSuitableReasons.SingleOrDefault())));
        }
    }
}
