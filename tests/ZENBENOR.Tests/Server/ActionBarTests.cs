/*
 * Calls the action bar endpoints through a ServerApp and checks their outcomes. The first test
 * adds a task and then completes it, checking the outstanding-task call before and after each
 * step. It also checks that repeated requests for the same editable document type give one id.
 * SaveDoc is an internal helper that opens a document, saves it and gives back the id of the file
 * it became.
 */
using Xunit;
using ZENBENOR.Tests.Client.Controls;
using ZENBENOR.Shared.API;
using ZENBENOR.Shared.API.ActionBar;
using ZENBENOR.Shared.API.EditableDocs;
using ZENBENOR.Shared.Models;
using static ZENBENOR.Shared.Functions.Enums;

namespace ZENBENOR.Tests.Server
{
    public class ActionBarTests : IDisposable
    {
        private readonly ServerApp _o = new();

        public void Dispose() => _o.Dispose();

        private Task<ResponseBase> Post(string call, object body) => _o.Post<ResponseBase>("api/actionbar/" + call, body);

        private async Task<List<TaskList>> Tasks() =>
            (await _o.Post<APIRespGetTaskList>("api/actionbar/GetTaskList", new APIReqGetTaskList { BookingID = _o.BookingID })).Tasks;

        [Fact]
        public async Task OnlyATaskNotYetCompletedIsOutstandingAndADocumentIsMadeOncePerType()
        {
            // The call is Error when nothing is outstanding and Success when a task is still open,
            // so it is run before the add, after it and after completion.
            var outstanding = () => Post("CheckForOutsandingTasks", new APIReqCheckForOutsandingTasks { BookingID = _o.BookingID });
            Assert.Equal(APIResponse.Error, (await outstanding()).Outcome);
            await Post("AddTask", new APIReqAddTask { Task = new TaskList { BookingId = _o.BookingID, TaskTypeId = (int)TaskType.AddCar, Notes = "Call back" } });
            Assert.Equal(APIResponse.Success, (await outstanding()).Outcome);
            // Assert.Single also proves that AddTask created exactly one task.
            await Post("CompleteTask", new APIReqCompleteTask { TaskID = Assert.Single(await Tasks()).Id, Notes = "Done" });
            Assert.Equal(APIResponse.Error, (await outstanding()).Outcome);

            var req = new APIReqGetEditableDocID { BookingID = _o.BookingID, DocType = EditableDocType.Pre_Start_Delivery };
            var docID = (await _o.Post<APIRespGetEditableDocID>("api/actionbar/GetEditableDocID", req)).EditableDocID;
            Assert.Equal(docID, (await _o.Post<APIRespGetEditableDocID>("api/actionbar/GetEditableDocID", req)).EditableDocID);
        }

        /// <summary>Opens the document as the editor does and saves it as a file of its booking.</summary>
        internal static async Task<int> SaveDoc(ServerApp o, int docID)
        {
            await o.Post<APIRespGetDoc>("api/editabledoc/GetDoc", new APIReqGetDoc { ID = docID });
            await o.Post<ResponseBase>("api/editabledoc/SaveEditableDoc", new APIReqSaveEditableDoc { DocID = docID });
            // The file id is asked for only after the save. Value throws if no file was recorded.
            return (await o.Post<APIRespGetEditableDocFileID>("api/editabledoc/GetEditableDocFileID", new APIReqGetEditableDocFileID { DocID = docID })).FileID.Value;
        }
    }
}
