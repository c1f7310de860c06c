/*
 * Validates and fills in customer details on the booking landing page, searches for and picks a
 * customer, and drives the closure-request, reverse-closure and handler-review modals. Each modal
 * action calls the booking management API and, on success, writes the same values into the locally
 * held Model.Booking so the page shows the change without a reload. Tab filtering loads the
 * bookings for an overview tab, reapplies any active search and refreshes the tab counts, and
 * SortBy reorders whichever list is on screen. API calls sit inside the shared loading spinner,
 * and exceptions are logged through Ext.Log. Shared state lives in fields of the partial class,
 * such as Customer, Errors, Bookings, FilteredBookings and the Show flags the markup reads.
 */
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using ZENBENOR.Client.Functions;
using ZENBENOR.Shared;
using ZENBENOR.Shared.API.BookingManagement;
using ZENBENOR.Shared.Functions;
using ZENBENOR.Shared.Models;
using System.ComponentModel.DataAnnotations;

namespace ZENBENOR.Client.Pages.Bookings;

public partial class BookingsLanding
{
    /// <summary>
    /// Errors is rebuilt from scratch on each call and keyed by field name, so the form can show a
    /// message beside each field. Every failing check is recorded rather than stopping at the
    /// first, and the method returns true when at least one check failed. A null and an empty
    /// string both count as missing.
    /// </summary>
    private bool HasValidationErrors()
    {
        bool hasErrors = false;
        Errors.Clear();
        if (string.IsNullOrEmpty(Customer.Title))
        {
            Errors.Add("CustomerTitle", "Title Must be Provied");
            hasErrors = true;
        }
        if (string.IsNullOrEmpty(Customer.Forenames))
        {
            Errors.Add("CustomerForenames", "Forename Must be Provied");
            hasErrors = true;
        }
        if (string.IsNullOrEmpty(Customer.Surname))
        {
            Errors.Add("CustomerSurname", "Surname Must be Provied");
            hasErrors = true;
        }
        if (string.IsNullOrEmpty(Customer.AddressLine1))
        {
            Errors.Add("CustomerAddressLine1", "Address Line 1 Must be Provied");
            hasErrors = true;
        }
        if (string.IsNullOrEmpty(Customer.Postcode))
        {
            Errors.Add("CustomerPostcode", "Postcode Must be Provied");
            hasErrors = true;
        }
        if (!Customer.Dob.HasValue)
        {
            Errors.Add("CustomerDOB", "Date Of Birth Must be Provied");
            hasErrors = true;
        }
        // A zero or negative occupation id fails the same way a missing one does.
        if (!Customer.OccupationId.HasValue || Customer.OccupationId <= 0)
        {
            Errors.Add("CustomerOccupation", "Occupation Must be Selected");
            hasErrors = true;
        }
        if (string.IsNullOrEmpty(Customer.EmailAddress))
        {
            Errors.Add("CustomerEmailAddress", "Email Address Must be Provied");
            hasErrors = true;
        }
        // Only one phone number is needed: the error is raised only when both landline and mobile
        // are empty, and it is stored under a single combined key.
        if (string.IsNullOrEmpty(Customer.LandlineNumber) && string.IsNullOrEmpty(Customer.MobileNumber))
        {
            Errors.Add("CustomerPhoneNumber", "Phone number Must be Provied");
            hasErrors = true;
        }
        if (string.IsNullOrEmpty(Customer.LicenceNumber))
        {
            Errors.Add("CustomerLicenceNumber", "Driving Licence Number Must be Provied");
            hasErrors = true;
        }
        return hasErrors;
    }

