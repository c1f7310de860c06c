using System.Text.RegularExpressions;
using Bunit;
using Xunit;
using ZENBENOR.Client.Pages.Admin;
using ZENBENOR.Shared.Models;

namespace ZENBENOR.Tests.Client.Pages
{
    /// <summary>The fleet and the old landing page, ten rows a page, over twelve bookings and the seeded fleet.</summary>
    public class FleetAndLandingTests : SignedInPageTest
    {
        public FleetAndLandingTests() : base(12) { }

        private static string[] Column(IRenderedComponent<global::ZENBENOR.Client.Shared.MainLayout> cut, int column) =>
            cut.FindAll($"tbody tr td:nth-child({column})").Select(x => x.TextContent).ToArray();

        [Fact]
        public void TheFleetPagesThroughEveryVehicleWithItsRate()
        {
            Use(db =>
            {
                for (var i = 1; i <= 7; i++)
                    db.Vehicles.Add(new Vehicle { Vrn = $"EX{i} WAV", VehicleMake = "Ford", VehicleModel = "Transit", VehicleTypeId = 4, AddedStamp = DateTime.Now, VehicleRates = { new VehicleRate { DailyRate = 99, AddedById = 1, InceptionDate = DateTime.Today } } });
                db.SaveChanges();
            });
            var cut = RenderInLayout<FleetLanding>();
            cut.WaitForAssertion(() => Assert.Equal(10, cut.FindAll("tbody tr").Count), Wait);
            Assert.Equal("Page 1 of 2", cut.Find("[title='12 vehicles']").TextContent);
            Assert.Equal(("MA24 WAV", "Small WAV", "£55.0 (£45.83 exc. VAT)", "Yes"), (Column(cut, 1)[0], Column(cut, 5)[0], Column(cut, 7)[0], Column(cut, 9)[0]));

            Act(cut, () => cut.Find("[title='Next Page']").Click());
            cut.WaitForAssertion(() => Assert.Equal(new[] { "EX6 WAV", "EX7 WAV" }, Column(cut, 1)), Wait);
            Assert.Equal(("Page 2 of 2", "No"), (cut.Find("[title='12 vehicles']").TextContent, Column(cut, 9)[1]));
        }

        [Fact]
        public void TheOldLandingPagesThroughTheBookingsNewestFirstAndCountsThoseOfThePage()
        {
            var cut = RenderInLayout<ZENBENORAdminLanding>();
            cut.WaitForAssertion(() => Assert.Equal(10, cut.FindAll("tbody tr").Count), Wait);
            Assert.Equal(("Page 1 of 2", "1", "Ann Lee", "Small", "Open"), (cut.Find("[title='12 bookings']").TextContent, Column(cut, 1)[0], Column(cut, 2)[0], Column(cut, 4)[0], Column(cut, 5)[0]));
            Assert.Equal("Bookings Today 10", Regex.Replace(cut.Find(".bookingsCardWrapper small").TextContent, @"\s+", " ").Trim());

            Act(cut, () => cut.Find("[title='Next Page']").Click());
            cut.WaitForAssertion(() => Assert.Equal(new[] { "11", "12" }, Column(cut, 1)), Wait);
            Assert.Equal("Page 2 of 2", cut.Find("[title='12 bookings']").TextContent);
        }
    }
}
