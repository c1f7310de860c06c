/*
 * Code-behind for the hire details page: it drives a booking through vehicle reservation,
 * conversion to hire, starting, extending, swapping, ending, ceasing and reversing a cease, and
 * also handles delivery and collection addresses, pre-delivery documents, insurance checks and
 * document viewing. Every action works on the shared Model (Booking, VehicleBookings, Hires,
 * ActiveVehicleBooking, ActiveHire) and most follow one pattern: check the inputs, show the
 * spinner, call ZENBENOR.API.BookingManagement inside try with the spinner closed in finally, then
 * change the local Model only on success and show either the saved notice or an error. Several
 * modals share state. The vehicle search modal serves both the first reservation and the swap
 * flow, and VehicleFinderProcess decides where a picked vehicle goes. ExtensionCheck and
 * ExtensionPreCheckDone are shared by the extend and swap modals. The D_C fields are one buffer
 * used for both delivery and collection edits.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Authorization;
using ZENBENOR.Shared;
using ZENBENOR.Shared.API.BookingManagement;
using ZENBENOR.Shared.Functions;
using ZENBENOR.Shared.Models;
using ZENBENOR.Client.Controls;
using static ZENBENOR.Shared.Functions.Enums;

namespace ZENBENOR.Client.Pages.Bookings.BookingManagement
{
    [Authorize]
    public partial class HireDetails : Base
    {
        #region Vehicle Search
        /// <summary>
        /// Records which flow opened the vehicle search modal. VehiclePicked reads it to either
        /// reserve the vehicle or hand it back to the swap modal.
        /// </summary>
        public enum VehicleFinder { OriginalHire, Extension }
        /// <summary>
        /// Search results in display order: most requirements met first, and ties ordered by the
        /// numeric value of IsSuitable, ascending.
        /// </summary>
        List<ModelVehicleSearch> VehicleSearchData { get; set; } = new List<ModelVehicleSearch>();
        /// <summary>
        /// Must be set before VehicleSearchData is filled, because the modal's pick callback
        /// branches on it. DisplayVehicleSearch sets OriginalHire and FindSwapVehicle sets
        /// Extension.
        /// </summary>
        VehicleFinder VehicleFinderProcess { get; set; }
        bool ShowVehicleSearchModal { get; set; }

        /// <summary>
        /// Opens the vehicle search for the first reservation, using the booking's anticipated
        /// dates, the vehicle type of Model.Booking.Vehicle and Model.Requirements. Each check
        /// below returns before the spinner is shown, so a failed check needs no cleanup.
        /// </summary>
        async Task DisplayVehicleSearch()
        {
            if (Model.Booking.VehicleId == 0) { ZENBENOR.Base.ShowErrorMessage("Please select the WAV size"); return; }
            if (Model.Booking.AnticipatedHireStartDate == null) { ZENBENOR.Base.ShowErrorMessage("Please provide the anticipated hire start date"); return; }
            // An end date is only required for file type 1192. For file type 1193 the end date is
            // filled in further down instead.
            if (Model.Booking.AnticipatedHireEndDate == null && Model.Booking.FileTypeId == 1192) { ZENBENOR.Base.ShowErrorMessage("Please provide the anticipated hire end date"); return; }
            // For nullable DateTime operands this comparison is false when either side is null, so
            // it only blocks a start date that is really after the end date.
            if (Model.Booking.FileTypeId == 1192 && Model.Booking.AnticipatedHireStartDate > Model.Booking.AnticipatedHireEndDate) { ZENBENOR.Base.ShowErrorMessage("Please ensure the anticipated start date is before the end date"); return; }
            ZENBENOR.Base.DisplayLoadingSpinner();

            try
            {
                // This overwrites the model's end date with start plus two months, and the new
                // value stays even if the search is then cancelled. AddMonths clamps to the last
                // day of the target month, so a start on the 31st can end on the 30th or earlier.
                if (Model.Booking.FileTypeId == 1193) { Model.Booking.AnticipatedHireEndDate = Model.Booking.AnticipatedHireStartDate.Value.AddMonths(2); }

                VehicleFinderProcess = VehicleFinder.OriginalHire;
                List<ModelVehicleSearch> data = await ZENBENOR.API.BookingManagement.VehicleSearchAsync(Model.Booking.AnticipatedHireStartDate.Value, Model.Booking.AnticipatedHireEndDate.Value, Model.Booking.Vehicle.VehicleTypeId, Model.Requirements);
                // Example: vehicles meeting 5, 3 and 5 requirements come out as the two 5s first,
                // then the 3. The two 5s are then ordered by their IsSuitable value.
                VehicleSearchData = data.OrderByDescending(x => x.Rating.RequirementsGot).ThenBy(x => (int)x.IsSuitable).ToList();
                ShowVehicleSearchModal = true;
            }
            catch (Exception ex) { Ext.Log(ex); ZENBENOR.Base.ShowErrorMessage(); }
            finally
            {
                ZENBENOR.Base.CloseLoadingSpinner();
            }
        }

        void CloseVehicleSearch()
        {
            ShowVehicleSearchModal = false;
        }

        /// <summary>
        /// Handles a vehicle chosen in the search modal. The OriginalHire branch may ask for
        /// confirmation and then reserves the vehicle for the booking's anticipated dates. The
        /// Extension branch only stores the vehicle and reopens the swap modal.
        /// </summary>
        async Task VehiclePicked(ModelVehicleSearch v)
        {
            switch (VehicleFinderProcess)
            {
                case VehicleFinder.OriginalHire:
                    // Any vehicle whose suitability is not Yes needs confirmation. The message
                    // lists missing requirements only when fewer were met than wanted, and lists
                    // existing bookings only when the vehicle has some.
                    if (v.IsSuitable != VehicleSuitableForHire.Yes)
                    {
                        string message = $"This vehicle ({v.Vehicle.VehicleMake} {v.Vehicle.VehicleModel} ({v.Vehicle.Vrn})) is not quite perfect.<br><br>";
                        if (v.Rating.RequirementsGot != v.Rating.RequirementsWanted) { message += $"The vehicle is missing the following requirements {string.Join(", ", v.Rating.RequirementsMissing)}.<br><br>"; }
                        if (v.Bookings.Any())
                        {
                            message += $"The vehicle also has bookings for - {GetBookingsInfo(v.Bookings)}.<br><br>";
                            message += $"If you continue, a task will be set to re-book any overlapping hires. A notification will be sent to the branches to re-arrange any service or MOT bookings.<br><br>";
                        }
                        message += $"Are you sure you want to continue?";

                        bool? cont = await ZENBENOR.Base.ShowYesNoModal(message);
                        // Only an explicit No stops here. A null answer from the modal lets the
                        // reservation go ahead, the same as Yes.
                        if (cont != null && cont == false) { return; }
                    }
                    ZENBENOR.Base.DisplayLoadingSpinner();
                    bool success = false;
                    // The search modal is hidden and the page re-rendered before the awaited
                    // reserve call, so the modal disappears while the request is running.
                    ShowVehicleSearchModal = false;
                    StateHasChanged();
                    try
                    {
                        VehicleBooking vb = await ZENBENOR.API.BookingManagement.ReserveVehicleAsync(Model.Booking.Id, v.Vehicle.Id, Model.Booking.AnticipatedHireStartDate.Value, Model.Booking.AnticipatedHireEndDate.Value);
                        // Success is read from the API client's Outcome, not from vb. The returned
                        // booking is only added to the model, made active and the booking marked
                        // Reserved when the client reports Success.
                        if (ZENBENOR.API.BookingManagement.Outcome == APIResponse.Success)
                        {
                            success = true;

                            Model.ActiveVehicleBooking = vb;
                            Model.VehicleBookings.Add(vb);
                            Model.Booking.StatusId = (int)BookingStatusType.Reserved;
                        }
                    }
                    catch (Exception ex)
                    {
                        Ext.Log(ex);
                        success = false;
                    }
                    finally
                    {
                        ZENBENOR.Base.CloseLoadingSpinner();
                        if (success) { await ZENBENOR.Base.DisplaySaved(); } else { ZENBENOR.Base.ShowErrorMessage(); }
                    }

                    break;
                // Swap flow: the picked vehicle becomes SwapVehicle, and SwapVehicleFound lets the
                // swap modal go on to its check. Nothing is saved at this point.
                case VehicleFinder.Extension:
                    SwapVehicle = v.Vehicle;
                    ShowVehicleSearchModal = false;
                    ShowSwapVehicle = true;
                    SwapVehicleFound = true;
                    break;
            }

            // Re-renders after either branch so the modal visibility flags take effect.
            StateHasChanged();
        }
        #endregion



        #region Coll and Del
        /// <summary>
        /// Decides whether UpdateD_CAddress writes the D_C buffer into the delivery fields or the
        /// collection fields of ActiveVehicleBooking.
        /// </summary>
        public enum AddressSearch { Delivery, Collection }
        AddressSearch AddressSearchType { get; set; }
        bool ShowAddressSearchModal { get; set; }
        /// <summary>
        /// Working copy of the address being edited. The same nine properties are used for both
        /// delivery and collection.
        /// </summary>
        string? D_CAddressLine1 { get; set; }
        string? D_CAddressLine2 { get; set; }
        string? D_CAddressLine3 { get; set; }
        string? D_CAddressLine4 { get; set; }
        string? D_CAddressLinePostcode { get; set; }
        string? D_CName { get; set; }
        string? D_CLandline { get; set; }
        string? D_CMobile { get; set; }
        string? D_CEmail { get; set; }

        void ChangeDeliveryAddress()
        {
            AddressSearchType = AddressSearch.Delivery;
            ShowAddressSearchModal = true;
        }

        void ChangeCollectionAddress()
        {
            AddressSearchType = AddressSearch.Collection;
            ShowAddressSearchModal = true;
        }

        /// <summary>
        /// Copies only the address lines and postcode from the autocomplete choice. Name, landline,
        /// mobile and email in the buffer are left as they are. A null selection changes nothing.
        /// </summary>
        void AddressPicked(ModelAutoCompleteSelection data)
        {
            if (data == null) { return; }
            D_CAddressLine1 = data.AddressLine1;
            D_CAddressLine2 = data.AddressLine2;
            D_CAddressLine3 = data.AddressLine3;
            D_CAddressLine4 = data.AddressLine4;
            D_CAddressLinePostcode = data.Postcode;
        }

        /// <summary>
        /// Writes the buffer into the chosen side of the active vehicle booking, closes the modal
        /// and then saves the whole ActiveVehicleBooking through UpdateD_CAsync.
        /// </summary>
        async void UpdateD_CAddress()
        {
            switch (AddressSearchType)
            {
                case AddressSearch.Delivery:
                    // With no active vehicle booking the method returns here, so nothing is copied
                    // and the modal stays open.
                    if (Model.ActiveVehicleBooking == null) { return; }
                    Model.ActiveVehicleBooking.DeliveryName = D_CName;
                    Model.ActiveVehicleBooking.DeliveryAddressLine1 = D_CAddressLine1;
                    Model.ActiveVehicleBooking.DeliveryAddressLine2 = D_CAddressLine2;
                    Model.ActiveVehicleBooking.DeliveryAddressLine3 = D_CAddressLine3;
                    Model.ActiveVehicleBooking.DeliveryAddressLine4 = D_CAddressLine4;
                    Model.ActiveVehicleBooking.DeliveryAddressLinePostcode = D_CAddressLinePostcode;
                    Model.ActiveVehicleBooking.DeliveryLandline = D_CLandline;
                    Model.ActiveVehicleBooking.DeliverMobile = D_CMobile;
                    Model.ActiveVehicleBooking.DeliveryEmailAddress = D_CEmail;
                    break;
                case AddressSearch.Collection:
                    if (Model.ActiveVehicleBooking == null) { return; }
                    Model.ActiveVehicleBooking.CollectionName = D_CName;
                    Model.ActiveVehicleBooking.CollecttionAddressLine1 = D_CAddressLine1;
                    Model.ActiveVehicleBooking.CollecttionAddressLine2 = D_CAddressLine2;
                    Model.ActiveVehicleBooking.CollecttionAddressLine3 = D_CAddressLine3;
                    Model.ActiveVehicleBooking.CollecttionAddressLine4 = D_CAddressLine4;
                    Model.ActiveVehicleBooking.CollecttionAddressLinePostcode = D_CAddressLinePostcode;
                    Model.ActiveVehicleBooking.CollectionLandline = D_CLandline;
                    Model.ActiveVehicleBooking.CollectionMobile = D_CMobile;
                    Model.ActiveVehicleBooking.CollectionEmailAddress = D_CEmail;
                    break;
            }

            // Must run after the copy above, because it nulls the address lines and postcode it
            // was copied from. It does not clear name, landline, mobile or email, so those carry
            // over to the next time the modal opens.
            CancelD_CAddressSearch();

            ZENBENOR.Base.DisplayLoadingSpinner();
            try
            {
                // The local model has already been changed at this point. A failed save shows an
                // error but does not undo the new values on ActiveVehicleBooking.
                bool success = await ZENBENOR.API.BookingManagement.UpdateD_CAsync(Model.ActiveVehicleBooking);
                if (!success) { ZENBENOR.Base.ShowErrorMessage(); }
            }
            catch (Exception ex)
            {
                Ext.Log(ex);
                ZENBENOR.Base.ShowErrorMessage();
            }
            finally { ZENBENOR.Base.CloseLoadingSpinner(); }
        }

        /// <summary>
        /// Closes the address modal and clears the address lines and postcode of the shared buffer.
        /// </summary>
        void CancelD_CAddressSearch()
        {
            D_CAddressLine1 = null;
            D_CAddressLine2 = null;
            D_CAddressLine3 = null;
            D_CAddressLine4 = null;
            D_CAddressLinePostcode = null;
            ShowAddressSearchModal = false;
        }
        #endregion

        /// <summary>
        /// Asks for confirmation, cancels the reservation on the server by booking id and, on
        /// success, updates the local booking list and the active booking.
        /// </summary>
        async Task CancelReservation()
        {
            bool? cont = await ZENBENOR.Base.ShowYesNoModal("Are you sure you want to cancel this reservation?");
            // As elsewhere, only an explicit No stops; a null answer goes ahead.
            if (cont != null && cont == false) { return; }

            bool success = false;
            ZENBENOR.Base.DisplayLoadingSpinner();
            try { success = await ZENBENOR.API.BookingManagement.CancelReservationAsync(Model.Booking.Id); }
            catch (Exception ex) { Ext.Log(ex); success = false; }
            finally
            {
                ZENBENOR.Base.CloseLoadingSpinner();
                if (success)
                {
                    // Only the first reservation booking is removed from the local list.
                    if (Model.VehicleBookings.Any(x => x.ReasonId == (int)VehicleBookingReason.Reservation)) { Model.VehicleBookings.Remove(Model.VehicleBookings.First(x => x.ReasonId == (int)VehicleBookingReason.Reservation)); }
                    // The active vehicle booking is cleared only if it is itself a reservation. An
                    // active hire booking is left in place.
                    if (Model.ActiveVehicleBooking!.ReasonId == (int)VehicleBookingReason.Reservation) { Model.ActiveVehicleBooking = null; }
                    await ZENBENOR.Base.DisplaySaved();
                }
                else { ZENBENOR.Base.ShowErrorMessage(); }
            }
        }

        /// <summary>
        /// Turns the booking's reservation entry into a hire by its vehicle booking id. On success
        /// it changes the local entry's reason and the booking status, without reloading.
        /// </summary>
        async Task ConvertToHire()
        {
            bool? cont = await ZENBENOR.Base.ShowYesNoModal("Are you sure you want to booking this reservation?");
            if (cont != null && cont == false) { return; }

            bool success = false;
            ZENBENOR.Base.DisplayLoadingSpinner();

            // The reservation is looked up by its reason before the call. First throws if there
            // is none.
            int vbID = Model.VehicleBookings.First(x => x.ReasonId == (int)VehicleBookingReason.Reservation).Id;
            try { success = await ZENBENOR.API.BookingManagement.ReservationToHireAsync(vbID); }
            catch (Exception ex) { Ext.Log(ex); success = false; }
            finally
            {
                ZENBENOR.Base.CloseLoadingSpinner();
                if (success)
                {
                    // The hire reason makes the markup show this card as Pending Hire, with Cancel
                    // Booking instead of Cancel Reservation.
                    Model.VehicleBookings.First(x => x.Id == vbID).ReasonId = (int)VehicleBookingReason.Hire;
                    // Sets status 93 locally and stamps the change time with the client's local
                    // clock.
                    Model.Booking.StatusId = 93;
                    Model.Booking.StatusChangedStamp = DateTime.Now;
                    StateHasChanged();
                    await ZENBENOR.Base.DisplaySaved();
                }
                else { ZENBENOR.Base.ShowErrorMessage(); }
            }
        }

        #region Hire Ceasing
        /// <summary>
        /// Opens the cease modal, with the cease date defaulting to the end date of the last entry
        /// in Hires, in list order. Last throws if Hires is empty.
        /// </summary>
        void DisplayHireCeaseModal()
        {
            HireCeaseDate = Model.Hires.Last().EndDate;
            ShowCeaseHireModal = true;
        }

        /// <summary>
        /// Ceases the hire on the chosen date. On success it stamps the cease details and the
        /// current login on the local booking, then reloads the hire details from the server.
        /// </summary>
        async Task CeaseHire()
        {
            ZENBENOR.Base.DisplayLoadingSpinner();
            ShowCeaseHireModal = false;

            bool success = false;
            try
            {
                // The local fields below are only set when the server call returns true. A false
                // result or an exception leaves success false, which leads to the error message in
                // finally.
                success = await ZENBENOR.API.BookingManagement.CeaseHireAsync(Model.Booking.Id, HireCeaseDate);
                if (success)
                {
                    Model.Booking.StatusId = 1205;
                    Model.Booking.HireCeaseDate = HireCeaseDate;
                    Model.Booking.HireCeasedById = ZENBENOR.API.Login.Id;
                    Model.Booking.HireCeasedBy = ZENBENOR.API.Login;
                    Model.Booking.HireCeasedOn = DateTime.Now;
                }
            }
            catch (Exception ex)
            {
                Ext.Log(ex);
                success = false;
            }
            finally
            {
                ZENBENOR.Base.CloseLoadingSpinner();
                // The forced reload runs after the local fields have been set, so the reloaded
                // data replaces them.
                if (success) { await Model.LoadHireDetails(forceReload: true); await ZENBENOR.Base.DisplaySaved(); } else { ZENBENOR.Base.ShowErrorMessage(); }
            }
        }

        bool ShowCeaseHireModal { get; set; }
        DateTime HireCeaseDate { get; set; }
        #endregion



        #region Hire Ending
        /// <summary>
        /// Opens the end-hire modal with the end date defaulting to the current client time.
        /// </summary>
        void DisplayHireEndModal()
        {
            HireEndDate = DateTime.Now;
            ShowHireEndModal = true;
        }

        /// <summary>
        /// Ends the hire on HireEndDate. On success it stamps the end date, the time it was
        /// recorded, the current login and status 94 on the local booking, without reloading.
        /// </summary>
        async Task EndHire()
        {
            ZENBENOR.Base.DisplayLoadingSpinner();

            bool success = false;
            ShowHireEndModal = false;
            try
            {
                success = await ZENBENOR.API.BookingManagement.EndHireAsync(Model.Booking.Id, HireEndDate);
                if (success)
                {
                    Model.Booking.HireEndedDate = HireEndDate;
                    Model.Booking.HiredEndedOn = DateTime.Now;
                    Model.Booking.HireEndedBy = ZENBENOR.API.Login;
                    Model.Booking.HireEndedById = ZENBENOR.API.Login.Id;
                    Model.Booking.StatusId = 94;
                    Model.Booking.StatusChangedStamp = DateTime.Now;
                }
            }
            catch (Exception ex)
            {
                Ext.Log(ex);
                success = false;
            }
            finally
            {
                ZENBENOR.Base.CloseLoadingSpinner();
                if (success) { await ZENBENOR.Base.DisplaySaved(); } else { ZENBENOR.Base.ShowErrorMessage(); }
            }
        }

        bool ShowHireEndModal { get; set; }
        DateTime HireEndDate { get; set; }
        #endregion

        #region Reverse the Cease
        void DisplayReverseCeaseModal()
        {
            ReverseCeaseNotes = null;
            ShowReverseCeaseModal = true;
        }

        /// <summary>
        /// Reverses a cease. A reason is required, and the server gets the booking id together with
        /// the notes.
        /// </summary>
        async Task ReverseCease()
        {
            // IsNullOrEmpty lets whitespace-only notes through; only null or "" is rejected.
            if (string.IsNullOrEmpty(ReverseCeaseNotes)) { ZENBENOR.Base.ShowErrorMessage("Please provide the reason for reversing the cease"); return; }

            ZENBENOR.Base.DisplayLoadingSpinner();
            ShowReverseCeaseModal = false;

            bool success = false;
            try
            {
                success = await ZENBENOR.API.BookingManagement.ReverseCeaseAsync(Model.Booking.Id, ReverseCeaseNotes);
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
                    // Sets the booking back to status 103, the same value StartHire sets. It
                    // clears every cease field and records who reversed the cease, when, and why.
                    Model.Booking.StatusId = 103;
                    Model.Booking.HireCeaseDate = null;
                    Model.Booking.HireCeasedBy = null;
                    Model.Booking.HireCeasedById = null;
                    Model.Booking.HireCeasedOn = null;
                    Model.Booking.ReverseCeaseBy = ZENBENOR.API.Login;
                    Model.Booking.ReverseCeaseById = ZENBENOR.API.Login.Id;
                    Model.Booking.ReverseCeaseNotes = ReverseCeaseNotes;
                    Model.Booking.ReverseCeaseStamp = DateTime.Now;
                    await ZENBENOR.Base.DisplaySaved();
                }
                else
                {
                    ZENBENOR.Base.ShowErrorMessage();
                }
            }
        }

        string? ReverseCeaseNotes { get; set; }
        bool ShowReverseCeaseModal { get; set; }
        #endregion



        #region Extend hire
        /// <summary>
        /// ExtensionPreCheckDone and ExtensionCheck are shared with the swap modal, so both are
        /// reset whenever either modal opens.
        /// </summary>
        void DisplayExtensionModal()
        {
            // The extension starts from the end date of the last entry in Hires, in list order.
            // Last throws if Hires is empty.
            ExtendFromDate = Model.Hires.Last().EndDate;
            ExtendToDate = null;
            ShowExtendHireModal = true;
            ExtensionPreCheckDone = false;
            ExtensionCheck = null;
        }

        void CloseExtensionModal() { ShowExtendHireModal = false; }

        /// <summary>
        /// Asks the server whether the vehicle is free from ExtendFromDate to ExtendToDate.
        /// ExtensionPreCheckDone is set only when the outcome is not Error.
        /// </summary>
        async Task CheckForExtension()
        {
            if (ExtendToDate == null) { ZENBENOR.Base.ShowErrorMessage("Please provide the end date"); return; }
            // The end must be strictly later. For example, an end equal to ExtendFromDate is
            // rejected here.
            if (ExtendToDate <= ExtendFromDate) { ZENBENOR.Base.ShowErrorMessage("The end date must be after the start date"); return; }
            ZENBENOR.Base.DisplayLoadingSpinner();
            try
            {
                // If a swap vehicle is still set, it is checked instead of the vehicle on the last
                // hire's booking. SwapVehicle is only cleared by ResetSwapModal.
                ExtensionCheck = await ZENBENOR.API.BookingManagement.CheckExtendHireAsync(ExtendFromDate, ExtendToDate.Value, SwapVehicle == null ? Model.Hires.Last().VehicleBooking.VehicleId : SwapVehicle.Id);
                if (ExtensionCheck.Outcome == APIResponse.Error) { ZENBENOR.Base.ShowErrorMessage(); return; }
                ExtensionPreCheckDone = true;
            }
            catch (Exception ex)
            {
                Ext.Log(ex);
                ZENBENOR.Base.ShowErrorMessage();
            }
            finally { ZENBENOR.Base.CloseLoadingSpinner(); }
        }

        /// <summary>
        /// Creates the extension hire on the server and adds it to the local Hires list. Only the
        /// presence of an end date is checked here; the date order is checked by CheckForExtension.
        /// </summary>
        async Task ExtendHire()
        {
            if (ExtendToDate == null) { ZENBENOR.Base.ShowErrorMessage("Please provide the end date"); return; }
            ShowExtendHireModal = false;
            ZENBENOR.Base.DisplayLoadingSpinner();

            bool success = false;
            try
            {
                Hire h = await ZENBENOR.API.BookingManagement.ExtendHireAsync(ExtendFromDate, ExtendToDate.Value, Model.Booking.Id);
                // As with reservations, the result is judged by the client's Outcome, not by the
                // returned hire.
                if (ZENBENOR.API.BookingManagement.Outcome == APIResponse.Success)
                {
                    success = true;
                    Model.Hires.Add(h);
                    // The active hire becomes the one with the latest start date, which does not
                    // have to be the hire just added.
                    Model.ActiveHire = Model.Hires.OrderBy(x => x.StartDate).Last();
                }
                else
                {
                    success = false;
                }
            }
            catch (Exception ex)
            {
                Ext.Log(ex);
                success = false;
            }
            finally
            {
                ZENBENOR.Base.CloseLoadingSpinner();
                if (success) { await ZENBENOR.Base.DisplaySaved(); } else { ZENBENOR.Base.ShowErrorMessage(); }
            }
        }

        bool ShowExtendHireModal { get; set; }
        DateTime ExtendFromDate { get; set; }
        DateTime? ExtendToDate { get; set; }
        bool ExtensionPreCheckDone { get; set; }
        /// <summary>
        /// Holds the latest availability check from either CheckForExtension or CheckForSwap. The
        /// two modals overwrite each other's result.
        /// </summary>
        APIRespCheckExtendHire ExtensionCheck { get; set; }
        #endregion

        #region Swap Vehicle
        /// <summary>
        /// Clears the swap dates, the chosen vehicle and the shared check state. It leaves
        /// ShowSwapVehicle alone, so callers set visibility themselves.
        /// </summary>
        void ResetSwapModal()
        {
            SwapFromDate = default(DateTime);
            SwapToDate = null;
            SwapVehicle = null;
            ExtensionPreCheckDone = false;
            ExtensionCheck = null;
            SwapVehicleFound = false;
        }

        /// <summary>
        /// The swap window starts at the start date of the hire with the latest end date. With no
        /// hires, First throws.
        /// </summary>
        void DisplaySwapModal()
        {
            ResetSwapModal();
            SwapFromDate = Model.Hires.OrderByDescending(x => x.EndDate).First().StartDate;
            ShowSwapVehicle = true;
        }

        void CloseSwapModal() { ShowSwapVehicle = false; ResetSwapModal(); }

        /// <summary>
        /// Checks that the chosen swap vehicle is free over the swap window. It needs SwapVehicle
        /// to have been picked through FindSwapVehicle first.
        /// </summary>
        async Task CheckForSwap()
        {
            if (SwapToDate == null) { ZENBENOR.Base.ShowErrorMessage("Please provide the end date"); return; }
            ZENBENOR.Base.DisplayLoadingSpinner();
            try
            {
                ExtensionCheck = await ZENBENOR.API.BookingManagement.CheckExtendHireAsync(SwapFromDate, SwapToDate.Value, SwapVehicle!.Id);
                if (ExtensionCheck.Outcome == APIResponse.Error) { ZENBENOR.Base.ShowErrorMessage(); return; }
                ExtensionPreCheckDone = true;
            }
            catch (Exception ex)
            {
                Ext.Log(ex);
                ZENBENOR.Base.ShowErrorMessage();
            }
            finally { ZENBENOR.Base.CloseLoadingSpinner(); }

        }

        /// <summary>
        /// Hides the swap modal and opens the vehicle search over the swap window. VehiclePicked
        /// then reopens the swap modal with the chosen vehicle.
        /// </summary>
        async Task FindSwapVehicle()
        {
            if (SwapToDate == null) { ZENBENOR.Base.ShowErrorMessage("Please set the end date first"); return; }
            // A start equal to the end passes this check; only a start strictly after the end is
            // rejected.
            if (SwapFromDate > SwapToDate) { ZENBENOR.Base.ShowErrorMessage("Please esnure the start date is before the end date"); return; }
            ZENBENOR.Base.DisplayLoadingSpinner();

            ShowSwapVehicle = false;

            try
            {
                // Set before the results are shown, so a pick is sent back to the swap flow and
                // does not create a reservation.
                VehicleFinderProcess = VehicleFinder.Extension;
                List<ModelVehicleSearch> data = await ZENBENOR.API.BookingManagement.VehicleSearchAsync(SwapFromDate, SwapToDate.Value, Model.Booking.Vehicle.VehicleTypeId, Model.Requirements);
                VehicleSearchData = data.OrderByDescending(x => x.Rating.RequirementsGot).ThenBy(x => (int)x.IsSuitable).ToList();
                ShowVehicleSearchModal = true;
            }
            catch (Exception ex) { Ext.Log(ex); ZENBENOR.Base.ShowErrorMessage(); }
            finally { ZENBENOR.Base.CloseLoadingSpinner(); }
        }

        /// <summary>
        /// Swaps the booking onto SwapVehicle for the swap window. On success it reloads the hire
        /// details from the server and does not patch the model locally.
        /// </summary>
        async Task RunSwapVehicle()
        {
            if (SwapToDate == null) { ZENBENOR.Base.ShowErrorMessage("Please set the end date first"); return; }
            if (SwapVehicle == null) { ZENBENOR.Base.ShowErrorMessage("Please select which vehicle to swap to first"); return; }
            ZENBENOR.Base.DisplayLoadingSpinner();
            ShowSwapVehicle = false;
            bool success = false;

            try
            {
                success = await ZENBENOR.API.BookingManagement.SwapVehicleAsync(SwapVehicle!.Id, SwapFromDate, SwapToDate.Value, Model.Booking.Id);
                // The reload runs inside the try, so an exception thrown by the reload is handled
                // like a failed swap.
                if(success) { await Model.LoadHireDetails(forceReload: true); }
            }
            catch (Exception ex)
            {
                Ext.Log(ex);
                ZENBENOR.Base.ShowErrorMessage();
            }
            finally
            {
                ZENBENOR.Base.CloseLoadingSpinner();
                if (success) { await ZENBENOR.Base.DisplaySaved(); } else { ZENBENOR.Base.ShowErrorMessage(); }
            }
        }

        bool ShowSwapVehicle { get; set; }
        bool SwapVehicleFound { get; set; }
        DateTime SwapFromDate { get; set; }
        DateTime? SwapToDate { get; set; }
        Vehicle? SwapVehicle { get; set; }
        #endregion



        #region Misc Functions
        /// <summary>
        /// Builds one line per booking, each ending in "&lt;br&gt;". Hire bookings show their
        /// booking id, other bookings show their reason name, and an open-ended booking shows only
        /// its start date. An empty list gives "".
        /// </summary>
        private string GetBookingsInfo(List<VehicleBooking> bookings)
        {
            if (!bookings.Any()) { return ""; }

            string info = "";
            foreach (VehicleBooking booking in bookings)
            {
                // Hire bookings are expected to carry an end date.
                if (booking.ReasonId == (int)VehicleBookingReason.Hire) { info += $"In hire from {booking.StartDate.ToShortDateString()} until {booking.EndDate!.Value.ToShortDateString()} ({booking.BookingId})<br>"; }
                else if (booking.EndDate != null) { info += $"{booking.Reason.DisplayValue} from {booking.StartDate.ToShortDateString()} until {booking.EndDate!.Value.ToShortDateString()}<br>"; }
                else { info += $"{booking.Reason.DisplayValue} from {booking.StartDate.ToShortDateString()}<br>"; }
            }

            // Trim removes only surrounding whitespace, so the final "<br>" is kept.
            return info.Trim();
        }

        string? CancelBookingNotes { get; set; }
        bool ShowCancelBookingModal { get; set; }

        void BeginCancelBooking()
        {
            CancelBookingNotes = null;
            ShowCancelBookingModal = true;
        }

        /// <summary>
        /// Cancels the whole booking group of the active vehicle booking, with optional notes. On
        /// success the local active booking and all local vehicle bookings are cleared.
        /// </summary>
        async Task CancelBooking()
        {
            ShowCancelBookingModal = false;
            ZENBENOR.Base.DisplayLoadingSpinner();
            bool success = false;
            try
            {
                success = await ZENBENOR.API.BookingManagement.CancelBookingAsync(Model.ActiveVehicleBooking!.BookingGroupId, CancelBookingNotes);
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
                    Model.ActiveVehicleBooking = null;
                    // The list is replaced with a new empty one rather than filtered, since the
                    // whole group was cancelled on the server.
                    Model.VehicleBookings = new List<VehicleBooking>();
                    CancelBookingNotes = null;
                    await ZENBENOR.Base.DisplaySaved();
                }
                else { ZENBENOR.Base.ShowErrorMessage(); }
            }
        }

        /// <summary>
        /// Starts a hire from the active vehicle booking after confirmation. On success the
        /// returned hire is added, made active, and the booking is set to status 103.
        /// </summary>
        async Task StartHire()
        {
            bool? cont = await ZENBENOR.Base.ShowYesNoModal("Are you sure you want to start the hire?");
            if (cont != null && cont == false) { return; }
            ZENBENOR.Base.DisplayLoadingSpinner();
            bool success = false;
            try
            {
                Hire h = await ZENBENOR.API.BookingManagement.StartHireAsync(Model.ActiveVehicleBooking!.Id);
                // The hire is added only when the client's Outcome is Success. In any other case
                // success stays false and an error is shown.
                if (ZENBENOR.API.BookingManagement.Outcome == APIResponse.Success) { Model.Hires.Add(h); Model.ActiveHire = h; success = true; }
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
                    Model.Booking.StatusId = 103;
                    Model.Booking.StatusChangedStamp = DateTime.Now;
                    await ZENBENOR.Base.DisplaySaved();
                }
                else { ZENBENOR.Base.ShowErrorMessage(); }
            }
        }

        /// <summary>
        /// Asks a new ChargesCalculator for the number of hire days between the two dates. Any
        /// calculator state is thrown away after each call.
        /// </summary>
        int CalcHireDays(DateTime startDate, DateTime endDate)
        {
            ChargesCalculator cc = new();
            cc.CalcHireDays(startDate, endDate);
            return cc.HireDays;
        }

        /// <summary>
        /// Returns the vehicle bookings that no hire points to through VehicleBookingId, ordered by
        /// end date. Every booking needs an end date, because .Value on a null end date throws.
        /// </summary>
        private List<VehicleBooking> GetBookingsWithoutHires()
        {
            List<VehicleBooking> vb = new List<VehicleBooking>();
            foreach (VehicleBooking booking in Model.VehicleBookings.OrderBy(x => x.EndDate!.Value))
            {
                if (!(Model.Hires.Any(x => x.VehicleBookingId == booking.Id))) { vb.Add(booking); }
            }
            return vb;
        }

        /// <summary>
        /// Requests a pre-delivery document for one vehicle booking and, on success, records its id
        /// in PreDeliveriesDone.
        /// </summary>
        async Task CreatePreDeliveryDoc(int vbID)
        {
            ZENBENOR.Base.DisplayLoadingSpinner();

            bool success = false;
            try
            {
                success = await ZENBENOR.API.BookingManagement.RequestPreDeliveryAsync(vbID);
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
                    // Nothing here stops duplicates, so requesting the same id twice adds it twice
                    // if PreDeliveriesDone allows that.
                    Model.PreDeliveriesDone.Add(vbID);
                    await ZENBENOR.Base.DisplaySaved();
                }
                else { ZENBENOR.Base.ShowErrorMessage(); }
            }
        }

        /// <summary>
        /// Toggles the three-state insurance flag: null becomes true, true becomes false and false
        /// becomes true. The change is only local and is not saved here.
        /// </summary>
        void InsuranceCheckUpdated()
        {
            if (Model.Booking.InsuranceChecksCompleted == null) { Model.Booking.InsuranceChecksCompleted = true; }
            else { Model.Booking.InsuranceChecksCompleted = !Model.Booking.InsuranceChecksCompleted; }

            // The completed-by login and stamp are written only when the flag turns true. Turning
            // it off leaves the earlier values in place.
            if (Model.Booking.InsuranceChecksCompleted == true)
            {
                Model.Booking.InsurnaceCheckCompletedById = ZENBENOR.API.Login.Id;
                Model.Booking.InsurnaceCheckCompletedBy = ZENBENOR.API.Login;
                Model.Booking.InsuranceCheckCompletedStamp = DateTime.Now;
            }
        }

        bool ShowDocViewer { get; set; }
        string? ViewingDocName { get; set; }
        /// <summary>
        /// DisplayDocViewer uses this with the null-forgiving operator, so it must be assigned
        /// before a document is opened.
        /// </summary>
        ZENBENORFileViewer? _fileViewer;

        /// <summary>
        /// The file is loaded before the modal opens. On failure the error is logged and shown, and
        /// the viewer stays closed.
        /// </summary>
        async Task DisplayDocViewer(int fileID, string docName)
        {
            ZENBENOR.Base.DisplayLoadingSpinner();
            try
            {
                await _fileViewer!.LoadFile(fileID);
                ViewingDocName = docName;
                ShowDocViewer = true;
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
        bool ShowHistoricHires { get; set; }
        #endregion
    }
}
