using Xunit;
using ZENBENOR.Tests.Client.Controls;
using ZENBENOR.Shared.API.ActionBar;
using ZENBENOR.Shared.API.Selrora;
using ZENBENOR.Shared.Models;
using static ZENBENOR.Shared.Functions.Enums;

namespace ZENBENOR.Tests.Server
{
    public class SelroraTests : IDisposable
    {
        private readonly ServerApp _o = new();
        private readonly int _customerID;

        public SelroraTests() => _customerID = _o.WithContactDetails();

        public void Dispose() => _o.Dispose();

        [Fact]
        public async Task ACustomerEditedShowsInTheAuditTrail()
        {
            var customer = (await _o.Post<APIRespGetCustomerDetails>("api/selrora/GetCustomerDetails", new APIReqGetCustomerDetails { BookingID = _o.BookingID })).Customer;
            customer.Surname = "Example";
            var saved = await _o.Post<APIRespSaveCustomer>("api/selrora/SaveCustomer", new APIReqSaveCustomer { Customer = customer, BookingID = _o.BookingID });
            Assert.Equal(APIResponse.Ok, saved.Outcome);
            var trail = (await _o.Post<APIRespGetAuditTrail>("api/actionbar/GetAuditTrail", new APIReqGetAuditTrail { BookingID = _o.BookingID })).AuditTrails;
            var change = Assert.Single(trail, x => x.FieldName == "Surname");
            Assert.Equal(("Customer", "Sample", "Example", "Office Admin"), (change.TableName, change.OldValue, change.NewValue, change.CreatedBy.DisplayName));
            Assert.Null(change.CreatedBy.SessionId);
        }

        [Fact]
        public async Task AnAuthorisedContactAddedIsABookingContact()
        {
            var contact = new AuthorisedContact { BookingId = _o.BookingID, Forename = "Sam", Surname = "Sample", Mobile = "07700900456", RelationshipId = 80 };
            var added = (await _o.Post<APIRespAddEditAuthContact>("api/selrora/AddEditAuthContact", new APIReqAddEditAuthContact { Contact = contact })).Contact;
            Assert.Equal("Office Admin", added.AddedBy.DisplayName);
            Assert.Equal(added.Id, Assert.Single((await _o.Post<APIRespGetAuthContacts>("api/selrora/GetAuthContacts", new APIReqGetAuthContacts { BookingID = _o.BookingID })).Contacts).Id);
            var contacts = (await _o.Post<APIRespGetBookingContacts>("api/actionbar/GetBookingContacts", new APIReqGetBookingContacts { BookingID = _o.BookingID })).Contacts;
            Assert.Contains(contacts, x => x.ContactType == BookingContactType.AuthorisedContact && x.ID == added.Id && x.MobileNo == "07700900456");
        }

        [Fact]
        public async Task AGDPRLogIsRecordedAgainstTheCustomer()
        {
            var log = new Gdprlog { BookingId = _o.BookingID, CustomerId = _customerID, SuccessfulCheck = true, FirstLineOfAddressCheck = true, PostcodeCheck = true, Dobcheck = true, EmailAddressCheck = false, ContactNumberCheck = true };
            var saved = (await _o.Post<APIRespSaveGDPRLog>("api/selrora/saveGDPRlog", new APIReqSaveGDPRLog { GDPRLog = log })).Gdprlog;
            Assert.Equal("Office Admin", saved.CreatedBy.DisplayName);
            var logs = (await _o.Post<APIRespGetGDPRLogsForBooking>("api/selrora/GetGDPRLogsForBooking", new APIReqGetGDPRLogsForBooking { BookingID = _o.BookingID })).Logs;
            Assert.Equal((saved.Id, _customerID, false), (Assert.Single(logs).Id, logs[0].CustomerId.Value, logs[0].EmailAddressCheck.Value));
        }
    }
}
