/*
 * Renders the sign-in pages inside MainLayout, with the real client API over an HttpClient bound
 * to a test server. Each test gets its own database file, which Dispose deletes. Code mailed by
 * the server is read back from its Emails table, and the session the client keeps is checked
 * through the recorded localStorage.setItem calls. SlowestAnswer measures how long the renderer
 * takes to respond while a test waits on the page. The class also exposes it as an internal
 * helper.
 */
using System.Diagnostics;
using System.Text.RegularExpressions;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using ZENBENOR.Client.Functions;
using ZENBENOR.Client.Pages.Admin;
using ZENBENOR.Client.Shared;
using ZENBENOR.Shared.API;
using ZENBENOR.Shared.API.Auth;
using ZENBENOR.Tests.Server;
using static ZENBENOR.Shared.Functions.Enums;

namespace ZENBENOR.Tests.Client
{
    /// <summary>
    /// The sign-in pages inside MainLayout, with the real API class over the test server's
    /// HttpClient; each test has a database of its own.
    /// </summary>
    public class SignInTests : BunitContext
    {
        private const string Pwd = "Zenbenor#2026";
        private readonly string _db = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
        private readonly WebApplicationFactory<Program> _app;
        private readonly HttpClient _http;

        public SignInTests()
        {
            _app = TestServer.OnDatabase(_db);
            _http = _app.CreateClient();
            // Loose mode lets JS calls that have no setup return defaults rather than throw. An
            // unset localStorage.getItem therefore gives null, which reads as no session.
            JSInterop.Mode = JSRuntimeMode.Loose;
            Services.AddSingleton(_http);
            Services.AddSingleton<ZENBENOR.Client.API.API>();
            Services.AddSingleton<AuthStateProvider>();
            Services.AddSingleton(new ZENBENOR.Client.Functions.ZENBENOR());
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            _app.Dispose();
            System.IO.File.Delete(_db);
        }

        private IRenderedComponent<MainLayout> RenderInLayout<TPage>() where TPage : IComponent =>
            Render<MainLayout>(p => p.Add(x => x.Body, b => { b.OpenComponent<TPage>(0); b.CloseComponent(); }));

        /// <summary>
        /// The e-mail with the highest Id is the latest, so this still gives the current code when
        /// several sign-ins have mailed codes.
        /// </summary>
        private string MailedCode() => _app.Db(db => Regex.Match(db.Emails.OrderBy(x => x.Id).Last().EmailBody, @"\d{6}").Value);

        private Task<APIRespLogin> ApiLogin(string pwd, string code = null) =>
            _http.Post<APIRespLogin>("api/auth/login", new APIReqLogin { Credential = "admin", Pwd = pwd, Code = code });

        private static void Fill(IRenderedComponent<MainLayout> cut, string placeholder, string value) =>
            cut.Find($"input[placeholder='{placeholder}']").Input(value);

        private static string Error(IRenderedComponent<MainLayout> cut) => cut.Find(".errorMessage").TextContent.Trim();

        /// <summary>Asks the renderer for a turn while waiting holds, for at most 15 s, and gives the longest it took to answer.</summary>
        internal static async Task<TimeSpan> SlowestAnswer<T>(IRenderedComponent<T> cut, Func<bool> waiting) where T : IComponent
        {
            // Each pass times one empty dispatch to the renderer and keeps the largest time.
            // Passes are 100 ms apart and stop once waiting is false or 15 s have passed. For
            // example, turns taking 0.02 s, 1.3 s and 0.05 s return 1.3 s.
            var slowest = TimeSpan.Zero;
            for (var all = Stopwatch.StartNew(); waiting() && all.Elapsed < TimeSpan.FromSeconds(15); await Task.Delay(100))
            {
                var one = Stopwatch.StartNew();
                // The empty action can run only once the renderer's dispatcher is free, so its
                // elapsed time shows how long the page was blocked.
                await cut.InvokeAsync(() => { });
                if (one.Elapsed > slowest) slowest = one.Elapsed;
            }
            return slowest;
        }

        [Fact]
        public void LoginAsksForTheMailedCodeThenKeepsTheSessionAndGoesToTheBookings()
        {
            var cut = RenderInLayout<Login>();
            Fill(cut, "Username/Email", "admin");
            Fill(cut, "Password", Pwd);
            cut.Find("main button.btn-success").Click();
            cut.WaitForAssertion(() => cut.Find("input[placeholder='Code']"), TimeSpan.FromSeconds(10));

            Fill(cut, "Code", MailedCode());
            cut.Find("main button.btn-success").Click();

            var nav = Services.GetRequiredService<NavigationManager>();
            cut.WaitForAssertion(() => Assert.EndsWith("/oraadmin", nav.Uri), TimeSpan.FromSeconds(10));
            // The value argument of the first setItem call is at index 1, and it must equal the
            // SessionId the server stored for the login.
            var kept = JSInterop.Invocations["localStorage.setItem"].First().Arguments;
            Assert.Equal(ApiSession(), kept[1]);
        }

