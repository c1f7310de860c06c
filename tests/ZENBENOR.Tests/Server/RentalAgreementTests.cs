/*
 * Runs the rental agreement flow end to end against the server in _o. It adds a rental agreement
 * task, fetches and saves the booking's editable agreement document, then sends the agreement by
 * email. It then reads the database back to check the email and the task, and asks for the
 * agreement file under _o.Token.
 */
using Xunit;
using ZENBENOR.Tests.Client.Controls;
using ZENBENOR.Shared.API;
using ZENBENOR.Shared.API.ActionBar;
using ZENBENOR.Shared.API.RentalAgreement;
using ZENBENOR.Shared.Models;
using static ZENBENOR.Shared.Functions.Enums;

namespace ZENBENOR.Tests.Server
{
    public class RentalAgreementTests : IDisposable
    {
        private readonly ServerApp _o = new();

        /// <summary>
        /// xUnit builds a new class instance for each test, so every test gets its own _o.
        /// WithContactDetails runs before the test body and Dispose runs after it.
        /// </summary>
        public RentalAgreementTests() => _o.WithContactDetails();

        public void Dispose() => _o.Dispose();

        [Fact]
        public async Task TheAgreementSentByEmailCompletesItsTaskAndAStaffSessionCannotOpenIt()
        {
            await _o.Post<ResponseBase>("api/actionbar/AddTask", new APIReqAddTask { Task = new TaskList { BookingId = _o.BookingID, TaskTypeId = (int)TaskType.RentalAgreement, Notes = "Agreement" } });
            var docID = (await _o.Post<APIRespGetEditableDocID>("api/actionbar/GetEditableDocID", new APIReqGetEditableDocID { BookingID = _o.BookingID, DocType = EditableDocType.RentalAgreement })).EditableDocID;
            await ActionBarTests.SaveDoc(_o, docID);
            // The email row is found by this address, and its body must hold this access link.
            var sent = await _o.Post<ResponseBase>("api/actionbar/SaveRentalAgreement", new APIReqSaveRentalAgreement { BookingId = _o.BookingID, CommunicationMethod = "Email", CommunicationInfo = "alex@example.com", AccessLink = "http://127.0.0.1:5080/RentalAgreement" });
            Assert.Equal(APIResponse.Success, sent.Outcome);
            Assert.Contains("http://127.0.0.1:5080/RentalAgreement", _o.Db(db => db.Emails.Single(x => x.EmailMailingLists.Any(m => m.EmailAddress == "alex@example.com")).EmailBody));
            Assert.Equal("Sent by Email to alex@example.com", _o.Db(db => db.TaskLists.Single().CompletedNotes));

            // Under _o.Token the file request answers Kicked instead of giving a file ID.
            Assert.Equal(SessionState.Kicked, (await _o.Post<APIRespGetRentalAgreementFileID>("api/rentalagreement/GetRentalAgreementFileID", null, _o.Token)).SessionState);
        }
    }
}
