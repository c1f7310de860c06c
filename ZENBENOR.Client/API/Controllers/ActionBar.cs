/*
 * Wraps the booking action bar calls on the server: call logs, notes, SMS, tasks, history,
 * contacts, audit trails, editable documents, attached emails and rental agreements. Each method
 * copies its arguments into a request object, awaits a post to one named endpoint through the base
 * class, and turns the reply into a bool, an int or a list. The bool methods ignore the reply body
 * and read the inherited Outcome once the post has returned, so their answer depends on state kept
 * on this instance. The list and int methods read the typed response and do not look at Outcome.
 */
using System.Net.Http;
using System.Threading.Tasks;
using ZENBENOR.Shared;
using ZENBENOR.Shared.API.ActionBar;
using ZENBENOR.Shared.Functions;
using ZENBENOR.Shared.Models;
using System.Collections.Generic;
using ZENBENOR.Client.Functions;
using Microsoft.AspNetCore.Components;
using System;

namespace ZENBENOR.Client.API.Controllers
{
    /// <summary>
    /// Client for the booking action bar endpoints under "api/actionbar/". No method here rethrows.
    /// A failure comes back as false, 0 or an empty list, and the error is logged.
    /// </summary>
    public class ActionBar : CBase
    {
        /// <summary>
        /// Everything is handed to CBase unchanged. The fixed base path is the only thing this
        /// class adds, and each method supplies just the endpoint name.
        /// </summary>
        public ActionBar(HttpClient client, string authToken, AuthStateProvider auth, NavigationManager nav) : base(client, authToken, "api/actionbar/", auth, nav)
        {
        }

        /// <summary>
        /// Sends the call log untouched inside APIReqLogCall to LogCall and reads nothing from the
        /// reply body.
        /// </summary>
        public async Task<bool> LogCallAsync(CallLog log)
        {
            bool result = false;
            try
            {
                APIReqLogCall req = new APIReqLogCall
                {
                    Log = log
                };

                await PostAsync(req, "LogCall");
                // Returns true only when the reported outcome is Success. Any other outcome counts
                // as failure, the same as an exception.
                result = Outcome == Enums.APIResponse.Success;
            }
            catch (Exception e)
            {
                LogError(e);
                result = false;
            }

            return result;
        }

