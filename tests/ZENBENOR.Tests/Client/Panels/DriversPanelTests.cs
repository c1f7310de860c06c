/*
 * Checks the driver panels on booking 2, opened with Open and loaded with LoadDrivers before they
 * are shown. The first test drives DriverAndLicCheck end to end: it searches, fills the new-driver
 * form and its follow-up questions, saves, edits the surname, finds the driver again, and sends
 * the licence check link. It then saves the model and reopens the booking to check the table, the
 * booking flag and the stored email. The second test seeds a driver with licence data but no
 * relationship or licence number. It checks that a failed edit keeps the modal and its values, and
 * that answering the licence's last question saves the driver as passing the insurance criteria.
 */
using AngleSharp.Dom;
using Bunit;
using Microsoft.AspNetCore.Components.Web;
using Xunit;
using ZENBENOR.Client.Pages.Bookings.BookingManagement;
using ZENBENOR.Shared.Models;

namespace ZENBENOR.Tests.Client.Panels
{
    public class DriversPanelTests : PanelTestBase
    {
        /// <summary>
        /// Opens the search, types the term and presses Enter. Each step runs on the renderer in
        /// turn, so each handler sees the state the one before it left.
        /// </summary>
        private static async Task Search(IRenderedComponent<DriverAndLicCheck> cut, string term)
        {
            const string search = "input[placeholder='Search by name, address or postcode']";
            await cut.InvokeAsync(() => cut.Find("button.btn-outline-success").Click());
            await cut.InvokeAsync(() => cut.Find(search).Input(term));
            await cut.InvokeAsync(() => cut.Find(search).KeyDownAsync(new KeyboardEventArgs { Code = "Enter" }));
        }

        /// <summary>
        /// Picks a text input of the new-driver form by its position in the markup. The test puts
        /// the forename at 1, the surname at 3, the address at 4, the postcode at 8 and the email
        /// at 9.
        /// </summary>
        private static IElement Form(IRenderedComponent<DriverAndLicCheck> cut, int input) => cut.FindAll(".newDriverFullEdit input[type='text']")[input];

        [Fact]
        public async Task ADriverIsAddedEditedFoundBySearchAndSentTheLicenceCheckLink()
        {
            await SignIn();
            var model = await Open(2);
            await model.LoadDrivers();
            var cut = Show<DriverAndLicCheck>(model);
            // The search ends with the new-driver form shown, which is what the next wait expects.
            await Search(cut, "Rayner");
            cut.WaitForElement(".newDriverFullEdit", Wait);
            Form(cut, 1).Input("Bob");
            Form(cut, 3).Input("Ray");
            Form(cut, 4).Input("2 Low Rd");
            Form(cut, 8).Input("LS1 1AA");
            Form(cut, 9).Input("bob@example.com");
            // Answering the fifth yes/no question brings up a sixth, which the next line waits
            // for.
            cut.FindAll(".questionLayout .zenbenorYesNoRadio")[4].QuerySelector("input[type='radio']").Click();
            cut.WaitForElements(".questionLayout .zenbenorYesNoRadio", 6, Wait);
            // Answering the sixth shows a text field for the licence number.
            await cut.InvokeAsync(() => cut.FindAll(".questionLayout .zenbenorYesNoRadio")[5].QuerySelector("input[type='radio']").Click());
            cut.WaitForElement(".questionLayout input[type='text']", Wait);
            await cut.InvokeAsync(() => cut.Find(".questionLayout input[type='text']").Input("RAY99901015BB9AA"));
            cut.Find(".questionLayout select").Change("1");
            // The save button is awaited because the footer appears only after the answers
            // re-render the modal.
            await cut.WaitForElement(".modal.show .modal-footer .btn-success", Wait).ClickAsync(new());
            Assert.Contains("Email only", cut.Find("table").TextContent);

            // The table's edit icon opens the driver, and the modal's own edit icon makes the form
            // editable again before the surname is changed.
            cut.Find("table .editIcon").Click();
            cut.Find(".modal.show .modal-body .editIcon").Click();
            Form(cut, 3).Input("Rayner");
            await cut.WaitForElement(".modal.show .modal-footer .btn-success", Wait).ClickAsync(new());
            // Searching again shows the saved full name, so the edit reached the stored driver and
            // not just the form.
            await Search(cut, "Rayner");
            cut.WaitForAssertion(() => Assert.Contains("Bob Rayner", cut.Find(".newDriverTable").TextContent), Wait);
            await cut.InvokeAsync(() => cut.Find("table .sendIcon").ClickAsync(new()));
            // Save writes the model, including what sending the link changed, so the reopened
            // booking can be checked.
            Assert.True(await model.Save());

            var reopened = await Open(2);
            await reopened.LoadDrivers();
            cut = Show<DriverAndLicCheck>(reopened);
            Assert.Contains("Bob Rayner", cut.Find("table").TextContent);
            // The hourglass icons show the sent licence check still waiting.
            Assert.NotEmpty(cut.FindAll("table .hourGlass"));
            Assert.True(reopened.Booking.ClientConfirmedTheirLicence);
            // The email stored for booking 2 carries the licence check link.
            Assert.Contains("/licencecheck/", Db(db => db.Emails.Single(x => x.BookingId == 2).EmailBody));
            Assert.Empty(Errors);
        }

        [Fact]
        public async Task AnEditFailingValidationKeepsTheFormAndALicenceWithNoInsurabilityAnswerIsAnsweredAndSaved()
        {
            await SignIn();
            Db(db =>
            {
                // The driver has licence data whose expiry is five years on, but no relationship
                // or licence number.
                db.Drivers.Add(new Driver { BookingId = 2, Title = "Mr", Forenames = "Bob", Surname = "Ray", AddressLine1 = "2 Low Rd", Postcode = "LS1 1AA", Active = true, CreatedById = 1, CreatedStamp = DateTime.Now,
                    LicData = new LicDatum { BookingId = 2, Forenames = "BOB", Surname = "RAY", Stamp = DateTime.Now, ExpiryDate = DateTime.Today.AddYears(5) } });
                return db.SaveChanges();
            });
            var model = await Open(2);
            await model.LoadDrivers();
            var cut = Show<Drivers>(model);

            // No relationship or licence number is stored, so the edit fails validation.
            cut.Find("table .editIcon").Click();
            // The save fails, and Errors.Single requires exactly one message, listing the missing
            // fields.
            await cut.Find(".modal.show [aria-label='Select to save driver']").ClickAsync(new());
            Assert.Contains("- Relationship", Errors.Single());
            // The modal stays open in edit mode and keeps the stored forename, so nothing typed is
            // lost.
            Assert.Equal("Edit Driver", cut.Find(".modal.show .modal-title").TextContent);
            Assert.Equal("Bob", cut.Find(".modal.show input[aria-label='Addtional driver forenames']").GetAttribute("value"));
            await cut.Find(".modal.show [aria-label='Select to cancel new driver']").ClickAsync(new());

            await cut.Find("table .licenceCard").ClickAsync(new());
            // The last yes/no question of the licence modal is the one left unanswered.
            cut.FindAll(".modal.show .zenbenorYesNoRadio").Last().QuerySelector("input[type='radio']").Click();
            await cut.Find(".modal.show [aria-label='Select to save']").ClickAsync(new());
            // A successful save closes every modal, and the database then records the driver as
            // passing.
            Assert.Empty(cut.FindAll(".modal.show"));
            Assert.True(Db(db => db.Drivers.Single().InsuranceCriteriaPassed));
        }
    }
}