    /// <summary>
    /// Looks up customers matching CustomerSearchTerm and fills three result lists: ordinary
    /// customers, Motability customers and per-customer booking counts. A null list in the response
    /// is replaced with an empty one, so the markup and later Clear calls never meet null. The
    /// create-new button appears only after a search that did not throw. The spinner is closed in
    /// finally either way, and the generic error is shown only when the call threw.
    /// </summary>
    public async Task SearchForCustomer()
    {
        bool success = false;
        ZENBENOR.Base.DisplayLoadingSpinner();
        try
        {
            APIRespGetCustomersFromName resp = await ZENBENOR.API.BookingManagement.GetCustomersFromSearchTerm(CustomerSearchTerm);
            if (resp.Customers != null)
            {
                Customers = resp.Customers;
            }
            else
            {
                Customers = new List<Customer>();
            }
            if (resp.MotabilityCustomers != null)
            {
                MotabilityCustomers = resp.MotabilityCustomers;
            }
            else
            {
                MotabilityCustomers = new List<MotabilityCustomer>();
            }
            if (resp.ModelCustomers != null)
            {
                ModelCustomerBookingCounts = resp.ModelCustomers;
            }
            else
            {
                ModelCustomerBookingCounts = new List<ModelCustomerBookingCount>();
            }
            ShowCreateNewCustomerButton = true;
            success = true;
        }
        catch (Exception ex)
        {
            Ext.Log(ex);
            success = false;
        }
        finally
        {
            ZENBENOR.Base.CloseLoadingSpinner();
            if (!success)
            {
                ZENBENOR.Base.ShowErrorMessage();
            }
        }
    }

    /// <summary>
    /// Makes the chosen record the working Customer, clears the search results and term, hides the
    /// create button and shows the details form.
    /// </summary>
    private void SelectCustomer(Customer selectedCustomer)
    {
        Customer = selectedCustomer;
        // SearchForCustomer replaces null response lists with empty ones, so after a search these
        // Clear calls always have a list to act on.
        Customers.Clear();
        MotabilityCustomers.Clear();
        CustomerSearchTerm = "";
        ShowCreateNewCustomerButton = false;
        ShowCustomerDetails = true;
    }

    /// <summary>
    /// Keyboard counterpart of SelectCustomer, so a focused result row can be chosen with Enter or
    /// Space. Other keys are ignored, and the comparison uses e.Code, the physical key name the
    /// browser reports.
    /// </summary>
    private void SelectCustomerKeyboardInput(KeyboardEventArgs e, Customer selectedCustomer)
    {
        if (e.Code == "Enter" || e.Code == "Space")
        {
            SelectCustomer(selectedCustomer);
        }
    }

    /// <summary>
    /// Clears the search state the same way SelectCustomer does, but starts from a blank Customer.
    /// When the booking comes from an enquiry, the enquiry's contact details are copied in so they
    /// need not be typed again.
    /// </summary>
    private void AddNewCustomer()
    {
        Customers.Clear();
        MotabilityCustomers.Clear();
        CustomerSearchTerm = "";
        ShowCreateNewCustomerButton = false;
        Customer = new Customer();
        ShowCustomerDetails = true;
        if (NewBookingFromEnquiry)
        {
            // The enquiry holds a single full name, which goes whole into Surname. Forenames stays
            // empty, so HasValidationErrors will still ask for it.
            Customer.Surname = Enquiry.FullName;
            if (!string.IsNullOrEmpty(Enquiry.PhoneNumber))
            {
                // A number starting "07" is stored as a mobile and anything else as a landline, so
                // 07... goes to MobileNumber and 01... to LandlineNumber. Only one of the two is
                // set, which is enough to pass the phone check in validation.
                if (Enquiry.PhoneNumber.StartsWith("07"))
                {
                    Customer.MobileNumber = Enquiry.PhoneNumber;
                }
                else
                {
                    Customer.LandlineNumber = Enquiry.PhoneNumber;
                }
            }
            Customer.Postcode = Enquiry.Postcode;
            Customer.EmailAddress = Enquiry.EmailAddress;
        }
    }

    /// <summary>
    /// Copies an address picked from the autocomplete onto the customer. All four lines and the
    /// postcode are overwritten, so a blank line in the selection replaces any value typed earlier.
    /// </summary>
    private void UpdateAddress(ModelAutoCompleteSelection address)
    {
        Customer.AddressLine1 = address.AddressLine1;
        Customer.AddressLine2 = address.AddressLine2;
        Customer.AddressLine3 = address.AddressLine3;
        Customer.AddressLine4 = address.AddressLine4;
        Customer.Postcode = address.Postcode;
    }