        /// <summary>
        /// fileIDs are passed through unchanged, so a null or empty list reaches the server as it
        /// is.
        /// </summary>
        public async Task<bool> AddNotesAsync(int bookingID, string notes, List<int> fileIDs)
        {
            bool result = false;

            try
            {
                // Booking id, note text and file ids go together in one AddNotes request. Nothing
                // is checked or trimmed here, so an empty notes string is sent as it is.
                APIReqAddNotes req = new APIReqAddNotes
                {
                    BookingID = bookingID,
                    Notes = notes,
                    FileIDs = fileIDs
                };

                await PostAsync(req, "AddNotes");
                result = Outcome == Enums.APIResponse.Success;
            }
            catch (Exception e)
            {
                LogError(e);
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Outcome is not checked here, so whatever list the GetHistory response carries is
        /// returned, even when the response reports a failure. A null response makes the Histories
        /// access throw, which lands in the catch and leaves the empty list.
        /// </summary>
        public async Task<List<ModelHistory>> GetHistoryAsync(int bookingID)
        {
            // This empty list is what callers get when the request throws.
            List<ModelHistory> results = new List<ModelHistory>();

            try
            {
                APIReqGetHistory req = new APIReqGetHistory
                {
                    BookingID = bookingID
                };

                // The response's list replaces the default as a reference, with no merging.
                results = (await PostAsync<APIRespGetHistory>(req, "GetHistory")).Histories;
            }
            catch (Exception e)
            {
                LogError(e);
            }

            return results;
        }

        /// <summary>
        /// This has the same shape as GetHistoryAsync, for the GetBookingContacts endpoint. The
        /// response's Contacts list is returned without an Outcome check, and any exception,
        /// including one from a null response, leaves the empty list.
        /// </summary>
        public async Task<List<ModelBookingContact>> GetBookingContactsAsync(int bookingID)
        {
            List<ModelBookingContact> results = new List<ModelBookingContact>();

            try
            {
                APIReqGetBookingContacts req = new APIReqGetBookingContacts
                {
                    BookingID = bookingID
                };

                results = (await PostAsync<APIRespGetBookingContacts>(req, "GetBookingContacts")).Contacts;
            }
            catch (Exception e)
            {
                LogError(e);
            }

            return results;
        }

        /// <summary>
        /// The Sm object goes out unchanged as the SMS field of the request. The result is true
        /// only when Outcome is Success after the SendSMS post.
        /// </summary>
        public async Task<bool> SendSMSAsync(Sm sms)
        {
            bool results = false;
            try
            {
                APIReqSendSMS req = new APIReqSendSMS
                {
                    SMS = sms
                };

                await PostAsync(req, "SendSMS");
                results = Outcome == Enums.APIResponse.Success;
            }
            catch (Exception e)
            {
                LogError(e);
                results = false;
            }

            return results;
        }

        /// <summary>
        /// Posts the whole TaskList object to AddTask. No id comes back to the caller, only whether
        /// Outcome was Success, so a caller that needs the new task can reload the list through
        /// GetTaskListAsync.
        /// </summary>
        public async Task<bool> AddTaskAsync(TaskList task)
        {
            bool result = false;

            try
            {
                APIReqAddTask req = new APIReqAddTask
                {
                    Task = task
                };

                await PostAsync(req, "AddTask");
                result = Outcome == Enums.APIResponse.Success;
            }
            catch (Exception e)
            {
                LogError(e);
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Takes the same two arguments as CompleteTaskAsync and builds a request of the same
        /// shape. Only the request type and the RemoveTask endpoint differ, so mixing the two up is
        /// not caught here.
        /// </summary>
        public async Task<bool> RemoveTaskAsync(int taskID, string notes)
        {
            bool result = false;
            try
            {
                APIReqRemoveTask req = new APIReqRemoveTask
                {
                    TaskID = taskID,
                    Notes = notes
                };

                await PostAsync(req, "RemoveTask");
                result = Outcome == Enums.APIResponse.Success;
            }
            catch (Exception e)
            {
                LogError(e);
                result = false;
            }

            return result;
        }

        /// <summary>
        /// dueDate is nullable and passed through as given, so null reaches the EditTask endpoint
        /// as null. What the server does with a null due date is decided there.
        /// </summary>
        public async Task<bool> EditTaskAsync(int taskID, string notes, DateTime? dueDate)
        {
            bool result = false;
            try
            {
                APIReqEditTask req = new APIReqEditTask
                {
                    TaskID = taskID,
                    Notes = notes,
                    DueDate = dueDate
                };

                await PostAsync(req, "EditTask");
                result = Outcome == Enums.APIResponse.Success;
            }
            catch (Exception e)
            {
                LogError(e);
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Sends the task id and the notes to CompleteTask. The result is true only on Success.
        /// </summary>
        public async Task<bool> CompleteTaskAsync(int taskID, string notes)
        {
            bool result = false;
            try
            {
                APIReqCompleteTask req = new APIReqCompleteTask
                {
                    TaskID = taskID,
                    Notes = notes
                };

                await PostAsync(req, "CompleteTask");
                result = Outcome == Enums.APIResponse.Success;
            }
            catch (Exception e)
            {
                LogError(e);
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Returns the Tasks list of the GetTaskList response without checking Outcome. An
        /// exception, including one from a null response, leaves the empty list.
        /// </summary>
        public async Task<List<TaskList>> GetTaskListAsync(int bookingID)
        {
            List<TaskList> results = new List<TaskList>();

            try
            {
                APIReqGetTaskList req = new APIReqGetTaskList
                {
                    BookingID = bookingID
                };

                results = (await PostAsync<APIRespGetTaskList>(req, "GetTaskList")).Tasks;
            }
            catch (Exception e)
            {
                LogError(e);
            }

            return results;
        }

        /// <summary>
        /// A failed request also yields 0. Callers cannot tell a failure apart from a server answer
        /// of 0.
        /// </summary>
        public async Task<int> GetEditableDocIDAsync(int bookingID, Enums.EditableDocType docType)
        {
            int result = 0;
            try
            {
                APIReqGetEditableDocID req = new APIReqGetEditableDocID
                {
                    BookingID = bookingID,
                    DocType = docType
                };

                // EditableDocID is taken straight from the response with no Outcome check, so a
                // reply that reports failure still yields whatever id it carries.
                result = (await PostAsync<APIRespGetEditableDocID>(req, "GetEditableDocID")).EditableDocID;
            }
            catch (Exception e)
            {
                LogError(e);
                result = 0;
            }

            return result;
        }

        /// <summary>
        /// mailingList, subject and body go out as given, together with the file id and taskID, in
        /// one SendEditableDoc request. Nothing here checks that the list has entries, so an empty
        /// or null list is passed to the server.
        /// </summary>
        public async Task<bool> SendEditableDocAsync(int fileID, List<string> mailingList, string subject, string body, int taskID)
        {
            bool result = false;
            try
            {
                APIReqSendEditableDoc req = new APIReqSendEditableDoc
                {
                    FileID = fileID,
                    MailingList = mailingList,
                    Subject = subject,
                    Body = body,
                    TaskID = taskID
                };

                await PostAsync(req, "SendEditableDoc");
                result = Outcome == Enums.APIResponse.Success;
            }
            catch (Exception e)
            {
                LogError(e);
                result = false;
            }

            return result;
        }

        /// <summary>
        /// True only when the server reports Success. What Success means for this check is decided
        /// by the server, not here.
        /// </summary>
        public async Task<bool> CheckForOutstandingTasksAsync(int bookingID)
        {
            bool result = false;
            try
            {
                APIReqCheckForOutsandingTasks req = new APIReqCheckForOutsandingTasks
                {
                    BookingID = bookingID
                };

                await PostAsync(req, "CheckForOutsandingTasks");
                result = Outcome == Enums.APIResponse.Success;
            }
            catch (Exception e)
            {
                LogError(e);
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Returns the AuditTrails list of the GetAuditTrail response as it comes, with no Outcome
        /// check. On an exception the empty list stays.
        /// </summary>
        public async Task<List<AuditTrail>> GetAuditTrailAsync(int bookingID)
        {
            List<AuditTrail> results = new List<AuditTrail>();

            try
            {
                APIReqGetAuditTrail req = new APIReqGetAuditTrail
                {
                    BookingID = bookingID
                };

                results = (await PostAsync<APIRespGetAuditTrail>(req, "GetAuditTrail")).AuditTrails;
            }
            catch (Exception e)
            {
                LogError(e);
            }

            return results;
        }

        /// <summary>
        /// The full Email object and a separate short body string are sent side by side. This
        /// method does not derive one from the other, so the caller supplies both.
        /// </summary>
        public async Task<bool> AttachEmailAsync(Email email, string emailBodyShort)
        {
            bool result = false;
            try
            {
                APIReqAttachEmail req = new APIReqAttachEmail
                {
                    Email = email,
                    EmailBodyShort = emailBodyShort
                };

                await PostAsync(req, "AttachEmail");
                result = Outcome == Enums.APIResponse.Success;
            }
            catch (Exception e)
            {
                LogError(e);
                result = false;
            }

            return result;
        }

        /// <summary>
        /// The endpoint name comes from nameof, so renaming this method changes the URL it posts
        /// to.
        /// </summary>
        public async Task<bool> SaveRentalAgreement(int BookingID, string ContactInfo, string CommunicationMethod, string AccessLink)
        {
            bool result = false;

            try
            {
                // ContactInfo is sent as CommunicationInfo, because the request and parameter
                // names differ.
                APIReqSaveRentalAgreement req = new APIReqSaveRentalAgreement
                {
                    BookingId = BookingID,
                    CommunicationMethod = CommunicationMethod,
                    CommunicationInfo = ContactInfo,
                    AccessLink = AccessLink
                };

                // Unlike the other bool methods, this uses the typed post with ResponseBase and
                // discards the returned object. The answer still comes from the inherited Outcome,
                // read on the next line.
                await PostAsync<ZENBENOR.Shared.API.ResponseBase>(req, nameof(SaveRentalAgreement));
                result = Outcome == Enums.APIResponse.Success;
            }
            catch (Exception e)
            {
                // result is still false here, because the assignment after the post is never
                // reached.
                LogError(e);
            }

            return result;
        }
    }
}
