using System.Text;
using Xunit;
using ZENBENOR.Tests.Client.Controls;
using ZENBENOR.Shared;
using ZENBENOR.Shared.API;
using ZENBENOR.Shared.API.ActionBar;
using ZENBENOR.Shared.API.EditableDocs;
using ZENBENOR.Shared.API.EmailAddressBookMethods;
using ZENBENOR.Shared.API.Uploader;
using ZENBENOR.Shared.Models;
using static ZENBENOR.Shared.Functions.Enums;

namespace ZENBENOR.Tests.Server
{
    public class ActionBarTests : IDisposable
    {
        private readonly ServerApp _o = new();
        private readonly int _customerID;

        public ActionBarTests() => _customerID = _o.WithContactDetails();

        public void Dispose() => _o.Dispose();

        private Task<ResponseBase> Post(string call, object body) => _o.Post<ResponseBase>("api/actionbar/" + call, body);

        private async Task<List<ModelHistory>> History() =>
            (await _o.Post<APIRespGetHistory>("api/actionbar/GetHistory", new APIReqGetHistory { BookingID = _o.BookingID })).Histories;

        private async Task<List<TaskList>> Tasks() =>
            (await _o.Post<APIRespGetTaskList>("api/actionbar/GetTaskList", new APIReqGetTaskList { BookingID = _o.BookingID })).Tasks;

        [Fact]
        public async Task ACallLoggedShowsInHistoryWithWhoItWasWith()
        {
            var log = new CallLog { BookingId = _o.BookingID, DirectionId = 96, Succesful = true, Notes = "<p>Rang about delivery</p>", CustomerId = _customerID };
            Assert.Equal(APIResponse.Success, (await Post("LogCall", new APIReqLogCall { Log = log })).Outcome);
            var h = Assert.Single(await History());
            Assert.Equal((27, CallLogDirection.Outbound, "Office Admin"), (h.HistoryTypeID, h.CallDirection.Value, h.By));
            Assert.Equal("Ms Alex Sample", h.CallCommWith);
            Assert.Equal("<p>Rang about delivery</p>", h.ActualNotes);
        }

        [Fact]
        public async Task ANoteWithAnUploadedFileShowsItAndTheFileOpens()
        {
            var upload = await _o.Post<APIRespBeginUpload>("api/uploader/BeginUpload", new APIReqBeginUpload { BookingID = _o.BookingID, Filename = "quote.txt", Data = Encoding.UTF8.GetBytes("Quote: 70 a day") });
            await Post("AddNotes", new APIReqAddNotes { BookingID = _o.BookingID, Notes = "<p>Quote sent</p>", FileIDs = new() { upload.UploadID } });
            var h = Assert.Single(await History());
            Assert.Equal(("Notes", "<p>Quote sent</p>"), (h.HistoryType, h.ActualNotes));
            var file = Assert.Single(h.Files);
            Assert.Equal((upload.UploadID, "quote.txt"), (file.ID, file.FileName));
            var link = await _o.Post<APIRespGetFileLink>("api/uploader/GetFileLink", new APIReqGetFileLink { FileID = file.ID });
            Assert.Equal("Quote: 70 a day", await new HttpClient().GetStringAsync(link.Link));
        }

        [Fact]
        public async Task AnSmsToABookingContactIsKeptOnTheHistory()
        {
            var contacts = (await _o.Post<APIRespGetBookingContacts>("api/actionbar/GetBookingContacts", new APIReqGetBookingContacts { BookingID = _o.BookingID })).Contacts;
            var customer = Assert.Single(contacts);
            Assert.Null(customer.Customer.CreatedBy);
            await Post("SendSMS", new APIReqSendSMS { SMS = new Sm { BookingId = _o.BookingID, ToNumber = customer.MobileNo, Message = "Your van is on its way", CustomerId = customer.ID } });
            var sm = _o.Db(db => db.Sms.Single());
            Assert.Equal(("07700900123", 1), (sm.ToNumber, sm.SentById));
            var h = Assert.Single(await History());
            Assert.Equal(("Your van is on its way", "fas fa-sms"), (h.ActualNotes, h.LogIcon.FAIconName));
        }

