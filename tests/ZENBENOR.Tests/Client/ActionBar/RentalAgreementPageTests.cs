/*
 * Tests the customer's sign-in and consent for a rental agreement. The constructor gives the
 * server contact details and leaves the browser with no staff session. SendAgreement then goes
 * through the staff API to create, save and e-mail the agreement. The test renders the sign-in
 * page in the client layout and shows that a wrong postcode is refused while the page stays
 * responsive. It then signs in and carries the stored session into a second bUnit context, where
 * the document is viewed, signed and consented to.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using ZENBENOR.Client.Functions;
using ZENBENOR.Client.Pages;
using ZENBENOR.Client.Shared;
using ZENBENOR.Shared.API;
using ZENBENOR.Shared.API.ActionBar;
using ZENBENOR.Shared.Models;
using ZENBENOR.Tests.Client.Controls;
using ZENBENOR.Tests.Server;
using static ZENBENOR.Shared.Functions.Enums;

namespace ZENBENOR.Tests.Client
{
    /// <summary>The customer's side, once staff have sent the booking's saved rental agreement by e-mail.</summary>
    public class RentalAgreementPageTests : ControlTest
    {
        public RentalAgreementPageTests()
        {
            Server.WithContactDetails();
            // The customer's browser keeps no staff session.
            JSInterop.Setup<string>("localStorage.getItem", "zenbenorSession").SetResult(null);
        }

        private async Task SendAgreement()
        {
            // Four staff calls run in order: a RentalAgreement task for the booking, the id of the
            // booking's editable agreement, a save of that document by the helper in
            // ActionBarTests, and the send by e-mail with the link the customer will follow.
            await Server.Post<ResponseBase>("api/actionbar/AddTask", new APIReqAddTask { Task = new TaskList { BookingId = Server.BookingID, TaskTypeId = (int)TaskType.RentalAgreement, Notes = "Agreement" } });
            var docID = (await Server.Post<APIRespGetEditableDocID>("api/actionbar/GetEditableDocID", new APIReqGetEditableDocID { BookingID = Server.BookingID, DocType = EditableDocType.RentalAgreement })).EditableDocID;
            await ActionBarTests.SaveDoc(Server, docID);
            await Server.Post<ResponseBase>("api/actionbar/SaveRentalAgreement", new APIReqSaveRentalAgreement { BookingId = Server.BookingID, CommunicationMethod = "Email", CommunicationInfo = Booked.Email, AccessLink = "http://127.0.0.1:5080/RentalAgreement" });
        }

        /// <summary>
        /// Builds a render fragment holding just a T with no parameters, to serve as the layout's
        /// Body.
        /// </summary>
        private static RenderFragment Page<T>() where T : IComponent => b => { b.OpenComponent<T>(0); b.CloseComponent(); };

        [Fact]
        public async Task TheCustomerSignsInAndConsentsAndAWrongPostcodeIsRefused()
        {
            await SendAgreement();
            var nav = Services.GetRequiredService<NavigationManager>();
            var opened = nav.Uri;
            // Signed out, the layout starts without a login.
            var login = Render<ClientLayout>(p => p.Add(x => x.Body, Page<RentalAgreementLogin>()));
            // The test waits until the client's ZENBENOR service has its API set, which shows that
            // the layout has finished starting even with no login.
            login.WaitForState(() => Services.GetRequiredService<ZENBENOR.Client.Functions.ZENBENOR>().API != null);
            login.Find("input[placeholder='Booking Reference...']").Input(Server.BookingID.ToString());
            login.Find("input[type=date]").Change("1980-05-01");
            // The postcode ZZ9 9ZZ does not match the booking customer's ZZ1 1AA, so these details
            // are refused.
            login.Find("input[placeholder='Postcode']").Input("ZZ9 9ZZ");
            login.Find("button.btn-success").Click();
            // The page stays where it was opened and keeps answering through the pause before the message.
            Assert.True(await SignInTests.SlowestAnswer(login, () => login.FindAll("p:contains('We could not find')").Count == 0) < TimeSpan.FromSeconds(1.5));
            login.WaitForElement("p:contains('We could not find a rental agreement for these details')");
            Assert.Equal(opened, nav.Uri);
            // Lower-case "zz1 1aa" is accepted for the stored "ZZ1 1AA", so the postcode check
            // ignores case.
            login.Find("input[placeholder='Postcode']").Input("zz1 1aa");
            login.Find("button.btn-success").Click();
            login.WaitForAssertion(() => Assert.EndsWith("/RentalAgreementDoc", nav.Uri));
            // The session is the value, the second argument, of the first localStorage.setItem
            // call made after the sign-in.
            var session = (string)JSInterop.Invocations["localStorage.setItem"].First().Arguments[1];

            // The page reloads the app, here a second one that keeps the customer's session.
            using var app = new BunitContext();
            // The same client services are set up as in ControlTest, except that local storage
            // returns the customer's session and not the staff token.
            app.JSInterop.Mode = JSRuntimeMode.Loose;
            app.JSInterop.Setup<string>("localStorage.getItem", "zenbenorSession").SetResult(session);
            app.Services.AddSingleton(Server.Http);
            app.Services.AddScoped<ZENBENOR.Client.API.API>();
            app.Services.AddScoped<AuthStateProvider>();
            app.Services.AddScoped<ZENBENOR.Client.Functions.ZENBENOR>();
            var doc = app.Render<ClientLayout>(p => p.Add(x => x.Body, Page<ZENBENOR.Client.Pages.RentalAgreement>()));
            var link = doc.WaitForElement("iframe").GetAttribute("src");
            // The frame's src is fetched over HTTP from the running server, and the document it
            // returns contains "Rental Agreement".
            Assert.Contains("Rental Agreement", await new HttpClient().GetStringAsync(link));

            doc.Find("input[placeholder='First Name...']").Input("Alex");
            doc.Find("input[placeholder='Surname...']").Input("Sample");
            doc.Find("input[type=checkbox]").Change(true);
            doc.Find("button.btn-success").Click();
            doc.WaitForElement("h1:contains('Thank you!')");
            // The typed first name and surname are stored together as FullNameTyped, "Alex
            // Sample".
            Assert.Equal("Alex Sample", Server.Db(db => db.RentalAgreements.Single().FullNameTyped));
        }
    }
}
