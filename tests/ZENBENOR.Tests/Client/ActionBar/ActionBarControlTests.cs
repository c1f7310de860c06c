using AngleSharp.Dom;
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using ZENBENOR.Client.Functions;
using ZENBENOR.Client.Shared;
using ZENBENOR.Tests.Server;
using static ZENBENOR.Shared.Functions.Enums;

namespace ZENBENOR.Tests.Client.ActionBar
{
    /// <summary>
    /// The action bar and side panel in MainLayout, signed in, on the test server's booking (opened
    /// as the bookings page opens one), with the real API.
    /// </summary>
    public class ActionBarControlTests : BunitContext
    {
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);
        private readonly Office _o = new();
        private readonly IRenderedComponent<MainLayout> _cut;

        public ActionBarControlTests()
        {
            JSInterop.Mode = JSRuntimeMode.Loose;
            JSInterop.Setup<string>("localStorage.getItem", "zenbenorSession").SetResult(Office.Token);
            Services.AddSingleton(_o.Http);
            Services.AddSingleton<ZENBENOR.Client.API.API>();
            Services.AddSingleton<AuthStateProvider>();
            Services.AddSingleton(new ZENBENOR.Client.Functions.ZENBENOR());
            // The page in the layout, here none, starts the layout.
            _cut = Render<MainLayout>(p => p.Add(x => x.Body, b => { }));
            _cut.InvokeAsync(_cut.Instance.Init).Wait();
            _cut.WaitForElement(".actionBarWrapper", Wait);
            _cut.InvokeAsync(() =>
            {
                _cut.Instance.SetActionBarBookingID(_o.BookingID);
                // The bar's 30-second check for outstanding tasks would outlive the test.
                _cut.Instance.ActionBar.StopCheckTimer();
                _cut.Instance.ToggleActionBar(true);
            }).Wait();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            _o.Dispose();
        }

        private static string ModalOf(string header) => $".modal-content:has(.modal-title:contains('{header}'))";

        private IElement Modal(string header) => _cut.Find(ModalOf(header));

        private IElement In(string header, string selector) => _cut.WaitForElement($"{ModalOf(header)} {selector}", Wait);

        /// <summary>Waits for the layout's check mark that a save shows, and for it to go.</summary>
        private void Saved()
        {
            _cut.WaitForElement(".modal.show .checkmark", Wait);
            _cut.WaitForAssertion(() => Assert.Empty(_cut.FindAll(".modal.show .checkmark")), Wait);
        }

        private void Open(string title) => _cut.Find($"[title='{title}']").Click();

        [Fact]
        public void ACallLoggedShowsInHistory()
        {
            JSInterop.Setup<string>("getCallLogQuillContent").SetResult("<p>Delivery on Monday</p>");
            Open("Make/Take Call");
            IElement Answer(int i) => _cut.WaitForElements(ModalOf("Call Log") + " .answer", Wait)[i];
            Answer(0).QuerySelector("input[type=radio]").Click();
            Answer(1).QuerySelector("select").Change("96");
            Answer(2).QuerySelector("input[type=radio]").Click();
            Answer(3).QuerySelector("select").Change(_o.CustomerID.ToString());
            In("Call Log", "button.btn-success").Click();
            Saved();

            Open("History");
            _cut.WaitForAssertion(() => Assert.Contains("Ms Alex Sample - Delivery on Monday", Modal("History").QuerySelector("tbody").TextContent), Wait);
        }

        [Fact]
        public void AnSmsIsSentToABookingContact()
        {
            Open("Send SMS");
            In("SMS", "select").Change(_o.CustomerID.ToString());
            Assert.Equal("07700900123", In("SMS", "input").GetAttribute("value"));
            In("SMS", "textarea").Change("Your van comes on Monday");
            In("SMS", "button.btn-success").Click();
            Saved();
            var sms = _o.Db(db => db.Sms.Single());
            Assert.Equal(("07700900123", "Your van comes on Monday", _o.CustomerID), (sms.ToNumber, sms.Message, sms.CustomerId.Value));
        }

        private const string TaskList = ".modal-content:has(.taskListHeader)", EditTask = ".modal-content:has(.editTaskWrapper)";

        private void AddTask(string notes)
        {
            _cut.WaitForElement(TaskList + " .btn-outline-success", Wait).Click();
            In("Add New Task", "select").Change(((int)TaskType.AddCar).ToString());
            In("Add New Task", "textarea").Change(notes);
            In("Add New Task", "button.btn-success").Click();
            Saved();
        }

        /// <summary>Opens the task of that row, sets its update type and the notes of each box in turn, and saves.</summary>
        private void UpdateTask(int row, int updateType, params string[] notes)
        {
            _cut.WaitForElements(TaskList + " .fa-edit", Wait)[row].Click();
            _cut.WaitForElements(EditTask + " select", Wait)[1].Change(updateType.ToString());
            for (var i = 0; i < notes.Length; i++)
                _cut.FindAll(EditTask + " textarea")[i].Change(notes[i]);
            _cut.WaitForElement(EditTask + " button.btn-success", Wait).Click();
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
            _cut.WaitForAssertion(() =>
            {
                var rows = _cut.FindAll(TaskList + " tbody tr").Select(x => x.TextContent).ToList();
                Assert.Contains(rows, x => x.Contains("Fit a second ramp by Friday") && x.Contains("Completed by Office Admin") && x.Contains("Ramp fitted"));
                Assert.Contains(rows, x => x.Contains("Removed by Office Admin") && x.Contains("Not needed"));
            }, Wait);
        }
    }
}
