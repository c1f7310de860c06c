/*
 * Handles column sort toggling for the bookings list and the enquiry modal's actions: logging a
 * contact attempt, closing an enquiry and starting a booking from it. ToggleSortBy picks a
 * direction from currentSortSelection and passes it to SortBy, while GetSortDirectionIcon and
 * IsSortDirectionAscending read the same field to choose a header arrow. The enquiry methods share
 * Enquiry, EnquiryAttemptLog and NewEnqLeadCategory, so Enquiry must be set before the API-calling
 * ones run. Both API calls show a spinner, log any exception, then report saved or error from the
 * finally block.
 */
#region

    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Components;
    using Newtonsoft.Json;
    using ZENBENOR.Client.Functions;
    using ZENBENOR.Shared;
    using static ZENBENOR.Shared.Functions.Enums;
    using ZENBENOR.Shared.Models;
    using System;
    using System.Threading.Tasks;

#endregion

namespace ZENBENOR.Client.Pages.Bookings
{
    public partial class BookingsLanding : ComponentBase, IDisposable
    {
        /// <summary>
        /// Each recognised column alternates its own Desc and Asc values: Reset or that column's
        /// Asc gives Desc, anything else gives Asc. From Reset, clicking CreatedBy gives
        /// CreatedByDesc, a second click CreatedByAsc, a third CreatedByDesc, while switching from
        /// another column's sort gives Asc first.
        /// </summary>
        private void ToggleSortBy(string Selection)
        {
            switch (Selection)
            {
                case "CreatedBy":
                    if (currentSortSelection == SortByEnum.CreatedByAsc ||
                        currentSortSelection == SortByEnum.Reset)
                        SortBy(SortByEnum.CreatedByDesc);
                    else
                        SortBy(SortByEnum.CreatedByAsc);
                    break;
                case "UpdatedBy":
                    if (currentSortSelection == SortByEnum.UpdatedByAsc ||
                        currentSortSelection == SortByEnum.Reset)
                        SortBy(SortByEnum.UpdatedByDesc);
                    else
                        SortBy(SortByEnum.UpdatedByAsc);
                    break;
                case "CeaseDate":
                    if (currentSortSelection == SortByEnum.CeaseDateAsc ||
                        currentSortSelection == SortByEnum.Reset)
                        SortBy(SortByEnum.CeaseDateDesc);
                    else
                        SortBy(SortByEnum.CeaseDateAsc);
                    break;
                case "TaskSetOn":
                    if (currentSortSelection == SortByEnum.TaskSetOnAsc ||
                        currentSortSelection == SortByEnum.Reset)
                        SortBy(SortByEnum.TaskSetOnDesc);
                    else
                        SortBy(SortByEnum.TaskSetOnAsc);
                    break;
                case "TaskDueDate":
                    if (currentSortSelection == SortByEnum.TaskDueOnAsc ||
                        currentSortSelection == SortByEnum.Reset)
                        SortBy(SortByEnum.TaskDueOnDesc);
                    else
                        SortBy(SortByEnum.TaskDueOnAsc);
                    break;
                case "LeadCat":
                    if (currentSortSelection == SortByEnum.LeadCatAsc ||
                        currentSortSelection == SortByEnum.Reset)
                        SortBy(SortByEnum.LeadCatDesc);
                    else
                        SortBy(SortByEnum.LeadCatAsc);
                    break;
                // An unknown selection leaves the sort unchanged but the component still
                // rerenders.
                default:
                    break;
            }
            StateHasChanged();
        }

        /// <summary>
        /// No arrow is shown while no sort is active or when target is false; otherwise the arrow
        /// reflects only the direction of currentSortSelection, not its column, so target alone
        /// decides which header shows it.
        /// </summary>
        private string GetSortDirectionIcon(bool target)
        {
            if (currentSortSelection == SortByEnum.Reset)
                return "";
            if (target == false)
                return "";
            if (!IsSortDirectionAscending(currentSortSelection))
                return "fas fa-sort-down";
            else
                return "fas fa-sort-up";
        }

