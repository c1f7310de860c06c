using AngleSharp.Dom;
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using ZENBENOR.Client.Functions;
using ZENBENOR.Client.Shared;
using ZENBENOR.Tests.Server;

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

        /// <summary>Waits for the layout's check mark that a save shows.</summary>
        private void Saved() => _cut.WaitForElement(".modal.show .checkmark", Wait);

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
    }
}
