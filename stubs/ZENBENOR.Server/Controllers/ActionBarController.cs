// Stands in for the product's API server: the action bar's calls under api/actionbar/.
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ZENBENOR.Shared;
using ZENBENOR.Shared.API;
using ZENBENOR.Shared.API.ActionBar;
using ZENBENOR.Shared.Functions;
using ZENBENOR.Shared.Models;
using static ZENBENOR.Shared.Functions.Enums;

namespace ZENBENOR.Server.Controllers;

[Route("api/actionbar")]
public partial class ActionBarController(ORADB db, Mailer mailer, SmsSender sms) : ApiBase(db)
{
    public const int EmailHistory = Mailer.EmailHistory;
    /// <summary>HistoryType options of calls; 95 is the inbound direction the call log offers.</summary>
    public const int InboundCall = 26, OutboundCall = 27, CallInbound = 95;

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

    [HttpPost("LogCall")]
    public ResponseBase LogCall([FromBody] APIReqLogCall req)
    {
        var resp = new ResponseBase();
        if (!SignedIn(resp)) return resp;
        var log = req.Log;
        log.LoggedById = Me.Id;
        log.Stamp = DateTime.Now;
        Db.Histories.Add(new History { BookingId = log.BookingId, CreatedById = Me.Id, Stamp = log.Stamp, HistoryTypeId = log.DirectionId == CallInbound ? InboundCall : OutboundCall, CallLog = log });
        Db.SaveChanges();
        return Done(resp);
    }

    /// <summary>The file ids are those of files already uploaded to the booking.</summary>
    [HttpPost("AddNotes")]
    public ResponseBase AddNotes([FromBody] APIReqAddNotes req)
    {
        var resp = new ResponseBase();
        if (!SignedIn(resp)) return resp;
        Db.Histories.Add(new History
        {
            BookingId = req.BookingID, CreatedById = Me.Id, Stamp = DateTime.Now, HistoryTypeId = (int)HistoryType.Notes, Notes = req.Notes,
            HistoryFiles = (req.FileIDs ?? new()).Select(x => new HistoryFile { FileId = x }).ToList()
        });
        Db.SaveChanges();
        return Done(resp);
    }

    /// <summary>Newest first; an e-mail goes by its own time.</summary>
    [HttpPost("GetHistory")]
    public APIRespGetHistory GetHistory([FromBody] APIReqGetHistory req)
    {
        var resp = new APIRespGetHistory();
        if (!SignedIn(resp)) return resp;
        resp.Histories = Db.Histories.AsNoTracking().Where(x => x.BookingId == req.BookingID).Select(x => new ModelHistory
        {
            ID = x.Id, Stamp = x.Email != null ? x.Email.Stamp : x.Stamp, HistoryTypeID = x.HistoryTypeId, HistoryType = x.HistoryType.DisplayValue,
            ByID = x.CreatedById ?? 0, By = x.CreatedBy != null ? x.CreatedBy.DisplayName : "System", Notes = x.Notes,
            Files = x.HistoryFiles.Select(f => new ModelHistory.ModelHistoryFile { ID = f.FileId, FileName = f.File.BlobPath }).ToList(),
            CallLog = x.CallLog == null ? null : new CallLog
            {
                DirectionId = x.CallLog.DirectionId, Succesful = x.CallLog.Succesful, Notes = x.CallLog.Notes, CommunicationWith = x.CallLog.CommunicationWith,
                Customer = x.CallLog.Customer, Driver = x.CallLog.Driver, AuthroisedContact = x.CallLog.AuthroisedContact
            },
            CallSuccessful = x.CallLog.Succesful, CallLogNotes = x.CallLog.Notes, SMSMessage = x.Sms.Message,
            Email = x.Email == null ? null : new Email { EmailSubject = x.Email.EmailSubject, EmailBody = x.Email.EmailBody, EmailMailingLists = x.Email.EmailMailingLists.ToList() }
        }).AsEnumerable().OrderByDescending(x => x.Stamp).ToList();
        foreach (var h in resp.Histories)
        {
            h.CallDirection = h.CallLog == null ? null : h.CallLog.DirectionId == CallInbound ? CallLogDirection.Inbound : CallLogDirection.Outbound;
            h.Files.ForEach(f => f.FileName = Path.GetFileName(f.FileName));
        }
        return Done(resp);
    }

