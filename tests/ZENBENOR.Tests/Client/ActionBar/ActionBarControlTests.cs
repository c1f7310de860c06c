/*
 * Drives the booking page's action bar through bUnit against a running server. The tests open an
 * action such as the call log, SMS, tasks, notes or the pre-delivery mail, fill its dialog, save,
 * and then check the result in the History dialog, the task list or the server's database. Three
 * of them dispose the server app partway through so that the next save fails, wait for the
 * layout's "Oops" message with Failed, and assert that the dialog kept what was entered. The task
 * tests share the TaskList and EditTask selectors and the AddTask and UpdateTask helpers, which
 * expect the task list dialog to be open already.
 */
using AngleSharp.Dom;
using Bunit;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Xunit;
using ZENBENOR.Client.Controls.ActionBar;
using static ZENBENOR.Shared.Functions.Enums;

namespace ZENBENOR.Tests.Client
{
    public class ActionBarControlTests : BookingOpenTest
    {
        /// <summary>Waits for the layout's error message, and closes it.</summary>
        private void Failed() => Cut.WaitForElement(ModalOf("ZENBENOR") + ":contains('Oops') button.close").Click();

        [Fact]
        public void ACallLoggedShowsInHistoryAnEmptyNoteIsRefusedAndAFailedSaveIsKept()
        {
            // An empty editor gives an empty note.
            JSInterop.Setup<string>("getCallLogQuillContent").SetResult("");
            Open("Make/Take Call");
            // Each call waits for the dialog's .answer blocks and indexes them in order. The four
            // answers are set in turn by radio, select, radio and select.
            IElement Answer(int i) => Cut.WaitForElements(ModalOf("Call Log") + " .answer")[i];
            Answer(0).QuerySelector("input[type=radio]").Click();
            Answer(1).QuerySelector("select").Change("96");
            Answer(2).QuerySelector("input[type=radio]").Click();
            // The fourth answer picks the booking's customer by id, which is also the value
            // checked again after the failed save.
            Answer(3).QuerySelector("select").Change(CustomerID.ToString());
            In("Call Log", "button.btn-success").Click();
            // The editor returns an empty string, so the save is refused. The dialog stays open
            // with its Notes heading styled red rather than closing.
            Cut.WaitForAssertion(() => Assert.Equal("color: red", In("Call Log", ".sectionEndStart:contains('Notes:')").GetAttribute("style")));

            // Re-pointing the JS stub changes what the next read of the editor returns, so the
            // same open dialog now saves with a note.
            JSInterop.Setup<string>("getCallLogQuillContent").SetResult("<p>Delivery on Monday</p>");
            In("Call Log", "button.btn-success").Click();
            Saved();

            Open("History");
            // The row joins the chosen contact's title and name to the note text with its
            // paragraph tags stripped, giving "Ms Alex Sample - Delivery on Monday" for the
            // customer seeded by ServerApp.
            Cut.WaitForAssertion(() => Assert.Contains("Ms Alex Sample - Delivery on Monday", Modal("History").QuerySelector("tbody").TextContent));

            // The next call log opens from the keyboard, and one whose save fails keeps its entries.
            Cut.Find("[title='Make/Take Call']").KeyUp(new KeyboardEventArgs { Code = "Enter" });
            Answer(0).QuerySelector("input[type=radio]").Click();
            Answer(1).QuerySelector("select").Change("96");
            Answer(2).QuerySelector("input[type=radio]").Click();
            Answer(3).QuerySelector("select").Change(CustomerID.ToString());
            // Disposing the server app stops the server, so the save that follows gets no answer
            // and fails.
            Server.App.Dispose();
            In("Call Log", "button.btn-success").Click();
            Failed();
            // The select still holds the customer and the first radio is still checked, so the
            // failed save kept the form as filled.
            Assert.Equal(CustomerID.ToString(), Answer(3).QuerySelector("select").GetAttribute("value"));
            Assert.NotNull(Answer(0).QuerySelector("input[checked]"));
            // clearCallLogQuill has been invoked once over the whole test, so the failed save
            // added no call to clear the editor.
            Assert.Single(JSInterop.Invocations["clearCallLogQuill"]);
        }

