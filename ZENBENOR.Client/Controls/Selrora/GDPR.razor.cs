/*
 * Renders a modal for recording a GDPR identity check against one contact of a booking, and for
 * reviewing the booking's earlier checks. Load fetches the booking, its logs and its contacts.
 * Picking a contact runs ContactPicked, which fills the display strings. The user then answers a
 * YES/NO per field, and Save validates the answers, stamps the chosen contact's ID into Log, posts
 * it and appends the returned log to Booking.Gdprlogs. Booking, Log and the display strings are
 * shared state that the render methods read on every render, so the form shows real data only
 * after Load has run. UpdateCustomer lets a caller push in a customer that Load keeps if it
 * matches the fetched booking.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Authorization;
using ZENBENOR.Client.Functions;
using ZENBENOR.Shared;
using ZENBENOR.Shared.Functions;
using ZENBENOR.Shared.Models;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using System.Linq;
using Microsoft.AspNetCore.Components.Forms;
using BookingContactType = ZENBENOR.Shared.Functions.Enums.BookingContactType;

namespace ZENBENOR.Client.Controls.Selrora
{
    /// <summary>
    /// The markup is built by hand in BuildRenderTree rather than from Razor, so every element and
    /// markup string must carry CssScope itself.
    /// </summary>
    [Authorize]
    public class GDPR : ComponentBase
    {
        /// <summary>
        /// This is added as a valueless attribute on every element and inside each raw markup
        /// string, so the selectors of the component's isolated stylesheet match this hand-built
        /// output.
        /// </summary>
        private const string CssScope = "b-ye6ch2xngn";

        /// <summary>
        /// Entry point for the shared UI helpers (Base for spinners and message boxes) and for the
        /// server calls under API.
        /// </summary>
        [Inject]
        private ZENBENOR.Client.Functions.ZENBENOR ZENBENOR { get; set; }

        /// <summary>
        /// Backing field, so the setter can compare the old and new values before notifying.
        /// </summary>
        private bool _showModal;

        /// <summary>
        /// Two-way bindable with ShowModalChanged; Close and Save hide the modal by assigning false
        /// here, which also tells the parent.
        /// </summary>
        [Parameter]
        public bool ShowModal
        {
            get { return _showModal; }
            set
            {
                // Assigning the same value does nothing, so the callback fires only on a real
                // change and a parent echoing the value back does not notify again.
                if (_showModal == value) return;
                _showModal = value;
                ShowModalChanged.InvokeAsync(value);
            }
        }

        [Parameter]
        public EventCallback<bool> ShowModalChanged { get; set; }
        /// <summary>
        /// Supplied by an ancestor; Load fetches anything only when this is above zero.
        /// </summary>
        [CascadingParameter] public int BookingID { get; set; }
        /// <summary>
        /// Starts as an empty Booking so the render methods have an object before Load replaces it.
        /// </summary>
        public Booking Booking { get; set; } = new Booking();

        /// <summary>
        /// When true, the logs table is rendered; ToggleGDPRLogsAsync flips it and reloads the logs
        /// on opening.
        /// </summary>
        public bool ShowGDPRLogs { get; set; } = false;

        /// <summary>
        /// Full contact models returned for the booking; Save and ContactPicked look up the chosen
        /// entry here by matching ID against SelectedContact.
        /// </summary>
        private List<ModelBookingContact> _contacts = new List<ModelBookingContact>();
        /// <summary>
        /// The answers currently being collected; Close, Load and the end of every Save replace it
        /// with a fresh instance.
        /// </summary>
        public Gdprlog Log { get; set; } = new Gdprlog();

        /// <summary>
        /// Dropdown options derived from _contacts by ToOVs in Load.
        /// </summary>
        private List<OptionValue> Contacts { get; set; } = new List<OptionValue>();

        /// <summary>
        /// Null until the user picks someone; ValidateForm refuses to save while it is null.
        /// </summary>
        private int? SelectedContact { get; set; } = null;

        /// <summary>
        /// Display-only values set by ContactPicked ("N/A" when the source is empty) and cleared to
        /// null by Load.
        /// </summary>
        private string AddressLine1 { get; set; }
        private string Postcode { get; set; }
        private string DOB { get; set; }
        private string Email { get; set; }
        private string ContactNumber { get; set; }

        /// <summary>
        /// Cancel handler: hides the modal and discards any answers given so far.
        /// </summary>
        private void Close()
        {
            ShowModal = false;
            Log = new Gdprlog();
        }

        /// <summary>
        /// Posts the answers as a new GDPR log for the booking and the selected contact, then shows
        /// a saved message only if the call succeeded.
        /// </summary>
        private async Task Save()
        {
            bool success = false;
            // ValidateForm returns true when something is missing, so true here means the form is
            // incomplete.
            if (ValidateForm())
            {
                ZENBENOR.Base.ShowMessageBox("Please complete all YES/NO answers");
                return;
            }

            // Hides the modal and re-renders before the spinner and the awaited call, so the
            // dialog is gone while saving.
            ShowModal = false;
            StateHasChanged();
            ZENBENOR.Base.DisplayLoadingSpinner();
            try
            {
                Log.BookingId = Booking.Id;
                // If no contact in _contacts has the selected ID, First throws; the catch logs it,
                // success stays false and no saved message appears.
                var contact = _contacts.First(x => x.ID == SelectedContact);
                // Exactly one of the three ID fields is set, according to the contact's type; a
                // type outside these cases leaves all three unset.
                switch (contact.ContactType)
                {
                    case BookingContactType.Customer:
                        Log.CustomerId = contact.ID;
                        break;
                    case BookingContactType.Driver:
                        Log.DriverId = contact.ID;
                        break;
                    case BookingContactType.AuthorisedContact:
                        Log.AuthorisedContactId = contact.ID;
                        break;
                }
                // The server returns the created log, and that is the one added locally, so the
                // table and the "last log" line show it without refetching.
                var CreatedLog = await ZENBENOR.API.Selrora.SaveGDPRLog(Log);
                Booking.Gdprlogs.Add(CreatedLog);
                success = true;
            }
            catch (Exception ex) {
                Ext.Log(ex);
                success = false;
            }
            finally
            {
                // Runs on success and failure alike, so the spinner always closes and a failed
                // save also clears the answers.
                ZENBENOR.Base.CloseLoadingSpinner();
                Log = new Gdprlog();
                if (success)
                    await ZENBENOR.Base.DisplaySaved();
            }
        }

        /// <summary>
        /// Flips the logs view; on opening, it refetches the booking's logs so the table reflects
        /// the server's current list.
        /// </summary>
        private async Task ToggleGDPRLogsAsync()
        {
            try
            {
                ShowGDPRLogs = !ShowGDPRLogs;
                if (ShowGDPRLogs)
                {
                    ZENBENOR.DisplayLoadingSpinner();
                    // Replaces the whole list, so logs added locally by Save are superseded by the
                    // server's copy.
                    Booking.Gdprlogs = await ZENBENOR.API.Selrora.GetGDPRLogsForBooking(Booking.Id);
                }
            }
            catch (Exception ex) { Ext.Log(ex); }
            finally
            {
                ZENBENOR.CloseLoadingSpinner();
            }
        }

        /// <summary>
        /// Sorts ascending by CreatedStamp and takes the last one, giving the newest log, or null
        /// when there are none; for example, with stamps at 09:00 and 14:00 the 14:00 log is
        /// returned.
        /// </summary>
        private Gdprlog? GetLatestGDPRLog()
        {
            return Booking.Gdprlogs.OrderBy(x => x.CreatedStamp).LastOrDefault();
        }

        /// <summary>
        /// Reads SuccessfulCheck as already set: false gives "Partial" and true gives "Successful".
        /// </summary>
        private string GetLogStatusString(Gdprlog log)
        {
            if (!log.SuccessfulCheck.Value) return "Partial";
            return "Successful";
        }

        /// <summary>
        /// Resets the form and, for a positive BookingID, reloads the booking, its logs and its
        /// contacts, then clears any previous selection and the display values.
        /// </summary>
        public async Task Load()
        {
            Log = new Gdprlog();
            if (BookingID > 0)
            {
                ZENBENOR.Base.DisplayLoadingSpinner();
                try
                {
                    // The logs are fetched separately right after, so Booking.Gdprlogs always
                    // holds the dedicated logs call's result.
                    Booking = await ZENBENOR.API.BookingManagement.GetBookingAsync(BookingID);
                    Booking.Gdprlogs = await ZENBENOR.API.Selrora.GetGDPRLogsForBooking(Booking.Id);
                    // If cached customer is not null, check db fetched customer isnt same as cached, plak the initial one in
                    if (_cachedCustomer != null)
                    {
                        // Compared with ?., so a booking with no customer never matches and drops
                        // the cache.
                        if (_cachedCustomer.Id == Booking.Customer?.Id)
                            Booking.Customer = _cachedCustomer;
                        else
                            _cachedCustomer = null;
                    }
                    // The contacts come from a separate endpoint keyed on BookingID, and the
                    // dropdown options are rebuilt from them.
                    _contacts = await ZENBENOR.API.ActionBar.GetBookingContactsAsync(BookingID);
                    Contacts = _contacts.ToOVs();
                    // Clears the selection and the display values so nothing from a previous
                    // booking or contact is shown or saved.
                    SelectedContact = null;
                    AddressLine1 = null;
                    Postcode = null;
                    DOB = null;
                    Email = null;
                    ContactNumber = null;
                    // Requests a render, since Load may be called by a parent rather than from an
                    // event of this component.
                    StateHasChanged();
                }
                catch (Exception ex) { Ext.Log(ex); }
                finally
                {
                    ZENBENOR.CloseLoadingSpinner();
                }
            }
        }

        /// <summary>
        /// Fills the five display strings from whichever contact is selected; it relies on
        /// SelectedContact already holding the new choice, and it returns without change for null
        /// or non-positive IDs.
        /// </summary>
        private void ContactPicked()
        {
            if (SelectedContact == null || SelectedContact <= 0) return;

            var contact = _contacts.First(x => x.ID == SelectedContact.Value);
            switch (contact.ContactType)
            {
                case BookingContactType.Customer:
                    // Each missing value shows as "N/A", so the operator can still answer the
                    // check for it.
                    AddressLine1 = string.IsNullOrEmpty(contact.Customer.AddressLine1) ? "N/A" : contact.Customer.AddressLine1;
                    Postcode = string.IsNullOrEmpty(contact.Customer.Postcode) ? "N/A" : contact.Customer.Postcode;
                    DOB = contact.Customer.Dob.HasValue ? contact.Customer.Dob.Value.ToShortDateString() : "N/A";
                    Email = string.IsNullOrEmpty(contact.Customer.EmailAddress) ? "N/A" : contact.Customer.EmailAddress;

                    // Phone rule, repeated for each type: both numbers empty gives "N/A", both
                    // present join as "landline / mobile" (for example "0123 / 0777"), and
                    // otherwise whichever one exists is shown.
                    if (string.IsNullOrEmpty(contact.Customer.LandlineNumber) && string.IsNullOrEmpty(contact.Customer.MobileNumber)) ContactNumber = "N/A";
                    else if (!string.IsNullOrEmpty(contact.Customer.LandlineNumber) && !string.IsNullOrEmpty(contact.Customer.MobileNumber)) ContactNumber = $"{contact.Customer.LandlineNumber} / {contact.Customer.MobileNumber}";
                    else if (!string.IsNullOrEmpty(contact.Customer.LandlineNumber)) ContactNumber = contact.Customer.LandlineNumber;
                    else ContactNumber = contact.Customer.MobileNumber;
                    break;
                case BookingContactType.Driver:
                    AddressLine1 = string.IsNullOrEmpty(contact.Driver.AddressLine1) ? "N/A" : contact.Driver.AddressLine1;
                    Postcode = string.IsNullOrEmpty(contact.Driver.Postcode) ? "N/A" : contact.Driver.Postcode;
                    DOB = contact.Driver.Dob.HasValue ? contact.Driver.Dob.Value.ToShortDateString() : "N/A";
                    Email = string.IsNullOrEmpty(contact.Driver.EmailAddress) ? "N/A" : contact.Driver.EmailAddress;
                    // Same fallback rules as the customer branch, reading the driver's fields.
                    if (string.IsNullOrEmpty(contact.Driver.LandlineNumber) && string.IsNullOrEmpty(contact.Driver.MobileNumber)) ContactNumber = "N/A";
                    else if (!string.IsNullOrEmpty(contact.Driver.LandlineNumber) && !string.IsNullOrEmpty(contact.Driver.MobileNumber)) ContactNumber = $"{contact.Driver.LandlineNumber} / {contact.Driver.MobileNumber}";
                    else if (!string.IsNullOrEmpty(contact.Driver.LandlineNumber)) ContactNumber = contact.Driver.LandlineNumber;
                    else ContactNumber = contact.Driver.MobileNumber;
                    break;
                case BookingContactType.AuthorisedContact:
                    AddressLine1 = string.IsNullOrEmpty(contact.AuthorisedContact.AddressLine1) ? "N/A" : contact.AuthorisedContact.AddressLine1;
                    Postcode = string.IsNullOrEmpty(contact.AuthorisedContact.Postcode) ? "N/A" : contact.AuthorisedContact.Postcode;
                    // No date of birth is read for an authorised contact, so it always shows
                    // "N/A".
                    DOB = "N/A";
                    Email = string.IsNullOrEmpty(contact.AuthorisedContact.EmailAddress) ? "N/A" : contact.AuthorisedContact.EmailAddress;
                    // Uses the authorised contact's Landline and Mobile fields, with the same
                    // combining rule as the other branches.
                    if (string.IsNullOrEmpty(contact.AuthorisedContact.Landline) && string.IsNullOrEmpty(contact.AuthorisedContact.Mobile)) ContactNumber = "N/A";
                    else if (!string.IsNullOrEmpty(contact.AuthorisedContact.Landline) && !string.IsNullOrEmpty(contact.AuthorisedContact.Mobile)) ContactNumber = $"{contact.AuthorisedContact.Landline} / {contact.AuthorisedContact.Mobile}";
                    else if (!string.IsNullOrEmpty(contact.AuthorisedContact.Landline)) ContactNumber = contact.AuthorisedContact.Landline;
                    else ContactNumber = contact.AuthorisedContact.Mobile;
                    break;
            }
        }

        /// <summary>
        /// Returns true if any of the six YES/NO answers is still null or no contact is chosen, and
        /// false only when all seven are set.
        /// </summary>
        private bool ValidateForm()
        {
            if (Log.FirstLineOfAddressCheck == null) return true;
            if (Log.PostcodeCheck == null) return true;
            if (Log.Dobcheck == null) return true;
            if (Log.EmailAddressCheck == null) return true;
            if (Log.ContactNumberCheck == null) return true;
            if (Log.SuccessfulCheck == null) return true;
            if (SelectedContact == null) return true;
            return false;
        }

        /// <summary>
        /// Customer pushed in through UpdateCustomer; Load keeps it in place of the fetched one
        /// only while the IDs match.
        /// </summary>
        private Customer _cachedCustomer = null;
        /// <summary>
        /// Ignores null and customers with Id 0, then sets the customer on the current booking
        /// immediately and remembers it for the next Load.
        /// </summary>
        public void UpdateCustomer(Customer c)
        {
            if (c == null) return;
            if (c.Id == 0) return;
            Booking.Customer = c;
            _cachedCustomer = c;
        }

        /// <summary>
        /// Wraps everything in ZENBENORModal; the body and footer are passed as RenderFragments
        /// built by the methods below.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ZENBENORModal>(0);
            builder.AddAttribute(1, "HeaderText", "Log GDPR");
            builder.AddAttribute(2, "ShowCloseButton", false);
            builder.AddAttribute(3, "ShowModal", ShowModal);
            // Routes changes from the modal through the ShowModal setter, so the parent's
            // ShowModalChanged is raised too.
            builder.AddAttribute(4, "ShowModalChanged", EventCallback.Factory.Create<bool>(this, value => ShowModal = value));
            builder.AddAttribute(5, "ModalContent", (RenderFragment)BuildModalContent);
            builder.AddAttribute(6, "FooterContent", (RenderFragment)BuildFooterContent);
            builder.CloseComponent();
        }

        private void BuildModalContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "baseGrid gdprWrapper");
            builder.AddAttribute(2, CssScope);
            // Raw markup is not processed for scoping, so CssScope is interpolated into each tag
            // by hand.
            builder.AddMarkupContent(3, $"<div class=\"handlerAlert\" style=\"grid-column: span 3;\" {CssScope}><label {CssScope}>Please advise the contact that the call is being recorded!</label></div>");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, CssScope);
            // The consent icon is drawn only when the booking has a customer; the wrapper div is
            // emitted either way to keep its grid cell.
            if (Booking.Customer != null)
            {
                builder.AddMarkupContent(6, $"<label {CssScope}>Consent:&nbsp;&nbsp; </label>");
                builder.OpenElement(7, "span");
                builder.AddAttribute(8, "class", "fas fa-mail-bulk");
                // The icon is deep pink when MarketingConsent is true and grey otherwise.
                builder.AddAttribute(9, "style", "color: " + (Booking.Customer.MarketingConsent ? "Deeppink" : "grey") + ";");
                builder.AddAttribute(10, CssScope);
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.AddMarkupContent(11, $"<div style=\"grid-column: span 3;\" {CssScope}>Who is the GDPR being done against?</div>");
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "style", "grid-column: span 3;");
            builder.AddAttribute(14, CssScope);
            builder.OpenComponent<ZENBENORDropdown>(15);
            builder.AddAttribute(16, "Options", Contacts);
            // Selecting an option also runs ContactPicked to refresh the display values for the
            // new contact.
            builder.AddAttribute(17, "SelectionChanged", EventCallback.Factory.Create(this, ContactPicked));
            builder.AddAttribute(18, "Value", SelectedContact);
            builder.AddAttribute(19, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => SelectedContact = value));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(20, $"<hr style=\"grid-column: span 3;\" {CssScope}>");

            // Each row gets its own outer sequence number (21 to 25), and AddCheckRow opens a
            // region under it, so the rows' inner sequence numbers can repeat.
            AddCheckRow(builder, 21, "First Line Of Address:", AddressLine1, Log.FirstLineOfAddressCheck, value => Log.FirstLineOfAddressCheck = value);
            AddCheckRow(builder, 22, "Postcode:", Postcode, Log.PostcodeCheck, value => Log.PostcodeCheck = value);
            AddCheckRow(builder, 23, "Date Of Birth: ", DOB, Log.Dobcheck, value => Log.Dobcheck = value);
            AddCheckRow(builder, 24, "Email Address: ", Email, Log.EmailAddressCheck, value => Log.EmailAddressCheck = value);
            AddCheckRow(builder, 25, "Contact Number:", ContactNumber, Log.ContactNumberCheck, value => Log.ContactNumberCheck = value);

            builder.AddMarkupContent(26, $"<hr style=\"grid-column: span 3;\" {CssScope}>");
            builder.AddMarkupContent(27, $"<label {CssScope}>Did the contact fully complete the GDPR?: </label>");
            // Answer to the overall completion question; it becomes SuccessfulCheck and decides
            // "Partial" versus "Successful" in the history.
            builder.OpenComponent<ZENBENORYesNoRadio>(28);
            builder.AddAttribute(29, "Value", Log.SuccessfulCheck);
            builder.AddAttribute(30, "ValueChanged", EventCallback.Factory.Create<bool?>(this, value => Log.SuccessfulCheck = value));
            builder.CloseComponent();
            builder.AddMarkupContent(31, $"<div {CssScope}></div>");

            builder.AddMarkupContent(32, $"<label style=\"grid-column: span 3;\" {CssScope}>Notes:</label>");
            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "style", "grid-column:span 1;");
            builder.AddAttribute(35, CssScope);
            builder.OpenComponent<ZENBENORTextInput>(36);
            builder.AddAttribute(37, "InputType", ZENBENORTextInput.InputStyle.Textarea);
            builder.AddAttribute(38, "Value", Log.Notes);
            builder.AddAttribute(39, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Log.Notes = value));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(40, $"<div {CssScope}></div><hr style=\"grid-column: span 3\" {CssScope}>");

            // Shown only when at least one log exists.
            var latestLog = GetLatestGDPRLog();
            if (latestLog != null)
            {
                builder.OpenElement(41, "p");
                builder.AddAttribute(42, "class", "handlerInstruction");
                builder.AddAttribute(43, CssScope);
                builder.AddContent(44, "Last GDPR log was ");
                builder.AddContent(45, GetLogStatusString(latestLog));
                builder.AddContent(46, ". Done on ");
                builder.AddContent(47, latestLog.CreatedStamp.ToShortDateString());
                builder.AddContent(48, " at ");
                builder.AddContent(49, latestLog.CreatedStamp.ToShortTimeString());
                builder.AddContent(50, " by ");
                builder.AddContent(51, latestLog.CreatedBy.DisplayName);
                builder.CloseElement();
            }

            builder.OpenElement(52, "div");
            builder.AddAttribute(53, "style", "grid-column: span 3;");
            builder.AddAttribute(54, CssScope);
            builder.OpenElement(55, "button");
            builder.AddAttribute(56, "class", "btn btn-outline-primary ZENBENORCtaButtonSecondary");
            // The button label and its aria-label both follow ShowGDPRLogs.
            builder.AddAttribute(57, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleGDPRLogsAsync));
            builder.AddAttribute(58, "role", "button");
            builder.AddAttribute(59, "aria-label", "Select to " + (ShowGDPRLogs ? "Hide" : "Show") + " the GDPR logs");
            builder.AddAttribute(60, CssScope);
            builder.AddContent(61, ShowGDPRLogs ? "Hide" : "Show");
            builder.AddContent(62, " Logs");
            builder.CloseElement();
            builder.CloseElement();

            if (ShowGDPRLogs)
            {
                // When the list is empty, a message is shown instead of the table.
                if (Booking.Gdprlogs.Count() > 0)
                {
                    builder.OpenElement(63, "table");
                    builder.AddAttribute(64, "class", "table");
                    builder.AddAttribute(65, "style", "grid-column:span 3;");
                    builder.AddAttribute(66, CssScope);
                    builder.AddMarkupContent(67, $"<thead {CssScope}><tr {CssScope}><th {CssScope}>Stamp</th><th {CssScope}>Created By</th><th {CssScope}>Checks</th><th {CssScope}>Checked Against</th><th {CssScope}>Notes</th></tr></thead>");
                    builder.OpenElement(68, "tbody");
                    builder.AddAttribute(69, CssScope);
                    // Newest first, the reverse of GetLatestGDPRLog's sort.
                    foreach (var log in Booking.Gdprlogs.OrderByDescending(x => x.CreatedStamp))
                    {
                        builder.OpenElement(70, "tr");
                        builder.AddAttribute(71, CssScope);

                        builder.OpenElement(72, "td");
                        builder.AddAttribute(73, CssScope);
                        builder.AddContent(74, log.CreatedStamp.ToShortDateString());
                        builder.AddContent(75, " - ");
                        builder.AddContent(76, log.CreatedStamp.ToShortTimeString());
                        builder.CloseElement();

                        builder.OpenElement(77, "td");
                        builder.AddAttribute(78, CssScope);
                        builder.OpenComponent<ZENBENORInitialCircle>(79);
                        builder.AddAttribute(80, "FullText", log.CreatedBy.DisplayName);
                        builder.CloseComponent();
                        builder.CloseElement();

                        builder.OpenElement(81, "td");
                        builder.AddAttribute(82, CssScope);
                        // Save only posts logs whose answers are all set, and these rows read each
                        // answer with .Value.
                        AddCheckIcon(builder, 83, "fal fa-address-book ", log.FirstLineOfAddressCheck.Value, "First Line Of Address");
                        AddCheckIcon(builder, 84, "fal fa-map-pin ", log.PostcodeCheck.Value, "Postcode");
                        AddCheckIcon(builder, 85, "fal fa-calendar-alt ", log.Dobcheck.Value, "DOB");
                        AddCheckIcon(builder, 86, "fal fa-at ", log.EmailAddressCheck.Value, "Email");
                        AddCheckIcon(builder, 87, "fal fa-phone ", log.ContactNumberCheck.Value, "Tel");
                        builder.CloseElement();

                        builder.OpenElement(88, "td");
                        builder.AddAttribute(89, CssScope);
                        // Whoever the check was done against is shown by the first ID present,
                        // checked in the order customer, driver, authorised contact; a dash is
                        // shown when none is set.
                        if (log.CustomerId.HasValue)
                            builder.AddMarkupContent(90, $"<span class=\"fal fa-user successfulCheck\" title=\"Customer\" {CssScope}></span>");
                        else if (log.DriverId.HasValue)
                            builder.AddMarkupContent(91, $"<span class=\"fal fa-steering-wheel successfulCheck\" title=\"Driver\" {CssScope}></span>");
                        else if (log.AuthorisedContactId.HasValue)
                            builder.AddMarkupContent(92, $"<span class=\"fal fa-user-check successfulCheck\" title=\"Authorised Contact\" {CssScope}></span>");
                        else
                            builder.AddMarkupContent(93, $"<span class=\"fal fa-minus\" {CssScope}></span>");
                        builder.CloseElement();

                        builder.OpenElement(94, "td");
                        builder.AddAttribute(95, CssScope);
                        builder.AddContent(96, log.Notes);
                        builder.CloseElement();

                        builder.CloseElement();
                    }
                    builder.CloseElement();
                    builder.CloseElement();
                }
                else
                {
                    builder.AddMarkupContent(97, $"<p class=\"handlerInstruction\" {CssScope}>There are no Logs for this booking</p>");
                }
            }
            builder.CloseElement();
        }

        /// <summary>
        /// Emits a label, the contact's display value and a YES/NO radio that writes its answer
        /// back through setCheck into Log.
        /// </summary>
        private void AddCheckRow(RenderTreeBuilder builder, int sequence, string label, string value, bool? check, Action<bool?> setCheck)
        {
            // The region gives this call its own sequence space, so the fixed numbers 0 to 7
            // inside stay stable for diffing across several calls.
            builder.OpenRegion(sequence);
            builder.AddMarkupContent(0, $"<label {CssScope}>{label}</label>");
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "labelFont");
            builder.AddAttribute(3, CssScope);
            builder.AddContent(4, value);
            builder.CloseElement();
            builder.OpenComponent<ZENBENORYesNoRadio>(5);
            builder.AddAttribute(6, "Value", check);
            builder.AddAttribute(7, "ValueChanged", EventCallback.Factory.Create<bool?>(this, setCheck));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Emits one icon whose class marks the check as passed or failed; iconClass ends with a
        /// space, so "fal fa-at " plus a pass becomes "fal fa-at successfulCheck".
        /// </summary>
        private void AddCheckIcon(RenderTreeBuilder builder, int sequence, string iconClass, bool passed, string title)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "span");
            builder.AddAttribute(1, "class", iconClass + (passed ? "successfulCheck" : "failedCheck"));
            builder.AddAttribute(2, "title", title);
            builder.AddAttribute(3, CssScope);
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Footer with Cancel (Close) and Save (Save) buttons.
        /// </summary>
        private void BuildFooterContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "baseGrid footerButtons");
            builder.AddAttribute(2, CssScope);

            builder.OpenElement(3, "button");
            builder.AddAttribute(4, "class", "btn btn-outline-secondary");
            builder.AddAttribute(5, "aria-label", "Select to cancel call log");
            builder.AddAttribute(6, "role", "button");
            // Cancel only hides the modal and resets Log; nothing is sent to the server.
            builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
            builder.AddAttribute(8, CssScope);
            builder.AddContent(9, "Cancel");
            builder.CloseElement();

            builder.OpenElement(10, "button");
            builder.AddAttribute(11, "class", "btn btn-success ZENBENORCtaButton");
            builder.AddAttribute(12, "aria-label", "Select to save call log");
            builder.AddAttribute(13, "role", "button");
            // Save performs its own validation and shows a message box instead of saving when an
            // answer is missing.
            builder.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Save));
            builder.AddAttribute(15, CssScope);
            builder.AddContent(16, "Save");
            builder.CloseElement();

            builder.CloseElement();
        }
    }
}
