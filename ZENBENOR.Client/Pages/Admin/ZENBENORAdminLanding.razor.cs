/*
 * Shows an authorised user a paged table of bookings, with counters for today, this week and this
 * month, and keeps them current through a SignalR hub. OnInitializedAsync loads the first page and
 * computes the counters from all bookings. It then registers the NewBooking handler and the
 * connection events before starting the hub. NextPage and PreviousPage move CurrentIndex and
 * reload that page, putting the index back if the load fails. The hub's Closed handler tries to
 * restart the connection, and role checks decide which management buttons appear.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.JSInterop;
using ZENBENOR.Client.Controls;
using ZENBENOR.Shared.Models;
using Role = ZENBENOR.Shared.Functions.Enums.Role;

namespace ZENBENOR.Client.Pages.Admin
{
    [Authorize]
    [Route("/oraadminold")]
    public class ZENBENORAdminLanding : ComponentBase, IDisposable
    {
        /// <summary>
        /// Bare attribute put on each element built here so that the component's isolated CSS
        /// selectors match hand-built markup.
        /// </summary>
        private const string CssScope = "b-z0fadtltej";

        [Inject] private Functions.ZENBENOR ZENBENOR { get; set; }

        /// <summary>
        /// Built in OnInitializedAsync; it stays null if loading throws before the hub is created,
        /// which Dispose allows for.
        /// </summary>
        private HubConnection _hub;

        private List<Booking> Bookings { get; set; } = new List<Booking>();

        private int BookingsToday { get; set; } = 0;
        private int BookingsThisWeek { get; set; } = 0;
        private int BookingsThisMonth { get; set; } = 0;

        private int RecordsPerPage { get; set; } = 10;
        private int TotalRecords { get; set; } = 0;
        /// <summary>
        /// Zero-based; the pager shows CurrentIndex + 1.
        /// </summary>
        private int CurrentIndex { get; set; } = 0;
        /// <summary>
        /// Counts the whole pages needed for TotalRecords, rounded up: 25 records at 10 per page
        /// give ceil(2.5) = 3. With 0 records the result is 0, and the pager then reads "Page 1 of
        /// 0".
        /// </summary>
        private int TotalPages
        {
            get
            {
                if (TotalRecords == 0) return 0;
                return (int)Math.Ceiling((double)TotalRecords / (double)RecordsPerPage);
            }
        }

        protected override async Task OnInitializedAsync()
        {
            await ZENBENOR.Base.Init();
            await ZENBENOR.JS.InvokeVoidAsync("startAOS");

            try
            {
                // Loads the page at CurrentIndex, which is 0 on first load, with RecordsPerPage
                // rows.
                var bookingsResult = await ZENBENOR.API.Landing.GetLandingPageAsync(CurrentIndex, RecordsPerPage);
                Bookings = bookingsResult.Bookings;
                TotalRecords = bookingsResult.TotalRecords;
                // A null list from the API is replaced with an empty one so that the render loop
                // can iterate over it.
                if (Bookings is null) Bookings = new List<Booking>();

                // The counters count every booking, asked for as one page of them all, not only
                // the rows of the current page. A booking pushed later adds one to each.
                var counted = (await ZENBENOR.API.Landing.GetLandingPageAsync(0, TotalRecords))?.Bookings ?? Bookings;
                BookingsToday = counted.Where(x => x.CreatedStamp.Date == DateTime.Now.Date).Count();
                // A booking counts when its creation date lies between the dates from
                // Ext.StartOfWeek and Ext.EndOfWeek, both ends included; comparing .Date drops the
                // time of day on both sides.
                BookingsThisWeek = counted.Where(x => x.CreatedStamp.Date >= Ext.StartOfWeek().Date && x.CreatedStamp.Date <= Ext.EndOfWeek().Date).Count();
                BookingsThisMonth = counted.Where(x => x.CreatedStamp.Date >= Ext.BOMonth().Date && x.CreatedStamp.Date <= Ext.EOMonth().Date).Count();

                // The hub path is resolved against the app's base address, so it follows whichever
                // host serves the client.
                _hub = new HubConnectionBuilder().WithUrl(ZENBENOR.Nav.ToAbsoluteUri("/bookingHub")).Build();

                // Registered before StartAsync, so the handler is already in place when the
                // connection opens.
                _hub.On<int>("NewBooking", async bookingRef =>
                {
                    ZENBENOR.DisplayLoadingSpinner();
                    // The booking was made just now, so it counts for today, this week and this month.
                    BookingsToday++;
                    BookingsThisWeek++;
                    BookingsThisMonth++;
                    try
                    {
                        await ZENBENOR.JS.InvokeVoidAsync("sendNotification", "ZENBENOR - New Booking", bookingRef.ToString());

                        // Reloads the current page rather than inserting the booking, so the table
                        // and TotalRecords match the server. The counters are not recomputed and
                        // keep the increments above even if this reload fails.
                        var getBookingsResult = await ZENBENOR.API.Landing.GetLandingPageAsync(CurrentIndex, RecordsPerPage);
                        Bookings = getBookingsResult.Bookings ?? new List<Booking>();
                        TotalRecords = getBookingsResult.TotalRecords;
                    }
                    catch (Exception ex)
                    {
                        ex.Log();
                        ZENBENOR.Base.ShowErrorMessage();
                    }
                    finally
                    {
                        ZENBENOR.CloseLoadingSpinner();
                        // Needed because this callback comes from the hub rather than a UI event,
                        // so the component would not otherwise re-render.
                        StateHasChanged();
                    }
                });

                // Reconnecting and Reconnected only show and hide the spinner; recovery after the
                // connection ends is left to the Closed handler below.
                _hub.Reconnecting += _hub_Reconnecting;
                _hub.Reconnected += _hub_Reconnected;
                _hub.Closed += _hub_Closed;

                await _hub.StartAsync();
            }
            catch (Exception ex)
            {
                ex.Log();
                // Any failure in loading or connecting sets the shared error state instead of
                // letting initialisation throw.
                ZENBENOR.Base.SetIsError(true);
            }
        }

        /// <summary>
        /// Disposing the hub stops NewBooking callbacks from reaching a component that is no longer
        /// rendered. The close that disposing causes is not restarted.
        /// </summary>
        public void Dispose()
        {
            if (_hub != null) _hub.Closed -= _hub_Closed;
            _hub?.DisposeAsync();
        }

        private Task _hub_Reconnecting(Exception arg)
        {
            ZENBENOR.DisplayLoadingSpinner();
            return Task.CompletedTask;
        }

        private Task _hub_Reconnected(string arg)
        {
            ZENBENOR.CloseLoadingSpinner();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Tries one restart. If the restart throws, or the state is still not Connected
        /// afterwards, the user is told to refresh; there is no retry loop.
        /// </summary>
        private async Task _hub_Closed(Exception arg)
        {
            try
            {
                await _hub.StartAsync();
            }
            catch (Exception ex)
            {
                ex.Log();
            }

            if (_hub.State != HubConnectionState.Connected)
            {
                ZENBENOR.Base.ShowErrorMessage("Connection lost, please refresh");
            }
        }

        private async Task NextPage()
        {
            // With 3 pages, index 2 is the last, since 2 + 1 >= 3. With 0 pages the check also
            // holds the index at 0.
            if (CurrentIndex + 1 >= TotalPages) return;
            CurrentIndex++;

            ZENBENOR.DisplayLoadingSpinner();
            try
            {
                var getBookingsResult = await ZENBENOR.API.Landing.GetLandingPageAsync(CurrentIndex, RecordsPerPage);
                Bookings = getBookingsResult.Bookings ?? new List<Booking>();
                TotalRecords = getBookingsResult.TotalRecords;
            }
            catch (Exception ex)
            {
                ex.Log();
                // No other page was shown, so the index goes back to the page still shown.
                CurrentIndex--;
                ZENBENOR.Base.ShowErrorMessage();
            }
            finally
            {
                ZENBENOR.CloseLoadingSpinner();
            }
        }

        private async Task PreviousPage()
        {
            // Stops at the first page, index 0.
            if (CurrentIndex - 1 < 0) return;
            CurrentIndex--;

            ZENBENOR.DisplayLoadingSpinner();
            try
            {
                var getBookingsResult = await ZENBENOR.API.Landing.GetLandingPageAsync(CurrentIndex, RecordsPerPage);
                Bookings = getBookingsResult.Bookings ?? new List<Booking>();
                TotalRecords = getBookingsResult.TotalRecords;
            }
            catch (Exception ex)
            {
                ex.Log();
                // No other page was shown, so the index goes back to the page still shown.
                CurrentIndex++;
                ZENBENOR.Base.ShowErrorMessage();
            }
            finally
            {
                ZENBENOR.CloseLoadingSpinner();
            }
        }

        private void NavToBooking(int id)
        {
            ZENBENOR.Nav.NavigateTo($"/ViewBooking/{id}");
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "ZENBENOR - Portal")));
            builder.CloseComponent();

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "landingWrapper baseGrid");
            builder.AddAttribute(5, CssScope);

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "bookingsCardWrapper baseGrid");
            builder.AddAttribute(8, CssScope);

            RenderCounter(builder, 10, "Bookings Today", BookingsToday);
            RenderCounter(builder, 20, "Bookings This Week", BookingsThisWeek);
            RenderCounter(builder, 30, "Bookings This Month", BookingsThisMonth);

            // Management buttons are rendered only for users with the matching role. Each button
            // uses its own sequence range, 40–46 and 50–56.
            if (ZENBENOR.HasRole(Role.ManageFleet))
                RenderManagementButton(builder, 40, "Manage Fleet", "fas fa-cars", "/oraadmin/fleetmanagement");

            if (ZENBENOR.HasRole(Role.CreateBooking))
                RenderManagementButton(builder, 50, "Create Booking", "fas fa-plus", "/oraadmin/createbooking");

            builder.CloseElement();

            builder.OpenElement(60, "div");
            builder.AddAttribute(61, "class", "bookingsTable");
            builder.AddAttribute(62, CssScope);
            builder.OpenElement(63, "table");
            builder.AddAttribute(64, "class", "table");
            builder.AddAttribute(65, CssScope);

            var headers = new[] { "Ref.", "Client", "Address", "Vehicle", "Status", "Handler", "Recieved" };
            // Inserted as raw markup, so each header cell carries the scope attribute inline; the
            // builder adds no attributes inside markup content.
            builder.AddMarkupContent(66, $"<thead {CssScope}><tr {CssScope}>{string.Concat(headers.Select(h => $"<th {CssScope}>{h}</th>"))}</tr></thead>");

            builder.OpenElement(67, "tbody");
            builder.AddAttribute(68, CssScope);
            // Every row reuses sequences 70 to 102; repeated content in a loop keeps the same
            // numbers on each pass.
            foreach (var booking in Bookings)
            {
                builder.OpenElement(70, "tr");
                builder.AddAttribute(71, "data-aos", "fade-up");
                builder.AddAttribute(72, "data-aos-easing", "ease");
                // The lambda captures this pass's booking, so each row opens its own booking.
                builder.AddAttribute(73, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => NavToBooking(booking.Id)));
                builder.AddAttribute(74, "class", "bookingsTableRowHover");
                builder.AddAttribute(75, CssScope);

                // Each cell takes three sequence numbers, so the bases step by three from 76 to
                // 88, ending just before the handler cell at 91.
                RenderCell(builder, 76, booking.Id);
                RenderCell(builder, 79, Ext.ToCustomerName(booking.Customer));
                RenderCell(builder, 82, Ext.ToShortAddress(booking.Customer));
                RenderCell(builder, 85, booking.Vehicle.VehicleMake);
                RenderCell(builder, 88, booking.Status.DisplayValue);

                builder.OpenElement(91, "td");
                builder.AddAttribute(92, CssScope);
                // Rows without a HandlerId get a minus icon labelled for screen readers in place
                // of the initials circle.
                if (booking.HandlerId.HasValue)
                {
                    builder.OpenComponent<ZENBENORInitialCircle>(93);
                    builder.AddAttribute(94, "FullText", "Sam Example");
                    builder.CloseComponent();
                }
                else
                {
                    builder.AddMarkupContent(95, $"<span class=\"fas fa-minus\" title=\"None set\" aria-label=\"No handler set\" {CssScope}></span>");
                }
                builder.CloseElement();

                builder.OpenElement(96, "td");
                builder.AddAttribute(97, CssScope);
                builder.OpenElement(98, "span");
                // Hovering shows the full creation time in the title, while the visible text uses
                // the descriptive form.
                builder.AddAttribute(99, "title", Ext.ToDateTimeString(booking.CreatedStamp));
                builder.AddAttribute(100, "aria-label", Ext.ToAriaLabel(booking.CreatedStamp));
                builder.AddAttribute(101, CssScope);
                builder.AddContent(102, Ext.ToDescriptiveText(booking.CreatedStamp));
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(110, "div");
            builder.AddAttribute(111, "class", "baseGrid bookingPagination");
            builder.AddAttribute(112, CssScope);

            // Both arrows are always rendered; NextPage and PreviousPage themselves ignore clicks
            // past either end.
            RenderPageArrow(builder, 113, "fas fa-chevron-left faLink", "Previous Page", PreviousPage);

            builder.OpenElement(120, "div");
            builder.AddAttribute(121, CssScope);
            builder.OpenElement(122, "span");
            builder.AddAttribute(123, "title", $"{TotalRecords} bookings");
            builder.AddAttribute(124, CssScope);
            builder.AddContent(125, $"Page {CurrentIndex + 1} of {TotalPages}");
            builder.CloseElement();
            builder.CloseElement();

            RenderPageArrow(builder, 130, "fas fa-chevron-right faLink", "Next Page", NextPage);

            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Uses seq through seq + 7; the bases step by ten (10, 20, 30), leaving room between
        /// counters.
        /// </summary>
        private static void RenderCounter(RenderTreeBuilder builder, int seq, string label, int count)
        {
            builder.OpenElement(seq, "div");
            builder.AddAttribute(seq + 1, "data-aos", "fade-up");
            builder.AddAttribute(seq + 2, "data-aos-easing", "ease");
            builder.AddAttribute(seq + 3, CssScope);
            builder.OpenElement(seq + 4, "small");
            builder.AddAttribute(seq + 5, CssScope);
            builder.AddMarkupContent(seq + 6, $" {label} <br {CssScope}> ");
            builder.AddContent(seq + 7, count);
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Uses seq through seq + 6; a click on the whole tile navigates to the given target path.
        /// </summary>
        private void RenderManagementButton(RenderTreeBuilder builder, int seq, string label, string iconClass, string target)
        {
            builder.OpenElement(seq, "div");
            builder.AddAttribute(seq + 1, "data-aos", "fade-up");
            builder.AddAttribute(seq + 2, "data-aos-easing", "ease");
            builder.AddAttribute(seq + 3, "class", "managementButtons");
            builder.AddAttribute(seq + 4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ZENBENOR.Nav.NavigateTo(target)));
            builder.AddAttribute(seq + 5, CssScope);
            builder.AddMarkupContent(seq + 6, $"<small {CssScope}>{label}</small><br {CssScope}> <span class=\"{iconClass}\" role=\"button\" {CssScope}></span>");
            builder.CloseElement();
        }

        /// <summary>
        /// Uses seq through seq + 2; the content is added as text, so values such as the integer Id
        /// are rendered through their string form.
        /// </summary>
        private static void RenderCell(RenderTreeBuilder builder, int seq, object content)
        {
            builder.OpenElement(seq, "td");
            builder.AddAttribute(seq + 1, CssScope);
            builder.AddContent(seq + 2, content);
            builder.CloseElement();
        }

        /// <summary>
        /// Uses seq through seq + 6. The icon span takes the click, and the callback is bound to
        /// this component, so the component re-renders once the page load finishes.
        /// </summary>
        private void RenderPageArrow(RenderTreeBuilder builder, int seq, string iconClass, string title, Func<Task> onClick)
        {
            builder.OpenElement(seq, "div");
            builder.AddAttribute(seq + 1, CssScope);
            builder.OpenElement(seq + 2, "span");
            builder.AddAttribute(seq + 3, "class", iconClass);
            builder.AddAttribute(seq + 4, "title", title);
            builder.AddAttribute(seq + 5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            builder.AddAttribute(seq + 6, CssScope);
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