    /// <summary>
    /// The enum's underlying number is stored directly as the vehicle id, so each VehicleSize
    /// member's value must equal the id used for that vehicle.
    /// </summary>
    private void PickVehicleSize(Enums.VehicleSize vehicleSize)
    {
        Booking.VehicleId = (int)vehicleSize;
    }

    /// <summary>
    /// Clears the closure modal's inputs. It runs both on opening and on closing, so an earlier
    /// request's reason and notes never carry over.
    /// </summary>
    private void ResetClosureRequestModal()
    {
        SelectedClosureReason = null;
        ClosureRequestNotes = null;
    }

    /// <summary>
    /// Closure reasons are fetched from the option-value API only while the cached list is empty,
    /// and later openings reuse it. ClosureReasons must be non-null before this runs, because Any
    /// is called on it. The inputs are then reset, the modal is shown and the JavaScript "setFocus"
    /// function is asked to focus the "closureRequest" element.
    /// </summary>
    private async Task DisplayClosureRequestModal()
    {
        if (!ClosureReasons.Any())
        {
            ZENBENOR.Base.DisplayLoadingSpinner();
            ClosureReasons = await ZENBENOR.API.OptionValues.GetOptionValueAsync("Closure Reason");
            ZENBENOR.Base.CloseLoadingSpinner();
        }
        ResetClosureRequestModal();
        ShowClosureRequestModal = true;
        await JS.InvokeVoidAsync("setFocus", "closureRequest");
    }

    private void CloseClosureRequestModal()
    {
        ShowClosureRequestModal = false;
        ResetClosureRequestModal();
    }

    /// <summary>
    /// Notes are checked before the reason, so when both are missing only the notes message
    /// appears. The modal is hidden before the API call and is not reopened if the call fails. On
    /// success the local booking receives the reason, the logged-in user and the current time,
    /// mirroring what was sent.
    /// </summary>
    private async Task ClosureRequest()
    {
        if (string.IsNullOrEmpty(ClosureRequestNotes))
        {
            ZENBENOR.Base.ShowErrorMessage("Please provide the closure request notes");
            return;
        }
        if (!SelectedClosureReason.HasValue)
        {
            ZENBENOR.Base.ShowErrorMessage("Please provide the closure reason");
            return;
        }
        bool success = false;
        ZENBENOR.Base.DisplayLoadingSpinner();
        ShowClosureRequestModal = false;
        try
        {
            success = await ZENBENOR.API.BookingManagement.ClosureRequestAsync(Model.Booking.Id, SelectedClosureReason.Value, ClosureRequestNotes);
        }
        catch (Exception ex)
        {
            Ext.Log(ex);
            success = false;
        }
        finally
        {
            ZENBENOR.Base.CloseLoadingSpinner();
            if (success)
            {
                Model.Booking.ClosureRequestReasonId = SelectedClosureReason;
                // First throws if no loaded reason has the selected id, so the selected id must
                // come from ClosureReasons.
                Model.Booking.ClosureRequestReason = ClosureReasons.First(x => x.Id == SelectedClosureReason);
                Model.Booking.ClosureRequestedBy = ZENBENOR.API.Login;
                Model.Booking.ClosureRequestedById = ZENBENOR.API.Login.Id;
                Model.Booking.ClosureRequestNotes = ClosureRequestNotes;
                // The timestamp comes from the client's local clock, not from a value returned by
                // the server.
                Model.Booking.ClosureRequstedOn = DateTime.Now;
                await ZENBENOR.Base.DisplaySaved();
            }
            else
            {
                ZENBENOR.Base.ShowErrorMessage();
            }
        }
    }

    /// <summary>
    /// Maps an expanded flag to a CSS visibility value: false gives "hidden" and true gives
    /// "visible".
    /// </summary>
    private string SubMenuVisibility(bool expanded)
    {
        if (!expanded)
        {
            return "hidden";
        }
        return "visible";
    }

