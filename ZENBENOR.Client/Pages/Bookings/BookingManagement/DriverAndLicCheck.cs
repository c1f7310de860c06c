/*
 * Renders a booking's drivers and licence checks as a hand-built Blazor render tree. It has a
 * table of Model.Drivers, an add/edit-driver modal and a licence-data modal. Event handlers change
 * the private page state, and the framework then re-renders, so BuildRenderTree and its fragment
 * builders only read that state. Adding or editing runs ResetAddDriverModal, then a search, pick
 * or manual entry into NewDriver, then BuildAgreementSendTypes, then SaveNewDriver. Viewing a
 * licence runs ViewLicData, which fills LicData and DriverInfo, and then UpdateDriver, which saves
 * the address-match answer. Every API call sits between the loading spinner calls, and each
 * failure is logged.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using ZENBENOR.Client.Controls;
using ZENBENOR.Shared.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ZENBENOR.Client.Pages.Bookings.BookingManagement
{
    /// <summary>
    /// Model, API and Display are used below without being declared in this class, so they come
    /// from Base, which also supplies the static spinner, message and error helpers.
    /// </summary>
    [Authorize]
    public class DriverAndLicCheck : Base
    {
        /// <summary>
        /// These numbers are used only as dropdown ids on this page. Both is never stored;
        /// SaveNewDriver splits it into the email and SMS flags, and BuildAgreementSendTypes joins
        /// them back.
        /// </summary>
        enum AgreementSendType { Email = 1, SMS = 2, Both = 3 }
        /// <summary>
        /// Chooses which API call SaveNewDriver makes: AddNew sends NewDriver to AddDriverAsync and
        /// appends the returned driver locally, while Edit sends it to EditDriverAsync and then
        /// reloads the whole driver list.
        /// </summary>
        enum EditingMode { AddNew, Edit}

        /// <summary>
        /// Attribute name added without a value to every element opened with OpenElement. The raw
        /// markup strings spell the same attribute inline, so both places must change together or
        /// the scoped styles stop matching.
        /// </summary>
        const string CssScope = "b-5s8wrirc55";

        /// <summary>
        /// Bound two-way to the first modal. SaveNewDriver clears it before awaiting the API and
        /// sets it again on failure, so the form reappears with the handler's input still in
        /// NewDriver.
        /// </summary>
        bool ShowAddDriverModal { get; set; } = false;
        /// <summary>
        /// Set only inside ResetAddDriverModal. Besides showing the client-is-main-driver radio, it
        /// decides whether the search box may be hidden when that radio is answered Yes.
        /// </summary>
        bool ShowIsClientDriverQuestion { get; set; } = false;
        bool ShowNewDriverSaveButton { get; set; } = false;

        /// <summary>
        /// Works with DriverPicked: the search results table renders only while this is true and
        /// DriverPicked is false, that is after a search and before any choice.
        /// </summary>
        bool DriverSearchPerformed { get; set; } = false;
        Driver NewDriver { get; set; } = new Driver();
        /// <summary>
        /// True shows the driver summary, the insurance questions and the link preference sections.
        /// Picking a result, Add New, editing, answering Yes to the client question or an empty
        /// search result all set it.
        /// </summary>
        bool DriverPicked { get; set; } = false;
        /// <summary>
        /// Opens the editable field grid. For a customer-linked driver no edit icon is rendered, so
        /// then the grid opens only through AddNewDriver or an empty search.
        /// </summary>
        bool ShowDriverFullEdit { get; set; } = false;
        string? DriverSearchTerm { get; set; } = "";
        /// <summary>
        /// A null API response is replaced by an empty list, so Any() and foreach over this list
        /// need no null check. PickDriver empties it again once a row is chosen.
        /// </summary>
        List<Driver> DriverSearchResults { get; set; } = new List<Driver>();
        /// <summary>
        /// Options for the link-preference dropdown. BuildAgreementSendTypes builds a new list on
        /// every call, so stale entries from an earlier driver never remain.
        /// </summary>
        List<OptionValue> AgreementSendTypes { get; set; } = new List<OptionValue>();
        /// <summary>
        /// Holds the numeric id of the chosen AgreementSendType option. Null means no preference,
        /// and SaveNewDriver then sends both agreement flags as false.
        /// </summary>
        int? SelectedAgreementSendType { get; set; } = null;
        /// <summary>
        /// ResetAddDriverModal does not touch this, so each entry point (DisplayAddDriverModal,
        /// EditDriver) has to set it after resetting.
        /// </summary>
        EditingMode EditMode { get; set; } = EditingMode.AddNew;

        /// <summary>
        /// Bound two-way to the licence-data modal; ViewLicData sets it only after the fetched
        /// record's Id matches the requested one.
        /// </summary>
        bool ShowLicenceDataModal { get; set; } = false;
        /// <summary>
        /// Filled by ViewLicData from the API; ResetLicDataModal puts back an empty LicDatum so the
        /// modal's Id &gt; 0 guard hides the licence section.
        /// </summary>
        LicDatum LicData { get; set; } = new LicDatum();
        /// <summary>
        /// ViewLicData assigns the Model.Drivers entry itself, not a copy, so the address-match
        /// radio and notes write straight into that list entry.
        /// </summary>
        Driver DriverInfo { get; set; } = new Driver();

        #region Add Driver

        /// <summary>
        /// Returns every add-driver field to its empty state and presets the new driver's booking
        /// id. The booking-level flags Model.Booking.IsClientMainDriver and
        /// ClientConfirmedTheirLicence are not reset, so their answers carry over to the next
        /// opening of the modal.
        /// </summary>
        void ResetAddDriverModal()
        {
            NewDriver = new Driver { BookingId = Model.Booking.Id };
            ShowNewDriverSaveButton = false;
            DriverSearchResults = new List<Driver>();
            DriverSearchTerm = "";
            DriverSearchPerformed = false;
            DriverPicked = false;
            ShowDriverFullEdit = false;
            AgreementSendTypes = new List<OptionValue>();
            SelectedAgreementSendType = null;
            // Example: with no drivers the question shows (true). With a driver linked to a
            // customer it hides (false). When drivers exist but none has a CustomerId, neither
            // branch runs and the flag keeps the value from the last reset.
            if (!Model.Drivers.Any())
            {
                ShowIsClientDriverQuestion = true;
            }
            else if (Model.Drivers.Any(x => x.CustomerId != null))
            {
                ShowIsClientDriverQuestion = false;
            }
        }

        /// <summary>
        /// Entry point of the Add Driver button. It resets first so no search results or half-typed
        /// driver from an earlier session remain, then opens the modal in AddNew mode.
        /// </summary>
        void DisplayAddDriverModal()
        {
            ResetAddDriverModal();
            ShowAddDriverModal = true;
            EditMode = EditingMode.AddNew;
        }

        /// <summary>
        /// Cancel handler. It hides the modal and clears state so that closing without saving
        /// leaves nothing behind for the next opening.
        /// </summary>
        void CloseAddDriverModal()
        {
            ShowAddDriverModal = false;
            ResetAddDriverModal();
        }

        /// <summary>
        /// Handler of the Add New button under the search results. It replaces NewDriver with a
        /// blank Driver, which drops the booking id preset by the reset and any customer link;
        /// SaveNewDriver sets the booking id again. Setting DriverPicked hides the results table
        /// and shows the later sections. The dropdown options are not rebuilt here: the email and
        /// mobile inputs rebuild them through HandleInput as the handler types.
        /// </summary>
        void AddNewDriver()
        {
            NewDriver = new Driver();
            ShowDriverFullEdit = true;
            DriverPicked = true;
        }

        /// <summary>
        /// Opens the modal on an existing driver. First throws when no driver has the id. The entry
        /// is taken from Model.Drivers without cloning, so every field typed in the modal changes
        /// that list entry at once, and the main table shows the change before any save.
        /// </summary>
        void EditDriver(int id)
        {
            ResetAddDriverModal();
            NewDriver = Model.Drivers.First(x => x.Id == id);
            ShowAddDriverModal = true;
            DriverPicked = true;
            // Besides listing the contact options, this preselects the dropdown from the driver's
            // saved LicData email and SMS flags.
            BuildAgreementSendTypes();
            EditMode = EditingMode.Edit;
        }

        /// <summary>
        /// SelectionChanged handler of the client-main-driver radio. It reads
        /// Model.Booking.IsClientMainDriver, the value that the same radio binds through
        /// NonNullableValueChanged.
        /// </summary>
        void IsClientMainDriverChanged()
        {
            if (Model.Booking.IsClientMainDriver)
            {
                // Yes links the driver to the booking's customer. Id and navigation object are set
                // together because later code (BuildAgreementSendTypes, the summary line) reads
                // Customer whenever CustomerId is non-null.
                NewDriver.CustomerId = Model.Booking.CustomerId;
                NewDriver.Customer = Model.Booking.Customer;
                DriverPicked = true;
                ShowNewDriverSaveButton = true;
                BuildAgreementSendTypes();
            }
            else
            {
                // No clears the link again and hides the later sections, so the handler has to
                // search for, or type, a different driver.
                NewDriver.CustomerId = null;
                NewDriver.Customer = null;
                DriverPicked = false;
                ShowNewDriverSaveButton = false;
            }

        }

        /// <summary>
        /// Searches existing drivers by the typed term and shows the results. Null or empty terms
        /// return at once without touching state or the spinner.
        /// </summary>
        async Task SearchForDrivers()
        {
            if (string.IsNullOrEmpty(DriverSearchTerm))
                return;

            Base.DisplayLoadingSpinner();
            // Cleared before the call so that the results table, which needs DriverPicked to be
            // false, can render the new results.
            DriverPicked = false;
            try
            {
                DriverSearchResults = await API.BookingManagement.GetDriversFromSearchTerm(DriverSearchTerm);
                if (DriverSearchResults == null)
                    DriverSearchResults = new List<Driver>();

                DriverSearchPerformed = true;

                // An empty result opens the blank field grid straight away with DriverPicked set,
                // so the handler can type a new driver without pressing Add New.
                if (!DriverSearchResults.Any())
                {
                    ShowDriverFullEdit = true;
                    DriverPicked = true;
                }
            }
            catch (Exception ex)
            {
                // A failed search is logged and reported. DriverSearchPerformed stays as it was,
                // so earlier results, if any, remain on screen.
                ex.Log();
                Base.ShowErrorMessage();
            }
            finally
            {
                // In finally so the spinner closes on success, on an empty result and after an
                // exception alike.
                Base.CloseLoadingSpinner();
            }
        }

        /// <summary>
        /// Click handler of a search result row. First throws if the id is not in the current
        /// results.
        /// </summary>
        void PickDriver(int id)
        {
            // Clone gives the form its own copy, so edits made before saving never change the
            // search result object.
            NewDriver = DriverSearchResults.First(x => x.Id == id).Clone();
            DriverSearchResults = new List<Driver>();
            DriverPicked = true;
            // Rebuilt after the pick because the contact options depend on the picked driver's
            // email, mobile or linked customer.
            BuildAgreementSendTypes();
        }

        /// <summary>
        /// Builds the link-preference options from whichever contact details the driver has, then
        /// preselects from saved flags. Example: email and mobile both present gives ids 1, 2 and
        /// then 3 ("Both"); email alone gives only id 1, and "Both" is not offered.
        /// </summary>
        void BuildAgreementSendTypes()
        {
            AgreementSendTypes = new List<OptionValue>();
            // A customer-linked driver takes contacts from Customer, which must be loaded whenever
            // CustomerId is set, or the property access throws. Otherwise the driver's own fields
            // are used.
            if (NewDriver.CustomerId != null)
            {
                if (!string.IsNullOrEmpty(NewDriver.Customer.EmailAddress))
                    AgreementSendTypes.Add(new OptionValue { Id = (int)AgreementSendType.Email, DisplayValue = "Email - " + NewDriver.Customer.EmailAddress });
                if (!string.IsNullOrEmpty(NewDriver.Customer.MobileNumber))
                    AgreementSendTypes.Add(new OptionValue { Id = (int)AgreementSendType.SMS, DisplayValue = "SMS - " + NewDriver.Customer.MobileNumber });
            }
            else
            {
                if (!string.IsNullOrEmpty(NewDriver.EmailAddress))
                    AgreementSendTypes.Add(new OptionValue { Id = (int)AgreementSendType.Email, DisplayValue = "Email - " + NewDriver.EmailAddress });
                if (!string.IsNullOrEmpty(NewDriver.MobileNumber))
                    AgreementSendTypes.Add(new OptionValue { Id = (int)AgreementSendType.SMS, DisplayValue = "SMS - " + NewDriver.MobileNumber });
            }
            // "Both" is only meaningful when email and SMS were both added, which is exactly when
            // the list holds two entries.
            if (AgreementSendTypes.Count == 2)
                AgreementSendTypes.Add(new OptionValue { Id = (int)AgreementSendType.Both, DisplayValue = "Both" });
            // With no LicData the current selection is kept. Calls from the email and mobile
            // inputs therefore rebuild the options without clearing what the handler already
            // chose.
            if (NewDriver.LicData != null)
            {
                // Example: EmailAgreement true and Smsagreement false selects 1; both true select
                // 3; both false select null.
                if (NewDriver.LicData.EmailAgreement && NewDriver.LicData.Smsagreement)
                    SelectedAgreementSendType = (int)AgreementSendType.Both;
                else if (NewDriver.LicData.EmailAgreement)
                    SelectedAgreementSendType = (int)AgreementSendType.Email;
                else if (NewDriver.LicData.Smsagreement)
                    SelectedAgreementSendType = (int)AgreementSendType.SMS;
                else
                    SelectedAgreementSendType = null;
            }
        }

        /// <summary>
        /// Saves NewDriver as a new or edited driver according to EditMode, turning the dropdown
        /// choice into separate email and SMS flags for the API.
        /// </summary>
        async Task SaveNewDriver()
        {
            Base.DisplayLoadingSpinner();
            bool success = false;
            // The modal is hidden before the await so the spinner is not covered. The finally
            // block reopens it on failure, and because NewDriver is not reset the handler's input
            // is still there.
            ShowAddDriverModal = false;
            try
            {
                bool emailAgreement = false;
                bool smsAgreement = false;
                // Example: id 3 sets both flags, 1 only the email flag, 2 only the SMS flag; null
                // or any other value leaves both false.
                if (SelectedAgreementSendType != null)
                {
                    if (SelectedAgreementSendType == (int)AgreementSendType.Both)
                    {
                        emailAgreement = true;
                        smsAgreement = true;
                    }
                    else if (SelectedAgreementSendType == (int)AgreementSendType.Email)
                        emailAgreement = true;
                    else if (SelectedAgreementSendType == (int)AgreementSendType.SMS)
                        smsAgreement = true;
                }
                // Set again here because AddNewDriver and PickDriver replace NewDriver after the
                // reset's preset, so the booking id could otherwise be missing.
                NewDriver.BookingId = Model.Booking.Id;

                if (EditMode == EditingMode.AddNew)
                {
                    // Only a returned Id above zero counts as saved. A null result throws on
                    // driver.Id, is caught below and is treated as a failure.
                    Driver driver = await API.BookingManagement.AddDriverAsync(NewDriver, emailAgreement, smsAgreement);
                    if (driver.Id > 0)
                    {
                        success = true;
                        // The returned driver, not NewDriver, goes into the list, so the table row
                        // carries whatever the API filled in, such as its Id.
                        Model.Drivers.Add(driver);
                    }
                }
                else
                {
                    // The edit path reloads the list from the API even when the edit reports
                    // failure, so the table matches the stored data again after the in-place
                    // changes EditDriver allowed.
                    success =  await API.BookingManagement.EditDriverAsync(NewDriver, emailAgreement, smsAgreement);
                    await Model.LoadDrivers(true);
                }
            }
            catch (Exception ex)
            {
                ex.Log();
                // Any exception counts as failure, which reopens the modal and shows the error
                // message in finally.
                success = false;
            }
            finally
            {
                Base.CloseLoadingSpinner();
                // Runs after the spinner closes on every path, so exactly one of the error message
                // or the saved notice is shown per attempt.
                if (!success)
                {
                    ShowAddDriverModal = true;
                    Base.ShowErrorMessage();
                }
                else
                    await Base.DisplaySaved();
            }
        }
        #endregion

        #region Magic Link

        /// <summary>
        /// Send-link handler. The link is sent only when the driver's LicData records at least one
        /// channel, email or SMS; otherwise the handler is asked to choose a channel and no API
        /// call is made.
        /// </summary>
        async Task SendMagicLink(int driverID)
        {
            Driver driver = Model.Drivers.First(x => x.Id == driverID);

            // Both early returns come before the spinner opens, so nothing has to be closed on
            // these paths.
            if(driver.LicData == null)
            {
                Base.ShowMessageBox("Please choose if the driver wants the link via email or SMS");
                return;
            }

            if(!driver.LicData.EmailAgreement && !driver.LicData.Smsagreement)
            {
                Base.ShowMessageBox("Please choose if the driver wants the link via email or SMS");
                return;
            }

            Base.DisplayLoadingSpinner();
            bool success = false;
            try
            {
                // On success the sent flag is set locally instead of reloading, which makes the
                // table swap the send icon for the waiting or licence-card icon.
                success = await API.BookingManagement.SendLicenceCheckLinkAsync(driverID);
                if(success)
                    Model.Drivers.First(x => x.Id == driverID).LicenceCheckLinkSent = true;
            }
            catch (Exception ex)
            {
                ex.Log();
                success = false;
            }
            finally
            {
                Base.CloseLoadingSpinner();
                if (success)
                    await Base.DisplaySaved();
                else
                    Base.ShowErrorMessage();
            }
        }
        #endregion

        #region View Licence Data

        /// <summary>
        /// Empties the licence modal's data so that each of its two sections, gated on Id &gt; 0,
        /// stays hidden until new data arrives.
        /// </summary>
        void ResetLicDataModal()
        {
            LicData = new LicDatum();
            DriverInfo = new Driver();
        }

        /// <summary>
        /// Loads the full licence record for a LicDataId (not a driver id) and finds the driver
        /// that owns it. Both are shown in the licence modal.
        /// </summary>
        async Task ViewLicData(int id)
        {
            ResetLicDataModal();
            Base.DisplayLoadingSpinner();
            try
            {
                LicData = await API.BookingManagement.GetFullLicenceDataAsync(id);
                // First throws when no driver has this LicDataId. The catch then logs it and shows
                // an error, and the modal stays closed.
                DriverInfo = Model.Drivers.First(x => x.LicDataId == id);

                // The modal opens only when the returned record is non-null and its Id matches the
                // one asked for. Any other response closes the spinner silently with no message.
                if (LicData != null)
                {
                    if (LicData.Id == id)
                    {
                        ShowLicenceDataModal = true;
                    }
                }
            }
            catch(Exception ex)
            {
                ex.Log();
                Base.ShowErrorMessage();
            }
            finally
            {
                Base.CloseLoadingSpinner();
            }
        }

        /// <summary>
        /// Hides the licence modal and clears its data, so a later view of another driver never
        /// briefly shows the previous record.
        /// </summary>
        void CloseLicDataModal()
        {
            ShowLicenceDataModal = false;
            ResetLicDataModal();
        }
        /// <summary>
        /// Saves the address-match answer and notes entered in the licence modal, then swaps the
        /// saved copy into the driver list.
        /// </summary>
        async Task UpdateDriver()
        {
            // The clone must come before CloseLicDataModal, because that call replaces DriverInfo
            // with an empty Driver and the answers would be lost.
            Driver upDriver = DriverInfo.Clone();
            CloseLicDataModal();
            Base.DisplayLoadingSpinner();
            bool success = false;
            try
            {
                success = await API.BookingManagement.EditDriverAsync(upDriver, false, false);
                if (success)
                {
                    // Remove followed by Add puts the updated driver at the end of Model.Drivers,
                    // so its row moves to the bottom of the table. First throws if the driver has
                    // left the list in the meantime.
                    Model.Drivers.Remove(Model.Drivers.First(x => x.Id == upDriver.Id));
                    Model.Drivers.Add(upDriver);
                }

            }
            catch (Exception ex)
            {
                ex.Log();
                success = false;
            }
            finally
            {
                Base.CloseLoadingSpinner();
                if (success)
                    await Base.DisplaySaved();
                else
                    Base.ShowErrorMessage();
            }
            
        }
        #endregion

        /// <summary>
        /// Refresh icon handler. It reloads the drivers from the API; a failure is only logged, no
        /// message is shown, and the current list stays on screen.
        /// </summary>
        async Task Refresh()
        {
            Base.DisplayLoadingSpinner();
            try
            {
                await Model.LoadDrivers(true);
            }
            catch (Exception ex)
            {
                ex.Log();
            }
            finally
            {
                Base.CloseLoadingSpinner();
            }
        }

        #region Layout

        /// <summary>
        /// Renders the main panel, then both modals as children. The sequence numbers passed to the
        /// builder are fixed literals by design: Blazor's diff matches frames by them, so a loop
        /// reusing the same numbers is expected, while computed or reordered numbers break the
        /// diffing.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "baseGrid driversWrapper");
            // The panel is hidden with CSS instead of being left out, so this component and its
            // modal state stay alive while Display is false.
            builder.AddAttribute(2, "style", "display: " + (Display ? "grid" : "none"));
            builder.AddAttribute(3, CssScope);
            // Raw markup cannot take AddAttribute, so the scope attribute is written into the HTML
            // string by hand.
            builder.AddMarkupContent(4, "<h1 b-5s8wrirc55>Drivers &amp; Licence Checks</h1>\r\n    <hr b-5s8wrirc55>\r\n    ");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "baseFlex");
            builder.AddAttribute(7, CssScope);
            builder.OpenElement(8, "button");
            builder.AddAttribute(9, "class", "btn btn-outline-success");
            builder.AddAttribute(10, "style", "width: max-content;");
            // Creating the callback with this as receiver makes the component re-render once the
            // handler returns, which is how state changes in the handlers reach the screen.
            builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, DisplayAddDriverModal));
            builder.AddAttribute(12, CssScope);
            builder.AddContent(13, "Add Driver");
            builder.CloseElement();
            builder.AddMarkupContent(14, "\r\n        ");
            builder.OpenElement(15, "span");
            builder.AddAttribute(16, "class", "fal fa-sync faLink refreshIcon");
            builder.AddAttribute(17, "title", "Refresh");
            builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Refresh));
            builder.AddAttribute(19, CssScope);
            builder.CloseElement();
            builder.CloseElement();

            // With no drivers only the heading and buttons render, and no empty table appears.
            if (Model.Drivers.Any())
            {
                builder.OpenElement(20, "table");
                builder.AddAttribute(21, "class", "table");
                builder.AddAttribute(22, CssScope);
                builder.AddMarkupContent(23, "<thead b-5s8wrirc55><tr b-5s8wrirc55><th b-5s8wrirc55>Name</th>\r\n                    <th b-5s8wrirc55>Address</th>\r\n                    <th b-5s8wrirc55>DOB</th>\r\n                    <th b-5s8wrirc55>Is Client?</th>\r\n                    <th b-5s8wrirc55>Ins. Checks Passed</th>\r\n                    <th b-5s8wrirc55>Link Send Prefs.</th>\r\n                    <th b-5s8wrirc55></th></tr></thead>\r\n            ");
                builder.OpenElement(24, "tbody");
                builder.AddAttribute(25, CssScope);
                // Each foreach iteration has its own driver variable, so every row's click lambda
                // captures its own driver and passes the right Id.
                foreach (Driver driver in Model.Drivers)
                {
                    builder.OpenElement(26, "tr");
                    builder.AddAttribute(27, CssScope);

                    builder.OpenElement(28, "td");
                    builder.AddAttribute(29, CssScope);
                    // A customer-linked driver is named from the Customer record; otherwise the
                    // driver's own fields are used. The address and DOB columns below make the
                    // same choice.
                    if (driver.CustomerId != null)
                        builder.AddContent(30, driver.Customer.ToCustomerName());
                    else
                        builder.AddContent(31, driver.ToName());
                    builder.OpenElement(32, "span");
                    builder.AddAttribute(33, "class", "fal fa-edit faLink editIcon");
                    builder.AddAttribute(34, "style", "margin-left: 1vw;");
                    builder.AddAttribute(35, "title", "Edit");
                    builder.AddAttribute(36, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => EditDriver(driver.Id)));
                    builder.AddAttribute(37, CssScope);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(38, "\r\n                        ");

                    builder.OpenElement(39, "td");
                    builder.AddAttribute(40, CssScope);
                    if (driver.CustomerId != null)
                        builder.AddContent(41, driver.Customer.ToShortAddress());
                    else
                        builder.AddContent(42, driver.AddressLine1 + ", " + driver.Postcode);
                    builder.CloseElement();
                    builder.AddMarkupContent(43, "\r\n                        ");

                    builder.OpenElement(44, "td");
                    builder.AddAttribute(45, CssScope);
                    // DOB shows a minus icon when the chosen source has none, for both
                    // customer-linked and standalone drivers.
                    if (driver.CustomerId != null)
                    {
                        if (driver.Customer.Dob != null)
                            builder.AddContent(46, driver.Customer.Dob.ToShortDateString());
                        else
                            builder.AddMarkupContent(47, "<span class=\"fal fa-minus\" b-5s8wrirc55></span>");
                    }
                    else if (driver.Dob != null)
                        builder.AddContent(48, driver.Dob.ToShortDateString());
                    else
                        builder.AddMarkupContent(49, "<span class=\"fal fa-minus\" b-5s8wrirc55></span>");
                    builder.CloseElement();
                    builder.AddMarkupContent(50, "\r\n                        ");

                    // The check or cross depends only on whether the driver is linked to a
                    // customer.
                    builder.OpenElement(51, "td");
                    builder.AddAttribute(52, CssScope);
                    if (driver.CustomerId != null)
                        builder.AddMarkupContent(53, "<span class=\"fal fa-check faGreen\" b-5s8wrirc55></span>");
                    else
                        builder.AddMarkupContent(54, "<span class=\"fal fa-times faRed\" b-5s8wrirc55></span>");
                    builder.CloseElement();
                    builder.AddMarkupContent(55, "\r\n                        ");

                    builder.OpenElement(56, "td");
                    builder.AddAttribute(57, CssScope);
                    // Three states: null (not yet judged) shows a minus, true a green check, false
                    // a red cross.
                    if (driver.InsuranceCriteriaPassed != null)
                    {
                        if (driver.InsuranceCriteriaPassed.Value)
                            builder.AddMarkupContent(58, "<span class=\"fal fa-check faGreen\" b-5s8wrirc55></span>");
                        else
                            builder.AddMarkupContent(59, "<span class=\"fal fa-times faRed\" b-5s8wrirc55></span>");
                    }
                    else
                        builder.AddMarkupContent(60, "<span class=\"fal fa-minus\" b-5s8wrirc55></span>");
                    builder.CloseElement();
                    builder.AddMarkupContent(61, "\r\n                        ");

                    builder.OpenElement(62, "td");
                    builder.AddAttribute(63, CssScope);
                    // Mirrors the flag mapping in BuildAgreementSendTypes: both flags read "Email
                    // & SMS", one flag names that channel, and no LicData or neither flag shows
                    // "Not set".
                    if (driver.LicData == null)
                        builder.AddMarkupContent(64, "<span class=\"fal fa-minus\" title=\"Not set\" b-5s8wrirc55></span>");
                    else if (driver.LicData.EmailAgreement && driver.LicData.Smsagreement)
                        builder.AddMarkupContent(65, "Email &amp; SMS\r\n");
                    else if (driver.LicData.EmailAgreement)
                        builder.AddMarkupContent(66, "Email only\r\n");
                    else if (driver.LicData.Smsagreement)
                        builder.AddMarkupContent(67, "SMS only\r\n");
                    else
                        builder.AddMarkupContent(68, "<span class=\"fal fa-minus\" title=\"Not set\" b-5s8wrirc55></span>");
                    builder.CloseElement();
                    builder.AddMarkupContent(69, "\r\n                        ");

                    builder.OpenElement(70, "td");
                    builder.AddAttribute(71, CssScope);
                    // With no licence number this cell stays empty, so the link can only be sent
                    // once a number has been captured in the add-driver modal.
                    if (!string.IsNullOrEmpty(driver.LicenceNumber))
                    {
                        // Steps per driver: link not yet sent shows the send icon; link sent but
                        // no LicData shows the hourglass; LicData with an expiry date shows the
                        // licence card; LicData without one shows the hourglass again.
                        if (!driver.LicenceCheckLinkSent)
                        {
                            builder.OpenElement(72, "span");
                            builder.AddAttribute(73, "class", "fal fa-paper-plane sendIcon faLink");
                            builder.AddAttribute(74, "title", "Send Link");
                            builder.AddAttribute(75, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SendMagicLink(driver.Id)));
                            builder.AddAttribute(76, CssScope);
                            builder.CloseElement();
                        }
                        else if (driver.LicData == null)
                            builder.AddMarkupContent(77, "<span class=\"fal fa-hourglass hourGlass\" title=\"Waiting for client\" b-5s8wrirc55></span>");
                        else if (driver.LicData.ExpiryDate != null)
                        {
                            builder.OpenElement(78, "span");
                            // The extra class marks the card once the address-match question has
                            // any answer, yes or no; null leaves it off.
                            builder.AddAttribute(79, "class", "fal fa-id-card faLink licenceCard " + (driver.AddressMatchLicence != null ? "licenceCardComplete" : ""));
                            builder.AddAttribute(80, "title", "View Licence Data");
                            // LicDataId.Value is read only when the icon is clicked, and it throws
                            // if LicDataId is null at that time.
                            builder.AddAttribute(81, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ViewLicData(driver.LicDataId.Value)));
                            builder.AddAttribute(82, CssScope);
                            builder.CloseElement();
                        }
                        else
                            builder.AddMarkupContent(83, "<span class=\"fal fa-hourglass hourGlass\" title=\"Waiting for client\" b-5s8wrirc55></span>");
                    }
                    builder.CloseElement();

                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.AddMarkupContent(84, "\r\n\r\n");

            // Add/edit modal. Its body and footer are separate fragment methods that read the same
            // page state.
            builder.OpenComponent<ZENBENORModal>(85);
            builder.AddAttribute(86, "ShowCloseButton", false);
            builder.AddAttribute(87, "HeaderText", "New Driver");
            builder.AddAttribute(88, "ShowModal", ShowAddDriverModal);
            // Two-way binding pair: the modal reports its own open or closed changes back through
            // this callback, keeping ShowAddDriverModal in step.
            builder.AddAttribute(89, "ShowModalChanged", EventCallback.Factory.Create<bool>(this, value => ShowAddDriverModal = value));
            // The method group is converted to a RenderFragment, so BuildAddDriverContent runs
            // each time the modal renders its content.
            builder.AddAttribute(90, "ModalContent", (RenderFragment)BuildAddDriverContent);
            // The number continues after the range used inside BuildAddDriverContent, so every
            // sequence literal in the class stays unique.
            builder.AddAttribute(305, "FooterContent", (RenderFragment)BuildAddDriverFooter);
            builder.CloseComponent();
            builder.AddMarkupContent(319, "\r\n\r\n");

            // Licence-data modal. It uses the same pattern as above, with its content and footer
            // built from LicData and DriverInfo.
            builder.OpenComponent<ZENBENORModal>(320);
            builder.AddAttribute(321, "ShowCloseButton", false);
            builder.AddAttribute(322, "HeaderText", "Licence Data");
            builder.AddAttribute(323, "ShowModal", ShowLicenceDataModal);
            builder.AddAttribute(324, "ShowModalChanged", EventCallback.Factory.Create<bool>(this, value => ShowLicenceDataModal = value));
            builder.AddAttribute(325, "ModalContent", (RenderFragment)BuildLicDataContent);
            builder.AddAttribute(587, "FooterContent", (RenderFragment)BuildLicDataFooter);
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds the add/edit form in steps: the optional client question, the search box, the
        /// results, the driver summary, the full field grid, the insurance questions, the link
        /// preference and the licence confirmation. Each step appears according to the state flags.
        /// </summary>
        void BuildAddDriverContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(91, "div");
            builder.AddAttribute(92, "class", "baseGrid newDriverWrapper");
            builder.AddAttribute(93, CssScope);

            if (ShowIsClientDriverQuestion)
            {
                builder.OpenElement(94, "div");
                builder.AddAttribute(95, "class", "baseGrid");
                builder.AddAttribute(96, CssScope);
                builder.AddMarkupContent(97, "<label b-5s8wrirc55>Is the client the main driver?</label>\r\n                    ");
                builder.OpenComponent<ZENBENORYesNoRadio>(98);
                // Two callbacks on one radio: NonNullableValueChanged stores the answer on the
                // booking and SelectionChanged runs IsClientMainDriverChanged to act on it.
                builder.AddAttribute(99, "SelectionChanged", EventCallback.Factory.Create(this, IsClientMainDriverChanged));
                builder.AddAttribute(100, "NonNullableValue", Model.Booking.IsClientMainDriver);
                builder.AddAttribute(101, "NonNullableValueChanged", EventCallback.Factory.Create<bool>(this, value => Model.Booking.IsClientMainDriver = value));
                builder.CloseComponent();
                builder.CloseElement();
            }

            builder.AddMarkupContent(102, "<h2 class=\"sectionHeader\" b-5s8wrirc55><b b-5s8wrirc55>Search driver</b></h2>");
            // Example: question shown and answered Yes hides the search box because the driver is
            // the client. Question hidden, or answered No, shows it.
            if (!Model.Booking.IsClientMainDriver || !ShowIsClientDriverQuestion)
            {
                builder.OpenComponent<ZENBENORTextInput>(103);
                builder.AddAttribute(104, "IconClass", "fal fa-search");
                builder.AddAttribute(105, "Placeholder", "Search by name, address or postcode");
                // The search runs when the enter icon is used. The typed term arrives through
                // ValueChanged, so DriverSearchTerm must already hold it.
                builder.AddAttribute(106, "EnterIconClickedEvent", EventCallback.Factory.Create<string>(this, SearchForDrivers));
                builder.AddAttribute(107, "Value", DriverSearchTerm);
                builder.AddAttribute(108, "ValueChanged", EventCallback.Factory.Create<string>(this, value => DriverSearchTerm = value));
                builder.CloseComponent();
            }

            // After a pick, Add New or an empty result, DriverPicked is true and this block does
            // not render.
            if (DriverSearchPerformed && !DriverPicked)
            {
                if (DriverSearchResults.Any())
                {
                    builder.OpenElement(109, "table");
                    builder.AddAttribute(110, "class", "table newDriverTable");
                    builder.AddAttribute(111, CssScope);
                    builder.AddMarkupContent(112, "<thead b-5s8wrirc55><tr b-5s8wrirc55><th b-5s8wrirc55>Name</th>\r\n                                <th b-5s8wrirc55>Address</th>\r\n                                <th b-5s8wrirc55>DOB</th></tr></thead>\r\n                        ");
                    builder.OpenElement(113, "tbody");
                    builder.AddAttribute(114, CssScope);
                    foreach (Driver driver in DriverSearchResults)
                    {
                        builder.OpenElement(115, "tr");
                        // Clicking anywhere on a row picks that driver; the loop-scoped variable
                        // gives each row its own id.
                        builder.AddAttribute(116, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => PickDriver(driver.Id)));
                        builder.AddAttribute(117, CssScope);
                        builder.OpenElement(118, "td");
                        builder.AddAttribute(119, CssScope);
                        builder.AddContent(120, driver.ToName());
                        builder.CloseElement();
                        builder.AddMarkupContent(121, "\r\n                                    ");
                        builder.OpenElement(122, "td");
                        builder.AddAttribute(123, CssScope);
                        builder.AddContent(124, $"{driver.AddressLine1}, {driver.Postcode}");
                        builder.CloseElement();
                        builder.AddMarkupContent(125, "\r\n                                    ");
                        builder.OpenElement(126, "td");
                        builder.AddAttribute(127, CssScope);
                        if (driver.Dob != null)
                            builder.AddContent(128, driver.Dob.Value.ToShortDateString());
                        else
                            builder.AddMarkupContent(129, "<span class=\"fal fa-minus\" b-5s8wrirc55></span>");
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(130, "\r\n                    <br b-5s8wrirc55>\r\n                    ");
                    builder.OpenElement(131, "button");
                    builder.AddAttribute(132, "class", "btn btn-outline-success");
                    builder.AddAttribute(133, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AddNewDriver));
                    builder.AddAttribute(134, "style", "width: max-content;");
                    builder.AddAttribute(135, CssScope);
                    builder.AddContent(136, "Add New");
                    builder.CloseElement();
                }
                else
                {
                    builder.AddMarkupContent(137, "<i b-5s8wrirc55>No existing drivers found</i>");
                }
            }

            // Summary of the chosen driver, drawn from Customer when linked, or otherwise from the
            // driver fields typed or picked.
            if (DriverPicked)
            {
                builder.OpenElement(138, "div");
                builder.AddAttribute(139, "class");
                builder.AddAttribute(140, CssScope);
                builder.AddMarkupContent(141, "<h2 class=\"sectionHeader\" b-5s8wrirc55><b b-5s8wrirc55>Driver information</b></h2>");
                if (NewDriver.CustomerId != null)
                {
                    builder.AddContent(142, NewDriver.Customer.ToCustomerName() + ", " + NewDriver.Customer.ToShortAddress());
                }
                else
                {
                    builder.AddContent(143, $"{NewDriver.ToName()}, {NewDriver.AddressLine1}, {NewDriver.Postcode}");
                    builder.OpenElement(144, "span");
                    builder.AddAttribute(145, "class", "fal fa-edit faLink editIcon");
                    builder.AddAttribute(146, "title", "Edit");
                    // Only standalone drivers get an edit icon; it opens the full field grid
                    // without changing anything else.
                    builder.AddAttribute(147, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowDriverFullEdit = true));
                    builder.AddAttribute(148, CssScope);
                    builder.CloseElement();
                }
                builder.CloseElement();
            }

            builder.AddMarkupContent(149, "<hr b-5s8wrirc55>");

            // Editable grid. Each input writes straight into NewDriver through its ValueChanged
            // lambda, so no separate form model exists.
            if (ShowDriverFullEdit)
            {
                builder.OpenElement(150, "div");
                builder.AddAttribute(151, "class", "baseGrid newDriverFullEdit");
                builder.AddAttribute(152, CssScope);

                builder.OpenElement(153, "div");
                builder.AddAttribute(154, "class", "baseGrid newDriverFullEdit");
                builder.AddAttribute(155, CssScope);
                builder.AddMarkupContent(156, "<label b-5s8wrirc55>Title</label>\r\n                        ");
                builder.OpenComponent<ZENBENORTextInput>(157);
                builder.AddAttribute(158, "Value", NewDriver.Title);
                builder.AddAttribute(159, "ValueChanged", EventCallback.Factory.Create<string>(this, value => NewDriver.Title = value));
                builder.CloseComponent();
                builder.AddMarkupContent(160, "\r\n                        ");
                builder.AddMarkupContent(161, "<label b-5s8wrirc55>Forenames</label>\r\n                        ");
                builder.OpenComponent<ZENBENORTextInput>(162);
                builder.AddAttribute(163, "Value", NewDriver.Forenames);
                builder.AddAttribute(164, "ValueChanged", EventCallback.Factory.Create<string>(this, value => NewDriver.Forenames = value));
                builder.CloseComponent();
                builder.AddMarkupContent(165, "\r\n                        ");
                builder.AddMarkupContent(166, "<label b-5s8wrirc55>Middle Names</label>\r\n                        ");
                builder.OpenComponent<ZENBENORTextInput>(167);
                builder.AddAttribute(168, "Value", NewDriver.MiddleNames);
                builder.AddAttribute(169, "ValueChanged", EventCallback.Factory.Create<string>(this, value => NewDriver.MiddleNames = value));
                builder.CloseComponent();
                builder.AddMarkupContent(170, "\r\n                        ");
                builder.AddMarkupContent(171, "<label b-5s8wrirc55>Surname</label>\r\n                        ");
                builder.OpenComponent<ZENBENORTextInput>(172);
                builder.AddAttribute(173, "Value", NewDriver.Surname);
                builder.AddAttribute(174, "ValueChanged", EventCallback.Factory.Create<string>(this, value => NewDriver.Surname = value));
                builder.CloseComponent();
                builder.AddMarkupContent(175, "\r\n                        ");
                builder.AddMarkupContent(176, "<label b-5s8wrirc55>Address</label>\r\n                        ");
                builder.OpenComponent<ZENBENORTextInput>(177);
                builder.AddAttribute(178, "Value", NewDriver.AddressLine1);
                builder.AddAttribute(179, "ValueChanged", EventCallback.Factory.Create<string>(this, value => NewDriver.AddressLine1 = value));
                builder.CloseComponent();
                builder.AddMarkupContent(180, "\r\n                        <label b-5s8wrirc55></label>\r\n                        ");
                builder.OpenComponent<ZENBENORTextInput>(181);
                builder.AddAttribute(182, "Value", NewDriver.AddressLine2);
                builder.AddAttribute(183, "ValueChanged", EventCallback.Factory.Create<string>(this, value => NewDriver.AddressLine2 = value));
                builder.CloseComponent();
                builder.AddMarkupContent(184, "\r\n                        <label b-5s8wrirc55></label>\r\n                        ");
                builder.OpenComponent<ZENBENORTextInput>(185);
                builder.AddAttribute(186, "Value", NewDriver.AddressLine3);
                builder.AddAttribute(187, "ValueChanged", EventCallback.Factory.Create<string>(this, value => NewDriver.AddressLine3 = value));
                builder.CloseComponent();
                builder.AddMarkupContent(188, "\r\n                        <label b-5s8wrirc55></label>\r\n                        ");
                builder.OpenComponent<ZENBENORTextInput>(189);
                builder.AddAttribute(190, "Value", NewDriver.AddressLine4);
                builder.AddAttribute(191, "ValueChanged", EventCallback.Factory.Create<string>(this, value => NewDriver.AddressLine4 = value));
                builder.CloseComponent();
                builder.AddMarkupContent(192, "\r\n                        ");
                builder.AddMarkupContent(193, "<label b-5s8wrirc55>Postcode</label>\r\n                        ");
                builder.OpenComponent<ZENBENORTextInput>(194);
                builder.AddAttribute(195, "Value", NewDriver.Postcode);
                builder.AddAttribute(196, "ValueChanged", EventCallback.Factory.Create<string>(this, value => NewDriver.Postcode = value));
                builder.CloseComponent();
                builder.AddMarkupContent(197, "\r\n                        ");
                builder.AddMarkupContent(198, "<label b-5s8wrirc55>DOB</label>\r\n                        ");
                builder.OpenComponent<ZENBENORDateInput>(199);
                builder.AddAttribute(200, "NullableDateTime", NewDriver.Dob);
                builder.AddAttribute(201, "NullableDateTimeChanged", EventCallback.Factory.Create<DateTime?>(this, value => NewDriver.Dob = value));
                builder.CloseComponent();
                builder.CloseElement();
                builder.AddMarkupContent(202, "\r\n                    ");

                builder.OpenElement(203, "div");
                builder.AddAttribute(204, "class", "baseGrid newDriverFullEdit");
                builder.AddAttribute(205, CssScope);
                builder.AddMarkupContent(206, "<label b-5s8wrirc55>Email</label>\r\n                        ");
                builder.OpenComponent<ZENBENORTextInput>(207);
                // HandleInput rebuilds the dropdown options as the email is typed, so an email
                // entered here becomes a choice without leaving the field.
                builder.AddAttribute(208, "HandleInput", EventCallback.Factory.Create(this, BuildAgreementSendTypes));
                builder.AddAttribute(209, "Value", NewDriver.EmailAddress);
                builder.AddAttribute(210, "ValueChanged", EventCallback.Factory.Create<string>(this, value => NewDriver.EmailAddress = value));
                builder.CloseComponent();
                builder.AddMarkupContent(211, "\r\n                        ");
                builder.AddMarkupContent(212, "<label b-5s8wrirc55>Landline No.</label>\r\n                        ");
                builder.OpenComponent<ZENBENORTextInput>(213);
                builder.AddAttribute(214, "Value", NewDriver.LandlineNumber);
                builder.AddAttribute(215, "ValueChanged", EventCallback.Factory.Create<string>(this, value => NewDriver.LandlineNumber = value));
                builder.CloseComponent();
                builder.AddMarkupContent(216, "\r\n                        ");
                builder.AddMarkupContent(217, "<label b-5s8wrirc55>Mobile No.</label>\r\n                        ");
                builder.OpenComponent<ZENBENORTextInput>(218);
                // Same rebuild for the mobile number, which adds or removes the SMS option and
                // thereby the "Both" option.
                builder.AddAttribute(219, "HandleInput", EventCallback.Factory.Create(this, BuildAgreementSendTypes));
                builder.AddAttribute(220, "Value", NewDriver.MobileNumber);
                builder.AddAttribute(221, "ValueChanged", EventCallback.Factory.Create<string>(this, value => NewDriver.MobileNumber = value));
                builder.CloseComponent();
                builder.AddMarkupContent(222, "\r\n                        ");
                builder.AddMarkupContent(223, "<label b-5s8wrirc55>Occupation</label>\r\n                        ");
                builder.OpenComponent<ZENBENORDropdown>(224);
                // Occupation and relationship dropdowns read their option lists from Model and
                // store only the chosen id on the driver.
                builder.AddAttribute(225, "Options", Model.Occupations);
                builder.AddAttribute(226, "Value", NewDriver.OccupationId);
                builder.AddAttribute(227, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => NewDriver.OccupationId = value));
                builder.CloseComponent();
                builder.AddMarkupContent(228, "\r\n                        ");
                builder.AddMarkupContent(229, "<label b-5s8wrirc55>Relationship</label>\r\n                        ");
                builder.OpenComponent<ZENBENORDropdown>(230);
                builder.AddAttribute(231, "Options", Model.Relationships);
                builder.AddAttribute(232, "Value", NewDriver.RelationshipId);
                builder.AddAttribute(233, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => NewDriver.RelationshipId = value));
                builder.CloseComponent();
                builder.AddMarkupContent(234, "\r\n                        ");
                builder.OpenElement(235, "div");
                builder.AddAttribute(236, "style", "grid-column: span 2;");
                builder.AddAttribute(237, CssScope);
                builder.OpenComponent<ZENBENORTextInput>(238);
                builder.AddAttribute(239, "InputType", ZENBENORTextInput.InputStyle.Textarea);
                builder.AddAttribute(240, "Lines", 4);
                builder.AddAttribute(241, "Placeholder", "");
                builder.AddAttribute(242, "Value", NewDriver.Comments);
                builder.AddAttribute(243, "ValueChanged", EventCallback.Factory.Create<string>(this, value => NewDriver.Comments = value));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();
                builder.AddMarkupContent(244, "\r\n                <hr b-5s8wrirc55>");
            }

            // Insurance questions and link preference. Rendered for any chosen driver, whether
            // picked, new or customer-linked.
            if (DriverPicked)
            {
                builder.OpenElement(245, "div");
                builder.AddAttribute(246, "class", "baseGrid");
                builder.AddAttribute(247, CssScope);
                builder.AddMarkupContent(248, "<h2 class=\"sectionHeader\" b-5s8wrirc55><b b-5s8wrirc55>Insurance criteria</b></h2>\r\n                    ");
                builder.AddMarkupContent(249, "<p class=\"scriptText\" b-5s8wrirc55><span class=\"fal fa-scroll scriptIcon\" b-5s8wrirc55></span>\r\n                        &#34;We will be providing you with insurance cover on the vehicle for the duration of the hire period.<br b-5s8wrirc55>\r\n                        The standard excess if damage were to occur will be £400. I just need to ask a few questions for insurance purposes.&#34;\r\n                        <span class=\"fal fa-scroll fal fa-flip-vertical scriptIcon\" b-5s8wrirc55></span></p>\r\n                    ");

                builder.OpenElement(250, "div");
                builder.AddAttribute(251, "class", "questionLayout");
                builder.AddAttribute(252, CssScope);
                builder.AddMarkupContent(253, "<label b-5s8wrirc55>Are there any points and convictions on your licence?</label>\r\n                        ");
                builder.OpenComponent<ZENBENORYesNoRadio>(254);
                builder.AddAttribute(255, "Value", NewDriver.AnyPointsConvictions);
                builder.AddAttribute(256, "ValueChanged", EventCallback.Factory.Create<bool?>(this, value => NewDriver.AnyPointsConvictions = value));
                builder.CloseComponent();
                builder.AddMarkupContent(257, "\r\n                        ");
                builder.AddMarkupContent(258, "<label class=\"questionLineSpace\" b-5s8wrirc55>Have you been disqualified from driving in the past 3 years?</label>\r\n                        ");
                builder.OpenComponent<ZENBENORYesNoRadio>(259);
                builder.AddAttribute(260, "Value", NewDriver.DisqualifiedPast3Years);
                builder.AddAttribute(261, "ValueChanged", EventCallback.Factory.Create<bool?>(this, value => NewDriver.DisqualifiedPast3Years = value));
                builder.CloseComponent();
                builder.AddMarkupContent(262, "\r\n                        ");
                builder.AddMarkupContent(263, "<label class=\"questionLineSpace\" b-5s8wrirc55>Have you had more than 2 fault claims in the past 3 years?</label>\r\n                        ");
                builder.OpenComponent<ZENBENORYesNoRadio>(264);
                builder.AddAttribute(265, "Value", NewDriver.MoreThen2FaultClaimsIn3Years);
                builder.AddAttribute(266, "ValueChanged", EventCallback.Factory.Create<bool?>(this, value => NewDriver.MoreThen2FaultClaimsIn3Years = value));
                builder.CloseComponent();
                builder.AddMarkupContent(267, "\r\n                        ");
                builder.AddMarkupContent(268, "<label class=\"questionLineSpace\" b-5s8wrirc55>Do you have any medical restrictions or limitations that prevent you from being able to legally drive?</label>\r\n                        ");
                builder.OpenComponent<ZENBENORYesNoRadio>(269);
                builder.AddAttribute(270, "Value", NewDriver.MedicalRestrictions);
                builder.AddAttribute(271, "ValueChanged", EventCallback.Factory.Create<bool?>(this, value => NewDriver.MedicalRestrictions = value));
                builder.CloseComponent();
                builder.AddMarkupContent(272, "\r\n                        ");
                builder.AddMarkupContent(273, "<div class=\"handlerInstruction questionLineSpace\" b-5s8wrirc55>Handler, does the driver pass the insurance criteria?</div>\r\n                        ");
                builder.OpenComponent<ZENBENORYesNoRadio>(274);
                // The handler's overall verdict. Only a true answer unlocks the licence
                // confirmation below, and with it the Save button.
                builder.AddAttribute(275, "Value", NewDriver.InsuranceCriteriaPassed);
                builder.AddAttribute(276, "ValueChanged", EventCallback.Factory.Create<bool?>(this, value => NewDriver.InsuranceCriteriaPassed = value));
                builder.CloseComponent();
                builder.CloseElement();

                builder.AddMarkupContent(277, "\r\n                    <hr b-5s8wrirc55>\r\n                    ");
                builder.AddMarkupContent(278, "<h2 class=\"sectionHeader\" b-5s8wrirc55><b b-5s8wrirc55>Important information</b></h2>\r\n\r\n                    ");
                builder.AddMarkupContent(279, "<p class=\"scriptText\" b-5s8wrirc55><span class=\"fal fa-scroll scriptIcon\" b-5s8wrirc55></span>\r\n                        &#34;Under the Road Traffic Act, we have an obligation to ensure the safety of people driving our vehicles.<br b-5s8wrirc55><br b-5s8wrirc55>\r\n                        This includes the need to ensure that drivers have appropriate driving licences for the vehicles they drive.<br b-5s8wrirc55><br b-5s8wrirc55>\r\n                        We have appointed DriverCheck Ltd to conduct driver licence checking on our behalf. Following this call, you will receive a link to complete a declaration process. Please complete this in a timely manner, so your licence information is available for Brightfield Motoring to view.<br b-5s8wrirc55><br b-5s8wrirc55>\r\n                        Once I submit your licence number, you will receive a link that will open in a new window when selected. Please open the link and carefully read the licence details and short disclosure DVLA agreement. If you agree, tick the box and submit.<br b-5s8wrirc55><br b-5s8wrirc55>\r\n                        Once completed, you will receive an email shortly after to let you know the check is complete. After this, we will review the information sent back to us which will allow us to move to the next stage of your booking.&#34;\r\n                        <span class=\"fal fa-scroll fal fa-flip-vertical scriptIcon\" b-5s8wrirc55></span></p>\r\n                    ");
                builder.AddMarkupContent(280, "<label class=\"questionLayout\" b-5s8wrirc55> How would you like to receive this link?</label>\r\n                    ");

                builder.OpenElement(281, "div");
                builder.AddAttribute(282, "class", "questionLayout");
                builder.AddAttribute(283, CssScope);
                builder.OpenComponent<ZENBENORDropdown>(284);
                // Options and selection come from BuildAgreementSendTypes; the selection stays a
                // number until SaveNewDriver turns it into flags.
                builder.AddAttribute(285, "Options", AgreementSendTypes);
                builder.AddAttribute(286, "Value", SelectedAgreementSendType);
                builder.AddAttribute(287, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => SelectedAgreementSendType = value));
                builder.CloseComponent();
                builder.CloseElement();

                // Comparing a nullable bool with true treats null like false, so an unanswered
                // verdict hides the confirmation.
                if (NewDriver.InsuranceCriteriaPassed == true)
                {
                    builder.OpenElement(288, "div");
                    builder.AddAttribute(289, "class", "questionLayout questionLineSpace");
                    builder.AddAttribute(290, CssScope);
                    builder.AddMarkupContent(291, "<label b-5s8wrirc55>Can you confirm that this is your licence?</label>\r\n                            ");
                    builder.OpenComponent<ZENBENORYesNoRadio>(292);
                    // The confirmation is stored on the booking, not the driver, so once confirmed
                    // it stays true for every driver opened later in this modal.
                    builder.AddAttribute(293, "Value", Model.Booking.ClientConfirmedTheirLicence);
                    builder.AddAttribute(294, "ValueChanged", EventCallback.Factory.Create<bool?>(this, value => Model.Booking.ClientConfirmedTheirLicence = value));
                    builder.CloseComponent();
                    builder.CloseElement();

                    builder.OpenElement(295, "div");
                    builder.AddAttribute(296, "class", "questionLayout");
                    builder.AddAttribute(297, CssScope);
                    // The licence number input appears only after confirmation; a driver saved
                    // without a number gets no send-link icon in the table.
                    if (Model.Booking.ClientConfirmedTheirLicence == true)
                    {
                        builder.AddMarkupContent(298, "<label b-5s8wrirc55>Licence Number:</label>\r\n                                ");
                        builder.OpenElement(299, "div");
                        builder.AddAttribute(300, "style", "width: 30%");
                        builder.AddAttribute(301, CssScope);
                        builder.OpenComponent<ZENBENORTextInput>(302);
                        builder.AddAttribute(303, "Value", NewDriver.LicenceNumber);
                        builder.AddAttribute(304, "ValueChanged", EventCallback.Factory.Create<string>(this, value => NewDriver.LicenceNumber = value));
                        builder.CloseComponent();
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                }
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        /// <summary>
        /// Cancel is always shown; Save appears only when the booking's licence confirmation is
        /// true.
        /// </summary>
        void BuildAddDriverFooter(RenderTreeBuilder builder)
        {
            builder.OpenElement(306, "div");
            builder.AddAttribute(307, "class", "baseGrid footerButtons");
            builder.AddAttribute(308, CssScope);
            builder.OpenElement(309, "button");
            builder.AddAttribute(310, "class", "btn btn-outline-secondary");
            builder.AddAttribute(311, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseAddDriverModal));
            builder.AddAttribute(312, CssScope);
            builder.AddContent(313, "Cancel");
            builder.CloseElement();
            // Because the confirmation is booking-wide, Save can already show for a newly opened
            // driver when an earlier driver was confirmed.
            if (Model.Booking.ClientConfirmedTheirLicence == true)
            {
                builder.OpenElement(314, "button");
                builder.AddAttribute(315, "class", "btn btn-success");
                builder.AddAttribute(316, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveNewDriver));
                builder.AddAttribute(317, CssScope);
                builder.AddMarkupContent(318, "\r\n                    Save\r\n                ");
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        /// <summary>
        /// Builds the licence modal: the details held on the driver and the licence record side by
        /// side, so the handler can compare them and record whether the addresses match.
        /// </summary>
        void BuildLicDataContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(326, "div");
            builder.AddAttribute(327, "class", "fullLDMainWraper");
            builder.AddAttribute(328, CssScope);

            // The section renders only when DriverInfo holds a driver with a positive Id, which
            // ViewLicData assigns from the list.
            if (DriverInfo != null && DriverInfo.Id > 0)
            {
                builder.OpenElement(329, "div");
                builder.AddAttribute(330, "class", "licenceDataDriverInfo");
                builder.AddAttribute(331, CssScope);
                builder.AddMarkupContent(332, "<div class=\"handlerAlert\" style=\"text-align:center\" b-5s8wrirc55>Please make sure the driver information provided matches those on the licence details.</div>\r\n                    <br b-5s8wrirc55>\r\n                    ");
                builder.AddMarkupContent(333, "<label b-5s8wrirc55><b b-5s8wrirc55>Information provided:</b></label>\r\n                    <br b-5s8wrirc55>\r\n                    <br aria-hidden=\"true\" b-5s8wrirc55>\r\n                    ");
                builder.OpenElement(334, "div");
                builder.AddAttribute(335, "class", "fullLDWrapper baseGrid");
                builder.AddAttribute(336, CssScope);

                builder.OpenElement(337, "div");
                builder.AddAttribute(338, "class", "fullLDWrapper baseGrid");
                builder.AddAttribute(339, CssScope);
                // Same source choice as the main table: a linked customer's own fields, or
                // otherwise the driver's.
                if (DriverInfo.CustomerId != null)
                {
                    builder.AddMarkupContent(340, "<label b-5s8wrirc55>Name:</label>\r\n                                ");
                    builder.OpenElement(341, "label");
                    builder.AddAttribute(342, "class", "infoStyle");
                    builder.AddAttribute(343, CssScope);
                    builder.AddContent(344, DriverInfo.Customer.ToCustomerName());
                    builder.CloseElement();
                    builder.AddMarkupContent(345, "\r\n                                ");
                    builder.AddMarkupContent(346, "<label b-5s8wrirc55>Address:</label>\r\n                                ");
                    builder.OpenElement(347, "label");
                    builder.AddAttribute(348, "class", "infoStyle");
                    builder.AddAttribute(349, CssScope);
                    builder.AddContent(350, DriverInfo.Customer.AddressLine1);
                    builder.CloseElement();
                    builder.AddMarkupContent(351, "\r\n                                <div b-5s8wrirc55></div>\r\n                                ");
                    builder.OpenElement(352, "label");
                    builder.AddAttribute(353, "class", "infoStyle");
                    builder.AddAttribute(354, CssScope);
                    builder.AddContent(355, DriverInfo.Customer.AddressLine2);
                    builder.CloseElement();
                    builder.AddMarkupContent(356, "\r\n                                <div b-5s8wrirc55></div>\r\n                                ");
                    builder.OpenElement(357, "label");
                    builder.AddAttribute(358, "class", "infoStyle");
                    builder.AddAttribute(359, CssScope);
                    builder.AddContent(360, DriverInfo.Customer.AddressLine3);
                    builder.CloseElement();
                    builder.AddMarkupContent(361, "\r\n                                <div b-5s8wrirc55></div>\r\n                                ");
                    builder.OpenElement(362, "label");
                    builder.AddAttribute(363, "class", "infoStyle");
                    builder.AddAttribute(364, CssScope);
                    builder.AddContent(365, DriverInfo.Customer.AddressLine4);
                    builder.CloseElement();
                    builder.AddMarkupContent(366, "\r\n                                ");
                    builder.AddMarkupContent(367, "<label b-5s8wrirc55>Postcode:</label>\r\n                                ");
                    builder.OpenElement(368, "label");
                    builder.AddAttribute(369, "class", "infoStyle");
                    builder.AddAttribute(370, CssScope);
                    builder.AddContent(371, DriverInfo.Customer.Postcode);
                    builder.CloseElement();
                }
                else
                {
                    builder.AddMarkupContent(372, "<label b-5s8wrirc55>Name:</label>\r\n                                ");
                    builder.OpenElement(373, "label");
                    builder.AddAttribute(374, "class", "infoStyle");
                    builder.AddAttribute(375, CssScope);
                    builder.AddContent(376, DriverInfo.ToName());
                    builder.CloseElement();
                    builder.AddMarkupContent(377, "\r\n                                ");
                    builder.AddMarkupContent(378, "<label b-5s8wrirc55>Address:</label>\r\n                                ");
                    builder.OpenElement(379, "label");
                    builder.AddAttribute(380, "class", "infoStyle");
                    builder.AddAttribute(381, CssScope);
                    builder.AddContent(382, DriverInfo.AddressLine1);
                    builder.CloseElement();
                    builder.AddMarkupContent(383, "\r\n                                <div b-5s8wrirc55></div>\r\n                                ");
                    builder.OpenElement(384, "label");
                    builder.AddAttribute(385, "class", "infoStyle");
                    builder.AddAttribute(386, CssScope);
                    builder.AddContent(387, DriverInfo.AddressLine2);
                    builder.CloseElement();
                    builder.AddMarkupContent(388, "\r\n                                <div b-5s8wrirc55></div>\r\n                                ");
                    builder.OpenElement(389, "label");
                    builder.AddAttribute(390, "class", "infoStyle");
                    builder.AddAttribute(391, CssScope);
                    builder.AddContent(392, DriverInfo.AddressLine3);
                    builder.CloseElement();
                    builder.AddMarkupContent(393, "\r\n                                <div b-5s8wrirc55></div>\r\n                                ");
                    builder.OpenElement(394, "label");
                    builder.AddAttribute(395, "class", "infoStyle");
                    builder.AddAttribute(396, CssScope);
                    builder.AddContent(397, DriverInfo.AddressLine4);
                    builder.CloseElement();
                    builder.AddMarkupContent(398, "\r\n                                ");
                    builder.AddMarkupContent(399, "<label b-5s8wrirc55>Postcode:</label>\r\n                                ");
                    builder.OpenElement(400, "label");
                    builder.AddAttribute(401, "class", "infoStyle");
                    builder.AddAttribute(402, CssScope);
                    builder.AddContent(403, DriverInfo.Postcode);
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.AddMarkupContent(404, "\r\n                        ");

                builder.OpenElement(405, "div");
                builder.AddAttribute(406, "class", "fullLDWrapper baseGrid");
                builder.AddAttribute(407, CssScope);
                builder.AddMarkupContent(408, "<label b-5s8wrirc55>DOB:</label>");
                // The DOB label always renders; the value comes from the chosen source, with a
                // minus icon when missing.
                if (DriverInfo.CustomerId != null)
                {
                    if (DriverInfo.Customer.Dob != null)
                    {
                        builder.OpenElement(409, "label");
                        builder.AddAttribute(410, "class", "infoStyle");
                        builder.AddAttribute(411, CssScope);
                        builder.AddContent(412, DriverInfo.Customer.Dob.ToShortDateString());
                        builder.CloseElement();
                    }
                    else
                        builder.AddMarkupContent(413, "<span class=\"fal fa-minus\" b-5s8wrirc55></span>");
                }
                else if (DriverInfo.Dob != null)
                {
                    builder.OpenElement(414, "label");
                    builder.AddAttribute(415, "class", "infoStyle");
                    builder.AddAttribute(416, CssScope);
                    builder.AddContent(417, DriverInfo.Dob.ToShortDateString());
                    builder.CloseElement();
                }
                else
                    builder.AddMarkupContent(418, "<span class=\"fal fa-minus\" b-5s8wrirc55></span>");
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(419, " <hr style=\"grid-column: span 2;\" b-5s8wrirc55>");
            }

            // Requires a positive Id, so the empty LicDatum set by ResetLicDataModal renders
            // nothing here.
            if (LicData != null && LicData.Id > 0)
            {
                builder.OpenElement(420, "div");
                builder.AddAttribute(421, "class", "baseGrid fullLDWrapper");
                builder.AddAttribute(422, CssScope);
                builder.AddMarkupContent(423, "<h2 style=\"padding-top: 3vh; grid-column: span 2;\" class=\"sectionHeader\" b-5s8wrirc55><b b-5s8wrirc55>Licence Details</b></h2>\r\n                    ");
                builder.OpenElement(424, "label");
                builder.AddAttribute(425, "style", "font-style:italic; grid-column: span 2; padding-bottom: 3vh;");
                builder.AddAttribute(426, CssScope);
                builder.AddContent(427, "Search Date/Time: ");
                // Time stamp of the licence search, formatted through the project's
                // ToDateTimeString helper.
                builder.AddContent(428, LicData.Stamp.ToDateTimeString());
                builder.CloseElement();
                builder.AddMarkupContent(429, "\r\n                    ");

                builder.OpenElement(430, "div");
                builder.AddAttribute(431, "class", "baseGrid fullLDWrapper");
                builder.AddAttribute(432, CssScope);
                builder.AddMarkupContent(433, "<label b-5s8wrirc55>Given Name:</label>\r\n                        ");
                builder.OpenElement(434, "label");
                builder.AddAttribute(435, CssScope);
                builder.AddContent(436, LicData.Forenames);
                builder.CloseElement();
                builder.AddMarkupContent(437, "\r\n                        ");
                builder.AddMarkupContent(438, "<label b-5s8wrirc55>Surname:</label>\r\n                        ");
                builder.OpenElement(439, "label");
                builder.AddAttribute(440, CssScope);
                builder.AddContent(441, LicData.Surname);
                builder.CloseElement();
                builder.AddMarkupContent(442, "\r\n                        ");
                builder.AddMarkupContent(443, "<label b-5s8wrirc55>Address</label>\r\n                        ");
                builder.OpenElement(444, "label");
                builder.AddAttribute(445, CssScope);
                builder.AddContent(446, LicData.Address1);
                builder.CloseElement();
                builder.AddMarkupContent(447, "\r\n                        <div b-5s8wrirc55></div>\r\n                        ");
                builder.OpenElement(448, "label");
                builder.AddAttribute(449, CssScope);
                builder.AddContent(450, LicData.Address2);
                builder.CloseElement();
                builder.AddMarkupContent(451, "\r\n                        <div b-5s8wrirc55></div>\r\n                        ");
                builder.OpenElement(452, "label");
                builder.AddAttribute(453, CssScope);
                builder.AddContent(454, LicData.Address3);
                builder.CloseElement();
                builder.AddMarkupContent(455, "\r\n                        <div b-5s8wrirc55></div>\r\n                        ");
                builder.OpenElement(456, "label");
                builder.AddAttribute(457, CssScope);
                builder.AddContent(458, LicData.Address4);
                builder.CloseElement();
                builder.AddMarkupContent(459, "\r\n                        <div b-5s8wrirc55></div>\r\n                        ");
                builder.OpenElement(460, "label");
                builder.AddAttribute(461, CssScope);
                builder.AddContent(462, LicData.Address5);
                builder.CloseElement();
                builder.AddMarkupContent(463, "\r\n                        ");
                builder.AddMarkupContent(464, "<label b-5s8wrirc55>Postcode:</label>\r\n                        ");
                builder.OpenElement(465, "label");
                builder.AddAttribute(466, CssScope);
                builder.AddContent(467, LicData.Postcode);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(468, "\r\n                    ");

                builder.OpenElement(469, "div");
                builder.AddAttribute(470, "class", "baseGrid fullLDWrapper");
                builder.AddAttribute(471, CssScope);
                builder.AddMarkupContent(472, "<label b-5s8wrirc55>DOB:</label>\r\n                        ");
                builder.OpenElement(473, "label");
                builder.AddAttribute(474, CssScope);
                builder.AddContent(475, LicData.DateOfBirth.ToShortDateString());
                builder.CloseElement();
                builder.AddMarkupContent(476, "\r\n                        ");
                builder.AddMarkupContent(477, "<label b-5s8wrirc55>Licence Number:</label>\r\n                        ");
                builder.OpenElement(478, "label");
                builder.AddAttribute(479, CssScope);
                builder.AddContent(480, LicData.LicenceNumber);
                builder.CloseElement();
                builder.AddMarkupContent(481, "\r\n                        ");
                builder.AddMarkupContent(482, "<label b-5s8wrirc55>Status</label>\r\n                        ");
                builder.OpenElement(483, "label");
                builder.AddAttribute(484, CssScope);
                builder.AddContent(485, LicData.Licencestatus);
                builder.CloseElement();
                builder.AddMarkupContent(486, "\r\n                        ");
                builder.AddMarkupContent(487, "<label b-5s8wrirc55>Valid To:</label>\r\n                        ");
                builder.OpenElement(488, "label");
                builder.AddAttribute(489, CssScope);
                builder.AddContent(490, LicData.ExpiryDate.ToShortDateString());
                builder.CloseElement();
                builder.AddMarkupContent(491, "\r\n                        ");
                builder.AddMarkupContent(492, "<label b-5s8wrirc55>Disqualified?</label>\r\n                        ");
                builder.OpenElement(493, "label");
                builder.AddAttribute(494, CssScope);
                builder.AddContent(495, LicData.Disqualified ? "Yes" : "No");
                builder.CloseElement();
                builder.AddMarkupContent(496, "\r\n                        ");
                builder.AddMarkupContent(497, "<label b-5s8wrirc55>Disqualified until:</label>\r\n                        ");
                builder.OpenElement(498, "label");
                builder.AddAttribute(499, CssScope);
                // The until-date is shown only for a disqualified licence; otherwise a minus icon
                // fills the cell.
                if (LicData.Disqualified)
                    builder.AddContent(500, LicData.DisqualifiedUntil.ToShortDateString());
                else
                    builder.AddMarkupContent(501, "<span class=\"fal fa-minus\" b-5s8wrirc55></span>");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.AddMarkupContent(502, "<hr b-5s8wrirc55>\r\n                ");
                builder.OpenElement(503, "div");
                builder.AddAttribute(504, "class", "baseGrid");
                builder.AddAttribute(505, CssScope);
                builder.AddMarkupContent(506, "<div b-5s8wrirc55>Do the addresses match?</div>\r\n                    ");
                // Writes into DriverInfo, the Model.Drivers entry itself, so the main table's
                // licence card updates at once; UpdateDriver sends it to the API.
                builder.OpenComponent<ZENBENORYesNoRadio>(507);
                builder.AddAttribute(508, "Value", DriverInfo.AddressMatchLicence);
                builder.AddAttribute(509, "ValueChanged", EventCallback.Factory.Create<bool?>(this, value => DriverInfo.AddressMatchLicence = value));
                builder.CloseComponent();
                // Only an explicit No shows the proof-of-address alert and the notes box; null
                // (unanswered) and Yes hide both.
                if (DriverInfo.AddressMatchLicence == false)
                {
                    builder.AddMarkupContent(510, "<div class=\"baseFlex\" b-5s8wrirc55><span class=\"fas fa-exclamation-circle\" style=\"color: deeppink\" b-5s8wrirc55>&nbsp;&nbsp</span>\r\n                            <div class=\"handlerAlertTwo\" b-5s8wrirc55>The driver is required to send in proof of address</div></div>\r\n                        ");
                    builder.AddMarkupContent(511, "<div b-5s8wrirc55>Why don't the addresses match?</div>\r\n                        ");
                    builder.OpenComponent<ZENBENORTextInput>(512);
                    builder.AddAttribute(513, "InputType", ZENBENORTextInput.InputStyle.Textarea);
                    // The notes box limits input to 1000 characters.
                    builder.AddAttribute(514, "CharLimit", 1000);
                    builder.AddAttribute(515, "Value", DriverInfo.AddressMatchLicenceNotes);
                    builder.AddAttribute(516, "ValueChanged", EventCallback.Factory.Create<string>(this, value => DriverInfo.AddressMatchLicenceNotes = value));
                    builder.CloseComponent();
                }
                builder.CloseElement();

                builder.AddMarkupContent(517, "\r\n                <hr b-5s8wrirc55>\r\n                ");
                builder.AddMarkupContent(518, "<div class=\"handlerInstruction\" b-5s8wrirc55>\r\n                    Hover over the codes and entitilements below to see the detailed information:\r\n                </div>\r\n                ");

                builder.OpenElement(519, "div");
                builder.AddAttribute(520, "class", "endoresmentsWrapper baseGrid");
                builder.AddAttribute(521, CssScope);
                builder.AddMarkupContent(522, "<h2 style=\"padding-top: 3vh;\" class=\"sectionHeader\" b-5s8wrirc55><b b-5s8wrirc55>Endorsments</b></h2>");
                // An empty endorsement collection shows a plain "No endorsments recorded" text
                // instead of an empty table.
                if (LicData.LicDataCategoryEndorsments.Any())
                {
                    builder.OpenElement(523, "table");
                    builder.AddAttribute(524, "class", "table");
                    builder.AddAttribute(525, CssScope);
                    builder.AddMarkupContent(526, "<thead b-5s8wrirc55><tr b-5s8wrirc55><th b-5s8wrirc55>Offence Data</th>\r\n                                    <th b-5s8wrirc55>Points</th>\r\n                                    <th b-5s8wrirc55>Offence Date</th>\r\n                                    <th b-5s8wrirc55>Code</th></tr></thead>\r\n                            ");
                    builder.OpenElement(527, "tbody");
                    builder.AddAttribute(528, CssScope);
                    foreach (LicDataCategoryEndorsment endorsment in LicData.LicDataCategoryEndorsments)
                    {
                        builder.OpenElement(529, "tr");
                        builder.AddAttribute(530, CssScope);
                        builder.OpenElement(531, "td");
                        builder.AddAttribute(532, CssScope);
                        builder.AddContent(533, endorsment.OffenceDate.ToShortDateString());
                        builder.CloseElement();
                        builder.AddMarkupContent(534, "\r\n                                        ");
                        builder.OpenElement(535, "td");
                        builder.AddAttribute(536, CssScope);
                        // The cast to object gives both ternary branches a shared type, so an int
                        // of points and the "-" string can go into one AddContent call.
                        builder.AddContent(537, endorsment.NoOfPoints != null ? (object)endorsment.NoOfPoints.Value : "-");
                        builder.CloseElement();
                        builder.AddMarkupContent(538, "\r\n                                        ");
                        builder.OpenElement(539, "td");
                        builder.AddAttribute(540, CssScope);
                        builder.AddContent(541, endorsment.OffenceDate != null ? endorsment.OffenceDate.ToShortDateString() : "-");
                        builder.CloseElement();
                        builder.AddMarkupContent(542, "\r\n                                        ");
                        builder.OpenElement(543, "td");
                        builder.AddAttribute(544, CssScope);
                        builder.OpenElement(545, "span");
                        // The full endorsement text is in the title attribute, so it shows on
                        // hover over the short code, as the instruction above says.
                        builder.AddAttribute(546, "title", endorsment.Endorsment);
                        builder.AddAttribute(547, CssScope);
                        builder.AddContent(548, endorsment.OffenceCode);
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                    builder.CloseElement();
                }
                else
                {
                    builder.AddMarkupContent(549, "No endorsments recorded\r\n");
                }
                builder.CloseElement();

                builder.OpenElement(550, "div");
                builder.AddAttribute(551, "class", "baseGrid entitlementsWrapper");
                builder.AddAttribute(552, CssScope);
                builder.AddMarkupContent(553, "<h2 style=\"padding-top: 3vh;\" class=\"sectionHeader\" b-5s8wrirc55><b b-5s8wrirc55>Entitlements</b></h2>");
                // Same table-or-text choice as for endorsements, here for the licence's
                // entitlement categories.
                if (LicData.LicDataCategories.Any())
                {
                    builder.OpenElement(554, "table");
                    builder.AddAttribute(555, "class", "table");
                    builder.AddAttribute(556, CssScope);
                    builder.AddMarkupContent(557, "<thead b-5s8wrirc55><tr b-5s8wrirc55><th b-5s8wrirc55>Entitlement</th>\r\n                                    <th b-5s8wrirc55>Type</th>\r\n                                    <th b-5s8wrirc55>Valid From</th>\r\n                                    <th b-5s8wrirc55>Valid To</th>\r\n                                    <th b-5s8wrirc55>Restrictions</th></tr></thead>\r\n                            ");
                    builder.OpenElement(558, "tbody");
                    builder.AddAttribute(559, CssScope);
                    foreach (LicDataCategory category in LicData.LicDataCategories)
                    {
                        builder.OpenElement(560, "tr");
                        builder.AddAttribute(561, CssScope);
                        builder.OpenElement(562, "td");
                        builder.AddAttribute(563, CssScope);
                        builder.OpenElement(564, "span");
                        // The category description is the hover text of the short category code.
                        builder.AddAttribute(565, "title", category.CategoryDescription);
                        builder.AddAttribute(566, CssScope);
                        builder.AddContent(567, category.Category);
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(568, "\r\n                                        ");
                        builder.OpenElement(569, "td");
                        builder.AddAttribute(570, CssScope);
                        builder.AddContent(571, category.CategoryStatus);
                        builder.CloseElement();
                        builder.AddMarkupContent(572, "\r\n                                        ");
                        builder.OpenElement(573, "td");
                        builder.AddAttribute(574, CssScope);
                        builder.AddContent(575, category.CommenceDate.ToShortDateString());
                        builder.CloseElement();
                        builder.AddMarkupContent(576, "\r\n                                        ");
                        builder.OpenElement(577, "td");
                        builder.AddAttribute(578, CssScope);
                        builder.AddContent(579, category.ExpiryDate.ToShortDateString());
                        builder.CloseElement();
                        builder.AddMarkupContent(580, "\r\n                                        ");
                        builder.OpenElement(581, "td");
                        builder.AddAttribute(582, CssScope);
                        // Each restriction is written as "code - text." followed by a line break;
                        // a category without restrictions shows a minus icon.
                        if (category.LicDataCategoryRestrictions.Any())
                        {
                            foreach (LicDataCategoryRestriction restriction in category.LicDataCategoryRestrictions)
                            {
                                builder.AddContent(583, restriction.Code + " - " + restriction.Restriction + ".");
                                builder.AddMarkupContent(584, "<br b-5s8wrirc55>");
                            }
                        }
                        else
                        {
                            builder.AddMarkupContent(585, "<span class=\"fal fa-minus\" b-5s8wrirc55></span>");
                        }
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                    builder.CloseElement();
                }
                else
                {
                    builder.AddMarkupContent(586, "No entitlements recorded\r\n");
                }
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        /// <summary>
        /// The only footer button saves and closes through UpdateDriver; this modal has no separate
        /// Cancel button.
        /// </summary>
        void BuildLicDataFooter(RenderTreeBuilder builder)
        {
            builder.OpenElement(588, "div");
            builder.AddAttribute(589, "class", "baseGrid footerButtons");
            builder.AddAttribute(590, CssScope);
            builder.OpenElement(591, "button");
            builder.AddAttribute(592, "class", "btn btn-success");
            // UpdateDriver closes the modal itself before the API call, so the spinner and the
            // result message appear over the main panel.
            builder.AddAttribute(593, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, UpdateDriver));
            builder.AddAttribute(594, CssScope);
            builder.AddContent(595, "Save & Close");
            builder.CloseElement();
            builder.AddMarkupContent(596, "\r\n            <div b-5s8wrirc55></div>");
            builder.CloseElement();
        }
        #endregion
    }
}