        private string ApiSession() => _app.Db(db => db.Logins.Single(x => x.Username == "admin").SessionId);

        /// <summary>
        /// After a sign-out the bookings page goes to the sign-in form at "/": at once in the tab
        /// that signed out, which keeps no session, or after the server's answer in another tab,
        /// which still holds the session that ended.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public async Task AfterASignOutTheBookingsPageShowsTheSignInForm(bool otherTab)
        {
            await ApiLogin(Pwd);
            var session = (await ApiLogin(Pwd, MailedCode())).SessionID;
            await _http.Post<ResponseBase>("api/auth/logout", null, session);
            // Only the other-tab case returns the ended session from localStorage. Otherwise Loose
            // mode gives null, as in the tab that signed out.
            if (otherTab) JSInterop.Setup<string>("localStorage.getItem", "zenbenorSession").SetResult(session);
            Services.GetRequiredService<NavigationManager>().NavigateTo("/oraadmin");
            // Rendering App runs the router, so the redirect from /oraadmin happens just as it
            // would in the browser.
            var cut = Render<ZENBENOR.Client.App>();
            cut.WaitForElement("input[placeholder='Username/Email']", TimeSpan.FromSeconds(15));
            Assert.EndsWith("/", Services.GetRequiredService<NavigationManager>().Uri);
        }

        [Fact]
        public void ABlankFieldIsRefusedBeforeAnyCall()
        {
            var cut = RenderInLayout<Login>();
            Fill(cut, "Username/Email", "admin");
            cut.Find("main button.btn-success").Click();
            cut.WaitForAssertion(() => Assert.Equal("Username/Email and/or Password required", Error(cut)));
        }

        /// <summary>The page keeps answering through the 2 to 8 s pause before the message.</summary>
        [Fact]
        public async Task AWrongPasswordAsksToTryAgain()
        {
            var cut = RenderInLayout<Login>();
            Fill(cut, "Username/Email", "admin");
            Fill(cut, "Password", "Wrong#Password1");
            cut.Find("main button.btn-success").Click();
            // While no error is shown, each renderer turn must take under 1.5 s. The pause before
            // the message must therefore not block the page.
            Assert.True(await SlowestAnswer(cut, () => Error(cut) == "") < TimeSpan.FromSeconds(1.5));
            cut.WaitForAssertion(() => Assert.Equal("Please try again", Error(cut)), TimeSpan.FromSeconds(15));
        }

        [Fact]
        public async Task ResetPwdChangesThePasswordOnlyToAStrongOne()
        {
            await ApiLogin(Pwd);
            var session = (await ApiLogin(Pwd, MailedCode())).SessionID;
            JSInterop.Setup<string>("localStorage.getItem", "zenbenorSession").SetResult(session);
            var cut = RenderInLayout<ResetPwd>();
            // Signed in, the layout shows its menu and renders the page afresh inside it.
            cut.WaitForElement(".hamburger", TimeSpan.FromSeconds(10));

            Fill(cut, "Password", "weakpass");
            Fill(cut, "Confirm Password", "weakpass");
            cut.Find("main button.btn-success").Click();
            cut.WaitForAssertion(() => Assert.Equal("Password does not meet the strength criteria", Error(cut)));

            Fill(cut, "Password", "New#Password2026");
            Fill(cut, "Confirm Password", "New#Password2026");
            cut.Find("main button.btn-success").Click();
            var nav = Services.GetRequiredService<NavigationManager>();
            cut.WaitForAssertion(() => Assert.EndsWith("/oraadmin", nav.Uri), TimeSpan.FromSeconds(10));
            // A password-only login returning Ok shows the new password is now in use.
            Assert.Equal(LoginOutcome.Ok, (await ApiLogin("New#Password2026")).LoginOutcome);
        }

        [Fact]
        public async Task SetAuthTokenKeepsTheToken()
        {
            // The two null arguments are left unset, and only the localStorage write is checked.
            var api = new ZENBENOR.Client.API.Controllers.Auth(_http, Services.GetRequiredService<AuthStateProvider>(), null, Services.GetRequiredService<NavigationManager>());
            await api.SetAuthToken("a-session");
            Assert.Equal("a-session", JSInterop.Invocations["localStorage.setItem"].First().Arguments[1]);
        }
    }
}