    /// <summary>
    /// Reselecting the current tab does nothing unless forceReload is set, and that early return
    /// still runs the finally block. Otherwise the method loads the tab's bookings, reapplies any
    /// active search, resets the sort marker and refreshes every tab count. StateHasChanged in
    /// finally re-renders the page after all of these steps.
    /// </summary>
    private async Task FilterBookingsBySelectedTab(Enums.BookingOverviewTab selected, bool forceReload = false)
    {
        ZENBENOR.Base.DisplayLoadingSpinner();
        try
        {
            if (CurrentBookingOverviewTab == selected && !forceReload)
            {
                return;
            }
            CurrentBookingOverviewTab = selected;
            Bookings = await ZENBENOR.API.BookingManagement.GetBookingsByFilter(selected);
            // With no search term and no user, SearchBookings returns at once. When either is set,
            // it replaces FilteredBookings and sets the current tab to SearchResults, which
            // overwrites the tab chosen just above.
            await SearchBookings();
            // The freshly loaded list has not been through SortBy, so the sort marker goes back to
            // None.
            currentSortSelection = SortByEnum.None;
            TabCounts = await ZENBENOR.API.BookingManagement.GetTabCountsAsync();
        }
        catch (Exception ex)
        {
            Ext.Log(ex);
        }
        finally
        {
            ZENBENOR.CloseLoadingSpinner();
            StateHasChanged();
        }
    }

    /// <summary>
    /// Keyboard counterpart of FilterBookingsBySelectedTab: only Enter or Space triggers it, and
    /// forceReload is passed through unchanged.
    /// </summary>
    private async Task FilterBookingsBySelectedTabKeyboardInput(KeyboardEventArgs e, Enums.BookingOverviewTab selected, bool forceReload = false)
    {
        if (e.Code == "Enter" || e.Code == "Space")
        {
            await FilterBookingsBySelectedTab(selected, forceReload);
        }
    }

    /// <summary>
    /// Returns the heading text for the current tab. All maps to an empty string, and any enum
    /// value not listed also yields "" because name starts empty.
    /// </summary>
    private string GetSelectedTabName()
    {
        string name = "";
        switch (CurrentBookingOverviewTab)
        {
            case Enums.BookingOverviewTab.InitialContact:
                name = "Initial Contact";
                break;
            case Enums.BookingOverviewTab.ReArrangement:
                name = "Re-Arrangement";
                break;
            case Enums.BookingOverviewTab.ClientPortal:
                name = "Client Portal";
                break;
            case Enums.BookingOverviewTab.Admin:
                name = "Admin";
                break;
            case Enums.BookingOverviewTab.InUse:
                name = "In Use";
                break;
            case Enums.BookingOverviewTab.OutstandingPayments:
                name = "Outstanding Payments";
                break;
            case Enums.BookingOverviewTab.Arranged:
                name = "Arranged";
                break;
            case Enums.BookingOverviewTab.InHire:
                name = "In Hire";
                break;
            case Enums.BookingOverviewTab.HireEnded:
                name = "Hire Ended";
                break;
            case Enums.BookingOverviewTab.OnHold:
                name = "On Hold";
                break;
            case Enums.BookingOverviewTab.ClosedCases:
                name = "Closed Cases";
                break;
            case Enums.BookingOverviewTab.HandlerRequests:
                name = "Handler Requests";
                break;
            case Enums.BookingOverviewTab.ReviewForClosure:
                name = "Review For Closure";
                break;
            case Enums.BookingOverviewTab.AdHoc:
                name = "Ad Hoc";
                break;
            case Enums.BookingOverviewTab.PreDelivery:
                name = "PreDelivery";
                break;
            case Enums.BookingOverviewTab.Collection:
                name = "Collection";
                break;
            case Enums.BookingOverviewTab.All:
                name = "";
                break;
            case Enums.BookingOverviewTab.SearchResults:
                name = "Search Results";
                break;
            case Enums.BookingOverviewTab.InsuranceCheck:
                name = "Insurance Check";
                break;
            case Enums.BookingOverviewTab.HotCategory:
                name = "Hot Category";
                break;
            case Enums.BookingOverviewTab.ColdCategory:
                name = "Cold Catergory";
                break;
            case Enums.BookingOverviewTab.WarmCategory:
                name = "Warm Category";
                break;
            case Enums.BookingOverviewTab.DeadCategory:
                name = "Dead Category";
                break;
            case Enums.BookingOverviewTab.DisqualifiedCategory:
                name = "Unable to Serve / Disqualified Category";
                break;
            case Enums.BookingOverviewTab.LicenceDataReceived:
                name = "Licence Data Received";
                break;
        }
        return name;
    }

