/*
 * Defines the request and response shapes for booking actions: adding notes and tasks, completing,
 * editing or removing tasks, attaching emails, logging calls, sending SMS and editable documents,
 * saving a rental agreement, and reading a booking's audit trail, contacts, history, task list and
 * editable document ID. The request classes hold only properties. Each response extends
 * ResponseBase and starts any list it returns as an empty list, so a response whose list is never
 * filled holds no null there.
 */
using System;
using System.Collections.Generic;
using ZENBENOR.Shared.Models;
using static ZENBENOR.Shared.Functions.Enums;

namespace ZENBENOR.Shared.API.ActionBar
{
    public class APIReqAddNotes
    {
        public int BookingID { get; set; }
        public string Notes { get; set; }
        /// <summary>
        /// Unlike the response lists, this has no initialiser, so a request built without it holds
        /// null here.
        /// </summary>
        public List<int> FileIDs { get; set; }
    }

    public class APIReqAddTask
    {
        public TaskList Task { get; set; }
    }

    public class APIReqAttachEmail
    {
        public Email Email { get; set; }
        public string EmailBodyShort { get; set; }
    }

    public class APIReqCheckForOutsandingTasks
    {
        public int BookingID { get; set; }
    }

    public class APIReqCompleteTask
    {
        public int TaskID { get; set; }
        public string Notes { get; set; }
    }

    public class APIReqEditTask
    {
        public int TaskID { get; set; }
        public string Notes { get; set; }
        /// <summary>
        /// This is nullable, so a request can carry no due date at all, which is unlike the
        /// required TaskID.
        /// </summary>
        public DateTime? DueDate { get; set; }
    }

    public class APIReqGetAuditTrail
    {
        public int BookingID { get; set; }
    }

    public class APIReqGetBookingContacts
    {
        public int BookingID { get; set; }
    }

    public class APIReqGetEditableDocID
    {
        public int BookingID { get; set; }
        /// <summary>
        /// This picks, from the shared Enums, which kind of editable document the ID is looked up
        /// for.
        /// </summary>
        public EditableDocType DocType { get; set; }
    }

    public class APIReqGetHistory
    {
        public int BookingID { get; set; }
    }

    public class APIReqGetTaskList
    {
        public int BookingID { get; set; }
    }

    public class APIReqLogCall
    {
        public CallLog Log { get; set; }
    }

    public class APIReqRemoveTask
    {
        public int TaskID { get; set; }
        public string Notes { get; set; }
    }

    public class APIReqSaveRentalAgreement
    {
        public int BookingId { get; set; }
        public string CommunicationMethod { get; set; }
        public string CommunicationInfo { get; set; }
        public string AccessLink { get; set; }
    }

    public class APIReqSendEditableDoc
    {
        public int FileID { get; set; }
        public List<string> MailingList { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public int TaskID { get; set; }
    }

    public class APIReqSendSMS
    {
        public Sm SMS { get; set; }
    }

    public class APIRespGetAuditTrail : ResponseBase
    {
        public List<AuditTrail> AuditTrails { get; set; } = new List<AuditTrail>();
    }

    public class APIRespGetBookingContacts : ResponseBase
    {
        public List<ModelBookingContact> Contacts { get; set; } = new List<ModelBookingContact>();
    }

    public class APIRespGetEditableDocID : ResponseBase
    {
        /// <summary>
        /// This stays at 0 when the response is not filled in, since an int cannot be null.
        /// </summary>
        public int EditableDocID { get; set; }
    }

    public class APIRespGetHistory : ResponseBase
    {
        public List<ModelHistory> Histories { get; set; } = new List<ModelHistory>();
    }

    public class APIRespGetTaskList : ResponseBase
    {
        public List<TaskList> Tasks { get; set; } = new List<TaskList>();
    }
}