        [Fact]
        public void AnSmsIsSentToABookingContact()
        {
            Open("Send SMS");
            In("SMS", "select").Change(CustomerID.ToString());
            // Picking the contact fills the number input with that contact's number.
            Assert.Equal("07700900123", In("SMS", "input").GetAttribute("value"));
            In("SMS", "textarea").Change("Your van comes on Monday, ask Sam <sam@zenbenor.local>");
            In("SMS", "button.btn-success").Click();
            Saved();
            // Server.Db reads the server's database directly. Single also proves that exactly one
            // Sm row was written for the send.
            var sms = Server.Db(db => db.Sms.Single());
            // Comparing a tuple checks the number, the text as typed and the contact id in a
            // single assertion.
            Assert.Equal(("07700900123", "Your van comes on Monday, ask Sam <sam@zenbenor.local>", CustomerID), (sms.ToNumber, sms.Message, sms.CustomerId.Value));

            // History shows the text as typed, and the next message starts with no contact picked.
            Open("History");
            Cut.WaitForAssertion(() => Assert.Contains("ask Sam <sam@zenbenor.local>", Modal("History").QuerySelector("tbody").TextContent));
            Open("Send SMS");
            // An empty select value means no contact is picked for the new message.
            Assert.Equal("", In("SMS", "select").GetAttribute("value"));

            // A message that fails to send is kept in the dialog.
            In("SMS", "select").Change(CustomerID.ToString());
            In("SMS", "textarea").Change("Running late");
            // The server stops before the click, so the send fails while the dialog still holds
            // "Running late".
            Server.App.Dispose();
            In("SMS", "button.btn-success").Click();
            Failed();
            Assert.Equal("Running late", In("SMS", "textarea").GetAttribute("value"));
        }

        /// <summary>
        /// Each selector picks the shown modal whose content has the task list header or the
        /// edit-task wrapper, so it matches that one dialog and no other open modal.
        /// </summary>
        private const string TaskList = ".modal.show .modal-content:has(.taskListHeader)", EditTask = ".modal.show .modal-content:has(.editTaskWrapper)";

        /// <summary>
        /// The type is given to the select as its enum's integer value. AddCar is used when the
        /// caller names no type.
        /// </summary>
        private void AddTask(string notes, TaskType type = TaskType.AddCar)
        {
            // The task list may still be loading when first shown: click again until the form opens.
            Cut.WaitForAssertion(() =>
            {
                // The add button is clicked only while no select exists, so a retry that runs
                // after the form has opened does not click it again.
                if (Cut.FindAll(ModalOf("Add New Task") + " select").Count == 0) Cut.Find(TaskList + " .btn-outline-success").Click();
                Assert.NotEmpty(Cut.FindAll(ModalOf("Add New Task") + " select"));
            });
            In("Add New Task", "select").Change(((int)type).ToString());
            In("Add New Task", "textarea").Change(notes);
            In("Add New Task", "button.btn-success").Click();
            Saved();
        }

        /// <summary>Opens the task of that row, sets its update type and the notes of each box in turn, and saves.</summary>
        private void UpdateTask(int row, int updateType, params string[] notes)
        {
            // The row counts the task list's edit icons from the top, starting at 0.
            Cut.WaitForElements(TaskList + " .fa-edit")[row].Click();
            // The edit form's second select holds the update type; its first select is left as it
            // is.
            Cut.WaitForElements(EditTask + " select")[1].Change(updateType.ToString());
            // notes[i] goes into the i-th textarea, so a call with two notes also fills the second
            // box, for example "Ramp fitted".
            for (var i = 0; i < notes.Length; i++)
                Cut.FindAll(EditTask + " textarea")[i].Change(notes[i]);
            Cut.WaitForElement(EditTask + " button.btn-success").Click();
            Saved();
        }

        [Fact]
        public void ATaskIsAddedEditedCompletedAndRemoved()
        {
            Open("Tasks");
            AddTask("Fit a second ramp");
            // A task added with no type is refused, and its form is kept for the type to be picked.
            Cut.WaitForElement(TaskList + " .btn-outline-success").Click();
            In("Add New Task", "textarea").Change("Book a valet");
            In("Add New Task", "button.btn-success").Click();
            // Failed here catches the refusal of a task with no type, not a lost server.
            Failed();
            // The type is picked in the same form, which still holds "Book a valet", and the
            // second save succeeds.
            In("Add New Task", "select").Change(((int)TaskType.AddCar).ToString());
            In("Add New Task", "button.btn-success").Click();
            Saved();
            // An edit that is cancelled leaves the task as it was.
            Cut.WaitForElements(TaskList + " .fa-edit")[0].Click();
            Cut.WaitForElement(EditTask + " textarea").Change("Fit a third ramp");
            // The outlined secondary button cancels the edit.
            Cut.Find(EditTask + " .btn-outline-secondary").Click();
            Assert.DoesNotContain("third", Cut.WaitForElement(TaskList + " tbody").TextContent);
            // Update type 0 only rewrites the notes. The assertions below show that type 2
            // completes a task ("Completed by") and type 1 removes it ("Removed by"), each taking
            // a second box for the outcome.
            UpdateTask(0, 0, "Fit a second ramp by Friday");
            UpdateTask(0, 2, "Fit a second ramp by Friday", "Ramp fitted");
            UpdateTask(0, 1, "Book a valet", "Not needed");
            Cut.WaitForAssertion(() =>
            {
                var rows = Cut.FindAll(TaskList + " tbody tr").Select(x => x.TextContent).ToList();
                // Office Admin is the name shown for the staff member whose session the server
                // test set up.
                Assert.Contains(rows, x => x.Contains("Fit a second ramp by Friday") && x.Contains("Completed by Office Admin") && x.Contains("Ramp fitted"));
                Assert.Contains(rows, x => x.Contains("Removed by Office Admin") && x.Contains("Not needed"));
            });
        }