    /// <summary>
    /// Returns 0 when the counts are not loaded, are empty, or have no entry for the tab, so the
    /// markup can call this before GetTabCountsAsync has answered. The null check must come first,
    /// because Any and ContainsKey would throw on a null dictionary.
    /// </summary>
    private int GetTabCount(Enums.BookingOverviewTab tab)
    {
        if (TabCounts == null)
        {
            return 0;
        }
        if (!TabCounts.Any())
        {
            return 0;
        }
        if (!TabCounts.ContainsKey(tab))
        {
            return 0;
        }
        return TabCounts[tab];
    }

    /// <summary>
    /// The search term and user are emptied before the reload so that SearchBookings, called inside
    /// FilterBookingsBySelectedTab, returns early and All stays the current tab. forceReload makes
    /// the reload happen even when All is already selected.
    /// </summary>
    private async Task ClearFilters()
    {
        SearchTerm = "";
        SelectedUser = null;
        await FilterBookingsBySelectedTab(Enums.BookingOverviewTab.All, true);
    }

    /// <summary>
    /// Keyboard counterpart of ClearFilters, triggered only by Enter or Space.
    /// </summary>
    private async Task ClearFiltersKeyboardInput(KeyboardEventArgs e)
    {
        if (e.Code == "Enter" || e.Code == "Space")
        {
            await ClearFilters();
        }
    }

    /// <summary>
    /// Needs a search term or a selected user, and with neither it returns without touching any
    /// state. Results go into FilteredBookings, while Bookings keeps the tab's own list. The tab is
    /// set to SearchResults in finally, so it switches whether or not the call succeeds.
    /// </summary>
    private async Task SearchBookings()
    {
        if (string.IsNullOrEmpty(SearchTerm) && !SelectedUser.HasValue)
        {
            return;
        }
        ZENBENOR.Base.DisplayLoadingSpinner();
        try
        {
            // The term may be empty when only a user is chosen, and SelectedUser may be null when
            // only a term is given.
            FilteredBookings = await ZENBENOR.API.BookingManagement.SearchBookingAsync(SearchTerm, SelectedUser);
        }
        catch (Exception ex)
        {
            Ext.Log(ex);
            ZENBENOR.Base.ShowErrorMessage();
        }
        finally
        {
            ZENBENOR.Base.CloseLoadingSpinner();
            CurrentBookingOverviewTab = Enums.BookingOverviewTab.SearchResults;
        }
    }

    /// <summary>
    /// Keyboard counterpart of SearchBookings, triggered only by Enter or Space.
    /// </summary>
    private async Task SearchBookingsKeyboardInput(KeyboardEventArgs e)
    {
        if (e.Code == "Enter" || e.Code == "Space")
        {
            await SearchBookings();
        }
    }

    private void ResetReverseClosure()
    {
        ReverseClosureNotes = null;
    }

    /// <summary>
    /// Clears the notes, shows the reverse-closure modal and asks the JavaScript "setFocus"
    /// function to focus the "reverseClosure" element.
    /// </summary>
    private async Task DisplayReverseClosure()
    {
        ResetReverseClosure();
        ShowReverseClosureModal = true;
        await JS.InvokeVoidAsync("setFocus", "reverseClosure");
    }

    private void CancelReverseClosure()
    {
        ShowReverseClosureModal = false;
        ResetClosureRequestModal();
    }

