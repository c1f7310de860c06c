/*
 * Builds, by hand, a row of icon buttons followed by four child dialogs (GDPR,
 * EditCustomerDetails, AuditTrailViewer, AuthContacts) wrapped in a cascading booking id. A click
 * or an Enter/Space keyup on an icon calls a method that has the captured child reference load its
 * data, then sets the flag that the next render passes to that child as its show parameter.
 * Children report that they closed through the Changed callbacks, which write the flags back here.
 * The child references are only assigned once a render has run, so the display methods depend on
 * BuildRenderTree having completed at least once.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.JSInterop;
using Newtonsoft.Json;
using ZENBENOR.Client.Functions;
using ZENBENOR.Shared;
using ZENBENOR.Shared.Models;
using System.Net.Http.Json;

namespace ZENBENOR.Client.Controls.Selrora
{
    [Authorize]
    public class Selrora : ComponentBase
    {
        /// <summary>
        /// This is added to every element as a valueless attribute, so the component's scoped CSS
        /// selectors match this hand-built markup.
        /// </summary>
        private const string CssScope = "b-rwma7x3x6e";

        [Inject] ZENBENOR.Client.Functions.ZENBENOR ZENBENOR { get; set; }
        [Parameter]
        public bool ShowActionBar
        {
            get { return _showActionBar; }
            set 
            {
                // Returning early when nothing changed means the Changed callback fires only on a
                // real change, so a parent binding with two-way syntax is not renotified each time
                // it sets the parameter again.
                if (_showActionBar == value)
                    return;

                _showActionBar = value;
                // The callback is started but not awaited, so the setter returns before the parent
                // has handled the change.
                ShowActionBarChanged.InvokeAsync(value);
            }
        }
        [Parameter]
        public EventCallback<bool> ShowActionBarChanged { get; set; }
        /// <summary>
        /// Switches the CSS class and tab index of every icon in BuildRenderTree.
        /// </summary>
        [Parameter]
        public bool ShowSelrora 
        { 
            get { return _showSelrora; }
            set 
            {
                if (_showSelrora == value)
                    return;

                _showSelrora = value;
                ShowSelroraChanged.InvokeAsync(value);
            } 
        }
        [Parameter]
        public EventCallback<bool> ShowSelroraChanged { get; set; }

        private bool _showActionBar = false;    
        private bool _showSelrora = false;
        private Booking Booking { get; set; } = new Booking();
        /// <summary>
        /// Stays 0 until SetBookingID is called, and is what the CascadingValue hands to the
        /// dialogs.
        /// </summary>
        private int BookingID { get; set; } = 0;
        private bool ShowGDPRModal { get; set; } = false;
        private bool ShowCustomerDetails { get; set; } = false;
        private GDPR _gdpr;
        private EditCustomerDetails _customerDetails;
        private AuditTrailViewer _auditTrail;
        private AuthContacts _authContacts;
        /// <summary>
        /// Null until the first render has captured the EditCustomerDetails reference.
        /// </summary>
        public EditCustomerDetails CustomerDetails { get { return _customerDetails; } }
        private bool ShowAuthContacts { get; set; } = false;
        public GDPR GDPR
        {
            get { return _gdpr; }
        }

        /// <summary>
        /// Closes the GDPR and customer dialogs so neither stays open for the previous booking, and
        /// rerenders so the dialogs get the new id through the cascading value.
        /// </summary>
        public async void SetBookingID(int id)
        {
            ShowGDPRModal = false;
            ShowCustomerDetails = false;
            BookingID = id;
            StateHasChanged();
        }
        /// <summary>
        /// Loading happens before the flag is set, so the modal shows with its data already
        /// fetched. The flag only reaches the child on the rerender Blazor runs after the event
        /// handler finishes.
        /// </summary>
        public async Task DisplayGDPRModalAsync() 
        {
            await _gdpr.Load();
            ShowGDPRModal = true; 
        }
        public async Task DisplayGDPRModalAsyncKeyboardInput(KeyboardEventArgs e)
        {
            // KeyboardEvent.code is "Space" for the spacebar and "Enter" for the main Enter key.
            // Numpad Enter reports "NumpadEnter", so it does not match.
            if(e.Code == "Enter" || e.Code == "Space") 
                await DisplayGDPRModalAsync();
        }
        public async Task DisplayCustomerDetails() 
        { 
            // This toggles the dialog. A first click opens it and loads the data, a second click
            // hides it without loading.
            ShowCustomerDetails = !ShowCustomerDetails;
            if (ShowCustomerDetails)
            {
                await _customerDetails.Load();
            }
        }
        public async Task DisplayCustomerDetailsKeyboardInput(KeyboardEventArgs e)
        {
            if (e.Code == "Enter" || e.Code == "Space")
                await DisplayCustomerDetails();
        }

        /// <summary>
        /// No show flag is kept for the audit trail. Showing is left to the child's LoadAndShow.
        /// </summary>
        private async Task DisplayAuditTrail()
        {
            await _auditTrail.LoadAndShow();
        }
        private async Task DisplayAuditTrailKeyboardInput(KeyboardEventArgs e)
        {
            if (e.Code == "Enter" || e.Code == "Space")
                await DisplayAuditTrail();
        }
        /// <summary>
        /// Follows the same load-then-show order as the GDPR modal.
        /// </summary>
        private async Task DisplayAuthContacts()
        { 
            await _authContacts.LoadAuthContacts();
            ShowAuthContacts = true;   
        }
        private async Task DisplayAuthContactsKeyboardInput(KeyboardEventArgs e)
        {
            if (e.Code == "Enter" || e.Code == "Space")
                await DisplayAuthContacts();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // For example, with ShowSelrora false the first icon gets class "fal fa-user-check
            // selroraHide" and tabindex -1, which takes every icon out of Tab navigation.
            string visibility = ShowSelrora ? "selroraShow" : "selroraHide";
            int tabIndex = ShowSelrora ? 0 : -1;

            // Sequence numbers are fixed literals so Blazor's diff can match each element across
            // renders. They must stay constant and not be computed.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "selroraWrapper");
            builder.AddAttribute(2, CssScope);

            builder.OpenElement(3, "span");
            builder.AddAttribute(4, "class", "fal fa-user-check " + visibility);
            builder.AddAttribute(5, "title", "Authorised Contacts");
            builder.AddAttribute(6, "tabindex", tabIndex);
            builder.AddAttribute(7, "aria-label", "Authorised Contacts");
            builder.AddAttribute(8, "role", "button");
            builder.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, DisplayAuthContacts));
            builder.AddAttribute(10, CssScope);
            // Sequence 70 is taken here, so a new attribute or element needs a number not already
            // used anywhere in 0–70.
            builder.AddAttribute(70, "onkeyup", EventCallback.Factory.Create<KeyboardEventArgs>(this, DisplayAuthContactsKeyboardInput));
            builder.CloseElement();
            builder.AddMarkupContent(11, "\r\n    ");

            builder.OpenElement(12, "span");
            builder.AddAttribute(13, "class", "fal fa-edit " + visibility);
            builder.AddAttribute(14, "title", "Field Updates");
            builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, DisplayAuditTrail));
            builder.AddAttribute(16, "onkeyup", EventCallback.Factory.Create<KeyboardEventArgs>(this, DisplayAuditTrailKeyboardInput));
            builder.AddAttribute(17, "tabindex", tabIndex);
            builder.AddAttribute(18, "aria-label", "Field Updates");
            builder.AddAttribute(19, "role", "button");
            builder.AddAttribute(20, CssScope);
            builder.CloseElement();
            builder.AddMarkupContent(21, "\r\n    ");

            builder.OpenElement(22, "span");
            builder.AddAttribute(23, "class", "fal fa-fingerprint " + visibility + " ");
            builder.AddAttribute(24, "title", "GDPR Info");
            builder.AddAttribute(25, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, DisplayGDPRModalAsync));
            builder.AddAttribute(26, "onkeyup", EventCallback.Factory.Create<KeyboardEventArgs>(this, DisplayGDPRModalAsyncKeyboardInput));
            builder.AddAttribute(27, "tabindex", tabIndex);
            builder.AddAttribute(28, "aria-label", "GDPR Info");
            builder.AddAttribute(29, "role", "button");
            builder.AddAttribute(30, CssScope);
            builder.CloseElement();
            builder.AddMarkupContent(31, "\r\n    ");

            builder.OpenElement(32, "span");
            builder.AddAttribute(33, "class", "fal fa-address-card " + visibility);
            builder.AddAttribute(34, "title", "Client Info");
            builder.AddAttribute(35, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, DisplayCustomerDetails));
            builder.AddAttribute(36, "onkeyup", EventCallback.Factory.Create<KeyboardEventArgs>(this, DisplayCustomerDetailsKeyboardInput));
            builder.AddAttribute(37, "tabindex", tabIndex);
            builder.AddAttribute(38, "aria-label", "Client Info");
            builder.AddAttribute(39, "role", "button");
            builder.AddAttribute(40, CssScope);
            builder.CloseElement();
            builder.AddMarkupContent(41, "\r\n    ");

            // This icon has a title, tabindex and role, but no onclick or onkeyup handler is
            // attached.
            builder.OpenElement(42, "span");
            builder.AddAttribute(43, "class", "fal fa-comment-alt-smile " + visibility);
            builder.AddAttribute(44, "title", "Selrora");
            builder.AddAttribute(45, "tabindex", tabIndex);
            builder.AddAttribute(46, "aria-label", "Selrora");
            builder.AddAttribute(47, "role", "button");
            builder.AddAttribute(48, CssScope);
            builder.CloseElement();

            builder.CloseElement();
            builder.AddMarkupContent(49, "\r\n\r\n");

            // Descendants that declare a cascading int parameter receive BookingID. After
            // SetBookingID rerenders, the new value flows down to them.
            builder.OpenComponent<CascadingValue<int>>(50);
            builder.AddAttribute(51, "Value", BookingID);
            builder.AddAttribute(52, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<GDPR>(53);
                content.AddAttribute(54, "ShowModal", ShowGDPRModal);
                // Writing the child's reported value back keeps ShowGDPRModal in step. Without it,
                // after the dialog closes itself the parent would still hold true and pass it
                // again on the next render.
                content.AddAttribute(55, "ShowModalChanged", EventCallback.Factory.Create<bool>(this, value => ShowGDPRModal = value));
                // The capture runs after the child is rendered, which is when _gdpr stops being
                // null.
                content.AddComponentReferenceCapture(56, reference => _gdpr = (GDPR)reference);
                content.CloseComponent();
                content.AddMarkupContent(57, "\r\n    ");

                content.OpenComponent<EditCustomerDetails>(58);
                content.AddAttribute(59, "ShowCustomerDetails", ShowCustomerDetails);
                // Keeps ShowCustomerDetails correct when the dialog closes itself, so the next
                // toggle in DisplayCustomerDetails opens it rather than closing it.
                content.AddAttribute(60, "ShowCustomerDetailsChanged", EventCallback.Factory.Create<bool>(this, value => ShowCustomerDetails = value));
                content.AddComponentReferenceCapture(61, reference => _customerDetails = (EditCustomerDetails)reference);
                content.CloseComponent();
                content.AddMarkupContent(62, "\r\n    ");

                // This child gets no parameters here, only the cascading id and a captured
                // reference, because LoadAndShow drives its visibility.
                content.OpenComponent<AuditTrailViewer>(63);
                content.AddComponentReferenceCapture(64, reference => _auditTrail = (AuditTrailViewer)reference);
                content.CloseComponent();
                content.AddMarkupContent(65, "\r\n    ");

                content.OpenComponent<AuthContacts>(66);
                content.AddAttribute(67, "ShowAuthContacts", ShowAuthContacts);
                // Like the other dialogs, closing AuthContacts from inside writes false back, so
                // the next DisplayAuthContacts call sets it to true again and the dialog shows.
                content.AddAttribute(68, "ShowAuthContactsChanged", EventCallback.Factory.Create<bool>(this, value => ShowAuthContacts = value));
                content.AddComponentReferenceCapture(69, reference => _authContacts = (AuthContacts)reference);
                content.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
