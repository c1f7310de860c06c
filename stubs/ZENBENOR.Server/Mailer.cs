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
        var email = Compose([to], subject, body);
        email.BookingId = bookingID;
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
    }

    /// <summary>An outbound message to each address, written to the server's log; the caller stores it.</summary>
    Email Compose(IEnumerable<string> to, string subject, string body)
    {
        var email = new Email { DirectionId = Outbound, FromAddress = "noreply@zenbenor.local", EmailSubject = subject, EmailBody = body, Stamp = DateTime.Now, EmailSent = true };
        foreach (var a in to) email.EmailMailingLists.Add(new EmailMailingList { CopyTypeId = CopyTo, EmailAddress = a });
        log.LogInformation("E-mail to {To}: {Subject}: {Body}", string.Join("; ", to), subject, body);
        return email;
    }

    /// <summary>The HistoryType option of an e-mail.</summary>
    public const int EmailHistory = 1163;

    /// <summary>
    /// A message about a booking, from a login, is kept on the booking's history with the file it
    /// carries; the caller saves.
    /// </summary>
    public void Send(int bookingID, int fromID, IEnumerable<string> to, string subject, string body, int? fileID = null)
    {
        var email = Compose(to, subject, body);
        email.BookingId = bookingID;
        email.FromId = fromID;
        var history = new History { BookingId = bookingID, CreatedById = fromID, Stamp = email.Stamp, HistoryTypeId = EmailHistory, Notes = subject, Email = email };
        if (fileID != null)
        {
            email.EmailAttachments.Add(new EmailAttachment { FileId = fileID.Value });
            history.HistoryFiles.Add(new HistoryFile { FileId = fileID.Value });
        }
        db.Histories.Add(history);
    }
}
