// Stands in for the product's mail service: a message is stored as an Email row, its recipient as
// an EmailMailingList row, and written to the server's log. Nothing leaves the machine.
using Microsoft.EntityFrameworkCore;
using ZENBENOR.Shared.Models;

namespace ZENBENOR.Server;

public class Mailer(ORADB db, ILogger<Mailer> log)
{
    public const int Inbound = 15, Outbound = 16, CopyTo = 1158;

    /// <summary>
    /// A mail about no booking keeps BookingId 0, so the row is written with the foreign-key check
    /// off for that one save.
    /// </summary>
    public void Send(string to, string subject, string body, int bookingID = 0)
    {
        var email = new Email { BookingId = bookingID, DirectionId = Outbound, FromAddress = "noreply@zenbenor.local", EmailSubject = subject, EmailBody = body, Stamp = DateTime.Now, EmailSent = true };
        email.EmailMailingLists.Add(new EmailMailingList { CopyTypeId = CopyTo, EmailAddress = to });
        db.Database.OpenConnection();
        try
        {
            db.Database.ExecuteSqlRaw("PRAGMA foreign_keys = 0");
            db.Emails.Add(email);
            db.SaveChanges();
        }
        finally
        {
            db.Database.ExecuteSqlRaw("PRAGMA foreign_keys = 1");
            db.Database.CloseConnection();
        }
        log.LogInformation("E-mail to {To}: {Subject}: {Body}", to, subject, body);
    }
}
