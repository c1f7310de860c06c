/*
 * Shows a modal dialog for sending an SMS about the cascaded booking, with the render tree written
 * by hand. The parent calls LoadSMS to fetch the booking's contacts into a dropdown that ends with
 * an extra "Other" entry whose id is -1. Picking a real contact copies its mobile number and locks
 * that field. Picking "Other" clears the number, unlocks it and adds an "Other Details" field.
 * SendSMS validates the form, hides the dialog, posts the message and reopens the dialog on
 * failure. Visibility is two-way bound through ShowSMS and ShowSMSChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using ZENBENOR.Client.Functions;
using ZENBENOR.Shared;
using static ZENBENOR.Shared.Functions.Enums;
using ZENBENOR.Shared.Models;

namespace ZENBENOR.Client.Controls.ActionBar
{
    [Authorize]
    public class Texter : ComponentBase
    {
        #region Web Properties

        [Inject] private global::ZENBENOR.Client.Functions.ZENBENOR ZENBENOR { get; set; }

        /// <summary>
        /// Supplied by an ancestor. LoadSMS uses it to fetch contacts and SendSMS stamps it on the
        /// message.
        /// </summary>
        [CascadingParameter] public int BookingID { get; set; }
        
        private bool _showSMS;
        
        [Parameter]
        public bool ShowSMS
        {
            get => _showSMS;
            set
            {
                // The callback fires only on a real change, so a parent writing back the same
                // value through its binding raises no further event.
                if (_showSMS == value) return;
                _showSMS = value;
                ShowSMSChanged.InvokeAsync(value);
            }
        }

        [Parameter]
        public EventCallback<bool> ShowSMSChanged { get; set; }

        #endregion

        #region C# Properties

        /// <summary>
        /// Added as a valueless attribute to every element this component builds. The literal
        /// markup strings below repeat the same name, so the two must change together for the
        /// scoped styles to keep matching.
        /// </summary>
        private const string Scope = "b-55qbtweu5i";

        /// <summary>
        /// Full contact records from the last LoadSMS. ContactChanged and SendSMS look up the
        /// mobile number and contact type here by ID, while Contacts holds only the dropdown
        /// options built from them.
        /// </summary>
        private List<ModelBookingContact> _contacts = new();

        private List<OptionValue> Contacts { get; set; } = new();
        private int? SelectedContact { get; set; }
        /// <summary>
        /// Starts read-only. Only the "Other" choice unlocks the number field.
        /// </summary>
        private bool MobileNumberDisabled { get; set; } = true;

        private Sm Model { get; set; } = new();

        /// <summary>
        /// Rebuilt on each SendSMS and cleared by Cancel. The dialog lists them in red when any
        /// exist.
        /// </summary>
        private List<string> Errors { get; set; } = new();

        #endregion

        #region Web Methods

        protected override async Task OnInitializedAsync()
        {
            await ZENBENOR.Base.Init();
        }

        /// <summary>
        /// The sequence numbers are fixed literals so that Blazor's diffing can match frames
        /// between renders. New frames need numbers not already used here.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ZENBENORModal>(0);
            builder.AddAttribute(1, "ShowCloseButton", false);
            builder.AddAttribute(2, "HeaderText", "SMS");
            builder.AddAttribute(3, "ShowModal", ShowSMS);
            // Closing the modal goes through the ShowSMS setter, so the parent is told through
            // ShowSMSChanged.
            builder.AddAttribute(4, "ShowModalChanged", EventCallback.Factory.Create<bool>(this, value => ShowSMS = value));
            builder.AddAttribute(5, "ModalContent", (RenderFragment)(content =>
            {
                content.OpenElement(6, "div");
                content.AddAttribute(7, "class", "baseGrid smsWrapper");
                content.AddAttribute(8, Scope);
                content.AddMarkupContent(9, "<div b-55qbtweu5i>To:</div>");

                content.OpenElement(10, "div");
                content.AddAttribute(11, Scope);
                content.OpenComponent<ZENBENORDropdown>(12);
                content.AddAttribute(13, "Options", Contacts);
                // ContactChanged reads SelectedContact, so it sees the new choice only once
                // ValueChanged has stored it.
                content.AddAttribute(14, "SelectionChanged", EventCallback.Factory.Create(this, ContactChanged));
                content.AddAttribute(15, "Value", SelectedContact);
                content.AddAttribute(16, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => SelectedContact = value));
                content.CloseComponent();
                content.CloseElement();

                content.AddMarkupContent(18, "<div b-55qbtweu5i>Mobile No:</div>");
                content.OpenElement(19, "div");
                content.AddAttribute(20, Scope);
                content.OpenComponent<ZENBENORTextInput>(21);
                content.AddAttribute(22, "Value", Model.ToNumber);
                content.AddAttribute(23, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Model.ToNumber = value));
                content.AddAttribute(24, "IsReadOnly", MobileNumberDisabled);
                content.AddAttribute(25, "IsReadOnlyChanged", EventCallback.Factory.Create<bool>(this, value => MobileNumberDisabled = value));
                content.CloseComponent();
                content.CloseElement();

                // The extra details row appears only while the "Other" sentinel is selected.
                if (SelectedContact.HasValue && SelectedContact.Value == -1)
                {
                    content.AddMarkupContent(26, "<div b-55qbtweu5i>Other Details:</div>");
                    content.OpenElement(27, "div");
                    content.AddAttribute(28, Scope);
                    content.OpenComponent<ZENBENORTextInput>(29);
                    content.AddAttribute(30, "Value", Model.OtherNumberInfo);
                    content.AddAttribute(31, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Model.OtherNumberInfo = value));
                    content.CloseComponent();
                    content.CloseElement();
                }

                content.OpenElement(32, "div");
                content.AddAttribute(33, "style", "grid-column: span 2;");
                content.AddAttribute(34, Scope);
                content.OpenComponent<ZENBENORTextInput>(35);
                content.AddAttribute(36, "InputType", ZENBENORTextInput.InputStyle.Textarea);
                content.AddAttribute(37, "Placeholder", "Message");
                content.AddAttribute(38, "Lines", 4);
                content.AddAttribute(39, "Value", Model.Message);
                content.AddAttribute(40, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Model.Message = value));
                content.CloseComponent();
                content.CloseElement();

                if (Errors.Any())
                {
                    content.AddMarkupContent(41, "<br b-55qbtweu5i>");
                    content.OpenElement(42, "div");
                    content.AddAttribute(43, "style", "color: red;");
                    content.AddAttribute(44, Scope);
                    foreach (var error in Errors)
                    {
                        content.AddContent(45, error);
                        content.AddMarkupContent(46, "<br b-55qbtweu5i>");
                    }
                    content.CloseElement();
                }

                content.CloseElement();
            }));
            builder.AddAttribute(47, "FooterContent", (RenderFragment)(footer =>
            {
                footer.OpenElement(48, "div");
                footer.AddAttribute(49, "class", "baseGrid footerButtons");
                footer.AddAttribute(50, Scope);

                footer.OpenElement(51, "button");
                footer.AddAttribute(52, "class", "btn btn-outline-secondary");
                footer.AddAttribute(53, "aria-label", "Select to cancel sending the SMS");
                footer.AddAttribute(54, "role", "button");
                footer.AddAttribute(55, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
                footer.AddAttribute(56, Scope);
                footer.AddContent(57, "Cancel");
                footer.CloseElement();

                footer.OpenElement(59, "button");
                footer.AddAttribute(60, "class", "btn btn-success");
                footer.AddAttribute(61, "aria-label", "Select to send SMS");
                footer.AddAttribute(62, "role", "button");
                footer.AddAttribute(63, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SendSMS));
                footer.AddAttribute(64, Scope);
                footer.AddContent(65, "Send SMS");
                footer.CloseElement();

                footer.CloseElement();
            }));
            builder.CloseComponent();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Fetches the contacts, turns them into options and appends the "Other" entry. It then
        /// starts a blank message. Any exception is logged, leaving the previous lists in place,
        /// and the spinner is closed in every case.
        /// </summary>
        public async Task LoadSMS()
        {
            ZENBENOR.Base.DisplayLoadingSpinner();
            try
            {
                _contacts = await ZENBENOR.API.ActionBar.GetBookingContactsAsync(BookingID);
                Contacts = _contacts.ToOVs();
                // The id -1 is the sentinel that ContactChanged, the render tree and SendSMS all
                // test for.
                Contacts.Add(new() {Id = -1, DisplayValue = "Other"});
                Model = new Sm();
                // The fresh message has no number, so no contact is shown picked for it.
                SelectedContact = null;
            }
            catch (Exception e)
            {
                e.Log();
            }
            finally
            {
                ZENBENOR.Base.CloseLoadingSpinner();
            }
        }

        #endregion

        #region C# Methods

        /// <summary>
        /// Does nothing when no contact is chosen. For the sentinel it empties and unlocks the
        /// number. For a real contact, for example ID 12, it copies the MobileNo of the record with
        /// ID 12 and locks the field. First throws if no record carries that ID.
        /// </summary>
        private void ContactChanged()
        {
            if (!SelectedContact.HasValue) return;
            if (SelectedContact.Value == -1)
            {
                Model.ToNumber = "";
                MobileNumberDisabled = false;
                return;
            }

            Model.ToNumber = _contacts.First(contact => contact.ID == SelectedContact.Value).MobileNo;
            MobileNumberDisabled = true;
        }

        /// <summary>
        /// SelectedContact is kept, but the message and its number are discarded. Reopening without
        /// LoadSMS therefore shows the old choice with an empty number.
        /// </summary>
        private void Cancel()
        {
            Model = new Sm();
            ShowSMS = false;
            Errors = new List<string>();
        }

        /// <summary>
        /// Every check runs before returning, so all missing fields show together. For example,
        /// with "Other" chosen, a number typed, but no details and no message, the result is "Other
        /// details required" and "No message text set".
        /// </summary>
        private async Task SendSMS()
        {
            Errors = new List<string>();

            if (!SelectedContact.HasValue) Errors.Add("No contact selected");
            if (string.IsNullOrEmpty(Model.ToNumber)) Errors.Add("No to number added");
            if (SelectedContact.HasValue && SelectedContact.Value == -1 &&
                string.IsNullOrEmpty(Model.OtherNumberInfo)) Errors.Add("Other details required");
            if (string.IsNullOrEmpty(Model.Message)) Errors.Add("No message text set");

            if (Errors.Any()) return;

            // The dialog closes before the send. The result is reported afterwards through
            // DisplaySaved or ShowErrorMessage, and a failed send shows the dialog again.
            ShowSMS = false;

            var success = false;
            ZENBENOR.Base.DisplayLoadingSpinner();
            try
            {
                // The lifted comparison is false for null and for the -1 sentinel, so First runs
                // only for real contact IDs. Only a Customer-type contact sets CustomerId.
                if (SelectedContact > 0 && _contacts.First(x => x.ID == SelectedContact).ContactType ==
                    BookingContactType.Customer)
                    Model.CustomerId = SelectedContact.Value;

                Model.BookingId = BookingID;
                success = await ZENBENOR.API.ActionBar.SendSMSAsync(Model);
            }
            catch (Exception e)
            {
                // A thrown exception counts as a failed send, the same as a false result.
                e.Log();
                success = false;
            }
            finally
            {
                ZENBENOR.Base.CloseLoadingSpinner();
                // Model is left untouched in both branches. On failure the reopened dialog
                // therefore still holds the user's input.
                if (success) await ZENBENOR.Base.DisplaySaved();
                else
                {
                    ShowSMS = true;
                    ZENBENOR.Base.ShowErrorMessage();
                }
            }
        }

        #endregion
    }
}
