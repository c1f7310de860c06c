// Stands in for the product's API server: the action bar's calls under api/actionbar/.
using Microsoft.AspNetCore.Mvc;
using ZENBENOR.Shared.API;
using ZENBENOR.Shared.API.ActionBar;
using ZENBENOR.Shared.Models;

namespace ZENBENOR.Server.Controllers;

[Route("api/actionbar")]
public partial class ActionBarController(ORADB db) : ApiBase(db)
{
    public const int EmailHistory = 1163;

    /// <summary>
    /// Keeps an e-mail read from an Outlook file as an inbound Email of its booking, with its
    /// recipients and attached files, and adds it to the booking's history with the short body as
    /// the note. Sender and recipients that are logins are linked to them.
    /// </summary>
    [HttpPost("AttachEmail")]
    public ResponseBase AttachEmail([FromBody] APIReqAttachEmail req)
    {
        var resp = new ResponseBase();
        if (!SignedIn(resp)) return resp;
        var email = req.Email;
        email.DirectionId = Mailer.Inbound;
        email.FromId = Db.Logins.Where(x => x.EmailAddress == email.FromAddress).Select(x => (int?)x.Id).FirstOrDefault();
        foreach (var to in email.EmailMailingLists)
            to.LoginId = Db.Logins.Where(x => x.EmailAddress == to.EmailAddress).Select(x => (int?)x.Id).FirstOrDefault();
        Db.Histories.Add(new History
        {
            BookingId = email.BookingId, CreatedById = Me.Id, Stamp = DateTime.Now, HistoryTypeId = EmailHistory, Notes = req.EmailBodyShort, Email = email,
            HistoryFiles = email.EmailAttachments.Select(x => new HistoryFile { FileId = x.FileId }).ToList()
        });
        Db.SaveChanges();
        return Done(resp);
    }
}