        [Fact]
        public async Task ATaskIsAddedEditedCompletedAndRemovedWithItsAuditTrail()
        {
            var outstanding = () => Post("CheckForOutsandingTasks", new APIReqCheckForOutsandingTasks { BookingID = _o.BookingID });
            Assert.Equal(APIResponse.Error, (await outstanding()).Outcome);
            await Post("AddTask", new APIReqAddTask { Task = new TaskList { BookingId = _o.BookingID, TaskTypeId = (int)TaskType.AddCar, Notes = "Call back" } });
            Assert.Equal(APIResponse.Success, (await outstanding()).Outcome);
            var task = Assert.Single(await Tasks());
            Assert.Equal(("Add Car", "Office Admin", null), (task.TaskType.DisplayValue, task.SetBy.DisplayName, task.SetBy.Pwd));

            var due = DateTime.Today.AddDays(2).AddHours(9);
            await Post("EditTask", new APIReqEditTask { TaskID = task.Id, Notes = "Call back at nine", DueDate = due });
            await Post("CompleteTask", new APIReqCompleteTask { TaskID = task.Id, Notes = "Done" });
            Assert.Equal(APIResponse.Error, (await outstanding()).Outcome);
            await Post("RemoveTask", new APIReqRemoveTask { TaskID = task.Id, Notes = "Not needed" });
            task = Assert.Single(await Tasks());
            Assert.Equal(("Call back at nine", due, "Done", "Not needed"), (task.Notes, task.DueDate.Value, task.CompletedNotes, task.RemovedNotes));
            Assert.Equal("Office Admin", task.RemovedBy.DisplayName);
            var trail = (await _o.Post<APIRespGetAuditTrail>("api/actionbar/GetAuditTrail", new APIReqGetAuditTrail { BookingID = _o.BookingID })).AuditTrails;
            Assert.Contains(trail, x => (x.TableName, x.FieldName, x.OldValue, x.NewValue) == ("TaskList", "Notes", "Call back", "Call back at nine"));
        }

        [Fact]
        public async Task ADocumentSentToTheMailingListCompletesItsTask()
        {
            var list = (await _o.Post<APIRespGetEmailAddresses>("api/emailaddressbook/GetEmailAddresses", new APIReqGetEmailAddresses { emailUses = EmailUses.ActionBar_TaskManager })).EmailAddresses;
            Assert.Equal(new[] { "branches@zenbenor.local", "deliveries@zenbenor.local" }, list.Select(x => x.EmailAddress));
            await Post("AddTask", new APIReqAddTask { Task = new TaskList { BookingId = _o.BookingID, TaskTypeId = (int)TaskType.PreDelivery, Notes = "Send advice" } });
            var req = new APIReqGetEditableDocID { BookingID = _o.BookingID, DocType = EditableDocType.Pre_Start_Delivery };
            var docID = (await _o.Post<APIRespGetEditableDocID>("api/actionbar/GetEditableDocID", req)).EditableDocID;
            Assert.Equal(docID, (await _o.Post<APIRespGetEditableDocID>("api/actionbar/GetEditableDocID", req)).EditableDocID);
            var fileID = await SaveDoc(_o, docID);

            var task = (await Tasks()).Single();
            await Post("SendEditableDoc", new APIReqSendEditableDoc { FileID = fileID, MailingList = list.Select(x => x.EmailAddress).ToList(), Subject = "Pre-Delivery", Body = "Attached", TaskID = task.Id });
            Assert.NotNull((await Tasks()).Single().CompeltedStamp);
            var h = Assert.Single(await History());
            Assert.Equal((1163, "Pre-Delivery", 2), (h.HistoryTypeID, h.Email.EmailSubject, h.Email.EmailMailingLists.Count));
            Assert.Equal(fileID, h.Files.Single().ID);
        }

        /// <summary>Opens the document as the editor does and saves it as a file of its booking.</summary>
        internal static async Task<int> SaveDoc(ServerApp o, int docID)
        {
            await o.Post<APIRespGetDoc>("api/editabledoc/GetDoc", new APIReqGetDoc { ID = docID });
            await o.Post<ResponseBase>("api/editabledoc/SaveEditableDoc", new APIReqSaveEditableDoc { DocID = docID });
            return (await o.Post<APIRespGetEditableDocFileID>("api/editabledoc/GetEditableDocFileID", new APIReqGetEditableDocFileID { DocID = docID })).FileID.Value;
        }
    }
}
