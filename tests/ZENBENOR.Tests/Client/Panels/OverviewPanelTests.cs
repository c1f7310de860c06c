/*
 * Drives the booking overview panel and then checks what the server kept. Each test signs in,
 * opens a booking model, renders BookingOverview over it and works its markup. It then opens the
 * same booking again, so each check reads stored data rather than the first model. Booking 1
 * carries the seeded closure and handler review requests, and booking 2 is the plain hire. An
 * empty Errors list means the layout was asked to show no message while the test ran.
 */
using Bunit;
using Xunit;
using ZENBENOR.Client.Pages.Bookings.BookingManagement;
using ZENBENOR.Shared.Functions;

namespace ZENBENOR.Tests.Client.Panels
{
    public class OverviewPanelTests : PanelTestBase
    {
        [Fact]
        public async Task VehicleSizeAndDatesChangedRecalculateTheChargesAndAreThereOnReopening()
        {
            await SignIn();
            var model = await Open(2);
            var cut = Show<BookingOverview>(model);
            // FindAll runs again before each click, so the second click goes to whichever button
            // is first in the markup after the first click has re-rendered it.
            cut.FindAll("button[aria-label='Unlock']")[0].Click();
            cut.FindAll("button[aria-label='Unlock']")[0].Click();
            cut.Find("select").Change("4");
            // This sets the second datetime-local input, in the format that input type takes, to
            // ten days after booking 2's Start. That gives the 10 hire days checked after
            // reopening.
            cut.FindAll("input[type='datetime-local']")[1].Change(Start.AddDays(10).ToString("yyyy-MM-ddTHH:mm"));
            // The charges are recalculated after the change events, so the markup is polled for up
            // to Wait (20 s) rather than read once.
            cut.WaitForAssertion(() => Assert.Contains("£950", cut.Markup), Wait);
            Assert.True(await model.Save());

            // Open builds a new model and loads it from the server, so these checks pass only if
            // Save stored the changes.
            var reopened = Show<BookingOverview>(await Open(2));
            Assert.Equal(10, reopened.Instance.Model.ChargesCalc.HireDays);
            Assert.Contains("£950", reopened.Markup);
            Assert.Empty(Errors);
        }
    
        [Fact]
        public async Task AStoredNoIsShownAsNo()
        {
            await SignIn();
            var cut = Show<BookingOverview>(await Open(2));
            Assert.Equal(new[] { false, true }, cut.FindAll(".zenbenorYesNoRadio input[type=radio]").Select(x => x.HasAttribute("checked")));
        }

        [Fact]
        public async Task AnApprovedClosureRequestClosesTheBooking()
        {
            await SignIn();
            var cut = Show<BookingOverview>(await Open(1));
            Assert.Contains("Closure request started by Office Admin", cut.Markup);
            // Option 75 is the same reason id that the seeded closure request on booking 1 holds.
            cut.Find(".closeBookingWrapper select").Change("75");
            cut.Find(".closeBookingWrapper textarea").Change("Customer went elsewhere");
            // ClickAsync awaits the click handler, so the close call has finished before the
            // booking is opened again.
            await cut.Find("button[aria-label='Select to close booking']").ClickAsync(new());

            var reopened = Show<BookingOverview>(await Open(1));
            Assert.Contains("Booking closed by Office Admin", reopened.Markup);
            Assert.Contains("Hire Completed - Customer went elsewhere", reopened.Markup);
            Assert.Empty(reopened.FindAll(".closeBookingWrapper"));
            Assert.Equal(92, reopened.Instance.Model.Booking.StatusId);
        }
    
        [Fact]
        public async Task HandlerReviewFeedbackIsShownOnReopening()
        {
            await SignIn();
            var cut = Show<BookingOverview>(await Open(1));
            cut.Find(".closureRequestInfo textarea").Change("Rate is right");
            await cut.Find("button[aria-label='Select to submit handler review']").ClickAsync(new());

            var reopened = Show<BookingOverview>(await Open(1));
            Assert.Contains("Feedback submitted by Office Admin", reopened.Markup);
            Assert.Contains("Rate is right", reopened.Markup);
        }

        [Fact]
        public async Task CreatingTheProclaimCaseQueuesItOnce()
        {
            await SignIn();
            using var model = await Open(2);
            Assert.True(model.ShowCreateProclaimCase);
            await model.CreateProclaimCase();

            using var reopened = await Open(2);
            Assert.False(reopened.ShowCreateProclaimCase);
            // Single throws if booking 2 has no queued job or more than one, so this check also
            // proves the job was queued exactly once.
            Assert.Equal((int)Enums.WQJobType.ProclaimCreateCase, Db(db => db.Wqs.Single(x => x.RelationId == 2).JobId));
            Assert.Empty(Errors);
        }
    }
}
