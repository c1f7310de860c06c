/*
 * Starts the server on a new database per instance and talks to it over HTTP. The lockout and
 * missing-session tests live here, and other test classes create an instance to reuse its Post,
 * SignIn and _app. SignIn sends the password, reads the mailed code and sends both again to get
 * the session.
 */
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Mvc.Testing;
using Xunit;
using ZENBENOR.Shared.API.Auth;
using ZENBENOR.Shared.API.OV;
using ZENBENOR.Shared.Models;
using static ZENBENOR.Shared.Functions.Enums;

namespace ZENBENOR.Tests.Server
{
    /// <summary>Each test starts the server on a database of its own.</summary>
    public class AuthTests : IDisposable
    {
        private const string Pwd = "Zenbenor#2026";
        private readonly string _db = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
        /// <summary>
        /// Internal so that other test classes can read and change this server's database through
        /// _app.Db.
        /// </summary>
        internal readonly WebApplicationFactory<Program> _app;
        private readonly HttpClient _http;

        public AuthTests()
        {
            _app = TestServer.OnDatabase(_db);
            _http = _app.CreateClient();
        }

        public void Dispose()
        {
            _app.Dispose();
            System.IO.File.Delete(_db);
        }

        internal Task<T> Post<T>(string url, object body, string token = null) => _http.Post<T>(url, body, token);

        private async Task<LoginOutcome> Login(string credential, string pwd) =>
            (await Post<APIRespLogin>("api/auth/login", new APIReqLogin { Credential = credential, Pwd = pwd })).LoginOutcome;

        /// <summary>
        /// Single works only while the database holds one e-mail, so SignIn can run once per
        /// instance.
        /// </summary>
        private string MailedCode() => _app.Db(db => Regex.Match(db.Emails.Single().EmailBody, @"\d{6}").Value);

        /// <summary>Signs the staff login in with its password and mailed code and gives the session.</summary>
        internal async Task<string> SignIn()
        {
            await Login("admin", Pwd);
            return (await Post<APIRespLogin>("api/auth/login", new APIReqLogin { Credential = "admin", Pwd = Pwd, Code = MailedCode() })).SessionID;
        }

        [Fact]
        public async Task UnknownUserWrongPasswordAndTheFifthFailureGiveTheirOutcomes()
        {
            Assert.Equal(LoginOutcome.NotFound, await Login("nobody", Pwd));
            // Four wrong passwords give Fail, and the fifth gives Locked. After that even the
            // right password is refused as Locked.
            for (var i = 1; i < 5; i++) Assert.Equal(LoginOutcome.Fail, await Login("admin", "wrong"));
            Assert.Equal(LoginOutcome.Locked, await Login("admin", "wrong"));
            Assert.Equal(LoginOutcome.Locked, await Login("admin", Pwd));
        }

        [Fact]
        public async Task ACallWithoutASessionIsKicked()
        {
            // No token is passed, so the call carries no session.
            var resp = await Post<APIRespGetOptionValues>("api/ov/GetOptionValues", new APIReqGetOptionValues { OptionsWanted = new() { "Branch" } });
            Assert.Equal(SessionState.Kicked, resp.SessionState);
            Assert.Null(resp.OptionValues);
        }
    }
}