        /// <summary>
        /// Any value outside these six Asc members, Reset included, counts as descending.
        /// </summary>
        private bool IsSortDirectionAscending(SortByEnum direction)
        {
            return direction.isOneOf(
            SortByEnum.CreatedByAsc,
            SortByEnum.UpdatedByAsc,
            SortByEnum.CeaseDateAsc,
            SortByEnum.TaskSetOnAsc,
            SortByEnum.TaskDueOnAsc,
            SortByEnum.LeadCatAsc);
        }

        /// <summary>
        /// Clears the attempt form by replacing the log object and dropping the chosen lead
        /// category, after a save or when the modal closes.
        /// </summary>
        private void ResetEnquiryLog()
        {
            EnquiryAttemptLog = new();
            NewEnqLeadCategory = null;
        }

        private async Task LogEnquiryAttempt()
        {
            ZENBENOR.Base.DisplayLoadingSpinner();
            var success = false;
            var model = new EnquiryContactAttempt();
            try
            {
                // The attempt is linked to the open enquiry just before sending, so a null Enquiry
                // throws here and ends in the logged-error path.
                EnquiryAttemptLog.EnquiryId = Enquiry.Id;
                model = await ZENBENOR.API.BookingManagement.LogEnquiryContactAttemptAsync(EnquiryAttemptLog);
                // Success is judged from the service's Outcome after the call, not from the
                // returned model.
                success = ZENBENOR.API.BookingManagement.Outcome == APIResponse.OK;
            }
            catch (Exception ex)
            {
                Ext.Log(ex);
                success = false;
            }
            finally
            {
                ZENBENOR.Base.CloseLoadingSpinner();
                if (success is true)
                {
                    // Only on success is the returned attempt added to the local list, so the
                    // modal shows it without reloading.
                    Enquiry.EnquiryContactAttempts.Add(model);
                    ResetEnquiryLog();
                    await ZENBENOR.Base.DisplaySaved();
                }
                else
                    ZENBENOR.Base.ShowErrorMessage();
            }
        }

        private void CloseEnquiryModal()
        {
            ResetEnquiryLog();
            Enquiry = null;
            ShowEnquiryModal = false;
        }

        private async Task CloseEnquiry()
        {
            ZENBENOR.Base.DisplayLoadingSpinner();
            // The modal is hidden before the request, so after a failure it stays hidden while
            // Enquiry is still set.
            ShowEnquiryModal = false;
            var success = false;
            try
            {
                success = await ZENBENOR.API.BookingManagement.CloseEnquiryAsync(Enquiry.Id, Enquiry.ClosedNotes);
            }
            catch (Exception ex)
            {
                Ext.Log(ex);
                success = false;
            }
            finally
            {
                ZENBENOR.Base.CloseLoadingSpinner();
                if (success is true)
                {
                    // Enquiry state is cleared and the list reloaded on the All tab only after the
                    // server confirms the close.
                    CloseEnquiryModal();
                    await FilterBookingsBySelectedTab(BookingOverviewTab.All, true);
                    await ZENBENOR.Base.DisplaySaved();
                }
                else
                    ZENBENOR.Base.ShowErrorMessage();
            }
        }

        private async Task ConvertEnquiryToBooking()
        {
            var result = await ZENBENOR.Base.ShowYesNoModal("Are you sure you want to convert this enquiry to a booking?");
            // A null or false answer does nothing; only an explicit yes continues.
            if (result.HasValue && result.Value)
            {
                // The booking fields below are set after OpenNewBookingModal returns, so they
                // apply to the Booking it leaves in place; Enquiry and NewEnqLeadCategory are not
                // reset here, so their values stay available.
                await OpenNewBookingModal();
                NewBookingFromEnquiry = true;
                Booking.InquiryPathId = 121;
                Booking.EnqiuryId = Enquiry.Id;
                // A null lead category stays null through the nullable cast.
                Booking.LeadCategoryId = (int?)NewEnqLeadCategory;
                ShowEnquiryModal = false;
            }
        }
    }
}
