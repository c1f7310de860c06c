// Stands in for the product's API server: staff sign-in under api/auth/.
using System.Security.Cryptography;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ZENBENOR.Shared;
using ZENBENOR.Shared.API;
using ZENBENOR.Shared.API.Auth;
using ZENBENOR.Shared.Models;
using static ZENBENOR.Shared.Functions.Enums;

namespace ZENBENOR.Server.Controllers;

[Route("api/auth")]
public class AuthController(ORADB db, Mailer mailer) : ApiBase(db)
{
    /// <summary>LoginStatus and CodeFor option ids; the login locks at the fifth failure.</summary>
    public const int Active = 10, Unconfirmed = 11, Locked = 12, CodeForLogin = 13, MaxAttempts = 5;
    static readonly TimeSpan SessionLength = TimeSpan.FromHours(12), CodeCheckEvery = TimeSpan.FromDays(30);

    public static string Hash(string pwd, string salt) =>
        Convert.ToBase64String(Rfc2898DeriveBytes.Pbkdf2(pwd ?? "", Convert.FromBase64String(salt), 100000, HashAlgorithmName.SHA256, 32));

    public static void SetPwd(Login login, string pwd)
    {
        login.Salt = Convert.ToBase64String(RandomNumberGenerator.GetBytes(16));
        login.Pwd = Hash(pwd, login.Salt);
    }

    Login Find(string credential)
    {
        var c = (credential ?? "").Trim().ToLower();
        return Db.Logins.FirstOrDefault(x => x.Username.ToLower() == c || x.EmailAddress.ToLower() == c);
    }

    /// <summary>Mails the login's pending code, making one when none is pending.</summary>
    void SendCode(Login login)
    {
        if (login.CodeForId != CodeForLogin || string.IsNullOrEmpty(login.Code))
        {
            login.Code = Ext.CreateCode();
            login.CodeForId = CodeForLogin;
            Db.SaveChanges();
        }
        mailer.Send(login.EmailAddress, "Your ZENBENOR sign-in code", "Your sign-in code is " + login.Code);
    }

    /// <summary>
    /// The e-mailed code is asked for when the login has not passed the code check in the last 30
    /// days; it is sent once and stands until it is used.
    /// </summary>
    [HttpPost("login")]
    public APIRespLogin Login([FromBody] APIReqLogin req)
    {
        var resp = new APIRespLogin();
        var login = Find(req.Credential);
        var needsCode = login != null && !(login.MfalastChallenged > DateTime.Now - CodeCheckEvery);
        resp.LoginOutcome = login == null ? LoginOutcome.NotFound
            : login.StatusId == Locked ? LoginOutcome.Locked
            : login.StatusId == Unconfirmed ? LoginOutcome.Unconfirmed
            : Hash(req.Pwd, login.Salt) != login.Pwd ? LoginOutcome.Fail
            : !needsCode ? LoginOutcome.Ok
            : string.IsNullOrEmpty(req.Code) ? LoginOutcome.RequestCode
            : login.CodeForId == CodeForLogin && req.Code == login.Code ? LoginOutcome.Ok : LoginOutcome.Fail;
        switch (resp.LoginOutcome)
        {
            case LoginOutcome.Ok:
                if (needsCode)
                {
                    login.MfalastChallenged = DateTime.Now;
                    login.Code = "";
                    login.CodeForId = null;
                }
                login.LoginAttempts = 0;
                login.SessionId = Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
                login.SessionExpiry = DateTime.Now + SessionLength;
                login.SessionLastActive = DateTime.Now;
                Db.SaveChanges();
                resp.SessionID = login.SessionId;
                resp.SessionExpiry = login.SessionExpiry.Value;
                resp.SessionState = SessionState.Ok;
                return Done(resp);
            case LoginOutcome.RequestCode:
                SendCode(login);
                return Done(resp);
            case LoginOutcome.Fail:
                if (++login.LoginAttempts >= MaxAttempts)
                {
                    login.StatusId = Locked;
                    resp.LoginOutcome = LoginOutcome.Locked;
                }
                Db.SaveChanges();
                break;
        }
        resp.SetError(resp.LoginOutcome switch
        {
            LoginOutcome.NotFound => "Account not recognised",
            LoginOutcome.Unconfirmed => "Account not active",
            LoginOutcome.Locked => "Account locked",
            _ => "Please try again"
        });
        return resp;
    }

    [HttpPost("ResendCode")]
    public ResponseBase ResendCode([FromBody] APIReqResendCode req)
    {
        var resp = new ResponseBase();
        var login = Find(req.Credential);
        if (login == null)
        {
            resp.SetError("Account not recognised");
            return resp;
        }
        SendCode(login);
        return Done(resp);
    }

    /// <summary>
    /// The session's login with its access group and roles, without its secrets. A customer
    /// signed in to a rental agreement has a session but no login.
    /// </summary>
    [HttpGet("GetMyLogin")]
    public APIRespGetMyLogin GetMyLogin()
    {
        var resp = new APIRespGetMyLogin();
        if (CustomerSession() != null)
        {
            resp.SessionState = SessionState.Ok;
            return Done(resp);
        }
        if (!SignedIn(resp)) return resp;
        resp.Login = Db.Logins.AsNoTracking().Include(x => x.AccessGroup).ThenInclude(x => x.AccessAssignments).ThenInclude(x => x.Role).First(x => x.Id == Me.Id);
        resp.Login.Pwd = resp.Login.Salt = resp.Login.Code = resp.Login.SessionId = null;
        return Done(resp);
    }

    [HttpGet("logout")]
    public ResponseBase Logout()
    {
        var resp = new ResponseBase();
        if (!SignedIn(resp)) return resp;
        Me.SessionId = null;
        Me.SessionExpiry = null;
        Db.SaveChanges();
        resp.SessionState = SessionState.Denied;
        return Done(resp);
    }

    [HttpPost("ResetPwd")]
    public ResponseBase ResetPwd([FromBody] APIReqResetPwd req)
    {
        var resp = new ResponseBase();
        if (!SignedIn(resp)) return resp;
        if (!Ext.CheckPwdStrength(req.Pwd))
        {
            resp.SetError("Password does not meet the strength criteria");
            return resp;
        }
        SetPwd(Me, req.Pwd);
        Me.ForcePasswordReset = false;
        Me.PasswordLastReset = DateTime.Now;
        Db.SaveChanges();
        return Done(resp);
    }
}
