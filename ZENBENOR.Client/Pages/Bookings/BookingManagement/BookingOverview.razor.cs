/*
 * Code-behind for an authorised booking page whose handlers recompute charges, stamp or clear
 * special-rate approval, approve or reject a closure request, and record handler-review feedback.
 * Each server call shows the loading spinner, logs any exception, and closes the spinner in a
 * finally block. On success it writes the same change into the page's Model, so the page reflects
 * it without reloading. ClosureNotes, SelectedClosureReason and HandlerReviewReviewedNotes hold
 * the user's input until the matching submit handler reads them.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Authorization;
using ZENBENOR.Shared.Functions;
using ZENBENOR.Client.Functions;
using ZENBENOR.Shared.Models;
using ZENBENOR.Client.Controls;
using System.Linq;


namespace ZENBENOR.Client.Pages.Bookings.BookingManagement
{
    [Authorize]
    public partial class BookingOverview : Base
    {
        bool VehicleDropdownLocked { get; set; } = true;
        bool RequestDatesLocked { get; set; } = true;
        bool StatusLocked { get; set; } = true;
        bool FileTypeLocked { get; set; } = true;

        /// <summary>
        /// Null or 0 both count as "no reason chosen" when a closure is approved.
        /// </summary>
        int? SelectedClosureReason { get; set; } = null;
        string ClosureNotes { get; set; } = null;

        public string HandlerReviewReviewedNotes { get; set; } = null;


        /// <summary>
        /// Does nothing until a start date, an end date and a non-zero vehicle id are all set, so
        /// partly filled input sends no request.
        /// </summary>
        async Task VehicleRequirementsChanged()
        {
            if (Model.Booking.StartDate == default) return;
            if (!Model.Booking.EndDate.HasValue) return;
            if (Model.Booking.VehicleId == 0) return;


            ZENBENOR.Base.DisplayLoadingSpinner();
            try
            {
                var charges = await ZENBENOR.API.BookingManagement.ReCalcChargesAsync(Model.Booking.VehicleId, Model.Booking.StartDate, Model.Booking.EndDate.Value);
                // Success is read from the API object's Outcome after the call; on failure the
                // existing charges and rate stay as they were.
                if (ZENBENOR.API.BookingManagement.Outcome != Enums.APIResponse.Success)
                {
                    ZENBENOR.Base.ShowErrorMessage();
                    return;
                }

                Model.ChargesCalc = charges;
                Model.Rate = charges.Rate;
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
        /// Turning special rates on records the logged-in user and local time; turning them off
        /// clears who, when and the notes, so no earlier approval details remain.
        /// </summary>
        void SpecialRatesChanged()
        {
            if (Model.Booking.ApplySpecialRates)
            {
                Model.Booking.SpecialRatesAppliedById = ZENBENOR.API.Login.Id;
                Model.Booking.SpecialRatesAppliedStamp = DateTime.Now;
            }
            else
            {
                Model.Booking.SpecialRatesAppliedById = null;
                Model.Booking.SpecialRatesAppliedStamp = null;
                Model.Booking.SpecialRatesAppliedNotes = null;
            }
        }

        /// <summary>
        /// Approving needs both notes and a reason; rejecting needs neither, and its inputs are
        /// normalised below before the shared confirmation and API call.
        /// </summary>
        async Task CloseBooking(bool approve)
        {
            if (approve)
            {
                if ( string.IsNullOrEmpty(ClosureNotes) ) {
                    ZENBENOR.Base.ShowErrorMessage("Please provide the cloure notes");
                    return;
                }
                if (SelectedClosureReason is null or 0) {
                    ZENBENOR.Base.ShowErrorMessage("Please provide the closure reason");
                    return;
                }
            }
            else { 
                // Turns null notes into an empty string so the API gets a non-null value.
                if (string.IsNullOrEmpty(ClosureNotes) ) ClosureNotes = "";
                // Gives the nullable reason a value, so SelectedClosureReason.Value in the API
                // call cannot throw on a rejection.
                SelectedClosureReason = 0;
            }


            var Question = "Are you sure you want to close this booking?";
            if (!approve) Question = "Are you sure you want to reject this closure request?";
            var confirmed = await ZENBENOR.Base.ShowYesNoModal(Question);
            if (confirmed == false) return;

            ZENBENOR.Base.DisplayLoadingSpinner();
            var success = false;
            try
            {
                success = await ZENBENOR.API.BookingManagement.ApproveDenyClosureRequestAsync(Model.Booking.Id, approve, SelectedClosureReason.Value, ClosureNotes);
            }
            catch (Exception ex)
            {
                Ext.Log(ex);
                success = false;
            }
            finally
            {
                // Results are handled in finally, so the spinner always closes, and an exception
                // (success false) ends in the error message.
                ZENBENOR.Base.CloseLoadingSpinner();
                if (success)
                {
                    if (approve)
                    {
                        // Mirrors the server-side closure locally: closer, time, the reason object
                        // looked up by the selected id, notes and the status id.
                        Model.Booking.ClosedBy = ZENBENOR.API.Login;
                        Model.Booking.ClosedById = ZENBENOR.API.Login.Id;
                        Model.Booking.ClosedDate = DateTime.Now;
                        Model.Booking.ClosureReason = Model.ClosureReasons.First(x => x.Id == SelectedClosureReason);
                        Model.Booking.ClosureReasonId = SelectedClosureReason;
                        Model.Booking.ClosureNotes = ClosureNotes;
                        Model.Booking.StatusId = 92;
                        Model.Booking.StatusChangedStamp = DateTime.Now;
                    }
                    else
                    {
                        // A rejected request is cleared locally, so the booking no longer shows a
                        // pending closure request.
                        Model.Booking.ClosureRequestedById = null;
                        Model.Booking.ClosureRequestNotes = null;
                        Model.Booking.ClosureRequestReasonId = null;
                        Model.Booking.ClosureRequstedOn = null;
                    }

                    await ZENBENOR.Base.DisplaySaved();
                }
                else ZENBENOR.Base.ShowErrorMessage();

                // Forces a re-render, since the booking fields changed outside normal event
                // binding.
                StateHasChanged();
            }
        }

        /// <summary>
        /// Same spinner, API and local-update pattern as the closure handler, but feedback notes
        /// are required and nothing is confirmed first.
        /// </summary>
        async Task SubmitHandlerReviewReviewed() {

            if (string.IsNullOrEmpty(HandlerReviewReviewedNotes))
            {
                ZENBENOR.Base.ShowErrorMessage("Please provide the feedback notes");
                return;
            }


            ZENBENOR.Base.DisplayLoadingSpinner();
            var success = false;
            try
            {
                success = await ZENBENOR.API.BookingManagement.SubmitHandlerReviewReviewedAsync(Model.Booking.Id, HandlerReviewReviewedNotes);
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
                    // Copies reviewer, notes and local time into the booking so the page shows the
                    // review as done.
                    Model.Booking.HandlerReviewReviewedBy = ZENBENOR.API.Login;
                    Model.Booking.HandlerReviewReviewedById = ZENBENOR.API.Login.Id;
                    Model.Booking.HandlerReviewReviewedNotes = HandlerReviewReviewedNotes;
                    Model.Booking.HandlerReviewReviewedOn = DateTime.Now;

                    await ZENBENOR.Base.DisplaySaved();
                }
                else ZENBENOR.Base.ShowErrorMessage();
            }
        }
    }
}
