/*
 * Checks two booking panels on booking 2: a lead category chosen in the additional info panel is
 * still selected after saving and reopening, and the story panel lists the customer's bookings and
 * re-sorts them.
 */
using Bunit;
using Xunit;
using ZENBENOR.Client.Pages.Bookings.BookingManagement;

namespace ZENBENOR.Tests.Client.Panels
{
    public class InfoAndStoryPanelTests : PanelTestBase
    {
        [Fact]
        public async Task ALeadCategorySetIsShownOnReopening()
        {
            await SignIn();
            var model = await Open(2);
            await model.LoadAdditionalInfo();
            // The click alone changes the model, and Save is what stores it.
            await Show<AdditionalInfo>(model).Find("span[title='Warm']").ClickAsync(new());
            Assert.True(await model.Save());

            var reopened = await Open(2);
            await reopened.LoadAdditionalInfo();
            var cut = Show<AdditionalInfo>(reopened);
            Assert.Contains("leadCatSelected", cut.Find("span[title='Warm']").ClassName);
            Assert.Contains("There are no reported collection issues", cut.Markup);
            Assert.Empty(Errors);
        }

        [Fact]
        public async Task TheStoryListsTheCustomersBookingsOldestFirstAndResorts()
        {
            await SignIn();
            var model = await Open(2);
            await model.LoadStories();
            var cut = Show<Story>(model);
            var rows = cut.FindAll("tbody tr");
            // The fourth cell of each row holds the booking number, oldest first.
            Assert.Equal(new[] { "1", "2" }, rows.Select(r => r.Children[3].TextContent));
            Assert.Equal("Holiday", rows[0].Children[2].TextContent);

            // Clicking the first header reverses the order.
            cut.Find("th").Click();
            Assert.Equal(new[] { "2", "1" }, cut.FindAll("tbody tr").Select(r => r.Children[3].TextContent));
        }
    }
}
