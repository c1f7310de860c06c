/*
 * Shows and edits the task list of one booking as a set of modals built by hand in
 * BuildRenderTree. LoadTaskManager fetches the tasks, task types and booking contacts for the
 * cascaded BookingID. The list is filtered in memory, and tasks are added, edited, completed or
 * removed through forms that share Model, DueDate, DueTime and Errors, with Reset clearing them
 * between uses. Task types backed by a document go from EditTask to the embedded document viewer,
 * whose completion event opens either a mailing list or a rental agreement form before the
 * document is sent. Each save that succeeds reloads the list.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using ZENBENOR.Client.Functions;
using ZENBENOR.Shared;
using static ZENBENOR.Shared.Functions.Enums;
using ZENBENOR.Shared.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace ZENBENOR.Client.Controls.ActionBar
{
    [Authorize]
    public class TaskManager : ComponentBase
    {
        /// <summary>
        /// Full list from the last load. Tasks holds the filtered view that the table shows, while
        /// EditTask looks rows up here, so a row can still be found by Id whatever filter is set.
        /// </summary>
        List<TaskList> _tasks = new();
        /// <summary>
        /// Raw contact records, kept so ContactPicked can read the customer, driver or authorised
        /// contact details behind the dropdown options held in Contacts.
        /// </summary>
        List<ModelBookingContact> _contacts = new();

        /// <summary>
        /// Injected service: this class uses its Base for the spinner, saved and error notices, its
        /// API for every server call and its Nav for the base URI.
        /// </summary>
        [Inject] global::ZENBENOR.Client.Functions.ZENBENOR ZENBENOR { get; set; }

        /// <summary>
        /// Supplied by an ancestor as a cascading value; LoadTaskManager and SaveRentalAgreement
        /// read it, and Reset copies it into each new Model.
        /// </summary>
        [CascadingParameter] public int BookingID { get; set; }

        [Parameter]
        public bool ShowTaskModal
        {
            get { return _showTaskModal; }
            set
            {
                // The equality check returns early, so assigning the value it already holds raises
                // no ShowTaskModalChanged and only real changes reach the parent. The callback's
                // task is started by the setter but not awaited.
                if (_showTaskModal == value)
                    return;

                _showTaskModal = value;
                ShowTaskModalChanged.InvokeAsync(value);
            }
        }
        /// <summary>
        /// Backing field for ShowTaskModal; the rest of the class sets the property, not this
        /// field, so the change callback fires.
        /// </summary>
        bool _showTaskModal = false;

        [Parameter]
        public EventCallback<bool> ShowTaskModalChanged { get; set; }

        /// <summary>
        /// View that the table renders: either _tasks itself for All, or a new list filtered from
        /// it.
        /// </summary>
        List<TaskList> Tasks { get; set; } = new();

        /// <summary>
        /// Holds a FilterType value as an int; LoadTaskManager sets it back to All after each load.
        /// </summary>
        int SelectedFilter { get; set; } = 0;
        List<OptionValue> FilterTypes { get; set; } = new();
        /// <summary>
        /// Declaration order gives the numbers 0 to 3, which OnInitializedAsync uses as option Ids,
        /// so reordering the members changes which filter an Id selects.
        /// </summary>
        enum FilterType
        {
            All,
            Active,
            Removed,
            Completed
        }

        List<OptionValue> UpdateTypes { get; set; } = new();
        /// <summary>
        /// Null until an update type is picked in the edit form; SaveUpdate refuses to save while
        /// it is null.
        /// </summary>
        int? SelectedUpdateType { get; set; } = null;
        /// <summary>
        /// Values 0 to 2 become the option Ids, and SaveUpdate and BuildEditTaskContent compare
        /// SelectedUpdateType with these same casts.
        /// </summary>
        enum UpdateType
        {
            Edit,
            Remove,
            Complete
        }

        /// <summary>
        /// Visibility of the add form. The handlers close one task modal before opening the next,
        /// switching between this flag, ShowEditTaskModal and ShowTaskModal.
        /// </summary>
        bool ShowAddTaskModal { get; set; } = false;

        bool ShowEditTaskModal { get; set; } = false;

        /// <summary>
        /// Validation messages for the add and edit forms, rebuilt at the start of each save and
        /// rendered by BuildErrors.
        /// </summary>
        List<string> Errors { get; set; } = new();

        /// <summary>
        /// Task being added or edited. For an edit it is a clone of the list row; Reset replaces it
        /// with a new instance tied to BookingID.
        /// </summary>
        TaskList Model { get; set; } = new();

        /// <summary>
        /// Options for the Task Type dropdown, loaded by LoadTaskManager from the "TaskType" option
        /// values.
        /// </summary>
        List<OptionValue> TaskTypes { get; set; } = new();

        /// <summary>
        /// Date and time are edited as separate inputs and combined into Model.DueDate only on
        /// save; validation requires both or neither.
        /// </summary>
        DateOnly? DueDate { get; set; } = null;

        TimeOnly? DueTime { get; set; } = null;

        protected override async Task OnInitializedAsync()
        {
            await ZENBENOR.Base.Init();

            // Each FilterType becomes an option whose Id is the enum's number and whose text is
            // its name; e.g. Completed gives Id 3 and text "Completed", and FilterSelectionChanged
            // casts the Id back.
            foreach (FilterType type in Enum.GetValues(typeof(FilterType)))
            {
                FilterTypes.Add(new OptionValue
                {
                    Id = (int)type,
                    DisplayValue = type.ToString()
                });
            }

            // Same mapping for UpdateType: Edit 0, Remove 1, Complete 2. Since Edit is 0, choosing
            // it gives a non-null 0 that passes the null check in SaveUpdate.
            foreach (UpdateType type in Enum.GetValues(typeof(UpdateType)))
            {
                UpdateTypes.Add(new OptionValue
                {
                    Id = (int)type,
                    DisplayValue = type.ToString()
                });
            }

            // SaveRentalAgreement matches the chosen option by its DisplayValue text, so "Email"
            // and "SMS" here must equal the strings compared there.
            RentalAgreementCommunicationOptions.Add(new OptionValue { DisplayValue = "Email", Id = 1 });
            RentalAgreementCommunicationOptions.Add(new OptionValue { DisplayValue = "SMS", Id = 2 });

            // A failed address-book fetch is only logged; EmailAddresses then stays empty, and the
            // mailing lists seeded from it start empty.
            try
            {
                EmailAddresses = await ZENBENOR.API.EmailAddressBook.GetEmails(EmailUses.ActionBar_TaskManager);
            }
            catch (Exception ex)
            {
                ex.Log();
            }
        }

        /// <summary>
        /// Public entry that fills the component for the current BookingID. Tasks, task types and
        /// contacts are fetched one after another, and the save handlers call this again after each
        /// success to refresh the list.
        /// </summary>
        public async Task LoadTaskManager()
        {
            ZENBENOR.Base.DisplayLoadingSpinner();

            // If one call throws, values set by earlier calls stay and later ones keep what they
            // held before; the error is only logged.
            try
            {
                _tasks = await ZENBENOR.API.ActionBar.GetTaskListAsync(BookingID);
                // The unfiltered list is shown, matching the filter that the finally block sets
                // back to All.
                Tasks = _tasks;

                TaskTypes = await ZENBENOR.API.OptionValues.GetOptionValueAsync("TaskType");

                _contacts = await ZENBENOR.API.ActionBar.GetBookingContactsAsync(BookingID);
                // Contacts become dropdown options while _contacts keeps the full records for
                // ContactPicked.
                Contacts = _contacts.ToOVs();
            }
            catch (Exception ex)
            {
                ex.Log();
            }
            finally
            {
                ZENBENOR.Base.CloseLoadingSpinner();
                // Runs on failure too, so after every load the dropdown shows All.
                SelectedFilter = (int)FilterType.All;
            }
        }

        /// <summary>
        /// Reads SelectedFilter, so it relies on the dropdown having written the new value through
        /// NonNullableValueChanged before raising SelectionChanged.
        /// </summary>
        private void FilterSelectionChanged()
        {
            switch ((FilterType)SelectedFilter)
            {
                case FilterType.All:
                    Tasks = _tasks;
                    break;

                // Removed and Completed are tested separately, so a task with both stamps appears
                // under each; Active takes only tasks with neither stamp.
                case FilterType.Removed:
                    Tasks = _tasks.Where(x => x.RemovedStamp.HasValue).ToList();
                    break;

                case FilterType.Completed:
                    Tasks = _tasks.Where(x => x.CompeltedStamp.HasValue).ToList();
                    break;

                case FilterType.Active:
                    Tasks = _tasks.Where(x => x.RemovedStamp == null && x.CompeltedStamp == null).ToList();
                    break;

                // An Id outside the enum leaves Tasks as it was.
                default:
                    break;
            }
        }

        /// <summary>
        /// Clears the state the add and edit forms share; _tasks, the filter and the document
        /// fields are left alone.
        /// </summary>
        private void Reset()
        {
            // A fresh Model keeps values typed into one form out of the next; BookingId is filled
            // in because AddNewTask sends Model as it stands.
            Model = new()
            {
                BookingId = BookingID
            };

            DueDate = null;
            DueTime = null;

            // Replaced rather than cleared, so a form opened later shows no stale messages.
            Errors = new();

            SelectedUpdateType = null;
        }

        /// <summary>
        /// Closing the list and then opening the add form swaps one modal for the other.
        /// </summary>
        private void DisplayAddNewTask()
        {
            ShowTaskModal = false;

            Reset();

            ShowAddTaskModal = true;
        }

        /// <summary>
        /// Reset also runs on cancel, so anything typed into the add form is dropped before the
        /// list reopens.
        /// </summary>
        private void CancelAddNewTask()
        {
            ShowAddTaskModal = false;

            Reset();

            ShowTaskModal = true;
        }

        private void CloseTaskList()
        {
            ShowTaskModal = false;
        }

        /// <summary>
        /// Validates Model, DueDate and DueTime, then posts Model; success reloads and reopens the
        /// list, failure brings back the add form with its entries.
        /// </summary>
        private async Task AddNewTask()
        {
            // Every check runs before returning, so all problems are listed at once; e.g. empty
            // notes with a date but no time gives two messages.
            Errors = new();

            if (string.IsNullOrEmpty(Model.Notes))
            {
                Errors.Add("Notes not provided");
            }

            // Example: a date with no time adds the first message, a time with no date adds the
            // second, and neither set means no due date, with Model.DueDate left as it was.
            if (DueDate.HasValue)
            {
                if (!DueTime.HasValue)
                {
                    Errors.Add("Can't have a due date without a due time");
                }
            }

            if (DueTime.HasValue)
            {
                if (!DueDate.HasValue)
                {
                    Errors.Add("Can't have a due time without a due date");
                }
            }

            if (Errors.Any())
            {
                return;
            }

            ZENBENOR.Base.DisplayLoadingSpinner();

            // Hidden before the await so the Add button cannot be pressed again while the request
            // runs. On failure this form, not the task list, is shown again with its entries.
            ShowAddTaskModal = false;

            // Starts false so an exception in the try sends the finally block down the failure
            // branch.
            bool success = false;

            try
            {
                // Joined only when both parts are set; validation has already ruled out having
                // just one.
                if (DueDate.HasValue && DueTime.HasValue)
                {
                    Model.DueDate = DueDate.Value.JoinDateTimeOnly(DueTime.Value);
                }

                success = await ZENBENOR.API.ActionBar.AddTaskAsync(Model);
            }
            catch (Exception ex)
            {
                ex.Log();

                success = false;
            }
            finally
            {
                // The reload runs under the spinner, then the saved notice shows and the list
                // reopens with the new task.
                if (success)
                {
                    await LoadTaskManager();

                    ZENBENOR.Base.CloseLoadingSpinner();
                    await ZENBENOR.Base.DisplaySaved();
                    ShowTaskModal = true;
                }
                else
                {
                    ShowAddTaskModal = true;
                    ZENBENOR.Base.CloseLoadingSpinner();
                    ZENBENOR.Base.ShowErrorMessage();
                }
            }
        }

        /// <summary>
        /// Takes the Id of an active row. Document-backed task types hand over to the document
        /// viewer instead of the edit form; every other type opens the edit form with its due date
        /// split into date and time.
        /// </summary>
        private async Task EditTask(int taskID)
        {
            ShowTaskModal = false;

            Reset();

            // Ids come from rows rendered out of Tasks, which is always drawn from _tasks. First
            // throws if the Id is missing. A copy, so the form's edits stay off the list until saved.
            Model = _tasks.First(x => x.Id == taskID).Clone();

            // Each document case treats a returned ID of zero as no document and shows an error
            // instead of opening the viewer.
            int editableDocID = 0;

            // TaskTypeId is cast onto TaskType; the document cases differ only in the
            // EditableDocType requested and the EditDocProcess stored.
            switch ((TaskType)Model.TaskTypeId)
            {
                case TaskType.PreDelivery:

                    editableDocID = await ZENBENOR.API.ActionBar.GetEditableDocIDAsync(Model.BookingId, EditableDocType.Pre_Start_Delivery);

                    if (editableDocID == 0)
                        ZENBENOR.Base.ShowErrorMessage();
                    else
                    {
                        // The viewer reference is captured in BuildRenderTree, so the component
                        // must have rendered once. Its DocEditingCompletedEvent later calls
                        // EditableDocCompleted, which reads the three fields set next.
                        await _editableDocViewer.LoadDoc(editableDocID);

                        // The file ID stays zero until the viewer reports the saved file;
                        // _editDocProcess picks the follow-up modal and email text, and
                        // _editableDocTaskID ties the send to this task.
                        _editableDocFileID = 0;
                        _editDocProcess = EditDocProcess.PreDelivery;
                        _editableDocTaskID = taskID;
                    }

                    break;

                case TaskType.Collection:

                    editableDocID = await ZENBENOR.API.ActionBar.GetEditableDocIDAsync(Model.BookingId, EditableDocType.Pre_Collection);

                    if (editableDocID == 0)
                        ZENBENOR.Base.ShowErrorMessage();
                    else
                    {
                        await _editableDocViewer.LoadDoc(editableDocID);

                        _editableDocFileID = 0;
                        _editDocProcess = EditDocProcess.Collection;
                        _editableDocTaskID = taskID;
                    }

                    break;

                case TaskType.SwapCollection:

                    editableDocID = await ZENBENOR.API.ActionBar.GetEditableDocIDAsync(Model.BookingId, EditableDocType.Pre_Swap_Collection);

                    if (editableDocID == 0)
                        ZENBENOR.Base.ShowErrorMessage();
                    else
                    {
                        await _editableDocViewer.LoadDoc(editableDocID);

                        _editableDocFileID = 0;
                        _editDocProcess = EditDocProcess.SwapCollection;
                        _editableDocTaskID = taskID;
                    }

                    break;

                // Rental agreement tasks continue in the rental agreement form after editing, not
                // in the mailing list.
                case TaskType.RentalAgreement:

                    editableDocID = await ZENBENOR.API.ActionBar.GetEditableDocIDAsync(Model.BookingId, EditableDocType.RentalAgreement);

                    if (editableDocID == 0)
                        ZENBENOR.Base.ShowErrorMessage();
                    else
                    {
                        await _editableDocViewer.LoadDoc(editableDocID);

                        _editableDocFileID = 0;
                        _editDocProcess = EditDocProcess.RentalAgreement;
                        _editableDocTaskID = taskID;
                    }

                    break;

                case TaskType.SubscriptionRentalAgreement:

                    editableDocID = await ZENBENOR.API.ActionBar.GetEditableDocIDAsync(Model.BookingId, EditableDocType.SubscriptionRentalAgreement);

                    if (editableDocID == 0)
                        ZENBENOR.Base.ShowErrorMessage();
                    else
                    {
                        await _editableDocViewer.LoadDoc(editableDocID);

                        _editableDocFileID = 0;
                        _editDocProcess = EditDocProcess.SubscriptionRentalAgreement;
                        _editableDocTaskID = taskID;
                    }

                    break;

                // EditableDocCompleted does not seed MailingList from the address book for invoice
                // requests, so the mailing list opens with whatever it currently holds.
                case TaskType.ClientInvoiceRequest:

                    editableDocID = await ZENBENOR.API.ActionBar.GetEditableDocIDAsync(Model.BookingId, EditableDocType.ClientInvoiceRequest);

                    if (editableDocID == 0)
                        ZENBENOR.Base.ShowErrorMessage();
                    else
                    {
                        await _editableDocViewer.LoadDoc(editableDocID);

                        _editableDocFileID = 0;
                        _editDocProcess = EditDocProcess.CleintInvoiceRequest;
                        _editableDocTaskID = taskID;
                    }

                    break;

                default:

                    // The stored due date is split back into the separate date and time inputs;
                    // with no due date both stay null from Reset.
                    if (Model.DueDate != null)
                    {
                        DueDate = Model.DueDate.Value.ToDateOnly();
                        DueTime = Model.DueDate.Value.ToTimeOnly();
                    }

                    // Only this path opens the edit form; the document cases leave the task list
                    // closed while the viewer is in use.
                    ShowEditTaskModal = true;

                    break;
            }

        }

        /// <summary>
        /// Mirrors CancelAddNewTask: the edit form closes, the unsaved clone is dropped and the
        /// list reopens.
        /// </summary>
        private void CancelEditTask()
        {
            ShowEditTaskModal = false;

            Reset();

            ShowTaskModal = true;
        }

        /// <summary>
        /// Validates as AddNewTask does, plus the update type and the notes that type needs, then
        /// makes one of three API calls chosen by the type.
        /// </summary>
        private async Task SaveUpdate()
        {
            Errors = new();

            if (string.IsNullOrEmpty(Model.Notes))
            {
                Errors.Add("Notes not provided");
            }

            if (DueDate.HasValue)
            {
                if (!DueTime.HasValue)
                {
                    Errors.Add("Can't have a due date without a due time");
                }
            }

            if (DueTime.HasValue)
            {
                if (!DueDate.HasValue)
                {
                    Errors.Add("Can't have a due time without a due date");
                }
            }

            // Null means no type was chosen; Edit is Id 0, so testing for null rather than zero
            // keeps Edit valid.
            if (SelectedUpdateType == null)
            {
                Errors.Add("Please select what type of update to the task this is");
            }

            // Example: Remove (Id 1) with empty RemovedNotes adds "Removed notes not provided",
            // and CompletedNotes is not checked in that case.
            if (SelectedUpdateType == (int)UpdateType.Remove)
            {
                if (string.IsNullOrEmpty(Model.RemovedNotes))
                {
                    Errors.Add("Removed notes not provided");
                }
            }

            if (SelectedUpdateType == (int)UpdateType.Complete)
            {
                if (string.IsNullOrEmpty(Model.CompletedNotes))
                {
                    Errors.Add("Completed notes not provided");
                }
            }

            if (Errors.Any())
            {
                return;
            }

            ZENBENOR.Base.DisplayLoadingSpinner();

            ShowEditTaskModal = false;

            bool success = false;

            try
            {
                // The due date is joined for every update type, but only the Edit call sends it.
                if (DueDate.HasValue && DueTime.HasValue)
                {
                    Model.DueDate = DueDate.Value.JoinDateTimeOnly(DueTime.Value);
                }

                // The cast is on a value that validation has already made non-null.
                switch ((UpdateType)SelectedUpdateType)
                {
                    case UpdateType.Edit:
                        // Edit sends only the Id, notes and due date; the Task Type chosen in the
                        // form is not part of this call.
                        success = await ZENBENOR.API.ActionBar.EditTaskAsync(Model.Id, Model.Notes, Model.DueDate);
                        break;

                    case UpdateType.Complete:
                        success = await ZENBENOR.API.ActionBar.CompleteTaskAsync(Model.Id, Model.CompletedNotes);
                        break;

                    case UpdateType.Remove:
                        success = await ZENBENOR.API.ActionBar.RemoveTaskAsync(Model.Id, Model.RemovedNotes);
                        break;

                    // An Id outside UpdateType leaves success false, so the failure branch runs.
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                ex.Log();

                success = false;
            }
            finally
            {
                // Same order as AddNewTask: reload under the spinner, saved notice, then the list
                // reopens showing the updated row.
                if (success)
                {
                    await LoadTaskManager();

                    ZENBENOR.Base.CloseLoadingSpinner();
                    await ZENBENOR.Base.DisplaySaved();
                    ShowTaskModal = true;
                }
                else
                {
                    // The form is shown again with its entries, so the update can be saved again.
                    ShowEditTaskModal = true;
                    ZENBENOR.Base.CloseLoadingSpinner();
                    ZENBENOR.Base.ShowErrorMessage();
                }
            }

            // SelectedUpdateType cannot be null here, because validation returned early when it
            // was null. LoadTaskManager does not call Reset, so the selection survives the reload.
            // Only Complete updates that succeeded raise the event, and it carries the booking and
            // task type from Model.
            if (success && SelectedUpdateType.Value == (int)UpdateType.Complete)
            {
                if (TaskCompletedEvent.HasDelegate)
                    await TaskCompletedEvent.InvokeAsync(new TaskCompletedEventData
                    {
                        BookingID = Model.BookingId,
                        TaskType = (TaskType)Model.TaskTypeId
                    });
            }
        }

        #region PreDelivery/Collection Mailing List

        /// <summary>
        /// Recipients for a document send. EditableDocCompleted fills it from EmailAddresses for
        /// pre-delivery, collection and swap collection, the mailing list input replaces it, and
        /// CancelEditableDocSending empties it.
        /// </summary>
        List<string> MailingList { get; set; } = new();
        /// <summary>
        /// Address-book entries for the task manager use, fetched once in OnInitializedAsync.
        /// </summary>
        List<EmailAddressBook> EmailAddresses { get; set; } = new();

        /// <summary>
        /// Opened by EditableDocCompleted and closed by SendEditableDoc before its request or by
        /// CancelEditableDocSending.
        /// </summary>
        public bool ShowMailingListModal { get; set; } = false;

        #endregion

        #region Rental Agreement

        /// <summary>
        /// Filled in OnInitializedAsync with Email (Id 1) and SMS (Id 2); the dropdown adds a blank
        /// option on top.
        /// </summary>
        List<OptionValue> RentalAgreementCommunicationOptions { get; set; } = new();

        /// <summary>
        /// Dropdown options built from _contacts by LoadTaskManager.
        /// </summary>
        List<OptionValue> Contacts { get; set; } = new();

        private bool ShowRentalAgreementModal { get; set; } = false;
        /// <summary>
        /// Null until the checkbox is answered; only true shows the contact and method fields.
        /// </summary>
        private bool? UserWantsToReceiveRentalAgreement { get; set; } = null;
        private int? RentalAgreementCommunicationOptionsSelectedID { get; set; } = null;
        /// <summary>
        /// Id of the chosen contact option; ContactPicked looks it up in _contacts by ID.
        /// </summary>
        private int? SelectedContact { get; set; } = null;

        /// <summary>
        /// Display copies of the chosen contact's details, filled by ContactPicked with "N/A" for a
        /// missing value; SaveRentalAgreement reads Email and ContactNumber from here.
        /// </summary>
        private string AddressLine1 { get; set; }

        private string Postcode { get; set; }

        private string DOB { get; set; }

        private string Email { get; set; }

        private string ContactNumber { get; set; }

        /// <summary>
        /// Shown under the method dropdown when SaveRentalAgreement finds no usable address or
        /// number.
        /// </summary>
        private string RentalAgreementError { get; set; }

        #endregion

        /// <summary>
        /// Raised after a Complete update and after a document send that succeeded, with the
        /// booking and task type taken from Model.
        /// </summary>
        [Parameter]
        public EventCallback<TaskCompletedEventData> TaskCompletedEvent { get; set; }

        #region EditableDoc

        /// <summary>
        /// Set by the reference capture in BuildRenderTree; EditTask calls LoadDoc on it.
        /// </summary>
        ZENBENOREditableDoc _editableDocViewer;

        /// <summary>
        /// Follow-up chosen for a document task: it decides which modal EditableDocCompleted opens,
        /// the label in BuildMailingListContent, whether the Send button shows, and the subject and
        /// body that SendEditableDoc uses.
        /// </summary>
        enum EditDocProcess
        {
            PreDelivery,
            Collection,
            SwapCollection,
            RentalAgreement,
            SubscriptionRentalAgreement,
            CleintInvoiceRequest
        }

        EditDocProcess _editDocProcess;

        /// <summary>
        /// File ID reported by the viewer when editing ends, passed to the send call; EditTask sets
        /// it back to zero.
        /// </summary>
        int _editableDocFileID = 0;
        /// <summary>
        /// Task the document belongs to, set in EditTask and passed along with the send.
        /// </summary>
        int _editableDocTaskID = 0;

        #endregion

        /// <summary>
        /// Copies the chosen contact's details into the display fields; a null or non-positive
        /// selection, such as a blank option, changes nothing.
        /// </summary>
        private void ContactPicked()
        {
            if (SelectedContact == null || SelectedContact <= 0)
                return;

            // First throws if no record in _contacts has this ID.
            var selectedContact = _contacts.First(x => x.ID == SelectedContact.Value);

            // Each contact type reads its own nested record and leaves the other two untouched.
            switch (selectedContact.ContactType)
            {
                case BookingContactType.Customer:

                    AddressLine1 = string.IsNullOrEmpty(selectedContact.Customer.AddressLine1) ? "N/A" : selectedContact.Customer.AddressLine1;
                    Postcode = string.IsNullOrEmpty(selectedContact.Customer.Postcode) ? "N/A" : selectedContact.Customer.Postcode;
                    DOB = selectedContact.Customer.Dob.HasValue ? selectedContact.Customer.Dob.Value.ToShortDateString() : "N/A";
                    Email = string.IsNullOrEmpty(selectedContact.Customer.EmailAddress) ? "N/A" : selectedContact.Customer.EmailAddress;

                    // Both numbers empty gives "N/A", both present gives "landline / mobile" (e.g.
                    // "A" and "B" become "A / B"), otherwise whichever is present; that combined
                    // text is what an SMS send uses.
                    if (string.IsNullOrEmpty(selectedContact.Customer.LandlineNumber) && string.IsNullOrEmpty(selectedContact.Customer.MobileNumber))
                        ContactNumber = "N/A";
                    else if (!string.IsNullOrEmpty(selectedContact.Customer.LandlineNumber) && !string.IsNullOrEmpty(selectedContact.Customer.MobileNumber))
                        ContactNumber = selectedContact.Customer.LandlineNumber + " / " + selectedContact.Customer.MobileNumber;
                    else if (!string.IsNullOrEmpty(selectedContact.Customer.LandlineNumber))
                        ContactNumber = selectedContact.Customer.LandlineNumber;
                    else if (!string.IsNullOrEmpty(selectedContact.Customer.MobileNumber))
                        ContactNumber = selectedContact.Customer.MobileNumber;

                    break;

                case BookingContactType.Driver:

                    AddressLine1 = string.IsNullOrEmpty(selectedContact.Driver.AddressLine1) ? "N/A" : selectedContact.Driver.AddressLine1;
                    Postcode = string.IsNullOrEmpty(selectedContact.Driver.Postcode) ? "N/A" : selectedContact.Driver.Postcode;
                    DOB = selectedContact.Driver.Dob.HasValue ? selectedContact.Driver.Dob.Value.ToShortDateString() : "N/A";
                    Email = string.IsNullOrEmpty(selectedContact.Driver.EmailAddress) ? "N/A" : selectedContact.Driver.EmailAddress;

                    if (string.IsNullOrEmpty(selectedContact.Driver.LandlineNumber) && string.IsNullOrEmpty(selectedContact.Driver.MobileNumber))
                        ContactNumber = "N/A";
                    else if (!string.IsNullOrEmpty(selectedContact.Driver.LandlineNumber) && !string.IsNullOrEmpty(selectedContact.Driver.MobileNumber))
                        ContactNumber = selectedContact.Driver.LandlineNumber + " / " + selectedContact.Driver.MobileNumber;
                    else if (!string.IsNullOrEmpty(selectedContact.Driver.LandlineNumber))
                        ContactNumber = selectedContact.Driver.LandlineNumber;
                    else if (!string.IsNullOrEmpty(selectedContact.Driver.MobileNumber))
                        ContactNumber = selectedContact.Driver.MobileNumber;

                    break;

                case BookingContactType.AuthorisedContact:

                    AddressLine1 = string.IsNullOrEmpty(selectedContact.AuthorisedContact.AddressLine1) ? "N/A" : selectedContact.AuthorisedContact.AddressLine1;
                    Postcode = string.IsNullOrEmpty(selectedContact.AuthorisedContact.Postcode) ? "N/A" : selectedContact.AuthorisedContact.Postcode;
                    // Authorised contacts have no date of birth here, so DOB is set to "N/A"
                    // directly.
                    DOB = "N/A";
                    Email = string.IsNullOrEmpty(selectedContact.AuthorisedContact.EmailAddress) ? "N/A" : selectedContact.AuthorisedContact.EmailAddress;

                    if (string.IsNullOrEmpty(selectedContact.AuthorisedContact.Landline) && string.IsNullOrEmpty(selectedContact.AuthorisedContact.Mobile))
                        ContactNumber = "N/A";
                    else if (!string.IsNullOrEmpty(selectedContact.AuthorisedContact.Landline) && !string.IsNullOrEmpty(selectedContact.AuthorisedContact.Mobile))
                        ContactNumber = selectedContact.AuthorisedContact.Landline + " / " + selectedContact.AuthorisedContact.Mobile;
                    else if (!string.IsNullOrEmpty(selectedContact.AuthorisedContact.Landline))
                        ContactNumber = selectedContact.AuthorisedContact.Landline;
                    else if (!string.IsNullOrEmpty(selectedContact.AuthorisedContact.Mobile))
                        ContactNumber = selectedContact.AuthorisedContact.Mobile;

                    break;

                // An unknown contact type keeps the details from the previous pick.
                default:

                    break;
            }
        }

        private void CloseRentalAgreementModal()
        {
            ShowRentalAgreementModal = false;
        }

        /// <summary>
        /// Sends the rental agreement for the booking to the chosen contact by the chosen method,
        /// passing a link built from the app's base URI plus "RentalAgreement".
        /// </summary>
        private async Task SaveRentalAgreement()
        {
            bool success = false;

            ZENBENOR.Base.DisplayLoadingSpinner();

            try
            {
                // Looks up the chosen method by Id; with nothing chosen no option matches, First
                // throws, the exception is logged and the form stays open.
                var communicationMethod = RentalAgreementCommunicationOptions.First(x => x.Id == RentalAgreementCommunicationOptionsSelectedID).DisplayValue;
                var communicationValue = "";

                // "N/A" is what ContactPicked writes for a missing value, so it counts as absent;
                // e.g. SMS with ContactNumber "N/A" leaves the value empty and sets
                // RentalAgreementError without calling the API.
                if (communicationMethod == "SMS" && ContactNumber != null && ContactNumber != "N/A")
                    communicationValue = ContactNumber;
                else if (communicationMethod == "Email" && Email != null && Email != "N/A")
                {
                    communicationValue = Email;
                }

                // Only a non-empty value reaches the API.
                if (!string.IsNullOrEmpty(communicationValue))
                    success = await ZENBENOR.API.ActionBar.SaveRentalAgreement(BookingID, communicationValue, communicationMethod, ZENBENOR.Nav.BaseUri + "RentalAgreement");
                else
                    RentalAgreementError = "The selected Customer doesn't have an approate value to send a message";
            }
            catch (Exception ex)
            {
                ex.Log();
            }
            finally
            {
                ZENBENOR.Base.CloseLoadingSpinner();
                // On failure the form stays open so another method or contact can be picked; only
                // success closes it and shows the saved notice.
                if (success)
                {
                    ShowRentalAgreementModal = false;
                    await ZENBENOR.Base.DisplaySaved();
                }
            }
        }

        /// <summary>
        /// Handler for the viewer's DocEditingCompletedEvent: records the saved file ID and opens
        /// the follow-up modal chosen by the _editDocProcess that EditTask stored.
        /// </summary>
        private void EditableDocCompleted(int fileID)
        {
            _editableDocFileID = fileID;

            switch (_editDocProcess)
            {
                case EditDocProcess.PreDelivery:
                case EditDocProcess.Collection:
                case EditDocProcess.SwapCollection:

                    // The three notification processes start from the address-book list, replacing
                    // any earlier MailingList.
                    MailingList = EmailAddresses.ToStringList();
                    ShowMailingListModal = true;
                    break;

                case EditDocProcess.RentalAgreement:
                    // Rental agreements go to the contact-based form; the file ID is not read on
                    // that path.
                    ShowRentalAgreementModal = true;
                    break;

                case EditDocProcess.CleintInvoiceRequest:
                    ShowMailingListModal = true;
                    break;

                // SubscriptionRentalAgreement has no case here, so no follow-up modal opens for
                // it.
                default:
                    break;
            }
        }

        /// <summary>
        /// Sends the edited file to MailingList with a subject and body chosen by _editDocProcess,
        /// together with the task ID; success reloads the list and raises TaskCompletedEvent.
        /// </summary>
        private async Task SendEditableDoc()
        {
            // An empty list stops here with the modal still open so recipients can be added.
            if (MailingList.Any() == false)
            {
                ZENBENOR.Base.ShowErrorMessage("Please provide who this Pre-Delivery is going to");
                return;
            }

            // Hidden before the await so Send cannot be pressed again while the request runs.
            ShowMailingListModal = false;
            ZENBENOR.Base.DisplayLoadingSpinner();

            var success = false;

            try
            {
                switch (_editDocProcess)
                {
                    case EditDocProcess.PreDelivery:
                        success = await ZENBENOR.API.ActionBar.SendEditableDocAsync(_editableDocFileID, MailingList, "ZENBENOR Pre-Delivery Notification", "Please find attached pre-delivery advice.", _editableDocTaskID);
                        break;

                    case EditDocProcess.Collection:
                        success = await ZENBENOR.API.ActionBar.SendEditableDocAsync(_editableDocFileID, MailingList, "ZENBENOR Collection Notification", "Please find attached collection advice.", _editableDocTaskID);
                        break;

                    case EditDocProcess.SwapCollection:
                        success = await ZENBENOR.API.ActionBar.SendEditableDocAsync(_editableDocFileID, MailingList, "ZENBENOR Swap Collection Notification", "Please find attached swap collection advice.", _editableDocTaskID);
                        break;

                    case EditDocProcess.RentalAgreement:
                        success = await ZENBENOR.API.ActionBar.SendEditableDocAsync(_editableDocFileID, MailingList, "ZENBENOR Rental Agreement Notification", "Please find attached Rental Agreement.", _editableDocTaskID);
                        break;
                    case EditDocProcess.CleintInvoiceRequest:
                        success = await ZENBENOR.API.ActionBar.SendEditableDocAsync(_editableDocFileID, MailingList, "ZENBENOR Client Invoice Request", "Please find attached client invoice request.", _editableDocTaskID);
                        break;

                    // A process without a case leaves success false and reports an error.
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                ex.Log();

                success = false;
            }
            finally
            {
                ZENBENOR.Base.CloseLoadingSpinner();

                // Refreshes _tasks after the send; the list modal itself is not reopened here.
                if (success)
                {
                    await LoadTaskManager();

                    await ZENBENOR.Base.DisplaySaved();
                }
                else
                    ZENBENOR.Base.ShowErrorMessage();
            }

            // Raised after the finally block, so listeners see the reloaded state; Model still
            // holds the task picked in EditTask, which supplies the booking and type.
            if (success && TaskCompletedEvent.HasDelegate)
                await TaskCompletedEvent.InvokeAsync(new TaskCompletedEventData
                {
                    BookingID = Model.BookingId,
                    TaskType = (TaskType)Model.TaskTypeId
                });
        }

        /// <summary>
        /// Clearing MailingList means a later invoice request, which is not seeded from the address
        /// book, starts with no recipients.
        /// </summary>
        private void CancelEditableDocSending()
        {
            ShowMailingListModal = false;
            MailingList = new();
        }

        #region Layout

        /// <summary>
        /// Renders the document viewer and five modals side by side; each modal's ShowModal is
        /// bound two ways to its own flag, and the handlers open and close them by setting those
        /// flags.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The viewer comes first and its reference is captured, which EditTask needs before it
            // can load a document.
            builder.OpenComponent<ZENBENOREditableDoc>(0);
            builder.AddAttribute(1, "DocEditingCompletedEvent", EventCallback.Factory.Create<int>(this, EditableDocCompleted));
            builder.AddComponentReferenceCapture(2, value => _editableDocViewer = (ZENBENOREditableDoc)value);
            builder.CloseComponent();

            builder.OpenComponent<ZENBENORModal>(3);
            builder.AddAttribute(4, "ShowCloseButton", false);
            builder.AddAttribute(5, "ShowModal", ShowTaskModal);
            // Closing the modal from inside goes through the ShowTaskModal setter, so the parent
            // is told as well.
            builder.AddAttribute(6, "ShowModalChanged", EventCallback.Factory.Create<bool>(this, value => ShowTaskModal = value));
            builder.AddAttribute(7, "HeaderContent", (RenderFragment)BuildTaskListHeader);
            builder.AddAttribute(8, "ModalContent", (RenderFragment)BuildTaskListContent);
            builder.AddAttribute(9, "FooterContent", (RenderFragment)BuildTaskListFooter);
            builder.CloseComponent();

            builder.OpenComponent<ZENBENORModal>(10);
            builder.AddAttribute(11, "ShowCloseButton", false);
            builder.AddAttribute(12, "HeaderText", "Add New Task");
            builder.AddAttribute(13, "ShowModal", ShowAddTaskModal);
            builder.AddAttribute(14, "ShowModalChanged", EventCallback.Factory.Create<bool>(this, value => ShowAddTaskModal = value));
            builder.AddAttribute(15, "ModalContent", (RenderFragment)BuildAddTaskContent);
            builder.AddAttribute(16, "FooterContent", (RenderFragment)BuildAddTaskFooter);
            builder.CloseComponent();

            builder.OpenComponent<ZENBENORModal>(17);
            builder.AddAttribute(18, "ShowCloseButton", false);
            builder.AddAttribute(19, "ShowModal", ShowEditTaskModal);
            builder.AddAttribute(20, "ShowModalChanged", EventCallback.Factory.Create<bool>(this, value => ShowEditTaskModal = value));
            builder.AddAttribute(21, "HeaderContent", (RenderFragment)BuildEditTaskHeader);
            builder.AddAttribute(22, "ModalContent", (RenderFragment)BuildEditTaskContent);
            builder.AddAttribute(23, "FooterContent", (RenderFragment)BuildEditTaskFooter);
            builder.CloseComponent();

            builder.OpenComponent<ZENBENORModal>(24);
            builder.AddAttribute(25, "HeaderText", "Mailing List");
            builder.AddAttribute(26, "ShowModal", ShowMailingListModal);
            builder.AddAttribute(27, "ShowModalChanged", EventCallback.Factory.Create<bool>(this, value => ShowMailingListModal = value));
            builder.AddAttribute(28, "ModalContent", (RenderFragment)BuildMailingListContent);
            builder.AddAttribute(29, "FooterContent", (RenderFragment)BuildMailingListFooter);
            builder.CloseComponent();

            builder.OpenComponent<ZENBENORModal>(30);
            builder.AddAttribute(31, "HeaderText", "Rental Agreement");
            builder.AddAttribute(32, "ShowModal", ShowRentalAgreementModal);
            builder.AddAttribute(33, "ShowModalChanged", EventCallback.Factory.Create<bool>(this, value => ShowRentalAgreementModal = value));
            builder.AddAttribute(34, "ModalContent", (RenderFragment)BuildRentalAgreementContent);
            builder.AddAttribute(35, "FooterContent", (RenderFragment)BuildRentalAgreementFooter);
            builder.CloseComponent();
        }

        /// <summary>
        /// Header fragment: the title on the left and the Add New Task button, which runs
        /// DisplayAddNewTask.
        /// </summary>
        private void BuildTaskListHeader(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "baseGrid taskListHeader");
            builder.AddMarkupContent(2, "<div style=\"text-align: left;\">Task List</div>");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "style", "text-align: right;");
            builder.OpenElement(5, "button");
            builder.AddAttribute(6, "class", "btn btn-outline-success");
            builder.AddAttribute(7, "aria-label", "Select to add a new task");
            builder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, DisplayAddNewTask));
            builder.AddAttribute(9, "role", "button");
            builder.AddContent(10, "Add New Task");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Renders the filter dropdown and one table row for each entry in Tasks.
        /// </summary>
        private void BuildTaskListContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "baseGrid");

            builder.OpenElement(2, "div");
            builder.OpenComponent<ZENBENORDropdown>(3);
            builder.AddAttribute(4, "Placeholder", "Filter");
            builder.AddAttribute(5, "Options", FilterTypes);
            builder.AddAttribute(6, "SelectionChanged", EventCallback.Factory.Create(this, FilterSelectionChanged));
            // Bound to SelectedFilter, which LoadTaskManager resets to All.
            builder.AddAttribute(7, "NonNullableValue", SelectedFilter);
            builder.AddAttribute(8, "NonNullableValueChanged", EventCallback.Factory.Create<int>(this, value => SelectedFilter = value));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(9, "table");
            builder.AddAttribute(10, "class", "table");
            builder.AddMarkupContent(11, "<thead><tr><th>Type</th><th style=\"width: 4vw;\">Set By</th><th>Set On</th><th>Due By</th><th>Notes</th><th></th></tr></thead>");
            builder.OpenElement(12, "tbody");

            // Rows reuse the same sequence numbers on each pass; with no keys set, Blazor matches
            // them by position when the filter changes.
            foreach (var task in Tasks)
            {
                builder.OpenElement(13, "tr");

                builder.OpenElement(14, "td");
                builder.AddAttribute(15, "class", "tableContentText tableBorder");
                builder.AddContent(16, task.TaskType.DisplayValue);
                builder.CloseElement();

                builder.OpenElement(17, "td");
                builder.AddAttribute(18, "class", "tableBorder");
                // Tasks with no SetById show an initials circle for "ZENBENOR" instead of a user's
                // name.
                if (task.SetById.HasValue)
                {
                    builder.OpenComponent<ZENBENORInitialCircle>(19);
                    builder.AddAttribute(20, "FullText", task.SetBy.DisplayName);
                    builder.CloseComponent();
                }
                else
                {
                    builder.OpenComponent<ZENBENORInitialCircle>(21);
                    builder.AddAttribute(22, "FullText", "ZENBENOR");
                    builder.CloseComponent();
                }
                builder.CloseElement();

                builder.OpenElement(23, "td");
                builder.AddAttribute(24, "class", "tableContentText tableBorder");
                builder.AddContent(25, task.SetStamp.ToDateTimeString());
                builder.CloseElement();

                builder.OpenElement(26, "td");
                builder.AddAttribute(27, "class", "tableContentText tableBorder");
                // A task without a due date shows a minus icon with a tooltip.
                if (task.DueDate.HasValue)
                    builder.AddContent(28, task.DueDate.Value.ToDateTimeString());
                else
                    builder.AddMarkupContent(29, "<span class=\"fal fa-minus\" title=\"No due date set\"></span>");
                builder.CloseElement();

                builder.OpenElement(30, "td");
                builder.AddAttribute(31, "class", "tableContentText tableBorder");
                builder.AddContent(32, task.Notes);
                builder.CloseElement();

                builder.OpenElement(33, "td");
                builder.AddAttribute(34, "class", "tableContentText tableContentEditButton");
                // Only tasks with neither stamp get the edit icon; completed tasks show who
                // completed them and the notes, and the rest show the removal details.
                if (task.CompeltedStamp == null && task.RemovedStamp == null)
                {
                    builder.OpenElement(35, "span");
                    builder.AddAttribute(36, "class", "fal fa-edit");
                    builder.AddAttribute(37, "title", "Edit Task");
                    builder.AddAttribute(38, "style", "cursor: pointer;");
                    // The lambda captures the foreach variable, which is a new variable on each
                    // pass, so each icon passes its own task's Id.
                    builder.AddAttribute(39, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => EditTask(task.Id)));
                    builder.CloseElement();
                }
                else if (task.CompeltedStamp.HasValue)
                {
                    builder.AddContent(40, "Completed by " + task.CompletedBy.DisplayName + " on " + task.CompeltedStamp.Value.ToDateTimeString());
                    builder.AddMarkupContent(41, "<br>");
                    builder.AddContent(42, task.CompletedNotes);
                }
                else
                {
                    builder.AddContent(43, "Removed by " + task.RemovedBy.DisplayName + " on " + task.RemovedStamp.Value.ToDateTimeString());
                    builder.AddMarkupContent(44, "<br>");
                    builder.AddContent(45, task.RemovedNotes);
                }
                builder.CloseElement();

                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Close only hides the list; the loaded tasks stay in memory for the next opening.
        /// </summary>
        private void BuildTaskListFooter(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.OpenElement(1, "button");
            builder.AddAttribute(2, "class", "btn btn-secondary");
            builder.AddAttribute(3, "aria-label", "Select to close task list");
            builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseTaskList));
            builder.AddAttribute(5, "role", "button");
            builder.AddContent(6, "Close");
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Fields shared by the add and edit forms, written into the caller's open element;
        /// sequence numbers 10 to 36 stay clear of the caller's own 0, 1 and 50 onward and of
        /// BuildErrors' 90 to 93.
        /// </summary>
        private void BuildTaskFields(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(10, "<div>Task Type:</div>");
            builder.OpenElement(11, "div");
            builder.OpenComponent<ZENBENORDropdown>(12);
            builder.AddAttribute(13, "Options", TaskTypes);
            builder.AddAttribute(14, "NonNullableValue", Model.TaskTypeId);
            builder.AddAttribute(15, "NonNullableValueChanged", EventCallback.Factory.Create<int>(this, value => Model.TaskTypeId = value));
            builder.CloseComponent();
            builder.CloseElement();

            builder.AddMarkupContent(16, "<div>Due Date:</div>");
            builder.OpenElement(17, "div");
            builder.OpenElement(18, "input");
            builder.AddAttribute(19, "type", "date");
            builder.AddAttribute(20, "class", "form-control");
            // The value uses yyyy-MM-dd, the format HTML date inputs exchange, and the binder
            // parses it back into DueDate with the same format.
            builder.AddAttribute(21, "value", BindConverter.FormatValue(DueDate, "yyyy-MM-dd", CultureInfo.InvariantCulture));
            builder.AddAttribute(22, "onchange", EventCallback.Factory.CreateBinder(this, (DateOnly? value) => DueDate = value, DueDate, "yyyy-MM-dd", CultureInfo.InvariantCulture));
            // Marks value as updated by the onchange binder, as @bind does, so the renderer knows
            // the browser has already changed it.
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(23, "<div>Due Time:</div>");
            builder.OpenElement(24, "div");
            builder.OpenElement(25, "input");
            builder.AddAttribute(26, "type", "time");
            builder.AddAttribute(27, "class", "form-control");
            builder.AddAttribute(28, "value", BindConverter.FormatValue(DueTime, "HH:mm:ss", CultureInfo.InvariantCulture));
            builder.AddAttribute(29, "onchange", EventCallback.Factory.CreateBinder(this, (TimeOnly? value) => DueTime = value, DueTime, "HH:mm:ss", CultureInfo.InvariantCulture));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(30, "<div>Notes:</div>");
            builder.OpenElement(31, "div");
            builder.OpenComponent<ZENBENORTextInput>(32);
            builder.AddAttribute(33, "InputType", ZENBENORTextInput.InputStyle.Textarea);
            builder.AddAttribute(34, "Lines", 4);
            builder.AddAttribute(35, "Value", Model.Notes);
            builder.AddAttribute(36, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Model.Notes = value));
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// Prints each message followed by a line break; nothing is rendered when the list is
        /// empty.
        /// </summary>
        private void BuildErrors(RenderTreeBuilder builder)
        {
            if (Errors.Any())
            {
                builder.OpenElement(90, "div");
                builder.AddAttribute(91, "style", "color: red;");
                foreach (var error in Errors)
                {
                    builder.AddContent(92, error);
                    builder.AddMarkupContent(93, "<br>");
                }
                builder.CloseElement();
            }
        }

        /// <summary>
        /// Add form: the shared fields plus any errors from the last save attempt.
        /// </summary>
        private void BuildAddTaskContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "baseGrid newTaskWrapper");

            BuildTaskFields(builder);

            BuildErrors(builder);

            builder.CloseElement();
        }

        /// <summary>
        /// Cancel runs CancelAddNewTask and Add runs AddNewTask, which validates before hiding this
        /// modal.
        /// </summary>
        private void BuildAddTaskFooter(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "baseGrid footerButtons");

            builder.OpenElement(2, "button");
            builder.AddAttribute(3, "class", "btn btn-outline-secondary");
            builder.AddAttribute(4, "aria-label", "Select to cancel new task");
            builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CancelAddNewTask));
            builder.AddAttribute(6, "role", "button");
            builder.AddContent(7, "Cancel");
            builder.CloseElement();

            builder.AddMarkupContent(8, "\r\n");

            builder.OpenElement(9, "button");
            builder.AddAttribute(10, "class", "btn btn-success");
            builder.AddAttribute(11, "aria-label", "Select to save new task");
            builder.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AddNewTask));
            builder.AddAttribute(13, "role", "button");
            builder.AddContent(14, "Add");
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Only a task with an Id above zero gets a header, showing its type and when it was set.
        /// </summary>
        private void BuildEditTaskHeader(RenderTreeBuilder builder)
        {
            if (Model != null && Model.Id > 0)
                builder.AddContent(0, "Editing " + Model.TaskType.DisplayValue + " task set on " + Model.SetStamp.ToDateTimeString());
        }

        /// <summary>
        /// Edit form: the shared fields, the update type dropdown, and a notes box for Remove or
        /// Complete that matches the selected type and re-renders when the selection changes.
        /// </summary>
        private void BuildEditTaskContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "baseGrid editTaskWrapper");

            BuildTaskFields(builder);

            builder.AddMarkupContent(50, "<div>Update Type:</div>");
            builder.OpenElement(51, "div");
            builder.OpenComponent<ZENBENORDropdown>(52);
            builder.AddAttribute(53, "Options", UpdateTypes);
            builder.AddAttribute(54, "Value", SelectedUpdateType);
            builder.AddAttribute(55, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => SelectedUpdateType = value));
            builder.CloseComponent();
            builder.CloseElement();

            // Remove (Id 1) shows RemovedNotes and Complete (Id 2) shows CompletedNotes; Edit
            // shows neither.
            if (SelectedUpdateType == (int)UpdateType.Remove)
            {
                builder.AddMarkupContent(56, "<div style=\"grid-column: span 2;\">Please provide notes for why this task is being canceled</div>");
                builder.OpenElement(57, "div");
                builder.AddAttribute(58, "style", "grid-column: span 2;");
                builder.OpenComponent<ZENBENORTextInput>(59);
                builder.AddAttribute(60, "InputType", ZENBENORTextInput.InputStyle.Textarea);
                builder.AddAttribute(61, "Lines", 4);
                builder.AddAttribute(62, "Value", Model.RemovedNotes);
                builder.AddAttribute(63, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Model.RemovedNotes = value));
                builder.CloseComponent();
                builder.CloseElement();
            }

            if (SelectedUpdateType == (int)UpdateType.Complete)
            {
                builder.AddMarkupContent(64, "<div style=\"grid-column: span 2;\">Please provide notes for completing this task</div>");
                builder.OpenElement(65, "div");
                builder.AddAttribute(66, "style", "grid-column: span 2;");
                builder.OpenComponent<ZENBENORTextInput>(67);
                builder.AddAttribute(68, "InputType", ZENBENORTextInput.InputStyle.Textarea);
                builder.AddAttribute(69, "Lines", 4);
                builder.AddAttribute(70, "Value", Model.CompletedNotes);
                builder.AddAttribute(71, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Model.CompletedNotes = value));
                builder.CloseComponent();
                builder.CloseElement();
            }

            BuildErrors(builder);

            builder.CloseElement();
        }

        private void BuildEditTaskFooter(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "baseGrid footerButtons");

            builder.OpenElement(2, "button");
            builder.AddAttribute(3, "class", "btn btn-outline-secondary");
            builder.AddAttribute(4, "aria-label", "Select to cancel edit task");
            builder.AddAttribute(5, "role", "button");
            builder.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CancelEditTask));
            builder.AddContent(7, "Cancel");
            builder.CloseElement();

            builder.AddMarkupContent(8, "\r\n");

            builder.OpenElement(9, "button");
            builder.AddAttribute(10, "class", "btn btn-success");
            builder.AddAttribute(11, "aria-label", "Select to save edit task");
            builder.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveUpdate));
            builder.AddAttribute(13, "role", "button");
            builder.AddContent(14, "Save");
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// The label text depends on _editDocProcess; processes without a case get an empty label.
        /// </summary>
        private void BuildMailingListContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "baseGrid");

            builder.OpenElement(2, "label");
            switch (_editDocProcess)
            {
                case EditDocProcess.PreDelivery:
                    builder.AddMarkupContent(3, "Add email recipients for the Pre-delivery to the list below:");
                    break;

                case EditDocProcess.Collection:
                    builder.AddMarkupContent(4, "Add email recipients for the Collection to the list below:");
                    break;

                case EditDocProcess.RentalAgreement:
                    builder.AddMarkupContent(5, "Add email recipients for the Rental Agreement to the list below:");
                    break;
            }
            builder.CloseElement();

            // The input receives MailingList and hands back a list that replaces it.
            builder.OpenComponent<ZENBENORMailingListInput>(6);
            builder.AddAttribute(7, "MailingList", MailingList);
            builder.AddAttribute(8, "MailingListChanged", EventCallback.Factory.Create<List<string>>(this, value => MailingList = value));
            builder.CloseComponent();

            builder.CloseElement();
        }

        private void BuildMailingListFooter(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "baseGrid footerButtons");

            builder.OpenElement(2, "button");
            builder.AddAttribute(3, "class", "btn btn-outline-secondary");
            builder.AddAttribute(4, "type", "button");
            builder.AddAttribute(5, "role", "button");
            builder.AddAttribute(6, "aria-label", "Select to cancel send the document");
            builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CancelEditableDocSending));
            builder.AddContent(8, "Cancel");
            builder.CloseElement();

            // No Send button for SubscriptionRentalAgreement, so for that process this modal can
            // only be cancelled.
            if (_editDocProcess != EditDocProcess.SubscriptionRentalAgreement)
            {
                builder.OpenElement(9, "button");
                builder.AddAttribute(10, "class", "btn btn-success");
                builder.AddAttribute(11, "type", "button");
                builder.AddAttribute(12, "role", "button");
                builder.AddAttribute(13, "aria-label", "Select to send the document");
                builder.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SendEditableDoc));
                builder.AddContent(15, "Send");
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        /// <summary>
        /// The contact and method fields appear only once the checkbox is true, with
        /// RentalAgreementError shown beneath them.
        /// </summary>
        private void BuildRentalAgreementContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "tableContentText");

            builder.AddMarkupContent(2, "<label>Does the customer want to recieve the rental agreement?</label>");
            builder.OpenComponent<ZENBENORCheckbox>(3);
            builder.AddAttribute(4, "NullableValue", UserWantsToReceiveRentalAgreement);
            builder.AddAttribute(5, "NullableValueChanged", EventCallback.Factory.Create<bool?>(this, value => UserWantsToReceiveRentalAgreement = value));
            builder.CloseComponent();

            if (UserWantsToReceiveRentalAgreement == true)
            {
                builder.AddMarkupContent(6, "<hr>");
                builder.AddMarkupContent(7, "<label>Who would the customer like the Rental Agreement to be sent to?</label>");

                builder.OpenElement(8, "div");
                builder.OpenComponent<ZENBENORDropdown>(9);
                builder.AddAttribute(10, "Options", Contacts);
                // Picking a contact runs ContactPicked, which reads SelectedContact, so it relies
                // on ValueChanged having written the value first.
                builder.AddAttribute(11, "SelectionChanged", EventCallback.Factory.Create(this, ContactPicked));
                builder.AddAttribute(12, "Value", SelectedContact);
                builder.AddAttribute(13, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => SelectedContact = value));
                builder.CloseComponent();
                builder.CloseElement();

                builder.AddMarkupContent(14, "<label>Communication Method:</label>");

                builder.OpenElement(15, "div");
                builder.OpenComponent<ZENBENORDropdown>(16);
                // The blank option lets RentalAgreementCommunicationOptionsSelectedID be null.
                builder.AddAttribute(17, "AddBlankOption", true);
                builder.AddAttribute(18, "Options", RentalAgreementCommunicationOptions);
                builder.AddAttribute(19, "Value", RentalAgreementCommunicationOptionsSelectedID);
                builder.AddAttribute(20, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => RentalAgreementCommunicationOptionsSelectedID = value));
                builder.CloseComponent();
                builder.CloseElement();

                if (!string.IsNullOrEmpty(RentalAgreementError))
                {
                    builder.OpenElement(21, "label");
                    builder.AddContent(22, RentalAgreementError);
                    builder.CloseElement();
                }
            }

            builder.CloseElement();
        }

        /// <summary>
        /// Cancel only hides the form; the chosen contact, method and details stay for the next
        /// opening.
        /// </summary>
        private void BuildRentalAgreementFooter(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");

            builder.OpenElement(1, "button");
            builder.AddAttribute(2, "class", "btn btn-outline-primary");
            builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseRentalAgreementModal));
            builder.AddContent(4, "Cancel");
            builder.CloseElement();

            builder.AddMarkupContent(5, "\r\n");

            builder.OpenElement(6, "button");
            builder.AddAttribute(7, "class", "btn btn-primary");
            builder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveRentalAgreement));
            builder.AddContent(9, "Submit");
            builder.CloseElement();

            builder.CloseElement();
        }

        #endregion
    }
}
