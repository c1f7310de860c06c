/*
 * Checks that vehicle requirements entered in the Requirements panel survive a save and reload.
 * The panel is filled through its inputs, the model is saved, and then the booking is loaded again
 * with requirements and rendered afresh. The checks read both the markup and the model's values,
 * and count the stored requirement rows.
 */
using Bunit;
using Xunit;
using ZENBENOR.Client.Pages.Bookings.BookingManagement;

namespace ZENBENOR.Tests.Client.Panels
{
    public class RequirementsPanelTests : PanelTestBase
    {
        [Fact]
        public async Task RequirementsSavedAreReadBackOnReopening()
        {
            await SignIn();
            var model = await Open(2);
            // The overview load does not bring in requirements, so LoadRequirements must run
            // before the panel is rendered.
            await model.LoadRequirements();
            var cut = Show<Requirements>(model);
            cut.Find("select[aria-label='Select to choose the Transmission type']").Change("36");
            cut.Find("input[aria-label='Internal Height']").Input("52.5");
            // Length and width behind the rear seats.
            cut.FindAll(".seatingWrapper input")[2].Input("30.5");
            cut.FindAll(".seatingWrapper input")[3].Input("40");
            cut.Find("input[aria-label='Does the WAV need to be Heavy Duty Restraint?']").Change(true);
            cut.Find("textarea").Change("Electric chair, rear entry");
            // Saving twice and then finding one row in BookingVehicleRequirements shows that the
            // second save updates the row rather than inserting another.
            Assert.True(await model.Save());
            Assert.True(await model.Save());

            var reopened = await Open(2);
            await reopened.LoadRequirements();
            cut = Show<Requirements>(reopened);
            Assert.Equal("36", cut.Find("select[aria-label='Select to choose the Transmission type']").GetAttribute("value"));
            Assert.Equal(52.5m, reopened.Requirements.InternalHeight);
            Assert.Equal((30.5m, 40m), (reopened.Requirements.LengthBehindRearSeats.Value, reopened.Requirements.WidthBehindRearSeats.Value));
            Assert.True(cut.Find("input[aria-label='Heavy Duty Restraint']").HasAttribute("checked"));
            Assert.Equal("Electric chair, rear entry", cut.Find("textarea").GetAttribute("value"));
            Assert.Equal(1, Db(db => db.BookingVehicleRequirements.Count()));
            Assert.Empty(Errors);
        }
    }
}
