using Bunit;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using ZENBENOR.Client;
using ZENBENOR.Client.Controls;
using ZENBENOR.Client.Pages.Bookings;
using ZENBENOR.Client.Pages.Bookings.BookingManagement;
using ZENBENOR.Shared.Functions;
using ZENBENOR.Shared.Models;

namespace ZENBENOR.Tests.Client.Panels
{
    public class HireDetailsTests : SignedInPageTest
    {
        private static readonly DateTime Day = Server.HireTests.Day;

        public HireDetailsTests() : base(2) { }

        /// <summary>Booking 1 as the overview and requirements panels leave it loaded: a small WAV, wanting a ramp and an automatic.</summary>
        private ModelBooking Booking()
        {
            var model = new ModelBooking(1, Services.GetRequiredService<global::ZENBENOR.Client.Functions.ZENBENOR>());
            Use(db =>
            {
                model.Booking = db.Bookings.AsNoTracking().Include(x => x.Vehicle).Single(x => x.Id == 1);
                model.Vehicles = db.GetVehicleTypes().ToOVs();
                model.BookingStatuses = db.OptionValues.Where(x => x.OptionName == "BookingStatus").ToList();
                model.Rate = db.VehicleRates.Find(model.Booking.RateId);
                model.Transmissions = db.OptionValues.Where(x => x.OptionName == "Transmission").ToList();
            });
            model.Requirements = new() { BookingId = 1, Ramp = true, TransmissionId = 36 };
            return model;
        }

        /// <summary>Sets the date pickers of the open modal, the last ones first.</summary>
        private static void PickDates(IRenderedComponent<global::ZENBENOR.Client.Shared.MainLayout> cut, params DateTime[] dates)
        {
            cut.WaitForAssertion(() => Assert.True(cut.FindAll(".modal input[type=datetime-local]").Count >= dates.Length), Wait);
            for (var i = 1; i <= dates.Length; i++)
                Act(cut, () => cut.FindAll(".modal input[type=datetime-local]").Reverse().ElementAt(i - 1).Change(dates[^i].ToString("yyyy-MM-ddTHH:mm")));
        }

        [Fact]
        public async Task ABookingGoesFromVehicleSearchToAnEndedHireAndTheCalendarShowsIt()
        {
            var model = Booking();
            var cut = RenderInLayout(b => { b.OpenComponent<HireDetails>(0); b.AddAttribute(1, "Model", model); b.AddAttribute(2, "Display", true); b.CloseComponent(); });
            cut.WaitForAssertion(() => Assert.True(Services.GetRequiredService<global::ZENBENOR.Client.Functions.ZENBENOR>().IsLoggedIn), Wait);
            await cut.InvokeAsync(() => model.LoadHireDetails());

            Click(cut, "Find Vehicle (Reservation)");
            cut.WaitForAssertion(() => Assert.Equal(new[] { "LE23 WAV", "MA24 WAV" }, cut.FindAll("td.vrn").Select(x => x.TextContent)), Wait);
            Act(cut, () => cut.Find("td.vrn").ParentElement.Click());
            ClickOn(cut, "[title='Book Vehicle']");
            Click(cut, "Yes");
            ClickOn(cut, "[title='Create Pre-Delivery']");
            cut.WaitForAssertion(() => Assert.Empty(cut.FindAll("[title='Create Pre-Delivery']")), Wait);

            // The pre-delivery document is there when the booking is opened again, and the hire can start.
            await cut.InvokeAsync(() => model.LoadHireDetails(true));
            cut.Render();
            ClickOn(cut, "[title='Start Hire Manually']");
            Click(cut, "Yes");
            Click(cut, "Cease Hire");
            Click(cut, "Cease Hire", last: true);
            Click(cut, "Reverse Cease Hire");
            cut.WaitForElement("textarea", Wait);
            Act(cut, () => cut.Find("textarea").Change("Wants it longer"));
            Click(cut, "Reverse Cease");

            // Booking 2 has reserved the vehicle after the hire: the extension check names it, and the extension takes the vehicle.
            Use(db => { using var other = new VehicleHireManager(1, db, 2); Assert.True(other.ReserverVehicle(6, Day.AddDays(14), Day.AddDays(18), out _)); });
            Click(cut, "Extend Hire");
            PickDates(cut, Day.AddDays(20));
            Click(cut, "Run Extension Check");
            cut.WaitForAssertion(() => Assert.Contains(cut.FindAll(".modal label"), x => x.TextContent.StartsWith("Reserved from") && x.TextContent.EndsWith("(2)")), Wait);
            Click(cut, "Extend Hire", last: true);
            cut.WaitForAssertion(() => Assert.Equal(2, model.Hires.Count), Wait);

            Click(cut, "Swap Vehicle");
            PickDates(cut, Day.AddDays(16), Day.AddDays(20));
            Click(cut, "Find Vehicle");
            cut.WaitForAssertion(() => Assert.Equal("MA24 WAV", cut.FindAll("td.vrn").Last().TextContent), Wait);
            Act(cut, () => cut.FindAll("td.vrn").Last().ParentElement.Click());
            Click(cut, "Run Swap Check");
            Click(cut, "Swap Vehicle", last: true);
            cut.WaitForAssertion(() => Assert.Contains(cut.FindAll("label"), x => x.TextContent == "MA24 WAV"), Wait);

            Click(cut, "Cease Hire");
            Click(cut, "Cease Hire", last: true);
            Click(cut, "End Hire");
            PickDates(cut, Day.AddDays(16));
            Click(cut, "End Hire", last: true);
            cut.WaitForAssertion(() => Assert.Contains("Hire was ended for 20/03/2030 10:00 by Office Admin", cut.Markup), Wait);
            Assert.Empty(cut.FindAll("button[aria-label='Select to end hire']"));

            // The calendar's March: the hire on the first vehicle then the swap vehicle, the buffers, and the branch filter and search.
            var calendar = RenderInLayout<VehicleCalendar>();
            calendar.WaitForElement("#mainDataLeft label.dataCell", Wait);
            calendar.FindComponent<VehicleCalendar>().Instance.CurrentMonth = new DateTime(2030, 3, 1);
            Act(calendar, () => calendar.Find("[title='Refresh']").Click());
            calendar.WaitForAssertion(() => Assert.Equal(17 + 5, calendar.FindAll(".bookedPill[title='Ann Lee']").Count), Wait);
            Assert.Equal(8, calendar.FindAll(".bookedPillBuffer").Count);
            Act(calendar, () => calendar.Find(".bookedPill").Click());
            calendar.WaitForAssertion(() => Assert.Contains("Booked dates:", calendar.Find(".modal-header").TextContent), Wait);
            Act(calendar, () => calendar.FindComponent<ZENBENORDropdown>().Find("select").Change("31"));
            calendar.WaitForAssertion(() => Assert.Equal(new[] { "LE23 WAV", "LE21 WAV" }, calendar.FindAll("#mainDataLeft label.dataCell").Select(x => x.TextContent)), Wait);
            Act(calendar, () => calendar.Find("input[placeholder='VRN, ZENBENOR Ref, Postcode']").Input("le23"));
            Act(calendar, () => calendar.Find("input[placeholder='VRN, ZENBENOR Ref, Postcode']").KeyDown(new KeyboardEventArgs { Code = "Enter" }));
            calendar.WaitForAssertion(() => Assert.Equal(new[] { "LE23 WAV" }, calendar.FindAll("#mainDataLeft label.dataCell").Select(x => x.TextContent)), Wait);
        }
    }
}
