/*
 * Tests the customer controls of an open booking through the action bar and bUnit. They edit the
 * customer and find the change in the audit trail, and check that Client Info follows a switch to
 * another booking and back. They also render EditCustomerDetails alone to see its saved customer
 * passed to the parent, add an authorised contact, and record a GDPR log.
 */
using Bunit;
using Xunit;
using ZENBENOR.Client.Controls.Selrora;
using ZENBENOR.Shared.Models;

namespace ZENBENOR.Tests.Client
{
    public class SelroraControlTests : BookingOpenTest
    {
        [Fact]
        public void ACustomerEditedShowsTheChangeInTheAuditTrail()
        {
            Open("Client Info");
            // The test waits for the loaded customer before clicking edit, so the inputs hold the
            // saved values.
            Cut.WaitForElement(".editCustomerBody div:contains('Ms Alex Sample')");
            Cut.Find(".editCustomerMainWrapper .btn-primary").Click();
            // The fourth input is the surname, as the audit row's "Customer - Surname" confirms.
            Cut.WaitForElements(".editCustomerBody input")[3].Input("Example");
            Cut.Find(".editCustomerMainWrapper .btn-success").Click();
            Saved();

            Open("Field Updates");
            Cut.WaitForAssertion(() => Assert.Contains(Modal("Audit Log").QuerySelectorAll("tbody tr"),
                x => x.QuerySelectorAll("td").Skip(2).Select(td => td.TextContent.Trim()).SequenceEqual(new[] { "Customer - Surname", "Sample", "Example" })));
        }

        [Fact]
        public void AfterATabSwitchClientInfoShowsTheOpenBookingsCustomer()
        {
            var other = Server.Db(db =>
            {
                // A second booking with its own customer, using the same status, file type and
                // kind ids as ServerApp's booking, is added, and its id is returned.
                var b = new Booking { Customer = new Customer { Title = "Mr", Forenames = "Sam", Surname = "Other" }, VehicleId = 2, RateId = 1, StatusId = 98, FileTypeId = 1192, BusOrInd = 56, CreatedStamp = DateTime.Now };
                db.Bookings.Add(b);
                db.SaveChanges();
                return b.Id;
            });
            ShowBooking(other);
            Open("Client Info");
            Cut.WaitForElement(".editCustomerBody div:contains('Mr Sam Other')");
            Open("Client Info");
            ShowBooking(Server.BookingID);
            Open("Client Info");
            // After switching back, Client Info must show the open booking's customer and not the
            // one loaded for the other booking.
            Cut.WaitForElement(".editCustomerBody div:contains('Ms Alex Sample')");
        }

        [Fact]
        public void ASavedCustomerIsPassedToTheParent()
        {
            Customer updated = null;
            // The control is rendered without the layout, with the booking id as a cascading value
            // and a callback that keeps the customer it reports.
            var details = Render<EditCustomerDetails>(p => p
                .AddCascadingValue(Server.BookingID)
                .Add(x => x.ShowCustomerDetails, true)
                .Add(x => x.ClientDetailsUpdated, c => updated = c));
            // Load is invoked on the renderer's dispatcher and waited for before the edit button
            // is clicked.
            details.InvokeAsync(details.Instance.Load).Wait();
            details.Find(".btn-primary").Click();
            details.FindAll(".editCustomerBody input")[3].Input("Example");
            details.Find(".editCustomerMainWrapper .btn-success").Click();
            // The null-conditional keeps the assertion retrying until the callback has run.
            details.WaitForAssertion(() => Assert.Equal("Example", updated?.Surname));
        }

        private const string EditContact = ".modal.show .modal-content:has(.editModal)";

        [Fact]
        public void AnAuthorisedContactIsAdded()
        {
            Cut.Find("[title='Authorised Contacts']").KeyUp(Key.Enter);
            In("Authorised Contacts", ".btn-success").Click();
            // Inputs are found by their placeholder hints, such as "Joe" and "Bloggs", which are
            // not the values typed into them.
            void Fill(string placeholder, string value) => Cut.WaitForElement($"{EditContact} input[placeholder='{placeholder}']").Input(value);
            Fill("Joe", "Sam");
            Fill("Bloggs", "Sample");
            Fill("07700900123", "07700900456");
            Cut.Find(EditContact + " select").Change("80");
            Cut.Find(EditContact + " .btn-success").Click();
            Saved();

            Open("Authorised Contacts");
            // The row shows the first name and surname joined as "Sam Sample", along with the
            // relationship.
            Cut.WaitForAssertion(() => Assert.Contains(Modal("Authorised Contacts").QuerySelectorAll("tbody tr"), x => x.TextContent.Contains("Sam Sample") && x.TextContent.Contains("Spouse")));
        }

        [Fact]
        public void AGDPRLogIsRecorded()
        {
            Open("GDPR Info");
            In("Log GDPR", "select").Change(CustomerID.ToString());
            // Yes to the five checks and to the GDPR being completed.
            for (var i = 0; i < 6; i++)
                Cut.FindAll(ModalOf("Log GDPR") + " .zenbenorYesNoRadio input:first-of-type")[i].Click();
            In("Log GDPR", "button.btn-success").Click();
            Saved();

            Open("GDPR Info");
            Cut.WaitForAssertion(() => Assert.Contains("Last GDPR log was Successful", Modal("Log GDPR").TextContent));
            // The log is credited to the signed-in staff member.
            Assert.Contains("by Office Admin", Modal("Log GDPR").TextContent);
        }
    }
}