    /// <summary>
    /// Only users with the Manager role may go on; anyone else gets a message box and nothing is
    /// sent. Notes are required next, and the modal is hidden before the API call. On success the
    /// local booking's closure fields and closure-request fields are set to null, so the page shows
    /// it as open again.
    /// </summary>
    private async Task ReverseClosure()
    {
        if (!ZENBENOR.HasRole(Enums.Role.Manager))
        {
            ZENBENOR.Base.ShowMessageBox("You do not have access to reverse a closure");
            return;
        }
        if (string.IsNullOrEmpty(ReverseClosureNotes))
        {
            ZENBENOR.Base.ShowErrorMessage("Please provide the notes");
            return;
        }
        bool success = false;
        ZENBENOR.Base.DisplayLoadingSpinner();
        ShowReverseClosureModal = false;
        try
        {
            success = await ZENBENOR.API.BookingManagement.ReverseClosureAsync(Model.Booking.Id, ReverseClosureNotes);
        }
        catch (Exception ex)
        {
            Ext.Log(ex);
            success = false;
        }
        finally
        {
            ZENBENOR.Base.CloseLoadingSpinner();
            if (success)
            {
                Model.Booking.ClosedById = null;
                Model.Booking.ClosedDate = null;
                Model.Booking.ClosureReasonId = null;
                Model.Booking.ClosureNotes = null;
                Model.Booking.ClosureRequestedById = null;
                Model.Booking.ClosureRequestNotes = null;
                Model.Booking.ClosureRequestReasonId = null;
                Model.Booking.ClosureRequstedOn = null;
                await ZENBENOR.Base.DisplaySaved();
            }
            else
            {
                ZENBENOR.Base.ShowErrorMessage();
            }
        }
    }

    /// <summary>
    /// Clears the handler review notes. Opening and closing both call this, so each request starts
    /// blank.
    /// </summary>
    private void ResetHandlerReviewRequest()
    {
        HandlerReviewNotes = null;
    }

    private void DisplayHandlerReviewRequest()
    {
        ResetHandlerReviewRequest();
        ShowHandlerReviewRequest = true;
    }

    private void CloseHandlerReviewRequest()
    {
        ShowHandlerReviewRequest = false;
        ResetHandlerReviewRequest();
    }

    /// <summary>
    /// Follows the same steps as ClosureRequest: the notes are required, the modal is hidden before
    /// the call, and on success the notes, the logged-in user and the client's current time are
    /// recorded on the local booking.
    /// </summary>
    private async Task SubmitHandlerReviewRequest()
    {
        if (string.IsNullOrEmpty(HandlerReviewNotes))
        {
            ZENBENOR.Base.ShowErrorMessage("Please provide the notes");
            return;
        }
        ZENBENOR.Base.DisplayLoadingSpinner();
        ShowHandlerReviewRequest = false;
        bool success = false;
        try
        {
            success = await ZENBENOR.API.BookingManagement.SubmitHandlerReviewAsync(Model.Booking.Id, HandlerReviewNotes);
        }
        catch (Exception ex)
        {
            Ext.Log(ex);
            success = false;
        }
        finally
        {
            ZENBENOR.Base.CloseLoadingSpinner();
            if (success)
            {
                Model.Booking.HandlerReviewNotes = HandlerReviewNotes;
                Model.Booking.HandlerReviewRequestedBy = ZENBENOR.API.Login;
                Model.Booking.HandlerReviewRequestedById = ZENBENOR.API.Login.Id;
                Model.Booking.HandlerReviewRequestedOn = DateTime.Now;
                await ZENBENOR.Base.DisplaySaved();
            }
            else
            {
                ZENBENOR.Base.ShowErrorMessage();
            }
        }
    }

