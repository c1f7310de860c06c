// Stands in for the product's SMS service (Twilio): a text is kept as an Sm row on its booking's
// history and written to the server's log. Nothing leaves the machine.
using ZENBENOR.Shared.Models;

namespace ZENBENOR.Server;

public class SmsSender(ORADB db, ILogger<SmsSender> log)
{
    /// <summary>The HistoryType option of a text.</summary>
    public const int SmsHistory = 28;

    /// <summary>The caller saves.</summary>
    public void Send(Sm sms, int sentByID)
    {
        sms.SentById = sentByID;
        sms.SentStamp = DateTime.Now;
        db.Histories.Add(new History { BookingId = sms.BookingId, CreatedById = sentByID, Stamp = sms.SentStamp.Value, HistoryTypeId = SmsHistory, Sms = sms });
        log.LogInformation("SMS to {To}: {Message}", sms.ToNumber, sms.Message);
    }
}
