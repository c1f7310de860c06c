/*
 * Renders a draggable, minimisable modal form that logs a phone call against the booking given by
 * the cascading BookingID, asking about GDPR, call direction, success, the contact spoken to and
 * free-text notes. The notes live in a JavaScript editor mounted in the element with id
 * CallLogEditor: the component sets it up when visibility changes, reads it on save, clears it on
 * reset, and takes edits back through UpdateNotes. Load fills the contact choices from the API.
 * Save validates, maps the chosen contact to one of three id fields by its contact type, posts the
 * model, and then either resets the form or reopens it with its entries.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using ZENBENOR.Shared;
using static ZENBENOR.Shared.Functions.Enums;
using ZENBENOR.Shared.Models;
using CallLogModel = ZENBENOR.Shared.Models.CallLog;

namespace ZENBENOR.Client.Controls.ActionBar
{
    /// <summary>
    /// Form state sits in component fields that are bound two-way by the render code, so every
    /// answer survives hiding, minimising and a failed save until ResetData replaces it.
    /// </summary>
    [Authorize]
    public class CallLog : ComponentBase
    {
        [Inject] private Functions.ZENBENOR ZENBENOR { get; set; } = default!;
        [CascadingParameter] public int BookingID { get; set; }
        /// <summary>
        /// The setter returns early when the value is unchanged, so the editor init call and
        /// ShowCallLogChanged fire only on a real change, on hiding as well as showing. Neither
        /// call is awaited, so the setter returns before they complete.
        /// </summary>
        [Parameter] public bool ShowCallLog
        {
            get
            {
                return _showCallLog;
            }
            set
            {
                if (_showCallLog == value)
                    return;

                _showCallLog = value;
                ZENBENOR.JS.InvokeVoidAsync("initCallLogQuill", "CallLogEditor");
                ShowCallLogChanged.InvokeAsync(value);
            }
        }
        [Parameter] public EventCallback<bool> ShowCallLogChanged { get; set; }
        [Parameter] public EventCallback CallLogMinimized { get; set; }

        private CallLogModel Model { get; set; } = new();
        /// <summary>
        /// Save looks up the picked contact's ContactType in this list by ID, so it must match the
        /// Contacts options built from it in Load.
        /// </summary>
        private List<ModelBookingContact> _contacts = new();
        private List<OptionValue> CallDirections { get; set; } = new();
        private List<OptionValue> Contacts { get; set; } = new();
        private bool GDPRComplete { get; set; }
        /// <summary>
        /// Null means nothing is chosen yet, and -1 means the added Other option, for which a typed
        /// name is required.
        /// </summary>
        private int? SelectedContact { get; set; }
        /// <summary>
        /// The four Missing flags are set only by Validate; they turn the matching labels red, and
        /// Save stops while any of them is true.
        /// </summary>
        private bool DirectionMissing { get; set; }
        private bool NotesMissing { get; set; }
        private bool WhoCallWithMissing { get; set; }
        private bool SuccessfulMissing { get; set; }
        private bool _showCallLog;

        protected override async Task OnInitializedAsync()
        {
            await ZENBENOR.Base.Init();
            // These ids become Model.DirectionId; 0 stays the unselected value, which Validate
            // reports as missing.
            CallDirections.Add(new OptionValue { Id = 95, DisplayValue = "Inbound" });
            CallDirections.Add(new OptionValue { Id = 96, DisplayValue = "Outbound" });
        }
        public async Task Load()
        {
            ZENBENOR.Base.DisplayLoadingSpinner();
            try
            {
                // If the call throws, Contacts keeps its previous value and no Other option is
                // added; the finally block closes the spinner either way.
                _contacts = await ZENBENOR.API.ActionBar.GetBookingContactsAsync(BookingID);
                Contacts = Ext.ToOVs(_contacts);
                // Other goes after the booking contacts and carries -1 as its id.
                Contacts.Add(new OptionValue { Id = -1, DisplayValue = "Other" });
            }
            catch (Exception ex)
            {
                Ext.Log(ex);
            }
            finally
            {
                ZENBENOR.Base.CloseLoadingSpinner();
            }
        }
        private async Task ResetData()
        {
            // A fresh model drops every answer; BookingId has to be set again on it afterwards.
            Model = new();
            await ZENBENOR.JS.InvokeVoidAsync("clearCallLogQuill");
            Model.BookingId = BookingID;
            DirectionMissing = false;
            NotesMissing = false;
            WhoCallWithMissing = false;
            SuccessfulMissing = false;
            SelectedContact = null;
            GDPRComplete = false;
        }
        private async Task Close()
        {
            // The dialog is hidden while the confirmation is asked; any answer other than yes,
            // null included, shows it again with its entries intact.
            ShowCallLog = false;
            bool? result = await ZENBENOR.Base.ShowYesNoModal("Are you sure you want to cancel this call log? Your data will NOT be saved!");

            if (result is true)
            {
                await ResetData();
            }
            else
            {
                ShowCallLog = true;
            }
        }
        private void Minimize()
        {
            // Hiding without ResetData keeps all entries, so reopening continues the same call
            // log; the parent is told only if it bound a handler.
            ShowCallLog = false;
            if (CallLogMinimized.HasDelegate)
                CallLogMinimized.InvokeAsync();
        }
        private async Task Save()
        {
            // The editor content is read first because Model.Notes otherwise changes only when the
            // editor calls UpdateNotes.
            Model.Notes = await ZENBENOR.JS.InvokeAsync<string>("getCallLogQuillContent");
            Validate();

            // Returning here leaves the dialog open, with the red labels that Validate just set.
            if (DirectionMissing || NotesMissing || WhoCallWithMissing || SuccessfulMissing)
                return;
            ShowCallLog = false;
            ZENBENOR.Base.DisplayLoadingSpinner();
            bool success = false;
            try
            {
                // A save again after a failed one sends only the contact now picked.
                Model.AuthroisedContactId = Model.DriverId = Model.CustomerId = null;
                // For Other (-1) no contact id is set, and the typed name in CommunicationWith is
                // sent. For any other id, First throws if no contact has that ID, and the catch
                // block treats it as a failed save. Example: a Driver contact with ID 12 gives
                // DriverId 12, AuthroisedContactId and CustomerId null, and CommunicationWith "".
                if (SelectedContact != -1)
                {
                    switch (_contacts.First(x => x.ID == SelectedContact).ContactType)
                    {
                        case BookingContactType.AuthConsignee:
                            Model.AuthroisedContactId = SelectedContact;
                            break;
                        case BookingContactType.Driver:
                            Model.DriverId = SelectedContact;
                            break;
                        case BookingContactType.ShippingPOC:
                            Model.CustomerId = SelectedContact;
                            break;
                        // A contact type not listed leaves all three ids null but still clears
                        // CommunicationWith below.
                        default:
                            break;
                    }
                    Model.CommunicationWith = "";
                }
                // Set again here, since the cascading BookingID may have changed after the last
                // ResetData.
                Model.BookingId = BookingID;
                success = await ZENBENOR.API.ActionBar.LogCallAsync(Model);
            }
            catch (Exception ex)
            {
                Ext.Log(ex);
                success = false;
            }
            finally
            {
                // The form and the editor are cleared once the save succeeded; a failed save
                // shows the dialog again with its entries, so it can be saved again.
                if (success)
                    await ResetData();
                else
                    ShowCallLog = true;
                // The spinner is closed before the saved or error message appears, and only after
                // the form has been reset or reopened.
                ZENBENOR.Base.CloseLoadingSpinner();
                if (success)
                    await ZENBENOR.Base.DisplaySaved();
                else
                    ZENBENOR.Base.ShowErrorMessage();
            }
        }

        private void Validate()
        {
            // DirectionId 0 means no direction was chosen. Example: DirectionId 0, Notes "",
            // Succesful null, SelectedContact -1 and CommunicationWith null set all four flags
            // true.
            DirectionMissing = Model.DirectionId == 0;
            NotesMissing = string.IsNullOrEmpty(Model.Notes);
            SuccessfulMissing = !Model.Succesful.HasValue;

            // A typed name is checked only for Other; a listed contact passes on its own.
            if (!SelectedContact.HasValue)
            {
                WhoCallWithMissing = true;
            }
            else if (SelectedContact.Value == -1 && string.IsNullOrEmpty(Model.CommunicationWith))
            {
                WhoCallWithMissing = true;
            }
            else
            {
                WhoCallWithMissing = false;
            }
        }

        /// <summary>
        /// Called from JavaScript when the editor content changes. StateHasChanged is needed
        /// because a call from JavaScript does not re-render the component by itself, and the Notes
        /// label colour depends on the new flags.
        /// </summary>
        [JSInvokable]
        public async Task UpdateNotes(string notes)
        {
            Model.Notes = notes;
            Validate();
            StateHasChanged();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The sequence numbers are fixed per call site, so Blazor can match attributes and
            // elements between renders when it diffs them.
            builder.OpenComponent<ZENBENORModal>(0);
            builder.AddAttribute(1, "HeaderText", "Call Log");
            builder.AddAttribute(2, "ShowCloseButton", false);
            builder.AddAttribute(3, "Draggable", true);
            builder.AddAttribute(4, "ShowMinimizeButton", true);
            builder.AddAttribute(5, "MinimizeEvent", EventCallback.Factory.Create(this, Minimize));
            builder.AddAttribute(6, "ShowModal", ShowCallLog);
            // Changes to visibility from inside the modal go through the ShowCallLog setter, so
            // the parent and the editor init are notified the same way.
            builder.AddAttribute(7, "ShowModalChanged", EventCallback.Factory.Create<bool>(this, value => ShowCallLog = value));
            builder.AddAttribute(8, "ModalContent", (RenderFragment)BuildModalContent);
            builder.AddAttribute(9, "FooterContent", (RenderFragment)BuildFooterContent);
            builder.CloseComponent();
        }

        private void BuildModalContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "baseGrid callLogWrapper");
            // Static markup, rendered the same on every render.
            builder.AddMarkupContent(2, "<div class=\"gdprInfo\"><span class=\"fas fa-exclamation-circle\" style=\"color: deeppink;\"></span> Please minimise this call log and complete GDPR first.</div>");
            builder.AddMarkupContent(3, "<div class=\"questions\">Has GDPR been completed?</div>");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "answer");
            builder.OpenComponent<ZENBENORYesNoRadio>(6);
            // GDPRComplete is not checked by Validate; it only decides whether a Save button
            // appears when the call was successful.
            builder.AddAttribute(7, "NonNullableValue", GDPRComplete);
            builder.AddAttribute(8, "NonNullableValueChanged", EventCallback.Factory.Create<bool>(this, value => GDPRComplete = value));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "questions");
            builder.AddAttribute(11, "style", "color: " + (DirectionMissing ? "red" : "default"));
            builder.AddContent(12, "Is the call inbound or outbound?");
            builder.CloseElement();

            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "answer");
            builder.OpenComponent<ZENBENORDropdown>(15);
            builder.AddAttribute(16, "Options", CallDirections);
            // Validate runs on each direction change, so the label turns red or clears without
            // waiting for a save attempt.
            builder.AddAttribute(17, "SelectionChanged", EventCallback.Factory.Create(this, Validate));
            builder.AddAttribute(18, "NonNullableValue", Model.DirectionId);
            builder.AddAttribute(19, "NonNullableValueChanged", EventCallback.Factory.Create<int>(this, value => Model.DirectionId = value));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "questions");
            builder.AddAttribute(22, "style", "color: " + (SuccessfulMissing ? "red" : "default"));
            builder.AddContent(23, "Was the call successful?");
            builder.CloseElement();

            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "answer");
            builder.OpenComponent<ZENBENORYesNoRadio>(26);
            builder.AddAttribute(27, "HandleInput", EventCallback.Factory.Create(this, Validate));
            builder.AddAttribute(28, "Value", Model.Succesful);
            builder.AddAttribute(29, "ValueChanged", EventCallback.Factory.Create<bool?>(this, value => Model.Succesful = value));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "questions");
            builder.AddAttribute(32, "style", "color: " + (WhoCallWithMissing ? "red" : "default"));
            builder.AddContent(33, "Who did you talk to?");
            builder.CloseElement();

            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "class", "answer");
            builder.OpenComponent<ZENBENORDropdown>(36);
            builder.AddAttribute(37, "Options", Contacts);
            builder.AddAttribute(38, "HandleInput", EventCallback.Factory.Create(this, Validate));
            builder.AddAttribute(39, "Value", SelectedContact);
            builder.AddAttribute(40, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => SelectedContact = value));
            builder.CloseComponent();
            builder.CloseElement();

            // The name prompt and text box exist only while Other is selected; their sequence
            // numbers 41 to 50 stay reserved, so diffing stays stable when they come and go.
            if (SelectedContact.HasValue && SelectedContact.Value == -1)
            {
                builder.OpenElement(41, "div");
                builder.AddAttribute(42, "class", "questions");
                builder.AddAttribute(43, "style", "color: " + (WhoCallWithMissing ? "red" : "default"));
                builder.AddContent(44, "Please provide the name of who you talked to");
                builder.CloseElement();

                builder.OpenElement(45, "div");
                builder.AddAttribute(46, "class", "answer");
                builder.OpenComponent<ZENBENORTextInput>(47);
                builder.AddAttribute(48, "HandleInput", EventCallback.Factory.Create(this, Validate));
                builder.AddAttribute(49, "Value", Model.CommunicationWith);
                builder.AddAttribute(50, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Model.CommunicationWith = value));
                builder.CloseComponent();
                builder.CloseElement();
            }

            builder.OpenElement(51, "div");
            builder.AddAttribute(52, "class", "sectionEndStart");
            builder.AddAttribute(53, "style", "color: " + (NotesMissing ? "red" : "default"));
            builder.AddContent(54, "Notes:");
            builder.CloseElement();
            // An empty element, left as static markup, into which the JavaScript editor is mounted
            // by id; the init, read and clear calls all depend on this id.
            builder.AddMarkupContent(55, "<div class=\"CallLogQuillEditor\" id=\"CallLogEditor\"></div>");
            builder.CloseElement();
        }

        private void BuildFooterContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "baseGrid footerButtons");

            builder.OpenElement(2, "button");
            builder.AddAttribute(3, "class", "btn btn-outline-secondary");
            builder.AddAttribute(4, "role", "button");
            builder.AddAttribute(5, "aria-label", "Select to cancel call log");
            builder.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
            builder.AddContent(7, "Cancel");
            builder.CloseElement();

            // Save appears when the call is marked unsuccessful, or when it is marked successful
            // and GDPR is answered yes; with success unanswered, or successful without GDPR, only
            // Cancel can be used.
            if (Model.Succesful.HasValue)
            {
                if (Model.Succesful.Value && GDPRComplete)
                {
                    builder.OpenElement(8, "button");
                    builder.AddAttribute(9, "class", "btn btn-success");
                    builder.AddAttribute(10, "role", "button");
                    builder.AddAttribute(11, "aria-label", "Select to save call log");
                    builder.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Save));
                    builder.AddContent(13, "Save");
                    builder.CloseElement();
                }
                else if (!Model.Succesful.Value)
                {
                    builder.OpenElement(14, "button");
                    builder.AddAttribute(15, "class", "btn btn-success");
                    builder.AddAttribute(16, "role", "button");
                    builder.AddAttribute(17, "aria-label", "Select to save call log");
                    builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Save));
                    builder.AddContent(19, "Save");
                    builder.CloseElement();
                }
            }
            else
            {
                // An empty div takes the place of the Save button in the footer grid.
                builder.AddMarkupContent(20, "<div></div>");
            }

            builder.CloseElement();
        }
    }
}
