/*
 * Blazor page at /oraadmin/calview that shows one month of vehicle bookings as a grid, with one
 * row per vehicle and one column per day. It loads the month's data through the injected service
 * into _data and keeps the rows actually drawn in Data; branch and search filters narrow Data
 * without refetching, while changing month or refreshing refetches and resets it. BuildRenderTree
 * writes the markup by hand, and each helper opens its own region so its sequence numbers stay
 * independent of the others. Clicking a booked cell stores the vehicle, day and booking span in
 * the InfoModal properties, and the modal's header and content fragments read them when they
 * render.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using ZENBENOR.Shared;
using static ZENBENOR.Shared.Functions.Enums;
using ZENBENOR.Shared.Models;

namespace ZENBENOR.Client.Controls
{
    [Authorize]
    [Route("/oraadmin/calview")]
    public class VehicleCalendar : ComponentBase
    {
        /// <summary>
        /// Added as an attribute to every element this page emits, including those inside raw
        /// markup strings, so the page's scoped CSS rules match this hand-built markup.
        /// </summary>
        private const string CssScope = "b-2wche9omn6";
        /// <summary>
        /// Full-width rule between sections of the info modal; spanning three grid columns makes it
        /// occupy a whole row of the info grid.
        /// </summary>
        private const string Divider = $"<hr style=\"grid-column: span 3; justify-self: normal;\" {CssScope}>";
        /// <summary>
        /// Empty grid cell used to fill a column slot so the next label/value pair starts in the
        /// right column.
        /// </summary>
        private const string Spacer = $"<div {CssScope}></div>";
        /// <summary>
        /// Shown in place of a value that is absent, such as a missing cease date or an empty phone
        /// number.
        /// </summary>
        private const string MinusIcon = $"<span class=\"fal fa-minus\" {CssScope}></span>";

        [Inject] private Functions.ZENBENOR? ZENBENOR { get; set; }

        /// <summary>
        /// Unfiltered rows for the month as last returned by the API; every filter starts again
        /// from this list, so it must only be replaced by a fetch.
        /// </summary>
        private List<ModelCalanderData> _data = new List<ModelCalanderData>();
        /// <summary>
        /// Always the first day of the shown month, so CurrentMonth.AddDays(n) gives day n+1 of
        /// that month for the grid columns.
        /// </summary>
        public DateTime CurrentMonth { get; set; } = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
        /// <summary>
        /// Rows actually rendered; reassigned by the branch filter, the search and Clear Filters,
        /// and reset to _data after each fetch.
        /// </summary>
        private List<ModelCalanderData> Data { get; set; } = new List<ModelCalanderData>();
        private List<OptionValue> Branches { get; set; } = new List<OptionValue>();

        private int? SelectedBranch { get; set; }
        private string? SearchTerm { get; set; }

        /// <summary>
        /// Days in the shown month, found from the gap between the 1st and the month's last day.
        /// For February 2024: 1 Mar minus one day is 29 Feb, which is 28 days after 1 Feb, plus 1
        /// gives 29.
        /// </summary>
        public int DaysInCurrentMonth => (int)((CurrentMonth.AddMonths(1).AddDays(-1) - CurrentMonth).TotalDays + 1);

        /// <summary>
        /// Zero-based day offsets 0 to DaysInCurrentMonth - 1, each added to CurrentMonth to get a
        /// cell's date; a new list is built on every read.
        /// </summary>
        public List<int> DaysInMonth
        {
            get
            {
                List<int> list = new List<int>();
                for (int i = 0; i < DaysInCurrentMonth; i++)
                {
                    list.Add(i);
                }

                return list;
            }
        }

        /// <summary>
        /// The InfoModal properties are filled together by DisplayInfoModal and read only while the
        /// modal renders.
        /// </summary>
        private bool ShowInfoModal { get; set; }
        private ModelCalanderData? InfoModalData { get; set; }
        private DateTime InfoModalStartDate { get; set; }
        private DateTime InfoModalEndDate { get; set; }
        /// <summary>
        /// Clicked day, used to pick the matching booked-day entry for the customer and address
        /// details.
        /// </summary>
        private DateTime InfoModalSelectedDay { get; set; }
        /// <summary>
        /// Reason of the clicked day's entry; it decides both the modal header text and which
        /// content layout is drawn.
        /// </summary>
        private VehicleBookingReason InfoModalDisplayType { get; set; }

        protected override async Task OnInitializedAsync()
        {
            // Init runs before the spinner is shown; if Init throws, the exception is not caught
            // here.
            await ZENBENOR.Base.Init();

            ZENBENOR.Base.DisplayLoadingSpinner();
            try
            {
                // Fetch errors are logged and reported, leaving Data and Branches as they were
                // before the call.
                _data = await ZENBENOR.API.CalView.GetCalViewDataAsync(CurrentMonth.Year, CurrentMonth.Month);
                Data = _data;
                Branches = await ZENBENOR.API.OptionValues.GetOptionValueAsync("Branch");
            }
            catch (Exception ex)
            {
                ex.Log();
                ZENBENOR.Base.ShowErrorMessage();
            }
            finally
            {
                ZENBENOR.Base.CloseLoadingSpinner();
            }

            // Runs after the finally block whether or not the load succeeded, so the JS function
            // is invoked even when the grid is empty.
            await ZENBENOR.JS.InvokeVoidAsync("syncCalViewScrolls");
        }

        /// <summary>
        /// A null branch means the blank dropdown option, which restores all rows. Filtering starts
        /// from _data, so any earlier search result is replaced rather than narrowed further.
        /// </summary>
        private void BranchSelectionChanged()
        {
            if (SelectedBranch == null)
            {
                Data = _data;
                return;
            }

            // Only rows with exactly the chosen BranchID are kept; rows whose BranchID is null
            // never match a selected branch.
            Data = _data.Where(x => x.BranchID == SelectedBranch.Value).ToList();
        }

        /// <summary>
        /// Narrows the current Data rather than _data, so a search after a branch filter only looks
        /// within that branch. A blank or whitespace-only term returns early and leaves the grid
        /// unchanged.
        /// </summary>
        private void SearchTermUpdated()
        {
            // Trimming first means a term such as "  AB12  " is matched as "AB12".
            SearchTerm = SearchTerm.NullTrim();
            if (string.IsNullOrEmpty(SearchTerm))
            {
                return;
            }

            List<ModelCalanderData> searchResults = new List<ModelCalanderData>();

            //Search VRN
            searchResults.AddRange(Data.Where(x => x.VRN.ToLower().Contains(SearchTerm.ToLower())));

            //Search ZENBENOR Ref
            if (int.TryParse(SearchTerm, out int searchTermInt))
            {
                // Only a term that parses as an integer can match a reference; a term such as
                // "1234" can therefore match both a VRN and a ref.
                searchResults.AddRange(Data.Where(x => x.ZENBENORRef == searchTermInt));
            }

            //Search Customer Postcode
            searchResults.AddRange(
                Data.Where(x => x.BookedDateInfos.Any(y =>
                    y.CustomerPostcode.ToLower().Replace(" ", "").Contains(SearchTerm.ToLower().Replace(" ", "")))));

            // Distinct is applied because the same vehicle can be added by more than one of the
            // three searches, and the result becomes the new grid.
            Data = searchResults.Distinct().ToList();
        }

        /// <summary>
        /// Refetches the month held in CurrentMonth and sets Data to the full list, so branch and
        /// search filters stop applying to the grid while SelectedBranch and SearchTerm keep their
        /// values.
        /// </summary>
        private async Task RefreshData()
        {
            ZENBENOR.Base.DisplayLoadingSpinner();
            try
            {
                _data = await ZENBENOR.API.CalView.GetCalViewDataAsync(CurrentMonth.Year, CurrentMonth.Month);
                Data = _data;
            }
            catch (Exception ex)
            {
                ex.Log();
                ZENBENOR.Base.ShowErrorMessage();
            }
            finally
            {
                ZENBENOR.Base.CloseLoadingSpinner();
            }

            // Called after the spinner closes, even when the fetch failed.
            await ZENBENOR.JS.InvokeVoidAsync("resetCalScroll");
        }

        /// <summary>
        /// True when any booked-day entry falls on the same calendar date as day; times of day are
        /// ignored, and a null or empty list gives false.
        /// </summary>
        private bool BookingOnDay(DateTime day, List<ModelCalanderData.ModelBookedDateInfo>? bookedDateInfos)
        {
            if (bookedDateInfos == null)
            {
                return false;
            }

            if (!bookedDateInfos.Any())
                return false;

            return bookedDateInfos.Any(x => x.BookedDate.Date == day.Date);
        }

        /// <summary>
        /// Returns the first entry on that date, or a new empty entry when none matches; callers in
        /// this page check BookingOnDay first, so the empty entry is not drawn in the grid.
        /// </summary>
        private ModelCalanderData.ModelBookedDateInfo GetBookedInfo(DateTime day,
            List<ModelCalanderData.ModelBookedDateInfo>? bookedDateInfos)
        {
            if (bookedDateInfos.Any(x => x.BookedDate.Date == day.Date))
            {
                return bookedDateInfos.First(x => x.BookedDate.Date == day.Date);
            }

            return new ModelCalanderData.ModelBookedDateInfo();
        }

        /// <summary>
        /// A single nullable date is treated as a one-day range.
        /// </summary>
        private bool BookingOnDay(DateTime day, DateTime? date)
        {
            if (date == null)
            {
                return false;
            }

            return BookingOnDay(day, date.Value, date.Value);
        }

        /// <summary>
        /// Inclusive date-only range test. With a start of 3 March 10:00 and an end of 5 March
        /// 09:00, a day of 5 March 23:00 returns true and 6 March returns false.
        /// </summary>
        private bool BookingOnDay(DateTime day, DateTime bookingStart, DateTime bookingEnd)
        {
            if (day.Date >= bookingStart.Date)
            {
                if (day.Date <= bookingEnd.Date)
                {
                    return true;
                }

                return false;
            }

            return false;
        }

        /// <summary>
        /// Either bound missing means no range, so the result is false rather than open-ended.
        /// </summary>
        private bool BookingOnDay(DateTime day, DateTime? bookingStart, DateTime? bookingEnd)
        {
            if (bookingStart == null)
            {
                return false;
            }

            if (bookingEnd == null)
            {
                return false;
            }

            return BookingOnDay(day, bookingStart.Value, bookingEnd.Value);
        }

        /// <summary>
        /// The returned string includes a trailing semicolon because it is appended directly to a
        /// "background-image: " style value. A null branch gives a flat dark fill, and any ID not
        /// listed gives the grey gradient.
        /// </summary>
        private string GetBranchGradient(int? branchID)
        {
            if (branchID == null)
            {
                return "linear-gradient(#454545, #454545);";
            }
            
            switch (branchID)
            {
                case 1141:
                    return "linear-gradient(pink, deeppink 90%, pink);";
                case 1142:
                    return "linear-gradient(orange, orangered 90%, orange);";
                case 1143:
                    return "linear-gradient(lightgreen, darkgreen 90%, lightgreen);";
                case 1144:
                    return "linear-gradient(goldenrod, gold 90%, goldenrod);";
                default:
                    return "linear-gradient(lightgray, darkgray 90%, lightgray);";
            }

        }

        /// <summary>
        /// Changes the shown month and refetches; both month buttons go through RefreshData, so
        /// filters are dropped on every month change.
        /// </summary>
        private async Task NextMonth()
        {
            CurrentMonth = CurrentMonth.AddMonths(1);
            await RefreshData();
        }

        private async Task PreviousMonth()
        {
            CurrentMonth = CurrentMonth.AddMonths(-1);
            await RefreshData();
        }

        /// <summary>
        /// daysToAdd is the zero-based column offset, so 0 means the 1st of CurrentMonth. For
        /// customer bookings and reservations the span covers every entry with the same
        /// VehicleBookingGroupID: with group entries on the 3rd, 4th and 5th, clicking the 4th
        /// gives a start of the 3rd and an end of the 5th.
        /// </summary>
        private void DisplayInfoModal(ModelCalanderData data, int daysToAdd)
        {
            InfoModalData = data;
            InfoModalSelectedDay = CurrentMonth.AddDays(daysToAdd);
            ModelCalanderData.ModelBookedDateInfo bookingInfo = GetBookedInfo(CurrentMonth.AddDays(daysToAdd), data.BookedDateInfos);
            if (bookingInfo.Reason == VehicleBookingReason.ZenbenorBooking || bookingInfo.Reason == VehicleBookingReason.ReservedBooking)
            {
                // Sorting ascending and taking the first group match gives the earliest date; the
                // line below sorts descending to get the latest.
                InfoModalStartDate = data.BookedDateInfos.OrderBy(x => x.BookedDate).First(x => x.VehicleBookingGroupID == bookingInfo.VehicleBookingGroupID).BookedDate;
                InfoModalEndDate = data.BookedDateInfos.OrderByDescending(x => x.BookedDate).First(x => x.VehicleBookingGroupID == bookingInfo.VehicleBookingGroupID).BookedDate;
            }
            else
            {
                // Service, MOT and off-road entries are shown as single days.
                InfoModalStartDate = bookingInfo.BookedDate;
                InfoModalEndDate = bookingInfo.BookedDate;
            }

            InfoModalDisplayType = bookingInfo.Reason;
            // Set last so the modal opens only after all the data it reads is in place.
            ShowInfoModal = true;
        }

        /// <summary>
        /// The info modal is emitted as a sibling after the main wrapper rather than inside it; the
        /// region numbers 3 to 6 only have to be unique at this level.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "baseGrid calViewMainWrapper");
            builder.AddAttribute(2, CssScope);
            RenderHeader(builder, 3);
            RenderMonthSelector(builder, 4);
            RenderBookingGrid(builder, 5);
            builder.CloseElement();

            RenderInfoModal(builder, 6);
        }

        /// <summary>
        /// Builds an icon span carrying the scope attribute, since raw markup does not receive it
        /// automatically.
        /// </summary>
        private static string Icon(string cssClass) => $"<span class=\"{cssClass}\" {CssScope}></span>";

        private static string LabelMarkup(string text) => $"<label class=\"labelFont\" {CssScope}>{text}</label>";

        private void RenderHeader(RenderTreeBuilder builder, int sequence)
        {
            // Sequence numbers inside a region restart at 0, so the literals below are independent
            // of those in the other render helpers.
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "calHeader");
            builder.AddAttribute(2, CssScope);
            builder.AddMarkupContent(3, $"<h1 {CssScope}>Vehicle Bookings</h1>");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, CssScope);
            builder.OpenComponent<ZENBENORDropdown>(6);
            builder.AddAttribute(7, "Placeholder", "Select Branch");
            builder.AddAttribute(8, "Options", Branches);
            builder.AddAttribute(9, "AddBlankOption", true);
            // SelectionChanged runs BranchSelectionChanged, and ValueChanged stores the chosen ID
            // in SelectedBranch, which the filter reads.
            builder.AddAttribute(10, "SelectionChanged", EventCallback.Factory.Create(this, BranchSelectionChanged));
            builder.AddAttribute(11, "Value", SelectedBranch);
            builder.AddAttribute(12, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => SelectedBranch = value));
            builder.CloseComponent();
            builder.CloseElement();

            // Shows today's date, independent of the month being viewed.
            DateTime today = DateTime.Now;
            builder.OpenElement(13, "label");
            builder.AddAttribute(14, "style", "text-align: center;");
            builder.AddAttribute(15, CssScope);
            builder.AddContent(16, $"{today.DayOfWeek} {today.Day}{today.GetDayOrdinal()} {today.ToMonthName()} {today.Year}");
            builder.CloseElement();

            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "style", "width: 80%; margin-top: 1vh!important;");
            builder.AddAttribute(19, CssScope);
            builder.OpenComponent<ZENBENORTextInput>(20);
            builder.AddAttribute(21, "IconClass", "far fa-search");
            // The search runs only when the input's enter or icon event fires; typing alone only
            // updates SearchTerm through ValueChanged.
            builder.AddAttribute(22, "EnterIconClickedEvent", EventCallback.Factory.Create<string>(this, SearchTermUpdated));
            builder.AddAttribute(23, "Placeholder", "VRN, ZENBENOR Ref, Postcode");
            builder.AddAttribute(24, "Value", SearchTerm);
            builder.AddAttribute(25, "ValueChanged", EventCallback.Factory.Create<string>(this, value => SearchTerm = value));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "clearFiltersLink clearLink");
            // Restores all rows for the month without refetching; SelectedBranch and SearchTerm
            // keep their values, so the dropdown and search box still show them.
            builder.AddAttribute(28, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Data = _data));
            builder.AddAttribute(29, CssScope);
            builder.AddContent(30, "Clear Filters");
            builder.CloseElement();

            builder.OpenElement(31, "span");
            builder.AddAttribute(32, "class", "fal fa-sync faLink");
            builder.AddAttribute(33, "title", "Refresh");
            // Refetches the same month, which also clears any branch or search filter from the
            // grid.
            builder.AddAttribute(34, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, RefreshData));
            builder.AddAttribute(35, CssScope);
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Month bar with previous and next controls; each click moves CurrentMonth by one month
        /// and triggers a fetch.
        /// </summary>
        private void RenderMonthSelector(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "calSubHeader");
            builder.AddAttribute(2, CssScope);

            builder.OpenElement(3, "span");
            builder.AddAttribute(4, "class", "fal fa-chevron-left faLink chevronStyle");
            builder.AddAttribute(5, "title", "To previous month");
            builder.AddAttribute(6, "aria-label", "Select to go to the previous month");
            builder.AddAttribute(7, "style", "text-align: right;");
            builder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, PreviousMonth));
            builder.AddAttribute(9, CssScope);
            builder.CloseElement();

            builder.OpenElement(10, "label");
            builder.AddAttribute(11, "style", "text-align: center;");
            builder.AddAttribute(12, CssScope);
            builder.OpenElement(13, "b");
            builder.AddAttribute(14, CssScope);
            builder.AddContent(15, $"Viewing {CurrentMonth.ToMonthName()} {CurrentMonth.Year}");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(16, "span");
            builder.AddAttribute(17, "class", "fal fa-chevron-right faLink chevronStyle");
            builder.AddAttribute(18, "title", "To next month");
            builder.AddAttribute(19, "aria-label", "Select to go to the next month");
            builder.AddAttribute(20, "style", "text-align: left;");
            builder.AddAttribute(21, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, NextMonth));
            builder.AddAttribute(22, CssScope);
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Two side-by-side sections: a left column listing VRNs, and a grid with one 5vw column
        /// per day of the month.
        /// </summary>
        private void RenderBookingGrid(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "mainDataWrapper");
            builder.AddAttribute(2, CssScope);

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "mainDataLeftSection");
            builder.AddAttribute(5, "id", "mainDataLeft");
            builder.AddAttribute(6, CssScope);
            builder.AddMarkupContent(7, $"<label class=\"mainDataHeader\" {CssScope}><b {CssScope}>VRN</b></label>");
            // Left column rows come from Data in the same order as the day-cell rows below, which
            // keeps each VRN level with its cells.
            foreach (ModelCalanderData vehicle in Data)
            {
                builder.OpenElement(8, "label");
                builder.AddAttribute(9, "class", "dataCell");
                builder.AddAttribute(10, "title", vehicle.VehicleMake + " " + vehicle.VehicleModel);
                builder.AddAttribute(11, CssScope);
                builder.AddContent(12, vehicle.VRN);
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "mainDataSection");
            // The column count comes from the day count, so the grid wraps to a new row after
            // every DaysInCurrentMonth cells.
            builder.AddAttribute(15, "style", "grid-template-columns: repeat(" + DaysInCurrentMonth + ", 5vw)");
            builder.AddAttribute(16, "id", "mainData");
            builder.AddAttribute(17, CssScope);
            // Header row of the day grid: the first letter of the weekday above the 1-based day
            // number, for example "M" over 1.
            for (int day = 0; day < DaysInCurrentMonth; day++)
            {
                builder.OpenElement(18, "div");
                builder.AddAttribute(19, "class", "dateInfo mainDataHeader");
                builder.AddAttribute(20, CssScope);
                builder.AddContent(21, CurrentMonth.AddDays(day).DayOfWeek.ToString().Substring(0, 1));
                builder.AddMarkupContent(22, $"<br {CssScope}>");
                builder.AddContent(23, day + 1);
                builder.CloseElement();
            }

            // Cells are emitted row by row, one per day for each vehicle, and the grid's column
            // count turns each run of days into one vehicle's row.
            foreach (ModelCalanderData vehicle in Data)
            {
                foreach (int day in DaysInMonth)
                {
                    // The same sequence number 24 is reused on every pass; the region opened in
                    // RenderDayCell keeps each cell's frames separate.
                    RenderDayCell(builder, 24, vehicle, day);
                }
            }
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Draws one grid cell: empty when nothing is booked that day, a clickable pill for
        /// bookings, reservations, services, MOTs and off-road days, and a non-clickable strip for
        /// the three buffer reasons.
        /// </summary>
        private void RenderDayCell(RenderTreeBuilder builder, int sequence, ModelCalanderData vehicle, int day)
        {
            builder.OpenRegion(sequence);
            DateTime cellDate = CurrentMonth.AddDays(day);
            if (!BookingOnDay(cellDate, vehicle.BookedDateInfos))
            {
                // The region is closed before this early return so that opens and closes stay
                // balanced.
                builder.AddMarkupContent(0, $"<div class=\"dataCell\" {CssScope}></div>");
                builder.CloseRegion();
                return;
            }

            ModelCalanderData.ModelBookedDateInfo bookedInfo = GetBookedInfo(cellDate, vehicle.BookedDateInfos);
            switch (bookedInfo.Reason)
            {
                case VehicleBookingReason.ZenbenorBooking:
                    // Customer bookings show the customer name as the tooltip, or an empty tooltip
                    // when the name is null.
                    RenderBookedPill(builder, 1, "dataCell bookedPill", vehicle, day, bookedInfo.CustomerName ?? "");
                    break;
                case VehicleBookingReason.Service:
                    // Service, MOT and off-road pills share the bookPillOther class and use the
                    // full date as their tooltip.
                    RenderBookedPill(builder, 2, "dataCell bookedPill bookPillOther", vehicle, day, "Service: " + cellDate.ToLongDateString());
                    break;
                case VehicleBookingReason.MOT:
                    RenderBookedPill(builder, 3, "dataCell bookedPill bookPillOther", vehicle, day, "MOT: " + cellDate.ToLongDateString());
                    break;
                case VehicleBookingReason.OffRoad:
                    RenderBookedPill(builder, 4, "dataCell bookedPill bookPillOther", vehicle, day, "Off Road: " + cellDate.ToLongDateString());
                    break;
                case VehicleBookingReason.ReservedBooking:
                    RenderBookedPill(builder, 5, "dataCell bookedPill", vehicle, day, "Reservation " + bookedInfo.CustomerName);
                    break;
                case VehicleBookingReason.Buffer:
                case VehicleBookingReason.DeliveryBuffer:
                case VehicleBookingReason.CollectionBuffer:
                    // Buffer days get no click handler, so they never open the info modal.
                    builder.AddMarkupContent(6, $"<div class=\"dataCell bookedPillBuffer\" title=\"Buffer\" {CssScope}></div>");
                    break;
            }
            builder.CloseRegion();
        }

        /// <summary>
        /// The click handler captures this vehicle and day offset, so each pill opens the modal for
        /// its own cell.
        /// </summary>
        private void RenderBookedPill(RenderTreeBuilder builder, int sequence, string cssClass, ModelCalanderData vehicle, int day, string title)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", cssClass);
            builder.AddAttribute(2, "style", "background-image: " + GetBranchGradient(vehicle.BranchID));
            builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DisplayInfoModal(vehicle, day)));
            builder.AddAttribute(4, "title", title);
            builder.AddAttribute(5, CssScope);
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// ShowModal is bound both ways, so closing the modal inside the component writes false
        /// back to ShowInfoModal.
        /// </summary>
        private void RenderInfoModal(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<ZENBENORModal>(0);
            builder.AddAttribute(1, "ShowCloseButton", true);
            builder.AddAttribute(2, "ShowModal", ShowInfoModal);
            builder.AddAttribute(3, "ShowModalChanged", EventCallback.Factory.Create<bool>(this, value => ShowInfoModal = value));
            // Both fragments read the InfoModal properties when the modal renders, not when the
            // fragments are created, so they always show the last clicked cell.
            builder.AddAttribute(4, "HeaderContent", new RenderFragment(RenderInfoModalHeader));
            builder.AddAttribute(5, "ModalContent", new RenderFragment(RenderInfoModalContent));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Header text depends on the stored reason; bookings and reservations show a start-end
        /// range, while MOT, service and off-road show only the start date. Other reasons leave the
        /// header empty.
        /// </summary>
        private void RenderInfoModalHeader(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", "font-weight: 700; font-size: 16pt; ");
            builder.AddAttribute(2, CssScope);
            if (InfoModalData != null)
            {
                switch (InfoModalDisplayType)
                {
                    case VehicleBookingReason.ZenbenorBooking:
                        builder.AddContent(3, "Booked dates: " + InfoModalStartDate.ToShortDateString() + " - " + InfoModalEndDate.ToShortDateString());
                        break;
                    case VehicleBookingReason.MOT:
                        builder.AddContent(4, "MOT: " + InfoModalStartDate.ToShortDateString());
                        break;
                    case VehicleBookingReason.Service:
                        builder.AddContent(5, "Service: " + InfoModalStartDate.ToShortDateString());
                        break;
                    case VehicleBookingReason.OffRoad:
                        builder.AddContent(6, "Off Road: " + InfoModalStartDate.ToShortDateString());
                        break;
                    case VehicleBookingReason.ReservedBooking:
                        builder.AddContent(7, "Reservation: " + InfoModalStartDate.ToShortDateString() + " - " + InfoModalEndDate.ToShortDateString());
                        break;
                }
            }
            builder.CloseElement();
        }

        /// <summary>
        /// Picks a layout by reason; MOT, service and off-road share one vehicle-only layout and
        /// differ only in their icon.
        /// </summary>
        private void RenderInfoModalContent(RenderTreeBuilder builder)
        {
            if (InfoModalData == null)
            {
                return;
            }

            switch (InfoModalDisplayType)
            {
                case VehicleBookingReason.ReservedBooking:
                    RenderReservationInfo(builder, 0, InfoModalData);
                    break;
                case VehicleBookingReason.ZenbenorBooking:
                    RenderBookingInfo(builder, 1, InfoModalData);
                    break;
                case VehicleBookingReason.MOT:
                    RenderOtherInfo(builder, 2, InfoModalData, Icon("fal fa-wrench infoIcon"));
                    break;
                case VehicleBookingReason.Service:
                    RenderOtherInfo(builder, 3, InfoModalData, Icon("fal fa-oil-can infoIcon"));
                    break;
                case VehicleBookingReason.OffRoad:
                    RenderOtherInfo(builder, 4, InfoModalData,
                        $"<span class=\"fa-stack fa-2x\" {CssScope}><i class=\"fas fa-car-side fa-stack-1x\" {CssScope}></i>" +
                        $"<i class=\"fal fa-ban fa-stack-2x\" style=\"color: tomato;\" {CssScope}></i></span>");
                    break;
            }
        }

        /// <summary>
        /// Reservation details come from the entry for the clicked day, looked up through the
        /// model's GetBookedInfoForDay.
        /// </summary>
        private void RenderReservationInfo(RenderTreeBuilder builder, int sequence, ModelCalanderData data)
        {
            var bookedInfo = data.GetBookedInfoForDay(InfoModalSelectedDay);

            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "infoWrapper baseGrid");
            builder.AddAttribute(2, CssScope);
            builder.OpenElement(3, "label");
            builder.AddAttribute(4, CssScope);
            builder.AddContent(5, $"This vehicle is reserved for {bookedInfo.CustomerName} - {bookedInfo.CollectionPostcode} - ({bookedInfo.ZENBENORRef}/{bookedInfo.ProclaimRef})");
            builder.CloseElement();
            builder.AddMarkupContent(6, $"<br {CssScope}>");
            builder.AddMarkupContent(7, $"<label {CssScope}>Currently awaiting payment</label>");
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Two info columns: vehicle, dates and references on the left, and customer and
        /// delivery/collection details on the right. Within each column, every row's trailing
        /// spacer fills the icon slot of the following row, so the last row before a divider or the
        /// end passes false.
        /// </summary>
        private void RenderBookingInfo(RenderTreeBuilder builder, int sequence, ModelCalanderData data)
        {
            var bookedInfo = data.GetBookedInfoForDay(InfoModalSelectedDay);

            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "infoWrapper baseGrid");
            builder.AddAttribute(2, CssScope);

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "infoWrapperContent baseGrid");
            builder.AddAttribute(5, CssScope);
            builder.AddMarkupContent(6, Icon("fal fa-car-side infoIcon"));
            AddInfoRow(builder, 7, "Branch:", string.IsNullOrEmpty(data.Branch) ? "Unknown" : data.Branch, true);
            AddInfoRow(builder, 8, "VRN:", data.VRN, true);
            AddInfoRow(builder, 9, "Make:", data.VehicleMake, true);
            AddInfoRow(builder, 10, "Model:", data.VehicleModel, false);
            builder.AddMarkupContent(11, Divider);
            builder.AddMarkupContent(12, Icon("fal fa-calendar-alt infoIcon"));
            // The dates shown are the group span from DisplayInfoModal, not the single clicked
            // day.
            AddInfoRow(builder, 13, "ASD:", InfoModalStartDate.ToDateTimeString(), true);
            AddInfoRow(builder, 14, "AED:", InfoModalEndDate.ToDateTimeString(), true);
            builder.AddMarkupContent(15, LabelMarkup("Cease Date:"));
            // A missing cease date shows the minus icon in the value slot instead.
            if (data.CeaseDate.HasValue)
            {
                builder.OpenElement(16, "label");
                builder.AddAttribute(17, CssScope);
                builder.AddContent(18, data.CeaseDate.Value.ToDateTimeString());
                builder.CloseElement();
            }
            else
            {
                builder.AddMarkupContent(19, MinusIcon);
            }
            builder.AddMarkupContent(20, Divider);
            builder.AddMarkupContent(21, Icon("fal fa-info infoIcon"));
            AddInfoRow(builder, 22, "ZENBENOR Ref.:", data.ZENBENORRef, true);
            AddInfoRow(builder, 23, "Proclaim Ref.:", data.ProclaimRef, true);
            // CreatedBy and CreatedOn come from the clicked day's entry, while the two references
            // above come from the vehicle row.
            AddInfoRow(builder, 24, "Created By:", bookedInfo.CreatedBy, true);
            AddInfoRow(builder, 25, "Created On:", bookedInfo.CreatedOn.ToDateTimeString(), true);
            builder.CloseElement();

            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "infoWrapperContent baseGrid");
            builder.AddAttribute(28, CssScope);
            builder.AddMarkupContent(29, Icon("fal fa-user infoIcon"));
            AddInfoRow(builder, 30, "Name:", bookedInfo.CustomerName, true);
            // Address, delivery and collection details are resolved for the clicked day by the
            // model's helper methods.
            AddInfoRow(builder, 31, "Address:", data.GetCustomerAddress(InfoModalSelectedDay), true);
            AddOptionalInfoRow(builder, 32, "Landline No.:", bookedInfo.CustomerLandline, true);
            AddOptionalInfoRow(builder, 33, "Mobile No.:", bookedInfo.CustomerMobile, true);
            AddOptionalInfoRow(builder, 34, "Email Address:", bookedInfo.CustomerEmail, false);
            builder.AddMarkupContent(35, Divider);
            builder.AddMarkupContent(36, Icon("fal fa-route infoIcon"));
            AddInfoRow(builder, 37, "Delivery Contact:", data.GetDeliveryContact(InfoModalSelectedDay), true);
            AddInfoRow(builder, 38, "Delivery Address:", data.GetDeliveryAddress(InfoModalSelectedDay), true);
            AddInfoRow(builder, 39, "Collection Contact:", data.GetCollectionContact(InfoModalSelectedDay), true);
            AddInfoRow(builder, 40, "Collection Address:", data.GetCollectionAddress(InfoModalSelectedDay), false);
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// iconMarkup is inserted as raw HTML, so callers pass complete markup that already carries
        /// the scope attribute.
        /// </summary>
        private void RenderOtherInfo(RenderTreeBuilder builder, int sequence, ModelCalanderData data, string iconMarkup)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "otherInfoWrapper baseGrid");
            builder.AddAttribute(2, CssScope);
            builder.AddMarkupContent(3, iconMarkup);
            builder.AddMarkupContent(4, Spacer);
            AddInfoRow(builder, 5, "VRN:", data.VRN, false);
            AddInfoRow(builder, 6, "Make:", data.VehicleMake, false);
            AddInfoRow(builder, 7, "Model:", data.VehicleModel, false);
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Writes a caption label followed by a value label. The value is passed as an object, so
        /// numbers and strings both work, and addSpacer adds the cell that carries layout on to the
        /// next row.
        /// </summary>
        private static void AddInfoRow(RenderTreeBuilder builder, int sequence, string label, object? value, bool addSpacer)
        {
            builder.OpenRegion(sequence);
            builder.AddMarkupContent(0, LabelMarkup(label));
            builder.OpenElement(1, "label");
            builder.AddAttribute(2, CssScope);
            builder.AddContent(3, value);
            builder.CloseElement();
            if (addSpacer)
            {
                builder.AddMarkupContent(4, Spacer);
            }
            builder.CloseRegion();
        }

        /// <summary>
        /// Same layout as AddInfoRow, but a null or empty value shows the minus icon instead of an
        /// empty label.
        /// </summary>
        private static void AddOptionalInfoRow(RenderTreeBuilder builder, int sequence, string label, string? value, bool addSpacer)
        {
            builder.OpenRegion(sequence);
            builder.AddMarkupContent(0, LabelMarkup(label));
            builder.OpenElement(1, "label");
            builder.AddAttribute(2, CssScope);
            if (string.IsNullOrEmpty(value))
            {
                builder.AddMarkupContent(3, MinusIcon);
            }
            else
            {
                builder.AddContent(4, value);
            }
            builder.CloseElement();
            if (addSpacer)
            {
                builder.AddMarkupContent(5, Spacer);
            }
            builder.CloseRegion();
        }
    }
}