        [Fact]
        public async Task ANoteWithAFileShowsInHistoryAndTheFileOpens()
        {
            JSInterop.Setup<string>("getNotesQuillContent").SetResult("<p>Quote sent</p>");
            Open("Add Notes");
            // The lookup's result is unused; it holds the test until the uploader has rendered,
            // before the InputFile component is looked up.
            In("Notes", ".zenbenorUploader");
            // bUnit's UploadFiles feeds the text to the component as a file named quote.txt.
            Cut.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromText("Quote: 70 a day", "quote.txt"));
            // Waiting for the file's entry, titled with its name, makes sure the upload is listed
            // before the note is saved.
            In("Notes", "span[title='quote.txt']");
            In("Notes", "button.btn-success").Click();
            Saved();

            Open("History");
            Cut.WaitForElement(ModalOf("History") + " tr:contains('Quote sent') .fileIcon[title='quote.txt']").Click();
            var link = Cut.WaitForElement(ModalOf("History") + " iframe").GetAttribute("src");
            // Fetching the frame's src from the running server returns the file's text as
            // uploaded, which proves that the link serves the stored file.
            Assert.Equal("Quote: 70 a day", await new HttpClient().GetStringAsync(link));
        }

        [Fact]
        public void APreDeliveryDocumentIsWrittenAndSentToTheMailingList()
        {
            Open("Tasks");
            AddTask("Send the delivery advice", TaskType.PreDelivery);
            // The pre-delivery task is the only one, so the single edit icon opens the Pre Start
            // Delivery dialog.
            Cut.WaitForElement(TaskList + " .fa-edit").Click();
            In("Pre Start Delivery", ".modal-footer button").Click();
            Cut.WaitForAssertion(() => Assert.Contains("deliveries@zenbenor.local", Modal("Mailing List").TextContent));
            In("Mailing List", ".btn-success").Click();
            Saved();
            Open("Tasks");
            Cut.WaitForAssertion(() => Assert.Contains("Sent to branches@zenbenor.local; deliveries@zenbenor.local", Cut.Find(TaskList + " tbody").TextContent));

            // The mail sent shows in History, its body in a frame that runs no script.
            Open("History");
            Cut.WaitForElement(ModalOf("History") + " .fa-envelope-open").Click();
            // The selector requires sandbox to be present and empty, the most restrictive setting,
            // and srcdoc holds the body as plain text.
            Assert.Equal("Please find attached pre-delivery advice.", In("ZENBENOR Pre-Delivery Notification", "iframe[sandbox='']").GetAttribute("srcdoc"));
        }

        [Fact]
        public void OnlyATaskCompletionThatIsSavedIsReportedToThePage()
        {
            var completed = new List<TaskType>();
            // Re-rendering TaskManager with a TaskCompletedEvent handler records the type of each
            // completion the control reports.
            Cut.FindComponent<TaskManager>().Render(p => p.Add(x => x.TaskCompletedEvent, d => completed.Add(d.TaskType)));
            Open("Tasks");
            AddTask("Fit a second ramp");
            AddTask("Book a valet");
            AddTask("Send the delivery advice", TaskType.PreDelivery);
            UpdateTask(0, 2, "Fit a second ramp", "Ramp fitted");
            // Only the first task was completed, so the list holds exactly one AddCar.
            Cut.WaitForAssertion(() => Assert.Equal(TaskType.AddCar, Assert.Single(completed)));

            // The valet task is gone from the server when it is completed.
            Server.Db(db => db.TaskLists.Remove(db.TaskLists.Single(x => x.Notes == "Book a valet")).Context.SaveChanges());
            // Row 0 is taken here to be the valet task.
            Cut.WaitForElements(TaskList + " .fa-edit")[0].Click();
            Cut.WaitForElements(EditTask + " select")[1].Change("2");
            Cut.FindAll(EditTask + " textarea")[1].Change("Valet booked");
            Cut.Find(EditTask + " button.btn-success").Click();
            // The save fails because the task no longer exists on the server.
            Failed();
            // The failed completion is not reported, so the list still holds only the first one.
            Assert.Equal(TaskType.AddCar, Assert.Single(completed));
            // The form is kept, and is cancelled.
            Assert.Equal("Valet booked", Cut.WaitForElements(EditTask + " textarea")[1].GetAttribute("value"));
            Cut.Find(EditTask + " .btn-outline-secondary").Click();

            // The server is gone when the delivery advice is sent.
            Cut.WaitForElement(TaskList + " tr:contains('Send the delivery advice') .fa-edit").Click();
            In("Pre Start Delivery", ".modal-footer button").Click();
            // Waiting for the send button first makes the server's dispose fall on the send itself
            // and not on opening the dialog.
            In("Mailing List", ".btn-success");
            Server.App.Dispose();
            In("Mailing List", ".btn-success").Click();
            Failed();
            Assert.Equal(TaskType.AddCar, Assert.Single(completed));
        }
    }
}
