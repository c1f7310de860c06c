using Xunit;
using ZENBENOR.Tests.Client.Controls;
using ZENBENOR.Shared.API;
using ZENBENOR.Shared.API.ActionBar;
using ZENBENOR.Shared.API.RentalAgreement;
using ZENBENOR.Shared.API.Uploader;
using ZENBENOR.Shared.Models;
using static ZENBENOR.Shared.Functions.Enums;

namespace ZENBENOR.Tests.Server
{
    public class RentalAgreementTests : IDisposable
    {
        private readonly ServerApp _o = new();

        public RentalAgreementTests() => _o.WithContactDetails();

        public void Dispose() => _o.Dispose();

        private Task<APIRespRentalAgreementLogin> SignIn(string postcode) => _o.Post<APIRespRentalAgreementLogin>("api/rentalagreement/RentalAgreementLogin",
            new APIReqRentalAgreementLogin { Reference = _o.BookingID.ToString(), DOB = Booked.Dob, Postcode = postcode });

        [Fact]
        public async Task TheCustomerSignsInAndConsentsAndAWrongPostcodeIsRefused()
        {
            await _o.Post<ResponseBase>("api/actionbar/AddTask", new APIReqAddTask { Task = new TaskList { BookingId = _o.BookingID, TaskTypeId = (int)TaskType.RentalAgreement, Notes = "Agreement" } });
            var docID = (await _o.Post<APIRespGetEditableDocID>("api/actionbar/GetEditableDocID", new APIReqGetEditableDocID { BookingID = _o.BookingID, DocType = EditableDocType.RentalAgreement })).EditableDocID;
            var fileID = await ActionBarTests.SaveDoc(_o, docID);
            var sent = await _o.Post<ResponseBase>("api/actionbar/SaveRentalAgreement", new APIReqSaveRentalAgreement { BookingId = _o.BookingID, CommunicationMethod = "Email", CommunicationInfo = "alex@example.com", AccessLink = "http://127.0.0.1:5080/RentalAgreement" });
            Assert.Equal(APIResponse.Success, sent.Outcome);
            Assert.Contains("http://127.0.0.1:5080/RentalAgreement", _o.Db(db => db.Emails.Single(x => x.EmailMailingLists.Any(m => m.EmailAddress == "alex@example.com")).EmailBody));
            Assert.Equal("Sent by Email to alex@example.com", _o.Db(db => db.TaskLists.Single().CompletedNotes));

            var refused = await SignIn("ZZ9 9ZZ");
            Assert.Equal((APIResponse.Error, LoginOutcome.Fail, null), (refused.Outcome, refused.LoginOutcome, refused.SessionID));
            var session = (await SignIn("zz11aa")).SessionID;
            Assert.Equal(fileID, (await _o.Post<APIRespGetRentalAgreementFileID>("api/rentalagreement/GetRentalAgreementFileID", null, session)).FileID);
            var link = (await _o.Post<APIRespGetFileLink>("api/uploader/GetFileLink", new APIReqGetFileLink { FileID = fileID }, session)).Link;
            Assert.Contains("Rental Agreement", await new HttpClient().GetStringAsync(link));
            Assert.Equal(SessionState.Kicked, (await _o.Post<APIRespGetRentalAgreementFileID>("api/rentalagreement/GetRentalAgreementFileID", null, _o.Token)).SessionState);

            var consent = await _o.Post<ResponseBase>("api/rentalagreement/SubmitConsent", new APIReqSubmitConsent { Consent = true, FirstName = "Alex", Surname = "Sample" }, session);
            Assert.Equal(APIResponse.Success, consent.Outcome);
            var agreement = _o.Db(db => db.RentalAgreements.Single());
            Assert.Equal("Alex Sample", agreement.FullNameTyped);
            Assert.NotNull(agreement.ClientAgreedStamp);
            var history = await _o.Post<APIRespGetHistory>("api/actionbar/GetHistory", new APIReqGetHistory { BookingID = _o.BookingID });
            Assert.Contains(history.Histories, x => x.Notes == "Rental agreement agreed by Alex Sample" && x.By == "System");
        }
    }
}