    /// <summary>Nothing else is tracked beside them, so no login goes out with the contacts.</summary>
    [HttpPost("GetBookingContacts")]
    public APIRespGetBookingContacts GetBookingContacts([FromBody] APIReqGetBookingContacts req)
    {
        var resp = new APIRespGetBookingContacts();
        if (!SignedIn(resp)) return resp;
        Db.ChangeTracker.Clear();
        resp.Contacts = Db.GetBookingContacts(req.BookingID);
        return Done(resp);
    }

    [HttpPost("SendSMS")]
    public ResponseBase SendSMS([FromBody] APIReqSendSMS req)
    {
        var resp = new ResponseBase();
        if (!SignedIn(resp)) return resp;
        sms.Send(req.SMS, Me.Id);
        Db.SaveChanges();
        return Done(resp);
    }

    [HttpPost("AddTask")]
    public ResponseBase AddTask([FromBody] APIReqAddTask req)
    {
        var resp = new ResponseBase();
        if (!SignedIn(resp)) return resp;
        var t = req.Task;
        Db.TaskLists.Add(new TaskList { BookingId = t.BookingId, TaskTypeId = t.TaskTypeId, Notes = t.Notes, DueDate = t.DueDate, SetById = Me.Id, SetStamp = DateTime.Now });
        Db.SaveChanges();
        return Done(resp);
    }

    /// <summary>Changes a task of the session's login, with the audit trail of its booking.</summary>
    ResponseBase ChangeTask(int taskID, Action<TaskList> change) => Saved(db => db.TaskLists.Find(taskID), t => t.BookingId, change, "Task not found");

    [HttpPost("EditTask")]
    public ResponseBase EditTask([FromBody] APIReqEditTask req) =>
        ChangeTask(req.TaskID, t => (t.Notes, t.DueDate, t.EditedById, t.EditedStamp) = (req.Notes, req.DueDate, Me.Id, DateTime.Now));

    [HttpPost("RemoveTask")]
    public ResponseBase RemoveTask([FromBody] APIReqRemoveTask req) =>
        ChangeTask(req.TaskID, t => (t.RemovedNotes, t.RemovedById, t.RemovedStamp) = (req.Notes, Me.Id, DateTime.Now));

    [HttpPost("CompleteTask")]
    public ResponseBase CompleteTask([FromBody] APIReqCompleteTask req) =>
        ChangeTask(req.TaskID, t => (t.CompletedNotes, t.CompletedById, t.CompeltedStamp) = (req.Notes, Me.Id, DateTime.Now));

    /// <summary>Every task of the booking with its type and the names of those who handled it.</summary>
    [HttpPost("GetTaskList")]
    public APIRespGetTaskList GetTaskList([FromBody] APIReqGetTaskList req)
    {
        var resp = new APIRespGetTaskList();
        if (!SignedIn(resp)) return resp;
        resp.Tasks = Db.TaskLists.AsNoTracking().Where(x => x.BookingId == req.BookingID).OrderBy(x => x.SetStamp)
            .Include(x => x.TaskType).Include(x => x.SetBy).Include(x => x.EditedBy).Include(x => x.CompletedBy).Include(x => x.RemovedBy).ToList();
        foreach (var t in resp.Tasks)
            (t.SetBy, t.EditedBy, t.CompletedBy, t.RemovedBy) = (Named(t.SetBy), Named(t.EditedBy), Named(t.CompletedBy), Named(t.RemovedBy));
        return Done(resp);
    }

    /// <summary>The booking's document of that type that is still being written, else a new one.</summary>
    [HttpPost("GetEditableDocID")]
    public APIRespGetEditableDocID GetEditableDocID([FromBody] APIReqGetEditableDocID req)
    {
        var resp = new APIRespGetEditableDocID();
        if (!SignedIn(resp)) return resp;
        int Open() => Db.EditableDocs.Where(x => x.BookingId == req.BookingID && x.DocTypeId == (int)req.DocType && x.CompletedStamp == null)
            .OrderByDescending(x => x.Id).Select(x => x.Id).FirstOrDefault();
        if ((resp.EditableDocID = Open()) == 0)
        {
            using var hire = new VehicleHireManager(Me.Id, Db, req.BookingID);
            hire.AddEditableDoc(req.DocType, req.BookingID);
            resp.EditableDocID = Open();
        }
        return Done(resp);
    }

