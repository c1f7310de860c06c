/*
 * Drives the hire panel of booking 2 through a whole hire, then checks the vehicle calendar. The
 * steps are reserving a vehicle, writing and viewing the pre-delivery document, starting, ceasing
 * and reversing the cease, and extending over another booking's reservation. They go on to
 * swapping the vehicle, then ceasing and ending the hire. The panel renders asynchronously after
 * each API call, so the helpers wait for a button, modal or picker to appear before acting, and
 * run each find-and-click in one renderer invocation. A second test seeds a booking whose hire was
 * ceased, reversed and ended, and checks that the reopened panel shows all three.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Xunit;
using ZENBENOR.Client.Controls;
using ZENBENOR.Client.Pages.Bookings.BookingManagement;
using ZENBENOR.Shared.Functions;
using ZENBENOR.Shared.Models;

namespace ZENBENOR.Tests.Client.Panels
{
    public class HireDetailsTests : PanelTestBase
    {
        /// <summary>
        /// Loose mode returns defaults for JS calls that have no setup, so the panel's script calls
        /// do not throw.
        /// </summary>
        public HireDetailsTests() => JSInterop.Mode = JSRuntimeMode.Loose;

        /// <summary>Finds and acts in one go on the renderer, so that no render comes between.</summary>
        private static void Act<T>(IRenderedComponent<T> cut, Action act) where T : IComponent => cut.InvokeAsync(act).GetAwaiter().GetResult();

        /// <summary>Clicks the shown button reading the text once there is one, or the second of two (a modal's) when last.</summary>
        private static void Click(IRenderedComponent<HireDetails> cut, string text, bool last = false)
        {
            // Buttons inside a hidden modal, one without .show, are left out, so an opener and its
            // confirm button are told apart only by what is shown.
            IEnumerable<AngleSharp.Dom.IElement> Buttons() => cut.FindAll("button").Where(x => x.TextContent.Trim() == text && x.Closest(".modal:not(.show)") == null);
            // Waiting for exactly one button, or two when last, keeps the click off a button that
            // has not rendered yet. For example, "Cease Hire" is on the panel, and once its modal
            // opens there is a second one, which is clicked.
            cut.WaitForAssertion(() => Assert.Equal(last ? 2 : 1, Buttons().Count()), Wait);
            Act(cut, () => Buttons().Last().Click());
        }

        private static void ClickOn(IRenderedComponent<HireDetails> cut, string selector)
        {
            cut.WaitForElement(selector, Wait);
            Act(cut, () => cut.Find(selector).Click());
        }

        /// <summary>Sets the date pickers of the open modal, the last ones first.</summary>
        private static void PickDates(IRenderedComponent<HireDetails> cut, params DateTime[] dates)
        {
            // Waits until the modal has at least as many datetime pickers as there are dates.
            cut.WaitForAssertion(() => Assert.True(cut.FindAll(".modal.show input[type=datetime-local]").Count >= dates.Length), Wait);
            // The i-th picker from the end gets dates[^i]. With two dates, day 6 and day 10, the
            // last picker gets day 10 and the one before it gets day 6. The pickers are found
            // again on each pass so a render between changes leaves no stale element.
            for (var i = 1; i <= dates.Length; i++)
                Act(cut, () => cut.FindAll(".modal.show input[type=datetime-local]").Reverse().ElementAt(i - 1).Change(dates[^i].ToString("yyyy-MM-ddTHH:mm")));
        }

        [Fact]
        public async Task ABookingGoesFromVehicleSearchToAnEndedHireAndTheCalendarShowsIt()
        {
            await SignIn();
            var model = await Open(2);
            await model.LoadRequirements();
            (model.Requirements.Ramp, model.Requirements.TransmissionId) = (true, 36);
            var cut = Show<HireDetails>(model);
            // The details load inside the renderer, and the explicit Render shows what they
            // loaded.
            await cut.InvokeAsync(() => model.LoadHireDetails());
            cut.Render();

            Click(cut, "Find Vehicle (Reservation)");
            cut.WaitForAssertion(() => Assert.Equal(new[] { "LE23 WAV", "MA24 WAV" }, cut.FindAll("td.vrn").Select(x => x.TextContent)), Wait);
            // A row is selected by clicking the row, the cell's parent, not the cell.
            Act(cut, () => cut.Find("td.vrn").ParentElement.Click());
            ClickOn(cut, "[title='Book Vehicle']");
            ClickOn(cut, "[title='Create Pre-Delivery']");
            // The button disappears once the pre-delivery step has been done.
            cut.WaitForAssertion(() => Assert.Empty(cut.FindAll("[title='Create Pre-Delivery']")), Wait);

            // The pre-delivery document, once written, is there when the booking is opened again: it names the vehicle booked, and the hire can start.
            var docID = await Zen.API.ActionBar.GetEditableDocIDAsync(2, Enums.EditableDocType.Pre_Start_Delivery);
            await Zen.API.EditableDoc.GetDocAsync(docID);
            Assert.True(await Zen.API.EditableDoc.SaveEditableDocAsync(docID));
            await cut.InvokeAsync(() => model.LoadHireDetails(true));
            cut.Render();
            ClickOn(cut, "[aria-label='Select to view pre delivery document']");
            var link = cut.WaitForElement(".modal.show iframe", Wait).GetAttribute("src");
            // The iframe's source is fetched over HTTP to read the written document itself.
            Assert.Contains("(LE23 WAV) will be delivered", await new HttpClient().GetStringAsync(link));
            ClickOn(cut, "[title='Start Hire Manually']");
            cut.WaitForAssertion(() => Assert.Contains("Started By:", cut.Markup), Wait);
            // The first click opens the cease modal and the second confirms it.
            Click(cut, "Cease Hire");
            Click(cut, "Cease Hire", last: true);
            Click(cut, "Reverse Cease Hire");
            cut.WaitForElement(".modal.show textarea", Wait);
            Act(cut, () => cut.Find(".modal.show textarea").Change("Wants it longer"));
            // Reversing needs the reason typed into the modal's textarea first.
            Click(cut, "Reverse Cease");

            // Booking 1 has reserved the vehicle after the hire: the extension check names it, and the extension takes the vehicle.
            Assert.True(Db(db => { using var other = new VehicleHireManager(1, db, 1); return other.ReserveVehicle(6, Start.AddDays(5), Start.AddDays(8), out _); }));
            Click(cut, "Extend Hire");
            // Extending to day 10 overlaps that day 5 to day 8 reservation.
            PickDates(cut, Start.AddDays(10));
            Click(cut, "Run Extension Check");
            cut.WaitForAssertion(() => Assert.Contains(cut.FindAll(".modal.show label"), x => x.TextContent.StartsWith("Reserved from") && x.TextContent.EndsWith("(1)")), Wait);
            Click(cut, "Extend Hire", last: true);
            // The extension adds a second hire to the model.
            cut.WaitForAssertion(() => Assert.Equal(2, model.Hires.Count), Wait);

            Click(cut, "Swap Vehicle");
            // The swap runs from day 6 to day 10. The search's last row is the other vehicle,
            // which is picked.
            PickDates(cut, Start.AddDays(6), Start.AddDays(10));
            Click(cut, "Find Vehicle");
            cut.WaitForAssertion(() => Assert.Equal("MA24 WAV", cut.FindAll("td.vrn").Last().TextContent), Wait);
            Act(cut, () => cut.FindAll("td.vrn").Last().ParentElement.Click());
            Click(cut, "Run Swap Check");
            Click(cut, "Swap Vehicle", last: true);
            cut.WaitForAssertion(() => Assert.Contains(cut.FindAll("label"), x => x.TextContent == "MA24 WAV"), Wait);

            Click(cut, "Cease Hire");
            Click(cut, "Cease Hire", last: true);
            Click(cut, "End Hire");
            PickDates(cut, Start.AddDays(6));
            Click(cut, "End Hire", last: true);
            // The message carries the end date set in the picker, formatted dd/MM/yyyy HH:mm, and
            // the user who ended it.
            cut.WaitForAssertion(() => Assert.Contains($"Hire was ended for {Start.AddDays(6):dd/MM/yyyy HH:mm} by Office Admin", cut.Markup), Wait);
            Assert.Empty(cut.FindAll("button.btn-outline-danger[aria-label='Select to end hire']"));
            Assert.Empty(Errors);

            // The calendar's month of the hire: its first day on the vehicle, the info modal, the branch filter and the search.
            var calendar = Render<VehicleCalendar>();
            calendar.WaitForElement("#mainDataLeft label.dataCell", Wait);
            // The month is set before Refresh, which reloads the grid for it.
            calendar.Instance.CurrentMonth = new DateTime(Start.Year, Start.Month, 1);
            await calendar.InvokeAsync(() => calendar.Find("[title='Refresh']").ClickAsync(new()));
            string[] Vrns() => calendar.FindAll("#mainDataLeft label.dataCell").Select(x => x.TextContent).ToArray();
            // The grid is flat, one row of DaysInCurrentMonth cells per vehicle, so the cell is
            // row × days + day − 1. For example, row 0 and the 15th give cell 14.
            calendar.WaitForAssertion(() => Assert.Contains("bookedPill", calendar.FindAll("#mainData .dataCell")[Array.IndexOf(Vrns(), "LE23 WAV") * calendar.Instance.DaysInCurrentMonth + Start.Day - 1].ClassName), Wait);
            Act(calendar, () => calendar.Find(".bookedPill[title='Ann Lee']").Click());
            calendar.WaitForAssertion(() => Assert.Contains("Booked dates:", calendar.Find(".modal-header").TextContent), Wait);
            // This branch leaves two vehicles in the list.
            Act(calendar, () => calendar.FindComponent<ZENBENORDropdown>().Find("select").Change("31"));
            calendar.WaitForAssertion(() => Assert.Equal(new[] { "LE23 WAV", "LE21 WAV" }, Vrns()), Wait);
            Act(calendar, () => calendar.Find("input[placeholder='VRN, ZENBENOR Ref, Postcode']").Input("le23"));
            // The search runs on Enter, not on input.
            Act(calendar, () => calendar.Find("input[placeholder='VRN, ZENBENOR Ref, Postcode']").KeyDown(new KeyboardEventArgs { Code = "Enter" }));
            calendar.WaitForAssertion(() => Assert.Equal(new[] { "LE23 WAV" }, Vrns()), Wait);
        }

        [Fact]
        public async Task ABookingWhoseHireWasCeasedReversedAndEndedReopens()
        {
            await SignIn();
            Db(db =>
            {
                var b = db.Bookings.Find(2);
                // The vehicle booking gives the panel a hire to show. Each of the cease, reverse
                // and end stamps is set with user 1.
                db.VehicleBookings.Add(new VehicleBooking { BookingId = 2, VehicleId = 6, ReasonId = 111, StartDate = Start, EndDate = Start.AddDays(3), CreateById = 1, CreatedStamp = Start });
                (b.HireCeaseDate, b.HireCeasedById, b.HireCeasedOn, b.ReverseCeaseStamp, b.ReverseCeaseById) = (Start, 1, Start, Start, 1);
                (b.HireEndedDate, b.HireEndedById, b.HiredEndedOn) = (Start, 1, Start);
                return db.SaveChanges();
            });
            var model = await Open(2);
            await model.LoadHireDetails();
            var cut = Show<HireDetails>(model);
            // The three alerts are the cease, the reversal and the end, each naming user 1.
            Assert.Equal(3, cut.FindAll(".handlerAlertTwo").Count(x => x.TextContent.Contains("by Office Admin")));
        }
    }
}
