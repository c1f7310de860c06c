using AngleSharp.Dom;
using Bunit;
using Microsoft.AspNetCore.Components.Forms;
using Xunit;
using static ZENBENOR.Shared.Functions.Enums;

namespace ZENBENOR.Tests.Client
{
    public class ActionBarControlTests : BookingOpenTest
    {
        [Fact]
        public void ACallLoggedShowsInHistoryAndAnEmptyNoteIsRefused()
        {
            // An empty editor gives an empty note.
            JSInterop.Setup<string>("getCallLogQuillContent").SetResult("");
            Open("Make/Take Call");
            IElement Answer(int i) => Cut.WaitForElements(ModalOf("Call Log") + " .answer")[i];
            Answer(0).QuerySelector("input[type=radio]").Click();
            Answer(1).QuerySelector("select").Change("96");
            Answer(2).QuerySelector("input[type=radio]").Click();
            Answer(3).QuerySelector("select").Change(CustomerID.ToString());
            In("Call Log", "button.btn-success").Click();
            Cut.WaitForAssertion(() => Assert.Equal("color: red", In("Call Log", ".sectionEndStart:contains('Notes:')").GetAttribute("style")));

            JSInterop.Setup<string>("getCallLogQuillContent").SetResult("<p>Delivery on Monday</p>");
            In("Call Log", "button.btn-success").Click();
            Saved();

            Open("History");
            Cut.WaitForAssertion(() => Assert.Contains("Ms Alex Sample - Delivery on Monday", Modal("History").QuerySelector("tbody").TextContent));
        }

        [Fact]
        public void AnSmsIsSentToABookingContact()
        {
            Open("Send SMS");
            In("SMS", "select").Change(CustomerID.ToString());
            Assert.Equal("07700900123", In("SMS", "input").GetAttribute("value"));
            In("SMS", "textarea").Change("Your van comes on Monday");
            In("SMS", "button.btn-success").Click();
            Saved();
            var sms = Server.Db(db => db.Sms.Single());
            Assert.Equal(("07700900123", "Your van comes on Monday", CustomerID), (sms.ToNumber, sms.Message, sms.CustomerId.Value));
        }

        private const string TaskList = ".modal.show .modal-content:has(.taskListHeader)", EditTask = ".modal.show .modal-content:has(.editTaskWrapper)";

        private void AddTask(string notes, TaskType type = TaskType.AddCar)
        {
            // The task list may still be loading when first shown: click again until the form opens.
            Cut.WaitForAssertion(() =>
            {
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
            Cut.WaitForElements(TaskList + " .fa-edit")[row].Click();
            Cut.WaitForElements(EditTask + " select")[1].Change(updateType.ToString());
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
            AddTask("Book a valet");
            UpdateTask(0, 0, "Fit a second ramp by Friday");
            UpdateTask(0, 2, "Fit a second ramp by Friday", "Ramp fitted");
            UpdateTask(0, 1, "Book a valet", "Not needed");
            Cut.WaitForAssertion(() =>
            {
                var rows = Cut.FindAll(TaskList + " tbody tr").Select(x => x.TextContent).ToList();
                Assert.Contains(rows, x => x.Contains("Fit a second ramp by Friday") && x.Contains("Completed by Office Admin") && x.Contains("Ramp fitted"));
                Assert.Contains(rows, x => x.Contains("Removed by Office Admin") && x.Contains("Not needed"));
            });
        }

        [Fact]
        public async Task ANoteWithAFileShowsInHistoryAndTheFileOpens()
        {
            JSInterop.Setup<string>("getNotesQuillContent").SetResult("<p>Quote sent</p>");
            Open("Add Notes");
            In("Notes", ".zenbenorUploader");
            Cut.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromText("Quote: 70 a day", "quote.txt"));
            In("Notes", "span[title='quote.txt']");
            In("Notes", "button.btn-success").Click();
            Saved();

            Open("History");
            Cut.WaitForElement(ModalOf("History") + " tr:contains('Quote sent') .fileIcon[title='quote.txt']").Click();
            var link = Cut.WaitForElement(ModalOf("History") + " iframe").GetAttribute("src");
            Assert.Equal("Quote: 70 a day", await new HttpClient().GetStringAsync(link));
        }

        [Fact]
        public void APreDeliveryDocumentIsWrittenAndSentToTheMailingList()
        {
            Open("Tasks");
            AddTask("Send the delivery advice", TaskType.PreDelivery);
            Cut.WaitForElement(TaskList + " .fa-edit").Click();
            In("Pre Start Delivery", ".modal-footer button").Click();
            Cut.WaitForAssertion(() => Assert.Contains("deliveries@zenbenor.local", Modal("Mailing List").TextContent));
            In("Mailing List", ".btn-success").Click();
            Saved();
            Open("Tasks");
            Cut.WaitForAssertion(() => Assert.Contains("Sent to branches@zenbenor.local; deliveries@zenbenor.local", Cut.Find(TaskList + " tbody").TextContent));
        }
    }
}
