/*
 * Blazor component that shows the authorised contacts of the cascaded BookingID in one modal and
 * edits a single contact in a second modal, building its render tree by hand. A parent calls
 * LoadAuthContacts, which fetches the contacts and the relationship options and then opens the
 * list modal. Add or Edit hides the list and opens the edit modal on a fresh or cloned contact.
 * Save sends that contact to the API, merges the returned record into the sorted list and reopens
 * the list. ShowAuthContacts is two-way bound, so every internal change to it is reported to the
 * parent through ShowAuthContactsChanged.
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
using ZENBENOR.Shared.Models;

namespace ZENBENOR.Client.Controls.Selrora
{
    [Authorize]
    public class AuthContacts : ComponentBase
    {
        /// <summary>
        /// Attribute name added to every element this component renders, so that its scoped styles
        /// match; AddAttribute with only a name renders it as a valueless attribute.
        /// </summary>
        private const string CssScope = "b-wna8d2ntei";
        /// <summary>
        /// Icon markup is emitted raw through AddMarkupContent, which bypasses AddAttribute, so the
        /// scope attribute is written into each string by hand.
        /// </summary>
        private const string DashIcon = "<span class=\"fal fa-minus\" b-wna8d2ntei></span>";
        private const string TickIcon = "<span class=\"fal fa-check faGreen\" b-wna8d2ntei></span>";
        private const string CrossIcon = "<span class=\"fal fa-times faRed\" b-wna8d2ntei></span>";

        private bool _showAuthContacts;

        [Inject]
        private global::ZENBENOR.Client.Functions.ZENBENOR ZENBENOR { get; set; }

        [CascadingParameter]
        public int BookingID { get; set; }

        [Parameter]
        public bool ShowAuthContacts
        {
            get => _showAuthContacts;
            // Raises ShowAuthContactsChanged only on a real change, so a parent that binds and
            // writes the same value back does not start another round of notifications. Internal
            // assignments such as the one in LoadAuthContacts also reach the parent this way.
            set
            {
                if (_showAuthContacts == value) return;
                _showAuthContacts = value;
                ShowAuthContactsChanged.InvokeAsync(value);
            }
        }

        [Parameter]
        public EventCallback<bool> ShowAuthContactsChanged { get; set; }

        /// <summary>
        /// Kept sorted by forename, then surname, after every load and save; the list table renders
        /// it in this order.
        /// </summary>
        private List<AuthorisedContact> Contacts { get; set; } = new();
        /// <summary>
        /// Working copy bound to the edit form; it is replaced with a new instance whenever editing
        /// ends, so no edits carry over to the next open.
        /// </summary>
        private AuthorisedContact EditContact { get; set; } = new();
        private bool ShowEditModal { get; set; }
        private List<OptionValue> Relationships { get; set; } = new();

        protected override async Task OnInitializedAsync()
        {
            // Awaited before the first render, so the Base helpers used by the load and save paths
            // are initialised.
            await ZENBENOR.Base.Init();
        }

        /// <summary>
        /// Called from outside the component. A null response becomes an empty list, so rendering
        /// can call Any() safely. Example sort: Ann Smith, Bob Able, Ann Jones becomes Ann Jones,
        /// Ann Smith, Bob Able. On an exception the error is logged and shown, and Contacts keeps
        /// its earlier value. The finally block still closes the spinner and opens the list modal,
        /// so the modal also appears after a failure.
        /// </summary>
        public async Task LoadAuthContacts()
        {
            ZENBENOR.Base.DisplayLoadingSpinner();
            try
            {
                Contacts = await ZENBENOR.API.Selrora.GetAuthContactsAsync(BookingID);
                if (Contacts == null) Contacts = new();
                Contacts = Contacts.OrderBy(x => x.Forename).ThenBy(x => x.Surname).ToList();
                Relationships = await ZENBENOR.API.OptionValues.GetOptionValuesAsync("Relationship");
            }
            catch (Exception ex)
            {
                Ext.Log(ex);
                ZENBENOR.Base.ShowErrorMessage();
            }
            finally
            {
                ZENBENOR.Base.CloseLoadingSpinner();
                ShowAuthContacts = true;
            }
        }

        /// <summary>
        /// The header and SaveEditingContact treat Id 0 as a new contact. The list is hidden before
        /// the edit modal is shown, so only one modal is visible, and the parent is notified of the
        /// hide.
        /// </summary>
        private void AddNewContact()
        {
            EditContact = new AuthorisedContact();
            EditContact.BookingId = BookingID;
            ShowAuthContacts = false;
            ShowEditModal = true;
        }

        /// <summary>
        /// Edits go to a clone, so the row in Contacts is unchanged until a save succeeds and Close
        /// discards them. First throws if no contact has this id.
        /// </summary>
        private void EditExistingContact(int id)
        {
            EditContact = Contacts.First(x => x.Id == id).Clone();
            ShowAuthContacts = false;
            ShowEditModal = true;
        }

        /// <summary>
        /// A null selection is ignored. Otherwise all five address fields are overwritten from the
        /// selection, and they stay editable afterwards.
        /// </summary>
        private void AddressPicked(ModelAutoCompleteSelection data)
        {
            if (data == null) return;

            EditContact.AddressLine1 = data.GetAddressPart(ModelAutoCompleteSelection.AddressPart.Line1);
            EditContact.AddressLine2 = data.GetAddressPart(ModelAutoCompleteSelection.AddressPart.Line2);
            EditContact.AddressLine3 = data.GetAddressPart(ModelAutoCompleteSelection.AddressPart.Line3);
            EditContact.AddressLine4 = data.GetAddressPart(ModelAutoCompleteSelection.AddressPart.Line4);
            EditContact.Postcode = data.GetAddressPart(ModelAutoCompleteSelection.AddressPart.Postcode);
        }

        /// <summary>
        /// Discards the working copy without calling the API and returns to the list modal.
        /// </summary>
        private void CloseEditingModal()
        {
            EditContact = new AuthorisedContact();
            ShowEditModal = false;
            ShowAuthContacts = true;
        }

        /// <summary>
        /// The edit modal closes before the call, and success starts as false. Only an Outcome of
        /// Success, read from the API object after the call, changes the list. An exception, or any
        /// other outcome, leaves the list as it was and shows the error message. The server's
        /// returned record is what gets stored, so it replaces the edited copy in the list.
        /// </summary>
        private async Task SaveEditingContact()
        {
            ZENBENOR.Base.DisplayLoadingSpinner();
            ShowEditModal = false;
            var success = false;
            try
            {
                var result = await ZENBENOR.API.Selrora.AddEditAuthContactAsync(EditContact);
                if (ZENBENOR.API.Selrora.Outcome == global::ZENBENOR.Shared.Functions.Enums.APIResponse.Success)
                {
                    // New contact: the returned record is appended. Existing contact: the old
                    // entry with the same Id is removed and the returned one is added, and the
                    // re-sort below puts it back in place.
                    if (EditContact.Id == 0)
                    {
                        Contacts.Add(result);
                    }
                    else
                    {
                        Contacts.Remove(Contacts.First(x => x.Id == EditContact.Id));
                        Contacts.Add(result);
                    }
                    Contacts = Contacts.OrderBy(x => x.Forename).ThenBy(x => x.Surname).ToList();
                    success = true;
                }
            }
            catch (Exception ex)
            {
                Ext.Log(ex);
                success = false;
                
            }
            finally
            {
                // Runs on every path. The working copy is reset, the spinner closes, the saved or
                // error notice is shown, and the list modal reopens.
                EditContact = new AuthorisedContact();
                ZENBENOR.Base.CloseLoadingSpinner();
                if (success)
                {
                    await ZENBENOR.Base.DisplaySaved();
                }
                else
                {
                    ZENBENOR.Base.ShowErrorMessage();
                }

                ShowAuthContacts = true;
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Both modals are always present in the tree, and their ShowModal flags decide which
            // one is visible. The sequence numbers are fixed per source position so the renderer
            // matches frames across renders.
            builder.OpenComponent<ZENBENORModal>(0);
            builder.AddAttribute(1, "ShowCloseButton", false);
            builder.AddAttribute(2, "HeaderText", "Authorised Contacts");
            builder.AddAttribute(3, "ShowModal", ShowAuthContacts);
            // Lets the modal write its own visibility back. Because the write goes through the
            // property setter, the parent is notified as well.
            builder.AddAttribute(4, "ShowModalChanged", EventCallback.Factory.Create<bool>(this, value => ShowAuthContacts = value));
            builder.AddAttribute(5, "ModalContent", (RenderFragment)RenderContactList);
            builder.AddAttribute(6, "FooterContent", (RenderFragment)RenderContactListFooter);
            builder.CloseComponent();

            builder.OpenComponent<ZENBENORModal>(7);
            builder.AddAttribute(8, "ShowCloseButton", false);
            builder.AddAttribute(9, "ShowModal", ShowEditModal);
            builder.AddAttribute(10, "ShowModalChanged", EventCallback.Factory.Create<bool>(this, value => ShowEditModal = value));
            builder.AddAttribute(11, "HeaderContent", (RenderFragment)RenderEditHeader);
            builder.AddAttribute(12, "ModalContent", (RenderFragment)RenderEditForm);
            builder.AddAttribute(13, "FooterContent", (RenderFragment)RenderEditFooter);
            builder.CloseComponent();
        }

        private void RenderContactList(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "baseGrid");
            builder.AddAttribute(2, CssScope);
            // With no contacts, a plain message replaces the table, while the outer div still
            // renders.
            if (Contacts.Any())
            {
                builder.OpenElement(3, "table");
                builder.AddAttribute(4, "class", "table");
                builder.AddAttribute(5, CssScope);
                builder.AddMarkupContent(6,
                    "<thead b-wna8d2ntei><tr b-wna8d2ntei>" +
                    "<th b-wna8d2ntei>Name</th>" +
                    "<th b-wna8d2ntei>Address</th>" +
                    "<th b-wna8d2ntei>Postcode</th>" +
                    "<th b-wna8d2ntei>Landline</th>" +
                    "<th b-wna8d2ntei>Mobile</th>" +
                    "<th b-wna8d2ntei>Email</th>" +
                    "<th b-wna8d2ntei>Power of Attorney</th>" +
                    "<th b-wna8d2ntei>Relationship</th>" +
                    "<th b-wna8d2ntei>Notes</th>" +
                    "<th b-wna8d2ntei></th>" +
                    "</tr></thead>");
                builder.OpenElement(7, "tbody");
                builder.AddAttribute(8, CssScope);
                // Every row reuses the same sequence numbers. RenderCell wraps each cell in a
                // region so that the cell's inner numbers start again at 0.
                foreach (var contact in Contacts)
                {
                    builder.OpenElement(9, "tr");
                    builder.AddAttribute(10, CssScope);
                    RenderCell(builder, 11, b => b.AddContent(0, Ext.ToName(contact)));
                    RenderCell(builder, 12, b => b.AddContent(0, Ext.ToAddressLine(contact)));
                    RenderCell(builder, 13, b => b.AddContent(0, contact.Postcode));
                    RenderCell(builder, 14, b => AddTextOrDash(b, contact.Landline));
                    RenderCell(builder, 15, b => AddTextOrDash(b, contact.Mobile));
                    RenderCell(builder, 16, b =>
                    {
                        // An empty email shows the dash. Otherwise the address becomes a mailto
                        // link that shows the address as its text.
                        if (string.IsNullOrEmpty(contact.EmailAddress))
                        {
                            b.AddMarkupContent(0, DashIcon);
                            return;
                        }
                        b.OpenElement(1, "a");
                        b.AddAttribute(2, "href", "mailto:" + contact.EmailAddress);
                        b.AddAttribute(3, CssScope);
                        b.AddContent(4, contact.EmailAddress);
                        b.CloseElement();
                    });
                    RenderCell(builder, 17, b => b.AddMarkupContent(0, contact.IsPowerOfAttorney ? TickIcon : CrossIcon));
                    RenderCell(builder, 18, b =>
                    {
                        // The relationship's DisplayValue is shown only when RelationshipId is
                        // set; otherwise the dash is shown.
                        if (contact.RelationshipId.HasValue)
                            b.AddContent(0, contact.Relationship.DisplayValue);
                        else
                            b.AddMarkupContent(1, DashIcon);
                    });
                    RenderCell(builder, 19, b =>
                    {
                        // Whitespace-only notes count as empty here, unlike the phone and email
                        // cells, which test only null or empty. Longer notes are cut by
                        // Ext.Truncate with a limit of 200, while the edit form allows up to 1000
                        // characters.
                        if (string.IsNullOrWhiteSpace(contact.Notes))
                            b.AddMarkupContent(0, DashIcon);
                        else
                            b.AddContent(1, Ext.Truncate(contact.Notes, 200));
                    });
                    RenderCell(builder, 20, b =>
                    {
                        b.OpenElement(0, "span");
                        b.AddAttribute(1, "class", "fal fa-edit faLink wiggleHover");
                        b.AddAttribute(2, "title", "Edit");
                        // The lambda captures this iteration's contact, so each edit icon opens
                        // its own row's Id.
                        b.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => EditExistingContact(contact.Id)));
                        b.AddAttribute(4, CssScope);
                        b.CloseElement();
                    });
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                builder.AddContent(21, "There are currently no authroised contacts for this booking");
            }
            builder.CloseElement();
        }

        private void RenderContactListFooter(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "footerButtons baseGrid");
            builder.AddAttribute(2, CssScope);
            RenderButton(builder, 3, "btn btn-success", "Select to add new authorised contact",
                EventCallback.Factory.Create<MouseEventArgs>(this, AddNewContact), "Add");
            // Closing goes through the property setter, so the parent learns that the list modal
            // is hidden.
            RenderButton(builder, 4, "btn btn-outline-secondary", "Select to close",
                EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowAuthContacts = false), "Close");
            builder.CloseElement();
        }

        private void RenderEditHeader(RenderTreeBuilder builder)
        {
            // Each branch uses its own sequence number, so the renderer treats the two texts as
            // different frames when the mode changes.
            if (EditContact.Id == 0)
                builder.AddContent(0, "New Authorised Contact");
            else
                builder.AddContent(1, "Editing Authorised Contact");
        }

        /// <summary>
        /// Builds two grids inside an outer div. The first holds the name and address fields, and
        /// the second holds the contact details, relationship, power of attorney and notes. Labels
        /// and inputs alternate, and every input writes straight into EditContact through its
        /// ValueChanged setter.
        /// </summary>
        private void RenderEditForm(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "baseGrid editModal");
            builder.AddAttribute(2, CssScope);

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "baseGrid editModal");
            builder.AddAttribute(5, CssScope);
            AddLabel(builder, 6, "Title:");
            RenderTextInput(builder, 7, "Mr", EditContact.Title, value => EditContact.Title = value);
            AddLabel(builder, 8, "Forename:");
            RenderTextInput(builder, 9, "Joe", EditContact.Forename, value => EditContact.Forename = value);
            AddLabel(builder, 10, "Middle Names:");
            RenderTextInput(builder, 11, "", EditContact.MiddleNames, value => EditContact.MiddleNames = value);
            AddLabel(builder, 12, "Surname:");
            RenderTextInput(builder, 13, "Bloggs", EditContact.Surname, value => EditContact.Surname = value);
            AddLabel(builder, 14, "Address");
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, CssScope);
            // Choosing an address here calls AddressPicked, which fills the address inputs below.
            builder.OpenComponent<ZENBENORAddressAutoComplete>(17);
            builder.AddAttribute(18, "AddressPicked", EventCallback.Factory.Create<ModelAutoCompleteSelection>(this, AddressPicked));
            builder.AddAttribute(19, "UseAdminPortalStyling", true);
            builder.CloseComponent();
            builder.CloseElement();
            // Each empty spacer takes the label slot beside an address line, so the unlabelled
            // address inputs line up under the autocomplete.
            AddSpacer(builder, 20);
            RenderTextInput(builder, 21, "12 High Street", EditContact.AddressLine1, value => EditContact.AddressLine1 = value);
            AddSpacer(builder, 22);
            RenderTextInput(builder, 23, "Village", EditContact.AddressLine2, value => EditContact.AddressLine2 = value);
            AddSpacer(builder, 24);
            RenderTextInput(builder, 25, "Town/City", EditContact.AddressLine3, value => EditContact.AddressLine3 = value);
            AddSpacer(builder, 26);
            RenderTextInput(builder, 27, "County", EditContact.AddressLine4, value => EditContact.AddressLine4 = value);
            AddSpacer(builder, 28);
            RenderTextInput(builder, 29, "AB1 2CD", EditContact.Postcode, value => EditContact.Postcode = value);
            builder.CloseElement();

            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "baseGrid editModal");
            builder.AddAttribute(32, CssScope);
            AddLabel(builder, 33, "Landline:");
            RenderTextInput(builder, 34, "01632 960123", EditContact.Landline, value => EditContact.Landline = value);
            AddLabel(builder, 35, "Mobile");
            RenderTextInput(builder, 36, "07700900123", EditContact.Mobile, value => EditContact.Mobile = value);
            AddLabel(builder, 37, "Email Address:");
            RenderTextInput(builder, 38, "joe.bloggs@mail.example", EditContact.EmailAddress, value => EditContact.EmailAddress = value);
            AddLabel(builder, 39, "Relationship:");
            builder.OpenComponent<ZENBENORDropdown>(40);
            // Options are the relationships fetched by LoadAuthContacts; before any load this list
            // is empty.
            builder.AddAttribute(41, "Options", Relationships);
            builder.AddAttribute(42, "Placeholder", "Mother/Father/Carer");
            builder.AddAttribute(43, "Value", EditContact.RelationshipId);
            builder.AddAttribute(44, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => EditContact.RelationshipId = value));
            builder.CloseComponent();
            AddLabel(builder, 45, "Power of Attorney?");
            builder.OpenComponent<ZENBENORYesNoRadio>(46);
            builder.AddAttribute(47, "NonNullableValue", EditContact.IsPowerOfAttorney);
            builder.AddAttribute(48, "NonNullableValueChanged", EventCallback.Factory.Create<bool>(this, value => EditContact.IsPowerOfAttorney = value));
            builder.CloseComponent();
            AddLabel(builder, 49, "Notes:");
            builder.OpenComponent<ZENBENORTextInput>(50);
            builder.AddAttribute(51, "InputType", ZENBENORTextInput.InputStyle.Textarea);
            builder.AddAttribute(52, "Lines", 4);
            builder.AddAttribute(53, "CharLimit", 1000);
            builder.AddAttribute(54, "Value", EditContact.Notes);
            builder.AddAttribute(55, "ValueChanged", EventCallback.Factory.Create<string>(this, value => EditContact.Notes = value));
            builder.CloseComponent();
            // The audit footnotes appear only for saved contacts (Id above 0), and the edit line
            // appears only when EditedById is set.
            if (EditContact.Id > 0)
            {
                AddFootnote(builder, 56, "Added by " + EditContact.AddedBy.DisplayName + " on " + Ext.ToDateTimeString(EditContact.AddedStamp.Value));
                if (EditContact.EditedById.HasValue)
                {
                    AddFootnote(builder, 57, "Edited by " + EditContact.EditedBy.DisplayName + " on " + Ext.ToDateTimeString(EditContact.EditedStamp.Value));
                }
            }
            builder.CloseElement();

            builder.CloseElement();
        }

        private void RenderEditFooter(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "footerButtons baseGrid");
            builder.AddAttribute(2, CssScope);
            RenderButton(builder, 3, "btn btn-outline-secondary", "Select to close and not save changes",
                EventCallback.Factory.Create<MouseEventArgs>(this, CloseEditingModal), "Close");
            RenderButton(builder, 4, "btn btn-success", "Select to save",
                EventCallback.Factory.Create<MouseEventArgs>(this, SaveEditingContact), "Save");
            builder.CloseElement();
        }

        private void RenderTextInput(RenderTreeBuilder builder, int sequence, string placeholder, string value, Action<string> valueChanged)
        {
            // The region lets the inner numbers 0 to 3 repeat in every call, while the caller's
            // sequence number keeps each input distinct.
            builder.OpenRegion(sequence);
            builder.OpenComponent<ZENBENORTextInput>(0);
            builder.AddAttribute(1, "Placeholder", placeholder);
            builder.AddAttribute(2, "Value", value);
            builder.AddAttribute(3, "ValueChanged", EventCallback.Factory.Create<string>(this, valueChanged));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Static helper. The region isolates the cell's numbering, and the given fragment is
        /// rendered inside a td that carries the scope attribute.
        /// </summary>
        private static void RenderCell(RenderTreeBuilder builder, int sequence, RenderFragment content)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "td");
            builder.AddAttribute(1, CssScope);
            builder.AddContent(2, content);
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Null or empty text renders the dash icon. The two branches use different sequence
        /// numbers, so switching between them replaces the frame.
        /// </summary>
        private static void AddTextOrDash(RenderTreeBuilder builder, string text)
        {
            if (string.IsNullOrEmpty(text))
                builder.AddMarkupContent(0, DashIcon);
            else
                builder.AddContent(1, text);
        }

        /// <summary>
        /// Wrapped in a region like the other helpers, so the footers can place several buttons
        /// with sequence numbers 3 and 4.
        /// </summary>
        private static void RenderButton(RenderTreeBuilder builder, int sequence, string cssClass, string ariaLabel, EventCallback<MouseEventArgs> onClick, string text)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "button");
            builder.AddAttribute(1, "class", cssClass);
            builder.AddAttribute(2, "aria-label", ariaLabel);
            builder.AddAttribute(3, "onclick", onClick);
            builder.AddAttribute(4, CssScope);
            builder.AddContent(5, text);
            builder.CloseElement();
            builder.CloseRegion();
        }

        private static void AddLabel(RenderTreeBuilder builder, int sequence, string text)
        {
            // The text is concatenated into raw markup and is not encoded. All callers pass only
            // fixed label strings.
            builder.AddMarkupContent(sequence, "<label " + CssScope + ">" + text + "</label>");
        }

        /// <summary>
        /// Empty scoped div that fills one grid cell.
        /// </summary>
        private static void AddSpacer(RenderTreeBuilder builder, int sequence)
        {
            builder.AddMarkupContent(sequence, "<div " + CssScope + "></div>");
        }

        /// <summary>
        /// The inline style makes the note span two grid columns, so it takes a full row below the
        /// notes field.
        /// </summary>
        private static void AddFootnote(RenderTreeBuilder builder, int sequence, string text)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "span");
            builder.AddAttribute(1, "style", "grid-column: span 2;");
            builder.AddAttribute(2, CssScope);
            builder.AddContent(3, text);
            builder.CloseElement();
            builder.CloseRegion();
        }
    }
}
