/*
 * Wraps the client's calls to the server's auth endpoints under "api/auth/": login, resending the
 * MFA code, fetching the current login, logout and password reset. Each method builds a request
 * model and sends it through the inherited PostAsync or GetAsync helpers. All but logout catch and
 * log exceptions and hand back a default result instead of throwing.
 */
using System.Net.Http;
using System.Threading.Tasks;
using ZENBENOR.Client.Functions;
using ZENBENOR.Shared.API.Auth;
using ZENBENOR.Shared.Functions;
using ZENBENOR.Shared.Models;
using Microsoft.AspNetCore.Components;
using System;

namespace ZENBENOR.Client.API.Controllers
{
    public class Auth : CBase
    {
        public Login Login { get; private set; }

        public Auth(HttpClient client, AuthStateProvider auth, string authToken, NavigationManager nav) : base(client, authToken, "api/auth/", auth, nav)
        {

        }

        /// <summary>
        /// Posts the credential, password and MFA code to "login" and returns the server's reply;
        /// on any exception it returns a fresh response with a generic error and the Exception
        /// outcome.
        /// </summary>
        public async Task<APIRespLogin> LoginAsync(string credential, string pwd, string mfaCode)
        {
            APIRespLogin results = new APIRespLogin();
            try
            {
                APIReqLogin req = new APIReqLogin
                {
                    Credential = credential,
                    Pwd = pwd,
                    Code = mfaCode
                };

                results = await PostAsync<APIRespLogin>(req, "login");
            }
            catch (Exception e)
            {
                LogError(e);

                results.SetError("Oops, something went wrong");
                results.LoginOutcome = Enums.LoginOutcome.Exception;
            }

            return results;
        }

        /// <summary>
        /// Failures are only logged, so the caller gets no sign of whether the code was resent.
        /// </summary>
        public async Task ResendCodeAsync(string credential)
        {
            try
            {
                APIReqResendCode req = new APIReqResendCode
                {
                    Credential = credential
                };

                await PostAsync(req, "ResendCode");
            }
            catch (Exception e)
            {
                LogError(e);
            }
        }

        public async Task<Login> GetMyLoginAsync()
        {
            Login results = new Login();
            try
            {
                // If the call fails or yields no response, the exception is caught and the empty
                // Login created above is returned.
                results = (await GetAsync<APIRespGetMyLogin>("GetMyLogin")).Login;
            }
            catch (Exception e)
            {
                LogError(e);
            }

            return results;
        }

        /// <summary>
        /// Unlike the other calls, exceptions here are not caught and reach the caller.
        /// </summary>
        public async Task logoutAsync()
        {
            await GetAsync("logout");
        }

        public async Task<bool> ResetPwdAsync(string pwd)
        {
            bool results = false;
            try
            {
                APIReqResetPwd req = new APIReqResetPwd
                {
                    Pwd = pwd
                };

                await PostAsync(req, "ResetPwd");
                // The result comes from the inherited Outcome compared with Success, read right
                // after the post; any other outcome or an exception gives false.
                results = Outcome == Enums.APIResponse.Success;
            }
            catch (Exception e)
            {
                LogError(e);
            }

            return results;
        }
    }
}