    /// <summary>
    /// Records the chosen sort and reorders the list on screen. Date sorts replace Bookings with a
    /// new ordered list, while the lead-category sorts rebuild the existing list in place. Any
    /// direction not handled below, such as None, leaves the order unchanged.
    /// </summary>
    private void SortBy(SortByEnum direction)
    {
        currentSortSelection = direction;
        // The Search tab shows FilteredBookings, so that list is sorted in the place of Bookings
        // and the two are swapped back after.
        bool searchShown = CurrentBookingOverviewTab == Enums.BookingOverviewTab.Search;
        if (searchShown)
        {
            (Bookings, FilteredBookings) = (FilteredBookings, Bookings);
        }
        // OrderBy and OrderByDescending are stable, so bookings with equal stamps keep their
        // previous relative order. If these date properties are nullable, nulls come first when
        // ascending and last when descending.
        switch (direction)
        {
            case SortByEnum.CreatedByAsc:
                Bookings = Bookings.OrderBy(x => x.BookingCreatedStamp).ToList();
                break;
            case SortByEnum.CreatedByDesc:
                Bookings = Bookings.OrderByDescending(x => x.BookingCreatedStamp).ToList();
                break;
            case SortByEnum.UpdatedByAsc:
                Bookings = Bookings.OrderBy(x => x.BookingLastEditedStamp).ToList();
                break;
            case SortByEnum.UpdatedByDesc:
                Bookings = Bookings.OrderByDescending(x => x.BookingLastEditedStamp).ToList();
                break;
            case SortByEnum.CeaseDateAsc:
                Bookings = Bookings.OrderBy(x => x.CeasedDate).ToList();
                break;
            case SortByEnum.CeaseDateDesc:
                Bookings = Bookings.OrderByDescending(x => x.CeasedDate).ToList();
                break;
            case SortByEnum.TaskDueOnAsc:
                Bookings = Bookings.OrderBy(x => x.TaskDueDate).ToList();
                break;
            case SortByEnum.TaskDueOnDesc:
                Bookings = Bookings.OrderByDescending(x => x.TaskDueDate).ToList();
                break;
            case SortByEnum.TaskSetOnAsc:
                Bookings = Bookings.OrderBy(x => x.TaskSetOn).ToList();
                break;
            case SortByEnum.TaskSetOnDesc:
                Bookings = Bookings.OrderByDescending(x => x.TaskSetOn).ToList();
                break;
            case SortByEnum.LeadCatAsc:
                // Lead category uses a fixed ranking, not a numeric order: ascending gives Hot,
                // Warm, Cold, Dead, Disqualified, then bookings with no category. The snapshot is
                // taken before Clear so the groups can be read back out of it once Bookings is
                // empty.
                var bookingsAsc = Ext.Clone(Bookings);
                Bookings.Clear();
                Bookings.AddRange(bookingsAsc.Where(x => x.LeadCategoryID == (int)Enums.LeadCategory.Hot));
                Bookings.AddRange(bookingsAsc.Where(x => x.LeadCategoryID == (int)Enums.LeadCategory.Warm));
                Bookings.AddRange(bookingsAsc.Where(x => x.LeadCategoryID == (int)Enums.LeadCategory.Cold));
                Bookings.AddRange(bookingsAsc.Where(x => x.LeadCategoryID == (int)Enums.LeadCategory.Dead));
                Bookings.AddRange(bookingsAsc.Where(x => x.LeadCategoryID == (int)Enums.LeadCategory.Disqualified));
                Bookings.AddRange(bookingsAsc.Where(x => x.LeadCategoryID == null));
                break;
            case SortByEnum.LeadCatDesc:
                // Descending is the exact reverse of the ascending ranking: bookings with no
                // category first, then Disqualified, Dead, Cold, Warm and Hot.
                var bookingsDesc = Ext.Clone(Bookings);
                Bookings.Clear();
                Bookings.AddRange(bookingsDesc.Where(x => x.LeadCategoryID == null));
                Bookings.AddRange(bookingsDesc.Where(x => x.LeadCategoryID == (int)Enums.LeadCategory.Disqualified));
                Bookings.AddRange(bookingsDesc.Where(x => x.LeadCategoryID == (int)Enums.LeadCategory.Dead));
                Bookings.AddRange(bookingsDesc.Where(x => x.LeadCategoryID == (int)Enums.LeadCategory.Cold));
                Bookings.AddRange(bookingsDesc.Where(x => x.LeadCategoryID == (int)Enums.LeadCategory.Warm));
                Bookings.AddRange(bookingsDesc.Where(x => x.LeadCategoryID == (int)Enums.LeadCategory.Hot));
                break;
            default:
                break;
        }
        if (searchShown)
        {
            (Bookings, FilteredBookings) = (FilteredBookings, Bookings);
        }
    }
}
