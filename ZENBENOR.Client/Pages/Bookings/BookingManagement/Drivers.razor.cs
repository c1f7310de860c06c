/*
 * Runs the booking's drivers panel: a table of the drivers who are not linked to the booking's
 * customer, plus three modals for full licence data, adding or editing a driver, and the log of
 * licence checks. BuildRenderTree builds the page by hand. Each modal is shown by a bool property
 * that the handlers set and that the modal can clear through its ShowModalChanged callback, and
 * its body and footer come from the Render fragment methods, which read the same state. The
 * add/edit modal moves through DriverStage values from search, to results, to the edit form, and
 * every step binds to the NewDriver draft. Handlers wrap their work in the shared loading spinner
 * and report problems through ZENBENOR.Base messages and Ext.Log.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using ZENBENOR.Client.Controls;
using ZENBENOR.Shared;
using ZENBENOR.Shared.Functions;
using ZENBENOR.Shared.Models;

namespace ZENBENOR.Client.Pages.Bookings.BookingManagement;

[Authorize]
public class Drivers : Base
{
    /// <summary>
    /// Markup for a dash icon, used wherever a value is missing. It is added with AddMarkupContent,
    /// so the span goes out as HTML rather than as escaped text.
    /// </summary>
    private const string MinusIcon = "<span class=\"fal fa-minus\"></span>";

    /// <summary>
    /// Opens the full-licence modal. DisplayFullLicenceData sets it only after a successful load,
    /// and it is cleared by a successful Save in CloseFullLicenceData or by the modal through
    /// ShowModalChanged.
    /// </summary>
    private bool ShowFullLicenceData { get; set; }

    /// <summary>
    /// Licence record for the open modal. Its details and question section renders only while this
    /// is non-null with an Id above zero.
    /// </summary>
    private LicDatum LicenceData { get; set; }
    /// <summary>
    /// Driver row paired with the open licence record, taken from Model.Drivers by First. The
    /// modal's radio answers and address notes are written onto this object.
    /// </summary>
    private Driver DriverInfo { get; set; }

    /// <summary>
    /// Opens the add/edit modal. Both save handlers clear it before they work and set it again when
    /// validation fails, and SaveEditDriver reads it afterwards to decide whether to reset the
    /// draft.
    /// </summary>
    private bool ShowAddNewDriverModal { get; set; }
    /// <summary>
    /// Add or Edit. It picks the modal header, which Save handler the footer wires up, and whether
    /// the licence number input is read-only.
    /// </summary>
    private NewDriverMode ModalMode { get; set; }
    /// <summary>
    /// Chooses which part of the add/edit body renders. ResetAddNewDriver returns it to Search.
    /// </summary>
    private DriverStage CurrentDriverStage { get; set; }
    /// <summary>
    /// Bound to the driver search box. A null or empty value makes SearchForDriver return before
    /// any API call.
    /// </summary>
    private string DriverSearchTerm { get; set; }
    /// <summary>
    /// True after a search that came back empty. In the SearchResults stage it shows the "No
    /// Drivers Found" message with an Add New button.
    /// </summary>
    private bool NoDriversFound { get; set; }

    /// <summary>
    /// The draft that every add/edit input binds to. It is replaced by a blank Driver on reset, by
    /// the picked result in SelectDriver, or by an existing Model.Drivers entry in EditDriver.
    /// </summary>
    private Driver NewDriver { get; set; } = new Driver();
    /// <summary>
    /// Search results. The results table renders whenever this list holds rows, whatever the stage,
    /// so each step that leaves the results view clears it.
    /// </summary>
    private List<Driver> DriversList { get; set; } = new List<Driver>();
    /// <summary>
    /// Opens the licence history modal. This is the only modal built with its own close button.
    /// </summary>
    private bool ShowLicenceHistoryModal { get; set; }
    /// <summary>
    /// Starts empty and is emptied again by the footer Close button, so the history table always
    /// has a sequence to iterate.
    /// </summary>
    private IEnumerable<LicDatum> LicenceHistory { get; set; } = Enumerable.Empty<LicDatum>();
    /// <summary>
    /// Checks the booking customer's details before building a driver record from them. Then the
    /// spinner wraps the rest, and the finally block chooses the closing message from two flags:
    /// Success leads to the saved notice, Handled means a specific error has already been shown,
    /// and otherwise the generic error appears.
    /// </summary>
    private async Task DoClientLicenceCheck()
    {
        // Every required field is tested before this flag is read, so the one message below always
        // names all six items, whichever of them are missing.
        bool DataValid = true;

        if (String.IsNullOrEmpty(Model.Booking.Customer.LicenceNumber))
        {
            DataValid = false;
        }

        if (String.IsNullOrEmpty(Model.Booking.Customer.Forenames))
        {
            DataValid = false;
        }

        if (String.IsNullOrEmpty(Model.Booking.Customer.Surname))
        {
            DataValid = false;
        }

        if (String.IsNullOrEmpty(Model.Booking.Customer.AddressLine1))
        {
            DataValid = false;
        }

        if (String.IsNullOrEmpty(Model.Booking.Customer.Postcode))
        {
            DataValid = false;
        }

        // The date of birth is nullable, so "not provided" means no value rather than an empty
        // string.
        if (!Model.Booking.Customer.Dob.HasValue)
        {
            DataValid = false;
        }

        if (!DataValid)
        {
            ZENBENOR.Base.ShowErrorMessage("Please ensure the following are provided - Licence Number, Forename, Surname, Address Line 1, Postcode and DOB");
            return;
        }

        // The spinner opens only after validation passes, so the early return above needs no
        // cleanup. From here on the finally block closes it on every path, including the returns
        // inside try and catch.
        ZENBENOR.Base.DisplayLoadingSpinner();
        bool Success = false;
        bool Handled = false;
        try
        {
            // Format check through Ext.ValidateLicense before anything is built. A rejected number
            // shows its own message and sets Handled, so the finally block adds no generic error
            // on top of it.
            if (!Ext.ValidateLicense(Model.Booking.Customer.LicenceNumber))
            {
                ZENBENOR.Base.ShowErrorMessage("Invalid License Number. Please check the client's licence number");
                Handled = true;
                return;
            }

            // Ties the record to both the booking and its customer and copies the customer's
            // licence number. With CustomerId set, a driver like this is left out of the main
            // table, and the licence view reads its name, address and DOB from Customer.
            Driver driver = new Driver()
            {
                BookingId = Model.Booking.Id,
                CustomerId = Model.Booking.CustomerId,
                LicenceNumber = Model.Booking.Customer.LicenceNumber,
            };
        }
        catch (Exception ex)
        {
            // The exception is only logged here. Handled stays false, so after this return the
            // finally block shows the generic error.
            Ext.Log(ex);
            return;
        }
        finally
        {
            // The spinner is closed first on every path, whichever message follows.
            ZENBENOR.Base.CloseLoadingSpinner();
            // Success leads to the saved notice. Otherwise the generic error is shown unless a
            // specific message already went out, so the user never gets two errors for one
            // failure.
            if (Success)
            {
                await ZENBENOR.Base.DisplaySaved();
            }
            else
            {
                if (!Handled)
                {
                    ZENBENOR.Base.ShowErrorMessage();
                }
            }
        }
    }

    /// <summary>
    /// Loads the full licence record for a row's id and pairs it with the driver whose LicDataId
    /// matches. Both fields are assigned before the API outcome is checked, so after a failed
    /// outcome they hold the new values but the modal stays closed. If no driver matches, First
    /// throws; the catch logs that, shows the generic error, and the modal stays shut.
    /// </summary>
    private async Task DisplayFullLicenceData(int licenceDataID)
    {
        ZENBENOR.Base.DisplayLoadingSpinner();
        try
        {
            LicenceData = await ZENBENOR.API.BookingManagement.GetFullLicenceDataAsync(licenceDataID);
            // The id comes from a row of the same Model.Drivers list, so a match is expected.
            // First throws if there is none.
            DriverInfo = Model.Drivers.First(x => x.LicDataId == licenceDataID);

            // The outcome is read from the BookingManagement API object after the call rather than
            // from the returned value, so it reflects that last request.
            if (ZENBENOR.API.BookingManagement.Outcome != Enums.APIResponse.Success)
            {
                ZENBENOR.Base.ShowErrorMessage();
                return;
            }

            // The only place the modal opens. A failure at any earlier step leaves it closed.
            ShowFullLicenceData = true;
        }
        catch (Exception ex)
        {
            Ext.Log(ex);
            ZENBENOR.Base.ShowErrorMessage();
        }
        finally
        {
            ZENBENOR.Base.CloseLoadingSpinner();
        }
    }

    /// <summary>
    /// Lets the licence icon be opened from the keyboard. KeyboardEventArgs.Code names the physical
    /// key, so only the main Enter key and the space bar match; other keys are ignored.
    /// </summary>
    private async Task DisplayFullLicenceDataKeyboardInput(KeyboardEventArgs e, int licenceDataID)
    {
        if (e.Code == "Enter" || e.Code == "Space")
        {
            await DisplayFullLicenceData(licenceDataID);
        }
    }

    /// <summary>
    /// Save handler for the licence modal. With no answer to the insurance question nothing is
    /// sent, Success stays false and the modal stays open with its data. With an answer, the
    /// handler's checks and the address notes are sent in one call keyed by the driver's Id. Blank
    /// notes go as an empty string rather than null. A false result shows the error and keeps the
    /// modal open for another try.
    /// </summary>
    private async Task CloseFullLicenceData()
    {
        ZENBENOR.Base.DisplayLoadingSpinner();
        bool Success = false;
        try
        {
            if (DriverInfo.InsuranceCriteriaPassed.HasValue)
            {
                bool Result = await ZENBENOR.API.BookingManagement.UpdateDriverInsurableAsync(DriverInfo.Id, DriverInfo.InsuranceCriteriaPassed.Value, DriverInfo.AnyPointsConvictions, DriverInfo.DisqualifiedPast3Years, DriverInfo.MoreThen2FaultClaimsIn3Years, DriverInfo.MedicalRestrictions, DriverInfo.AddressMatchLicence, !String.IsNullOrEmpty(DriverInfo.AddressMatchLicenceNotes) ? DriverInfo.AddressMatchLicenceNotes : "");

                if (!Result)
                {
                    ZENBENOR.Base.ShowErrorMessage();
                    return;
                }

                // Writes the saved answer onto the matching Model.Drivers entry, which keeps the
                // main table's Can Insure? column showing it.
                Model.Drivers.First(x => x.Id == DriverInfo.Id).InsuranceCriteriaPassed = DriverInfo.InsuranceCriteriaPassed;

                Success = true;
            }
        }
        catch (Exception ex)
        {
            Ext.Log(ex);
            ZENBENOR.Base.ShowErrorMessage();
        }
        finally
        {
            ZENBENOR.Base.CloseLoadingSpinner();
            // The modal closes only after a successful save. A blank LicDatum then replaces the
            // loaded one, so the details section stops rendering until the next load.
            if (Success)
            {
                ShowFullLicenceData = false;
                LicenceData = new LicDatum();
            }
        }
    }

    

    #region Add New Driver

    /// <summary>
    /// Returns the add/edit modal to its starting point: a blank draft, no results, no empty-search
    /// message, the Search stage and Add mode. It leaves visibility to the caller, which is why
    /// opening sets the flag after the reset and cancelling clears it before.
    /// </summary>
    private void ResetAddNewDriver()
    {
        NewDriver = new Driver();
        // The list is cleared in place rather than replaced. Any reference held to it sees the
        // same empty list.
        DriversList.Clear();
        NoDriversFound = false;
        CurrentDriverStage = DriverStage.Search;
        ModalMode = NewDriverMode.Add;
    }

    /// <summary>
    /// The reset comes first, so the modal never opens showing an earlier draft or stage.
    /// </summary>
    private void DisplayAddNewDriver()
    {
        ResetAddNewDriver();
        ShowAddNewDriverModal = true;
    }

    /// <summary>
    /// The modal is hidden first and then reset, so the next open starts blank whichever mode was
    /// in use.
    /// </summary>
    private void CancelAddNewDriver()
    {
        ShowAddNewDriverModal = false;
        ResetAddNewDriver();
    }

    /// <summary>
    /// Fills the draft's address from an autocomplete pick. A null pick is ignored. Only the four
    /// address lines and the postcode are overwritten, so names, dates and other fields typed so
    /// far are kept.
    /// </summary>
    private void NewDriverAddressPicked(ModelAutoCompleteSelection data)
    {
        if (data == null)
        {
            return;
        }

        NewDriver.AddressLine1 = data.AddressLine1;
        NewDriver.AddressLine2 = data.AddressLine2;
        NewDriver.AddressLine3 = data.AddressLine3;
        NewDriver.AddressLine4 = data.AddressLine4;

        NewDriver.Postcode = data.Postcode;
    }

    /// <summary>
    /// Save handler in Add mode. The modal is hidden before the spinner opens and shown again only
    /// when validation fails, so the user comes back to the same draft with ErrorMessage's list of
    /// blank fields. Once the draft passes, it is tied to the current booking. The finally block
    /// closes the spinner on every path, including the early return.
    /// </summary>
    private async Task SaveNewDriver()
    {
        ShowAddNewDriverModal = false;
        ZENBENOR.Base.DisplayLoadingSpinner();
        try
        {
            //Basic validation
            if (!Validate())
            {
                // ErrorMessage applies the same tests as Validate. A field added to one must be
                // added to the other, or the check and the list it shows will disagree.
                ZENBENOR.Base.ShowErrorMessage(ErrorMessage());
                ShowAddNewDriverModal = true;
                return;
            }

            // Stamps the draft with this booking's id. A search result picked through SelectDriver
            // gets the current booking here as well.
            NewDriver.BookingId = Model.Booking.Id;
        }
        catch (Exception ex)
        {
            Ext.Log(ex);
            ZENBENOR.Base.ShowErrorMessage();
        }
        finally
        {
            ZENBENOR.Base.CloseLoadingSpinner();
        }
    }

    /// <summary>
    /// Opens an existing driver for editing. The reset clears results and search flags. The draft
    /// then becomes the chosen Model.Drivers entry itself, so the form's inputs write straight onto
    /// that entry. The modal opens at the Edit stage in Edit mode, which makes the licence number
    /// read-only and wires Save to SaveEditDriver.
    /// </summary>
    private void EditDriver(int id)
    {
        ResetAddNewDriver();

        // The id comes from a row rendered from Model.Drivers. First throws if no entry has it.
        NewDriver = Model.Drivers.First(x => x.Id == id);
        ModalMode = NewDriverMode.Edit;
        CurrentDriverStage = DriverStage.Edit;

        ShowAddNewDriverModal = true;
    }

    /// <summary>
    /// Save handler in Edit mode, with the same hide, validate and reopen pattern as SaveNewDriver.
    /// A failed check shows the list of blank fields and reopens the modal.
    /// </summary>
    private async Task SaveEditDriver()
    {
        ShowAddNewDriverModal = false;
        ZENBENOR.Base.DisplayLoadingSpinner();
        try
        {

            //Basic validation
            if (!Validate())
            {
                ZENBENOR.Base.ShowErrorMessage(ErrorMessage());
                ShowAddNewDriverModal = true;
                return;
            }
        }
        catch (Exception)
        {
            ZENBENOR.Base.ShowErrorMessage();
        }
        finally
        {
            ZENBENOR.Base.CloseLoadingSpinner();
            // Skipped only when a failed validation has reopened the modal, so the draft, stage
            // and mode stay for the user to complete; every other path returns them to their
            // defaults.
            if (!ShowAddNewDriverModal)
                ResetAddNewDriver();
        }
    }

    

    private bool Validate()
    {
        if (String.IsNullOrEmpty(NewDriver.Title))
        {
            return false;
        }

        if (String.IsNullOrEmpty(NewDriver.Forenames))
        {
            return false;
        }

        if (String.IsNullOrEmpty(NewDriver.Surname))
        {
            return false;
        }

        if (!NewDriver.Dob.HasValue)
        {
            return false;
        }

        // An id of zero or below counts as not chosen, the same as null. For example, OccupationId
        // 0 fails while 3 passes.
        if (NewDriver?.OccupationId is null or <= 0)
        {
            return false;
        }

        if (NewDriver?.RelationshipId is null or <= 0)
        {
            return false;
        }

        if (String.IsNullOrEmpty(NewDriver.LicenceNumber))
        {
            return false;
        }

        if (String.IsNullOrEmpty(NewDriver.AddressLine1))
        {
            return false;
        }

        if (String.IsNullOrEmpty(NewDriver.Postcode))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Runs the driver search. The spinner wraps the whole call. An empty term returns inside try,
    /// so the finally block still closes the spinner and the stage and results stay as they were. A
    /// result moves the stage to SearchResults and sets NoDriversFound; the table itself renders
    /// from DriversList.
    /// </summary>
    public async Task SearchForDriver()
    {
        ZENBENOR.DisplayLoadingSpinner();
        try
        {
            if (String.IsNullOrEmpty(DriverSearchTerm))
            {
                return;
            }

            // The list is only replaced when the call completes. If it throws, the old list and
            // stage stay in place.
            DriversList = await ZENBENOR.API.BookingManagement.GetDriversFromSearchTerm(DriverSearchTerm);
            // An empty result sets true, and any rows set false. For example, 0 results show the
            // message and the Add New button, while 2 results show the table and its own Add New
            // button.
            NoDriversFound = DriversList.Count() > 0 ? false : true;
            CurrentDriverStage = DriverStage.SearchResults;
        }
        catch (Exception ex)
        {
            Ext.Log(ex);
            ZENBENOR.Base.ShowErrorMessage();
            return;
        }
        finally
        {
            ZENBENOR.CloseLoadingSpinner();
        }
    }

    /// <summary>
    /// Makes the clicked result the draft and moves to the form. The mode is left as it was, which
    /// is Add after a fresh open, so the licence number stays editable and the footer keeps the Add
    /// Save handler.
    /// </summary>
    private void SelectDriver(Driver driver)
    {
        NewDriver = driver;
        DriversList.Clear();
        NoDriversFound = false;
        CurrentDriverStage = DriverStage.Edit;

    }

    /// <summary>
    /// Runs behind both Add New buttons. It clears the results and opens the form with the draft as
    /// it stands, which is blank after a reset. NoDriversFound is left set, but its message only
    /// renders in the SearchResults stage.
    /// </summary>
    private void GoBackToAddNewDriver()
    {
        DriversList.Clear();
        CurrentDriverStage = DriverStage.Edit;
    }

    /// <summary>
    /// Builds the list passed to ShowErrorMessage: a header, then one line per blank field, in the
    /// same order and with the same tests as Validate.
    /// </summary>
    private string ErrorMessage()
    {
        // For example, with only Title and Postcode blank, the result is this header, then "-
        // Title<br/>", then "- Postcode<br/>".
        string sb = $"The current fields are empty; <br/><br/>";

        if (String.IsNullOrEmpty(NewDriver.Title))
        {
            sb += "- Title<br/>";
        }

        if (String.IsNullOrEmpty(NewDriver.Forenames))
        {
            sb += "- Forenames<br/>";
        }

        if (String.IsNullOrEmpty(NewDriver.Surname))
        {
            sb += "- Surname<br/>";
        }

        if (!NewDriver.Dob.HasValue)
        {
            sb += "- Date Of Birth<br/>";
        }

        if (NewDriver?.OccupationId is null or <= 0)
        {
            sb += "- Occupation<br/>";
        }

        if (NewDriver?.RelationshipId is null or <= 0)
        {
            sb += "- Relationship<br/>";
        }

        if (String.IsNullOrEmpty(NewDriver.LicenceNumber))
        {
            sb += "- Licence Number<br/>";
        }

        if (String.IsNullOrEmpty(NewDriver.AddressLine1))
        {
            sb += "- Address Line 1<br/>";
        }

        if (String.IsNullOrEmpty(NewDriver.Postcode))
        {
            sb += "- Postcode<br/>";
        }

        return sb;
    }

    /// <summary>
    /// Steps of the add/edit modal body. Search shows the main-driver question or the search box,
    /// SearchResults adds the empty-search message, and Edit shows the form. The results table
    /// follows DriversList rather than a stage.
    /// </summary>
    private enum DriverStage
    {
        Search,
        SearchResults,
        Edit
    }

    /// <summary>
    /// Set to Add by every reset and to Edit only by EditDriver.
    /// </summary>
    private enum NewDriverMode
    {
        Add,
        Edit
    }

    /// <summary>
    /// The modal is opened before the load, so it first shows whatever history is held. On failure
    /// it stays open with that list and the error is shown.
    /// </summary>
    private async Task ShowLicenceHistory()
    {
        // The finally block closes the spinner whether the load succeeds or throws.
        ZENBENOR.Base.DisplayLoadingSpinner();
        try
        {
            ShowLicenceHistoryModal = true;

            // Loads every licence check recorded for the current booking. On success it replaces
            // the held list, and the open modal re-renders with it.
            LicenceHistory = await ZENBENOR.API.BookingManagement.GetAllLicenceChecksForBooking(Model.Booking.Id);
        }
        catch (Exception ex)
        {
            // The list is assigned only after the await completes, so after a failure the modal
            // keeps whatever it already held.
            Ext.Log(ex);
            ZENBENOR.Base.ShowErrorMessage();
            return;
        }
        finally
        {
            ZENBENOR.Base.CloseLoadingSpinner();
        }
    }

    /// <summary>
    /// The footer Close clears the list as well as the flag. The header close button goes through
    /// ShowModalChanged, which only clears the flag, so the held list stays until the next load
    /// replaces it.
    /// </summary>
    private void CloseLicenceHistoryModal()
    {
        ShowLicenceHistoryModal = false;
        LicenceHistory = Enumerable.Empty<LicDatum>();
    }


    #endregion Add New Driver

    #region Layout

    /// <summary>
    /// Hand-written render tree. Each source position has a fixed sequence number, so the diff can
    /// match frames between renders. Each fragment method uses its own range (0s, 100s, 300s, 400s,
    /// 600s, 700s, 800s). The helper methods open a region, and numbering restarts at 0 inside it.
    /// A new frame needs a number of its own that is not used elsewhere in the same method or
    /// region.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "baseGrid driversWrapper");
        // The wrapper is hidden with CSS rather than left out of the tree. The component and its
        // state stay in place while Display is false.
        builder.AddAttribute(2, "style", "display: " + (Display ? "grid" : "none"));
        builder.AddMarkupContent(3, "<h1>Drivers</h1>\r\n<hr>");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "baseGrid clientWrapper");
        builder.AddAttribute(6, "style", "padding-top: 1vh;");
        builder.OpenElement(7, "div");
        builder.OpenElement(8, "button");
        builder.AddAttribute(9, "class", "btn btn-outline-success");
        builder.AddAttribute(10, "style", "width: max-content !important;");
        builder.AddAttribute(11, "aria-label", "Select to add a new driver");
        builder.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, DisplayAddNewDriver));
        builder.AddAttribute(13, "tabindex", "0");
        builder.AddContent(14, "Add Drivers");
        builder.CloseElement();
        builder.CloseElement();

        // Only drivers without a CustomerId are listed. Drivers linked to the customer are left
        // out, and the whole table is skipped when none remain.
        if (Model.Drivers.Any(x => !x.CustomerId.HasValue))
        {
            builder.OpenElement(15, "table");
            builder.AddAttribute(16, "class", "table");
            builder.AddAttribute(17, "style", "grid-column: span 3;");
            builder.AddMarkupContent(18, "<thead><tr><th>Name</th><th>Address</th><th>Relationship</th><th>Can Insure?</th><th></th></tr></thead>");
            builder.OpenElement(19, "tbody");
            foreach (Driver driver in Model.Drivers.Where(x => !x.CustomerId.HasValue))
            {
                builder.OpenElement(20, "tr");

                builder.OpenElement(21, "td");
                builder.AddContent(22, Ext.ToName(driver));
                builder.AddContent(23, " ");
                builder.OpenElement(24, "span");
                builder.AddAttribute(25, "class", "fal fa-edit faLink editIcon");
                builder.AddAttribute(26, "title", "Edit Driver");
                // The foreach variable is fresh on each pass, so each row's edit and licence
                // callbacks capture that row's own driver.
                builder.AddAttribute(27, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => EditDriver(driver.Id)));
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(28, "td");
                builder.AddContent(29, driver.AddressLine1 + ", " + driver.Postcode);
                builder.CloseElement();

                builder.OpenElement(30, "td");
                // The relationship name is read from the Relationship navigation only when
                // RelationshipId has a value. Without one, a dash is shown instead.
                if (driver.RelationshipId.HasValue)
                {
                    builder.AddContent(31, driver.Relationship.DisplayValue);
                }
                else
                {
                    builder.AddMarkupContent(32, MinusIcon);
                }
                builder.CloseElement();

                builder.OpenElement(33, "td");
                // Three states: a tick when the criteria passed, a cross when they failed, and a
                // dash when no answer is recorded yet.
                if (driver.InsuranceCriteriaPassed.HasValue)
                {
                    if (driver.InsuranceCriteriaPassed.Value)
                    {
                        builder.AddMarkupContent(34, "<span class=\"fal fa-check faGreen\"></span>");
                    }
                    else
                    {
                        builder.AddMarkupContent(35, "<span class=\"fal fa-times faRed\"></span>");
                    }
                }
                else
                {
                    builder.AddMarkupContent(36, MinusIcon);
                }
                builder.CloseElement();

                builder.OpenElement(37, "td");
                // The licence icon appears only for drivers with a licence record, and its id is
                // what DisplayFullLicenceData loads.
                if (driver.LicDataId.HasValue)
                {
                    builder.OpenElement(38, "span");
                    builder.AddAttribute(39, "class", "fal fa-id-card faLink licenceCard");
                    builder.AddAttribute(40, "title", "View Full Licence Details");
                    builder.AddAttribute(41, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DisplayFullLicenceData(driver.LicDataId.Value)));
                    builder.AddAttribute(42, "style", "margin-right: 1vw;");
                    builder.CloseElement();
                }
                builder.CloseElement();

                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }
        // These two closes end the client wrapper and the outer div. The three modals follow as
        // siblings, so they render whether or not the table does.
        builder.CloseElement();
        builder.CloseElement();

        // No close button here. The footer Save is this modal's only way out, though
        // ShowModalChanged still lets the modal clear the flag itself.
        builder.OpenComponent<ZENBENORModal>(43);
        builder.AddAttribute(44, "ShowCloseButton", false);
        builder.AddAttribute(45, "HeaderText", "Full Licence Data");
        builder.AddAttribute(46, "ShowModal", ShowFullLicenceData);
        builder.AddAttribute(47, "ShowModalChanged", EventCallback.Factory.Create<bool>(this, value => ShowFullLicenceData = value));
        builder.AddAttribute(48, "ModalContent", (RenderFragment)RenderFullLicenceDataContent);
        builder.AddAttribute(49, "FooterContent", (RenderFragment)RenderFullLicenceDataFooter);
        builder.CloseComponent();

        builder.OpenComponent<ZENBENORModal>(50);
        builder.AddAttribute(51, "ShowCloseButton", false);
        // The header follows ModalMode, so the same modal serves both adding and editing.
        builder.AddAttribute(52, "HeaderText", ModalMode == NewDriverMode.Add ? "Add New Driver" : "Edit Driver");
        builder.AddAttribute(53, "ShowModal", ShowAddNewDriverModal);
        builder.AddAttribute(54, "ShowModalChanged", EventCallback.Factory.Create<bool>(this, value => ShowAddNewDriverModal = value));
        builder.AddAttribute(55, "ModalContent", (RenderFragment)RenderAddNewDriverContent);
        builder.AddAttribute(56, "FooterContent", (RenderFragment)RenderAddNewDriverFooter);
        builder.CloseComponent();

        // The only modal with its own close button. Closing it that way keeps the loaded history,
        // as described at CloseLicenceHistoryModal.
        builder.OpenComponent<ZENBENORModal>(57);
        builder.AddAttribute(58, "ShowCloseButton", true);
        builder.AddAttribute(59, "HeaderText", "Licence History Log");
        builder.AddAttribute(60, "ShowModal", ShowLicenceHistoryModal);
        builder.AddAttribute(61, "ShowModalChanged", EventCallback.Factory.Create<bool>(this, value => ShowLicenceHistoryModal = value));
        builder.AddAttribute(62, "ModalContent", (RenderFragment)RenderLicenceHistoryContent);
        builder.AddAttribute(63, "FooterContent", (RenderFragment)RenderLicenceHistoryFooter);
        builder.CloseComponent();
    }

    /// <summary>
    /// Body of the licence modal, in two independent sections. The first shows the details the
    /// driver provided, when DriverInfo has a positive Id. The second shows the licence record and
    /// the handler's questions, when LicenceData has a positive Id. The second section writes into
    /// DriverInfo, so it relies on DriverInfo being set whenever LicenceData is, which
    /// DisplayFullLicenceData does by assigning both before the modal opens.
    /// </summary>
    private void RenderFullLicenceDataContent(RenderTreeBuilder builder)
    {
        builder.OpenElement(100, "div");
        builder.AddAttribute(101, "class", "fullLDMainWraper");

        if (DriverInfo != null && DriverInfo.Id > 0)
        {
            builder.OpenElement(102, "div");
            builder.AddAttribute(103, "class", "licenceDataDriverInfo");
            builder.AddMarkupContent(104, "<div class=\"handlerAlert\" style=\"text-align:center\">Please make sure the driver information provided matches those on the licence details.</div>\r\n<br>\r\n<label>Information provided:</label>\r\n<br>\r\n<br aria-hidden=\"true\">");
            builder.OpenElement(105, "div");
            builder.AddAttribute(106, "class", "fullLDWrapper baseGrid");

            builder.OpenElement(107, "div");
            builder.AddAttribute(108, "class", "fullLDWrapper baseGrid");
            // For a customer-linked driver the name and address come from the linked Customer; for
            // others they come from the driver row. The two calls take different sequence numbers
            // because they are different source positions.
            if (DriverInfo.CustomerId.HasValue)
            {
                RenderProvidedDetails(builder, 109, Ext.ToCustomerName(DriverInfo.Customer), DriverInfo.Customer.AddressLine1, DriverInfo.Customer.AddressLine2, DriverInfo.Customer.AddressLine3, DriverInfo.Customer.AddressLine4, DriverInfo.Customer.Postcode);
            }
            else
            {
                RenderProvidedDetails(builder, 110, Ext.ToName(DriverInfo), DriverInfo.AddressLine1, DriverInfo.AddressLine2, DriverInfo.AddressLine3, DriverInfo.AddressLine4, DriverInfo.Postcode);
            }
            builder.CloseElement();

            builder.OpenElement(111, "div");
            builder.AddAttribute(112, "class", "fullLDWrapper baseGrid");
            builder.AddMarkupContent(113, "<label>DOB:</label>");
            // The date of birth follows the same choice of source. A dash replaces it when that
            // source has none.
            DateTime? providedDob = DriverInfo.CustomerId.HasValue ? DriverInfo.Customer.Dob : DriverInfo.Dob;
            if (providedDob.HasValue)
            {
                RenderLabel(builder, 114, "infoStyle", Ext.ToShortDateString(providedDob));
            }
            else
            {
                builder.AddMarkupContent(115, MinusIcon);
            }
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(116, " <hr style=\"grid-column: span 2;\">");
        }

        // A positive Id marks a loaded record. The blank record left after a save fails this test
        // and hides everything below.
        if (LicenceData != null && LicenceData.Id > 0)
        {
            builder.OpenElement(117, "div");
            builder.AddAttribute(118, "class", "baseGrid fullLDWrapper");
            builder.AddMarkupContent(119, "<h2 style=\"padding-top: 3vh; grid-column: span 2;\">Licence Details</h2>");
            builder.OpenElement(120, "label");
            builder.AddAttribute(121, "style", "font-style:italic; grid-column: span 2; padding-bottom: 3vh;");
            builder.AddContent(122, "Search Date/Time: ");
            builder.AddContent(123, Ext.ToDateTimeString(LicenceData.Stamp));
            builder.CloseElement();

            builder.OpenElement(124, "div");
            builder.AddAttribute(125, "class", "baseGrid fullLDWrapper");
            builder.AddMarkupContent(126, "<label>Given Name:</label>");
            RenderLabel(builder, 127, null, LicenceData.Forenames);
            builder.AddMarkupContent(128, "<label>Surname:</label>");
            RenderLabel(builder, 129, null, LicenceData.Surname);
            builder.AddMarkupContent(130, "<label>Address</label>");
            RenderLabel(builder, 131, null, LicenceData.Address1);
            builder.AddMarkupContent(132, "<div></div>");
            RenderLabel(builder, 133, null, LicenceData.Address2);
            builder.AddMarkupContent(134, "<div></div>");
            RenderLabel(builder, 135, null, LicenceData.Address3);
            builder.AddMarkupContent(136, "<div></div>");
            RenderLabel(builder, 137, null, LicenceData.Address4);
            builder.AddMarkupContent(138, "<div></div>");
            RenderLabel(builder, 139, null, LicenceData.Address5);
            builder.AddMarkupContent(140, "<label>Postcode:</label>");
            RenderLabel(builder, 141, null, LicenceData.Postcode);
            builder.CloseElement();

            builder.OpenElement(142, "div");
            builder.AddAttribute(143, "class", "baseGrid fullLDWrapper");
            builder.AddMarkupContent(144, "<label>DOB:</label>");
            RenderLabel(builder, 145, null, Ext.ToShortDateString(LicenceData.DateOfBirth));
            builder.AddMarkupContent(146, "<label>Licence Number:</label>");
            RenderLabel(builder, 147, null, LicenceData.LicenceNumber);
            builder.AddMarkupContent(148, "<label>Status</label>");
            RenderLabel(builder, 149, null, LicenceData.Licencestatus);
            builder.AddMarkupContent(150, "<label>Valid To:</label>");
            RenderLabel(builder, 151, null, Ext.ToShortDateString(LicenceData.ExpiryDate));
            builder.AddMarkupContent(152, "<label>Disqualified?</label>");
            RenderLabel(builder, 153, null, LicenceData.Disqualified ? "Yes" : "No");
            builder.AddMarkupContent(154, "<label>Disqualified until:</label>");
            builder.OpenElement(155, "label");
            // The until date shows only when Disqualified is true. Otherwise a dash is shown,
            // whatever date is stored.
            if (LicenceData.Disqualified)
            {
                builder.AddContent(156, Ext.ToShortDateString(LicenceData.DisqualifiedUntil));
            }
            else
            {
                builder.AddMarkupContent(157, MinusIcon);
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.AddMarkupContent(158, "<hr>");

            builder.OpenElement(159, "div");
            builder.AddAttribute(160, "class", "baseGrid");
            builder.AddMarkupContent(161, "<div>Do the addresses match?</div>");
            // Answering No shows the proof-of-address instruction and a notes box limited to 1000
            // characters. Yes or no answer keeps them hidden, though notes already typed stay on
            // DriverInfo and are still sent by Save.
            RenderYesNoRadio(builder, 162, DriverInfo.AddressMatchLicence, value => DriverInfo.AddressMatchLicence = value);
            if (DriverInfo.AddressMatchLicence.HasValue && !DriverInfo.AddressMatchLicence.Value)
            {
                builder.AddMarkupContent(163, "<div class=\"handlerInstruction\">The driver is required to send in proof of address</div>\r\n<div>Why don't the addresses match?</div>");
                builder.OpenComponent<ZENBENORTextInput>(164);
                builder.AddAttribute(165, "InputType", ZENBENORTextInput.InputStyle.Textarea);
                builder.AddAttribute(166, "CharLimit", 1000);
                builder.AddAttribute(167, "Value", DriverInfo.AddressMatchLicenceNotes);
                builder.AddAttribute(168, "ValueChanged", EventCallback.Factory.Create<string>(this, value => DriverInfo.AddressMatchLicenceNotes = value));
                builder.CloseComponent();
            }
            builder.CloseElement();

            builder.AddMarkupContent(169, "<hr>\r\n<div class=\"handlerInstruction\">\r\n    Hover over the codes and entitilements below to see the detailed information:\r\n</div>");

            builder.OpenElement(170, "div");
            builder.AddAttribute(171, "class", "endoresmentsWrapper baseGrid");
            builder.AddMarkupContent(172, "<h2 style=\"padding-top: 3vh;\">Endorsments</h2>");
            // Any() requires the endorsement collection to be non-null. An empty one shows the "No
            // endorsments recorded" line instead of a table.
            if (LicenceData.LicDataCategoryEndorsments.Any())
            {
                builder.OpenElement(173, "table");
                builder.AddAttribute(174, "class", "table");
                builder.AddMarkupContent(175, "<thead><tr><th>Offence Data</th><th>Points</th><th>Offence Date</th><th>Code</th></tr></thead>");
                builder.OpenElement(176, "tbody");
                foreach (LicDataCategoryEndorsment endorsment in LicenceData.LicDataCategoryEndorsments)
                {
                    builder.OpenElement(177, "tr");
                    RenderCell(builder, 178, Ext.ToShortDateString(endorsment.OffenceDate));
                    // The points are boxed to object so that both branches of the conditional
                    // share a type. A missing count shows as "-".
                    RenderCell(builder, 179, endorsment.NoOfPoints.HasValue ? (object)endorsment.NoOfPoints.Value : "-");
                    RenderCell(builder, 180, endorsment.OffenceDate.HasValue ? Ext.ToShortDateString(endorsment.OffenceDate) : "-");
                    builder.OpenElement(181, "td");
                    builder.OpenElement(182, "span");
                    builder.AddAttribute(183, "title", endorsment.Endorsment);
                    builder.AddContent(184, endorsment.OffenceCode);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                builder.AddContent(185, "No endorsments recorded");
            }
            builder.CloseElement();

            builder.OpenElement(186, "div");
            builder.AddAttribute(187, "class", "baseGrid entitlementsWrapper");
            builder.AddMarkupContent(188, "<h2 style=\"padding-top: 3vh;\">Entitlements</h2>");
            if (LicenceData.LicDataCategories.Any())
            {
                builder.OpenElement(189, "table");
                builder.AddAttribute(190, "class", "table");
                builder.AddMarkupContent(191, "<thead><tr><th>Entitlement</th><th>Type</th><th>Valid From</th><th>Valid To</th><th>Restrictions</th></tr></thead>");
                builder.OpenElement(192, "tbody");
                foreach (LicDataCategory category in LicenceData.LicDataCategories)
                {
                    builder.OpenElement(193, "tr");
                    builder.OpenElement(194, "td");
                    builder.OpenElement(195, "span");
                    builder.AddAttribute(196, "title", category.CategoryDescription);
                    builder.AddContent(197, category.Category);
                    builder.CloseElement();
                    builder.CloseElement();
                    RenderCell(builder, 198, category.CategoryStatus);
                    RenderCell(builder, 199, Ext.ToShortDateString(category.CommenceDate));
                    RenderCell(builder, 200, Ext.ToShortDateString(category.ExpiryDate));
                    builder.OpenElement(201, "td");
                    // Each restriction is written as code, a dash, the text and a full stop, then
                    // a line break. For example, code X with text Y gives "X - Y.". A category
                    // with no restrictions shows the dash icon.
                    if (category.LicDataCategoryRestrictions.Any())
                    {
                        foreach (LicDataCategoryRestriction restriction in category.LicDataCategoryRestrictions)
                        {
                            builder.AddContent(202, restriction.Code + " - " + restriction.Restriction + ".");
                            builder.AddMarkupContent(203, "<br>");
                        }
                    }
                    else
                    {
                        builder.AddMarkupContent(204, MinusIcon);
                    }
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                builder.AddContent(205, "No entitlements recorded");
            }
            builder.CloseElement();

            builder.AddMarkupContent(206, "<hr>\r\n<h2 style=\"padding-top: 3vh;\">Insurance questions</h2>");
            // The answer Save needs before it sends anything and closes the modal.
            builder.AddMarkupContent(207, "<div class=\"handlerInstruction\">Handler, does the driver pass the insurance criteria?</div>");
            // The value bound here is what CloseFullLicenceData checks before it calls the API.
            RenderYesNoRadio(builder, 208, DriverInfo.InsuranceCriteriaPassed, value => DriverInfo.InsuranceCriteriaPassed = value);
        }

        builder.CloseElement();
    }

    /// <summary>
    /// The footer offers only Save, bound to CloseFullLicenceData, with no cancel button beside it.
    /// </summary>
    private void RenderFullLicenceDataFooter(RenderTreeBuilder builder)
    {
        builder.OpenElement(300, "div");
        builder.AddAttribute(301, "class", "footerButtons baseGrid");
        builder.AddMarkupContent(302, "<div></div>");
        builder.OpenElement(303, "button");
        builder.AddAttribute(304, "class", "btn btn-success");
        builder.AddAttribute(305, "type", "button");
        builder.AddAttribute(306, "role", "button");
        builder.AddAttribute(307, "aria-label", "Select to save");
        builder.AddAttribute(308, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseFullLicenceData));
        builder.AddContent(309, "Save");
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Body of the add/edit modal. Most sections depend on CurrentDriverStage. The results table
    /// depends only on DriversList having rows, and the empty-search message needs both the
    /// SearchResults stage and NoDriversFound.
    /// </summary>
    private void RenderAddNewDriverContent(RenderTreeBuilder builder)
    {
        builder.OpenElement(400, "div");
        builder.AddAttribute(401, "class", "addNewDriverWrapper");

        if (CurrentDriverStage == DriverStage.Search)
        {
            // When no driver is linked to the customer yet, the Search stage only asks whether the
            // client is the main driver, with the answer written straight to Model.Booking. The
            // search box appears once a customer-linked driver exists.
            if (!Model.Drivers.Any(x => x.CustomerId.HasValue))
            {
                builder.AddMarkupContent(402, "<label class=\"labelSpace\">Is the client the main driver?</label>");
                builder.OpenComponent<ZENBENORYesNoRadio>(403);
                builder.AddAttribute(404, "AriaLabel", "Is the client the main driver of the vehicle?");
                builder.AddAttribute(405, "TabIndex", 0);
                builder.AddAttribute(406, "NonNullableValue", Model.Booking.IsClientMainDriver);
                builder.AddAttribute(407, "NonNullableValueChanged", EventCallback.Factory.Create<bool>(this, value => Model.Booking.IsClientMainDriver = value));
                builder.CloseComponent();
            }
            else
            {
                builder.OpenElement(408, "div");
                builder.AddAttribute(409, "class", "searchWrapper");
                builder.AddMarkupContent(410, "<label class=\"labelSpace\" style=\"margin-top: 2vh;\">Search for exising Drivers:</label>");
                builder.OpenElement(411, "div");
                builder.AddAttribute(412, "class", "input-group");
                builder.AddAttribute(413, "style", "margin-top: 1vh;");
                builder.OpenComponent<ZENBENORTextInput>(414);
                builder.AddAttribute(415, "Placeholder", "Name, Postcode, Email, Phone Number or First Line Of Address");
                // Both the input's enter icon and the search button call SearchForDriver, which
                // reads DriverSearchTerm rather than any string the input passes along.
                builder.AddAttribute(416, "EnterIconClickedEvent", EventCallback.Factory.Create<string>(this, SearchForDriver));
                builder.AddAttribute(417, "Value", DriverSearchTerm);
                builder.AddAttribute(418, "ValueChanged", EventCallback.Factory.Create<string>(this, value => DriverSearchTerm = value));
                builder.CloseComponent();
                builder.OpenElement(419, "button");
                builder.AddAttribute(420, "class", "btn btn-success ZENBENORCtaButton");
                builder.AddAttribute(421, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SearchForDriver));
                builder.AddAttribute(422, "title", "Search");
                builder.AddMarkupContent(423, "<span class=\"far fa-search\"></span>");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
        }

        // The empty-search message shows only in the SearchResults stage. GoBackToAddNewDriver
        // moves to Edit, which hides it even though the flag stays set.
        if (CurrentDriverStage == DriverStage.SearchResults && NoDriversFound)
        {
            builder.AddMarkupContent(424, "<p><b>No Drivers Found</b></p>");
            RenderAddNewButton(builder, 425);
        }

        if (DriversList != null && DriversList.Count > 0)
        {
            builder.OpenElement(426, "div");
            builder.AddAttribute(427, "class", "driversTableWrapper");
            builder.OpenElement(428, "table");
            builder.AddAttribute(429, "class", "table");
            builder.AddMarkupContent(430, "<thead><tr><td>Name</td><td>Address</td><td>Postcode</td></tr></thead>");
            builder.OpenElement(431, "tbody");
            foreach (Driver driver in DriversList)
            {
                builder.OpenElement(432, "tr");
                // Clicking a row makes that search result the draft and opens the form at the Edit
                // stage.
                builder.AddAttribute(433, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectDriver(driver)));
                RenderCell(builder, 434, Ext.ToName(driver));
                RenderCell(builder, 435, driver.AddressLine1);
                RenderCell(builder, 436, driver.Postcode);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(437, "div");
            builder.AddAttribute(438, "style", "margin-bottom: 2vh; font-weight: 700;");
            builder.AddMarkupContent(439, "<label>Driver not found?</label>");
            RenderAddNewButton(builder, 440);
            builder.CloseElement();
            builder.CloseElement();
        }

        // The edit form. Every input reads from and writes to NewDriver, so what is typed persists
        // across re-renders until a reset replaces the draft.
        if (CurrentDriverStage == DriverStage.Edit)
        {
            builder.OpenElement(441, "div");
            builder.AddAttribute(442, "class", "baseGrid addtionalDriversWrapper");

            builder.OpenElement(443, "div");
            builder.AddAttribute(444, "class", "baseGrid addtionalDriversWrapper");
            builder.AddMarkupContent(445, "<label class=\"labelSpace\">Title:</label>");
            RenderTextInput(builder, 446, "Addtional driver title", NewDriver.Title, value => NewDriver.Title = value);
            builder.AddMarkupContent(447, "<label class=\"labelSpace\">Forename/s:</label>");
            RenderTextInput(builder, 448, "Addtional driver forenames", NewDriver.Forenames, value => NewDriver.Forenames = value);
            builder.AddMarkupContent(449, "<div></div>");
            RenderTextInput(builder, 450, "Addtional driver middle names", NewDriver.MiddleNames, value => NewDriver.MiddleNames = value);
            builder.AddMarkupContent(451, "<label class=\"labelSpace\">Surname:</label>");
            RenderTextInput(builder, 452, "Addtional driver surname", NewDriver.Surname, value => NewDriver.Surname = value);
            builder.AddMarkupContent(453, "<label class=\"labelSpace\">Address Search:</label>");
            builder.OpenElement(454, "div");
            builder.OpenComponent<ZENBENORAddressAutoComplete>(455);
            builder.AddAttribute(456, "UseAdminPortalStyling", true);
            builder.AddAttribute(457, "AriaLabel", "Addtional driver address lookup");
            builder.AddAttribute(458, "AddressPicked", EventCallback.Factory.Create<ModelAutoCompleteSelection>(this, NewDriverAddressPicked));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(459, "<div></div>");
            RenderTextInput(builder, 460, "New driver address line 1", NewDriver.AddressLine1, value => NewDriver.AddressLine1 = value);
            builder.AddMarkupContent(461, "<div></div>");
            RenderTextInput(builder, 462, "New driver address line 2", NewDriver.AddressLine2, value => NewDriver.AddressLine2 = value);
            builder.AddMarkupContent(463, "<div></div>");
            RenderTextInput(builder, 464, "New driver address line 3", NewDriver.AddressLine3, value => NewDriver.AddressLine3 = value);
            builder.AddMarkupContent(465, "<div></div>");
            RenderTextInput(builder, 466, "New driver address line 4", NewDriver.AddressLine4, value => NewDriver.AddressLine4 = value);
            builder.AddMarkupContent(467, "<label class=\"labelSpace\">Postcode:</label>");
            RenderTextInput(builder, 468, "New driver postcode", NewDriver.Postcode, value => NewDriver.Postcode = value);
            builder.AddMarkupContent(469, "<label class=\"labelSpace\">DOB:</label>");
            RenderDateOfBirthInput(builder, 470);
            builder.CloseElement();

            builder.OpenElement(471, "div");
            builder.AddAttribute(472, "class", "baseGrid addtionalDriversWrapper");
            builder.AddMarkupContent(473, "<label class=\"labelSpace\">Email:</label>");
            RenderTextInput(builder, 474, "Additional driver email address", NewDriver.EmailAddress, value => NewDriver.EmailAddress = value);
            builder.AddMarkupContent(475, "<label class=\"labelSpace\">Landline:</label>");
            RenderTextInput(builder, 476, "Addtional driver land line number", NewDriver.LandlineNumber, value => NewDriver.LandlineNumber = value);
            builder.AddMarkupContent(477, "<label class=\"labelSpace\">Mobile:</label>");
            RenderTextInput(builder, 478, "Addtional driver mobile number", NewDriver.MobileNumber, value => NewDriver.MobileNumber = value);
            builder.AddMarkupContent(479, "<label class=\"labelSpace\">DOB:</label>");
            RenderDateOfBirthInput(builder, 480);
            builder.AddMarkupContent(481, "<label class=\"labelSpace\">Occupation:</label>");
            // The options come from Model.Occupations and Model.Relationships, and the chosen id
            // is written to the draft. Validate rejects a null or non-positive selection.
            RenderDropdown(builder, 482, "Addtional driver occupation", Model.Occupations, NewDriver.OccupationId, value => NewDriver.OccupationId = value);
            builder.AddMarkupContent(483, "<label class=\"labelSpace\">Relationship:</label>");
            RenderDropdown(builder, 484, "Addtional driver relationship", Model.Relationships, NewDriver.RelationshipId, value => NewDriver.RelationshipId = value);
            builder.AddMarkupContent(485, "<label class=\"labelSpace\" style=\"grid-column: span 2;\">Comments:</label>");
            builder.OpenElement(486, "div");
            builder.AddAttribute(487, "style", "grid-column: span 2; margin-bottom: 2vh;");
            builder.OpenComponent<ZENBENORTextInput>(488);
            builder.AddAttribute(489, "InputType", ZENBENORTextInput.InputStyle.Textarea);
            builder.AddAttribute(490, "AriaLabel", "New addtional driver comments");
            builder.AddAttribute(491, "Lines", 4);
            builder.AddAttribute(492, "Value", NewDriver.Comments);
            builder.AddAttribute(493, "ValueChanged", EventCallback.Factory.Create<string>(this, value => NewDriver.Comments = value));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(494, "<hr style=\"grid-column: span 2;\">");

            builder.OpenElement(495, "div");
            builder.AddAttribute(496, "class", "baseGrid addtionalDriversWrapper");
            builder.AddMarkupContent(497, "<label class=\"labelSpace\">Can the driver confirm the licence number they are about to provide is theirs?</label>");
            RenderYesNoRadio(builder, 498, NewDriver.ConfirmedTheirLicence, value => NewDriver.ConfirmedTheirLicence = value);
            // Each step appears only after the one before it counts as yes through Ext.ToBool:
            // first the licence confirmation, then the statement, then the licence number box. So
            // the licence number that Validate requires can only be typed after both answers.
            if (Ext.ToBool(NewDriver.ConfirmedTheirLicence))
            {
                builder.AddMarkupContent(499, "<p class=\"scriptText\" style=\"grid-column: span 2;\">\r\n    &#34; Fernway Hire, will ask the DVLA for your driver record information, as and when they require, to ensure you meet their insurance criteria.<br>\r\n    The DVLA will disclose to Fernway Hire all relevant information held in the computerised register of drivers maintained by DVLA. <br>\r\n    This includes personal details, driving entitlements, valid endorsements, disqualifications (if relevant), and photo images.<br>\r\n    This declaration will expire when you return the hire vehicle to us or, in any case, three years from the date of your acceptance. &#34;\r\n</p>");
                builder.AddMarkupContent(500, "<label class=\"labelSpace\">Does the driver agree with the DVLA statement?</label>");
                RenderYesNoRadio(builder, 501, NewDriver.AgreedToDvlastatement, value => NewDriver.AgreedToDvlastatement = value);
                if (Ext.ToBool(NewDriver.AgreedToDvlastatement))
                {
                    builder.AddMarkupContent(502, "<label class=\"labelSpace\">Licence No.:</label>");
                    builder.OpenComponent<ZENBENORTextInput>(503);
                    builder.AddAttribute(504, "AriaLabel", "Addtional driver licence number");
                    // In Edit mode the number is shown but cannot be changed, so an existing
                    // driver keeps the licence it was created with.
                    builder.AddAttribute(505, "IsReadOnly", ModalMode == NewDriverMode.Edit);
                    builder.AddAttribute(506, "Value", NewDriver.LicenceNumber);
                    builder.AddAttribute(507, "ValueChanged", EventCallback.Factory.Create<string>(this, value => NewDriver.LicenceNumber = value));
                    builder.CloseComponent();
                }
            }
            builder.CloseElement();

            builder.CloseElement();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// Cancel is always present. Save calls SaveNewDriver in Add mode and SaveEditDriver in Edit
    /// mode, and the mode is set by ResetAddNewDriver or EditDriver.
    /// </summary>
    private void RenderAddNewDriverFooter(RenderTreeBuilder builder)
    {
        builder.OpenElement(600, "div");
        builder.AddAttribute(601, "class", "baseGrid footerButtons");
        builder.OpenElement(602, "button");
        builder.AddAttribute(603, "class", "btn btn-secondary");
        builder.AddAttribute(604, "type", "button");
        builder.AddAttribute(605, "role", "button");
        builder.AddAttribute(606, "aria-label", "Select to cancel new driver");
        builder.AddAttribute(607, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CancelAddNewDriver));
        builder.AddContent(608, "Cancel");
        builder.CloseElement();
        if (ModalMode == NewDriverMode.Add)
        {
            builder.OpenElement(609, "button");
            builder.AddAttribute(610, "class", "btn btn-success ZENBENORCtaButton");
            builder.AddAttribute(611, "type", "button");
            builder.AddAttribute(612, "role", "button");
            builder.AddAttribute(613, "aria-label", "Select to save new driver");
            builder.AddAttribute(614, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveNewDriver));
            builder.AddContent(615, "Save");
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(616, "button");
            builder.AddAttribute(617, "class", "btn btn-success");
            builder.AddAttribute(618, "type", "button");
            builder.AddAttribute(619, "role", "button");
            builder.AddAttribute(620, "aria-label", "Select to save driver");
            builder.AddAttribute(621, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveEditDriver));
            builder.AddContent(622, "Save");
            builder.CloseElement();
        }
        builder.CloseElement();
    }

    /// <summary>
    /// One row per held check, in the order the API returned them. An empty list renders just the
    /// header.
    /// </summary>
    private void RenderLicenceHistoryContent(RenderTreeBuilder builder)
    {
        builder.OpenElement(700, "div");
        builder.OpenElement(701, "table");
        builder.AddAttribute(702, "class", "table");
        builder.AddMarkupContent(703, "<thead><tr><th>Licence Number</th><th>Date Checked</th></tr></thead>");
        builder.OpenElement(704, "tbody");
        foreach (LicDatum licenceCheck in LicenceHistory)
        {
            builder.OpenElement(705, "tr");
            RenderCell(builder, 706, licenceCheck.LicenceNumber);
            // The stamp is passed as an object, so it renders with its default text conversion
            // rather than the Ext date formatters used elsewhere.
            RenderCell(builder, 707, licenceCheck.Stamp);
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    private void RenderLicenceHistoryFooter(RenderTreeBuilder builder)
    {
        builder.OpenElement(800, "div");
        builder.AddAttribute(801, "class", "baseGrid footerButtons");
        builder.AddMarkupContent(802, "<div></div>");
        builder.OpenElement(803, "button");
        builder.AddAttribute(804, "class", "btn btn-secondary");
        builder.AddAttribute(805, "type", "button");
        builder.AddAttribute(806, "role", "button");
        builder.AddAttribute(807, "aria-label", "Select to close Licence History Modal");
        builder.AddAttribute(808, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseLicenceHistoryModal));
        builder.AddContent(809, "Close");
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Used at two places with different outer sequence numbers. The region lets the inner frames
    /// keep the fixed numbers 0 to 3 at both.
    /// </summary>
    private void RenderAddNewButton(RenderTreeBuilder builder, int sequence)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "button");
        builder.AddAttribute(1, "class", "btn btn-success ZENBENORCtaButton");
        builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GoBackToAddNewDriver));
        builder.AddContent(3, "Add New");
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Wraps a text input in its own region. The caller's setter becomes an EventCallback bound to
    /// this component, so each change also re-renders the page.
    /// </summary>
    private void RenderTextInput(RenderTreeBuilder builder, int sequence, string ariaLabel, string value, Action<string> valueChanged)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<ZENBENORTextInput>(0);
        builder.AddAttribute(1, "AriaLabel", ariaLabel);
        builder.AddAttribute(2, "Value", value);
        builder.AddAttribute(3, "ValueChanged", EventCallback.Factory.Create<string>(this, valueChanged));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Always bound to NewDriver.Dob. Every place it is rendered edits the same date.
    /// </summary>
    private void RenderDateOfBirthInput(RenderTreeBuilder builder, int sequence)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<ZENBENORDateInput>(0);
        builder.AddAttribute(1, "AriaLabel", "Addtional driver date of birth");
        builder.AddAttribute(2, "NullableDateTime", NewDriver.Dob);
        builder.AddAttribute(3, "NullableDateTimeChanged", EventCallback.Factory.Create<DateTime?>(this, value => NewDriver.Dob = value));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// The options list is handed to the dropdown as given. The selected id is nullable, so
    /// "nothing picked" reaches the setter as null.
    /// </summary>
    private void RenderDropdown(RenderTreeBuilder builder, int sequence, string ariaLabel, List<OptionValue> options, int? value, Action<int?> valueChanged)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<ZENBENORDropdown>(0);
        builder.AddAttribute(1, "AriaLabel", ariaLabel);
        builder.AddAttribute(2, "Options", options);
        builder.AddAttribute(3, "Value", value);
        builder.AddAttribute(4, "ValueChanged", EventCallback.Factory.Create<int?>(this, valueChanged));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// A nullable yes/no, where null means the question is unanswered. The callback is bound to
    /// this component, so an answer re-renders the dependent sections at once.
    /// </summary>
    private void RenderYesNoRadio(RenderTreeBuilder builder, int sequence, bool? value, Action<bool?> valueChanged)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<ZENBENORYesNoRadio>(0);
        builder.AddAttribute(1, "Value", value);
        builder.AddAttribute(2, "ValueChanged", EventCallback.Factory.Create<bool?>(this, valueChanged));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Shared layout for the name, address lines and postcode the driver provided, whether they
    /// come from the customer or the driver row. It is static and uses its own region so both
    /// callers can share numbers 0 to 11.
    /// </summary>
    private static void RenderProvidedDetails(RenderTreeBuilder builder, int sequence, string name, string addressLine1, string addressLine2, string addressLine3, string addressLine4, string postcode)
    {
        builder.OpenRegion(sequence);
        builder.AddMarkupContent(0, "<label>Name:</label>");
        RenderLabel(builder, 1, "infoStyle", name);
        builder.AddMarkupContent(2, "<label>Address:</label>");
        RenderLabel(builder, 3, "infoStyle", addressLine1);
        builder.AddMarkupContent(4, "<div></div>");
        RenderLabel(builder, 5, "infoStyle", addressLine2);
        builder.AddMarkupContent(6, "<div></div>");
        RenderLabel(builder, 7, "infoStyle", addressLine3);
        builder.AddMarkupContent(8, "<div></div>");
        RenderLabel(builder, 9, "infoStyle", addressLine4);
        builder.AddMarkupContent(10, "<label>Postcode:</label>");
        RenderLabel(builder, 11, "infoStyle", postcode);
        builder.CloseRegion();
    }

    /// <summary>
    /// Renders one label in its own region. A null cssClass leaves out the class attribute
    /// altogether. The content is an object, so strings and formatted dates share this path, and
    /// null content gives an empty label.
    /// </summary>
    private static void RenderLabel(RenderTreeBuilder builder, int sequence, string cssClass, object content)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "label");
        if (cssClass != null)
        {
            builder.AddAttribute(1, "class", cssClass);
        }
        builder.AddContent(2, content);
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Renders one table cell in its own region. The content is an object, so text, numbers and the
    /// "-" placeholder all pass through this one helper.
    /// </summary>
    private static void RenderCell(RenderTreeBuilder builder, int sequence, object content)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "td");
        builder.AddContent(1, content);
        builder.CloseElement();
        builder.CloseRegion();
    }

    #endregion Layout
}