    /// <summary>Mails the saved document to the list and completes the task it was written for.</summary>
    [HttpPost("SendEditableDoc")]
    public ResponseBase SendEditableDoc([FromBody] APIReqSendEditableDoc req)
    {
        var resp = new ResponseBase();
        if (!SignedIn(resp)) return resp;
        var file = Db.Files.Find(req.FileID);
        if (file == null)
        {
            resp.SetError("The document has not been saved");
            return resp;
        }
        mailer.Send(file.BookingId, Me.Id, req.MailingList, req.Subject, req.Body, file.Id);
        if (Db.TaskLists.Find(req.TaskID) is { } task)
            (task.CompletedNotes, task.CompletedById, task.CompeltedStamp) = ("Sent to " + string.Join("; ", req.MailingList), Me.Id, DateTime.Now);
        Db.Save(Me.Id, file.BookingId);
        return Done(resp);
    }

    /// <summary>Success means the booking has a task that is neither completed nor removed.</summary>
    [HttpPost("CheckForOutsandingTasks")]
    public ResponseBase CheckForOutsandingTasks([FromBody] APIReqCheckForOutsandingTasks req)
    {
        var resp = new ResponseBase();
        if (!SignedIn(resp)) return resp;
        return Db.TaskLists.Any(x => x.BookingId == req.BookingID && x.CompeltedStamp == null && x.RemovedStamp == null) ? Done(resp) : resp;
    }

    [HttpPost("GetAuditTrail")]
    public APIRespGetAuditTrail GetAuditTrail([FromBody] APIReqGetAuditTrail req)
    {
        var resp = new APIRespGetAuditTrail();
        if (!SignedIn(resp)) return resp;
        resp.AuditTrails = Db.AuditTrails.AsNoTracking().Include(x => x.CreatedBy).Where(x => x.BookingId == req.BookingID).OrderByDescending(x => x.Id).ToList();
        resp.AuditTrails.ForEach(x => x.CreatedBy = Named(x.CreatedBy));
        return Done(resp);
    }

    /// <summary>
    /// Opens the booking's saved rental agreement to its customer and sends the customer the link
    /// and booking reference by e-mail or by text (to the last of the numbers given), which
    /// completes the booking's open rental-agreement task.
    /// </summary>
    [HttpPost("SaveRentalAgreement")]
    public ResponseBase SaveRentalAgreement([FromBody] APIReqSaveRentalAgreement req)
    {
        var resp = new ResponseBase();
        if (!SignedIn(resp)) return resp;
        var docID = Db.EditableDocs.Where(x => x.BookingId == req.BookingId && x.DocTypeId == (int)EditableDocType.RentalAgreement && x.FileId != null)
            .OrderByDescending(x => x.Id).Select(x => x.Id).FirstOrDefault();
        if (docID == 0)
        {
            resp.SetError("The rental agreement has not been saved");
            return resp;
        }
        var task = Db.TaskLists.Where(x => x.BookingId == req.BookingId && x.TaskTypeId == (int)TaskType.RentalAgreement && x.CompeltedStamp == null && x.RemovedStamp == null)
            .OrderByDescending(x => x.Id).FirstOrDefault();
        if (task != null)
            (task.CompletedNotes, task.CompletedById, task.CompeltedStamp) = ($"Sent by {req.CommunicationMethod} to {req.CommunicationInfo}", Me.Id, DateTime.Now);
        Db.RentalAgreements.Add(new RentalAgreement { BookingId = req.BookingId, EditableDocId = docID, Task = task, FullNameTyped = "", CreatedOnStamp = DateTime.Now });
        var text = $"Please read and agree to your rental agreement at {req.AccessLink} with your booking reference {req.BookingId}.";
        if (req.CommunicationMethod == "SMS")
            sms.Send(new Sm { BookingId = req.BookingId, ToNumber = req.CommunicationInfo.Split(" / ").Last(), Message = text }, Me.Id);
        else
            mailer.Send(req.BookingId, Me.Id, [req.CommunicationInfo], "Your ZENBENOR rental agreement", text);
        Db.Save(Me.Id, req.BookingId);
        return Done(resp);
    }
}
