/*
 * Request and response bodies for signing in, asking for a code again, resetting a password and
 * fetching the signed-in login. A login reply carries its LoginOutcome together with the session
 * id and the time that session expires.
 */
using System;
using ZENBENOR.Shared.Models;
using static ZENBENOR.Shared.Functions.Enums;

namespace ZENBENOR.Shared.API.Auth
{
    public class APIReqLogin
    {
        public string Credential { get; set; }
        public string Pwd { get; set; }
        public string Code { get; set; }
    }

    public class APIReqResendCode
    {
        public string Credential { get; set; }
    }

    public class APIReqResetPwd
    {
        public string Pwd { get; set; }
    }

    public class APIRespGetMyLogin : ResponseBase
    {
        public Login Login { get; set; }
    }

    public class APIRespLogin : ResponseBase
    {
        public LoginOutcome LoginOutcome { get; set; }
        public string SessionID { get; set; }
        public DateTime SessionExpiry { get; set; }
    }
}
