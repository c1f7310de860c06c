// Stands in for the product's API server: the session check every controller shares.
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ZENBENOR.Shared.API;
using ZENBENOR.Shared.Models;
using static ZENBENOR.Shared.Functions.Enums;

namespace ZENBENOR.Server.Controllers;

public abstract class ApiBase(ORADB db) : ControllerBase
{
    protected readonly ORADB Db = db;

    /// <summary>The login of the bearer session, once <see cref="SignedIn"/> has found it.</summary>
    protected Login Me { get; private set; }

    /// <summary>A login as it goes out beside other rows: its name only, never its secrets.</summary>
    protected static Login Named(Login l) => l == null ? null : new() { Id = l.Id, Username = l.Username, DisplayName = l.DisplayName };

    /// <summary>The session id of "Authorization: Bearer &lt;SessionId&gt;", or null.</summary>
    protected string Bearer => Request.Headers.Authorization.ToString() is var a && a.StartsWith("Bearer ") ? a[7..].Trim() : null;

    /// <summary>The live customer session named by the bearer, with its rental agreement and document, or null.</summary>
    protected RentalAgreementSession CustomerSession() =>
        Db.RentalAgreementSessions.Include(x => x.RentalAgreement.EditableDoc).FirstOrDefault(x => x.SessionId == Bearer && x.SessionExpiry > DateTime.Now);

    /// <summary>
    /// Finds the live session named by "Authorization: Bearer &lt;SessionId&gt;" and marks the
    /// answer Ok; a missing or expired one marks it Kicked and gives false.
    /// </summary>
    protected bool SignedIn(ResponseBase resp)
    {
        var token = Bearer;
        Me = string.IsNullOrEmpty(token) ? null : Db.Logins.FirstOrDefault(x => x.SessionId == token && x.SessionExpiry > DateTime.Now);
        if (Me == null)
        {
            resp.SetSessionError(SessionState.Kicked);
            return false;
        }
        Me.SessionLastActive = DateTime.Now;
        Db.SaveChanges();
        resp.SessionState = SessionState.Ok;
        return true;
    }

    /// <summary>A relative URL in the settings is one of this server's own stand-ins.</summary>
    protected string OnThisServer(string url) => url.Contains("://") ? url : $"{Request.Scheme}://{Request.Host}/{url}";

    /// <summary>
    /// Answers after a change to one row, saved with the audit trail of the booking it belongs to;
    /// a save that changes nothing is no failure.
    /// </summary>
    protected ResponseBase Saved<T>(Func<ORADB, T> find, Func<T, int> bookingOf, Action<T> change, string missing = "Not found") where T : class
    {
        var resp = new ResponseBase();
        if (!SignedIn(resp)) return resp;
        var row = find(Db);
        if (row == null) { resp.SetError(missing); return resp; }
        change(row);
        Db.Save(Me.Id, bookingOf(row));
        return Done(resp);
    }

    protected static T Done<T>(T resp) where T : ResponseBase
    {
        resp.Outcome = APIResponse.Success;
        return resp;
    }
}
