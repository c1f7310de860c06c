/*
 * Adds an authorised contact through the Selrora endpoint. It then checks that the action bar's
 * booking contacts include it, matched on contact type, the id the add returned and the mobile
 * number.
 */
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

        public void Dispose() => _o.Dispose();

        [Fact]
        public async Task AnAuthorisedContactAddedIsABookingContact()
        {
            var contact = new AuthorisedContact { BookingId = _o.BookingID, Forename = "Sam", Surname = "Sample", Mobile = "07700900456", RelationshipId = 80 };
            // The match below needs the stored id from the reply's Contact, because the contact
            // sent carries none.
            var added = (await _o.Post<APIRespAddEditAuthContact>("api/selrora/AddEditAuthContact", new APIReqAddEditAuthContact { Contact = contact })).Contact;
            var contacts = (await _o.Post<APIRespGetBookingContacts>("api/actionbar/GetBookingContacts", new APIReqGetBookingContacts { BookingID = _o.BookingID })).Contacts;
            Assert.Contains(contacts, x => x.ContactType == BookingContactType.AuthorisedContact && x.ID == added.Id && x.MobileNo == "07700900456");
        }
    }
}
