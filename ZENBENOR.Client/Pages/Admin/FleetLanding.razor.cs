/*
 * Shows a paged table of fleet vehicles to signed-in users who hold the AutoPlace role, with
 * previous and next controls that fetch one page at a time from the fleet API. CurrentIndex is a
 * zero-based page number shared by the first load, both paging handlers and the render. Each fetch
 * replaces Vehicles and TotalVehicles with what the server returns, so TotalPages is recomputed
 * from the latest total. The handlers move CurrentIndex before the request and move it back if the
 * request throws.
 */
namespace ZENBENOR.Client.Pages.Admin {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.AspNetCore.Components.Web;
    using Microsoft.JSInterop;
    using ZENBENOR.Client.Functions;
    using ZENBENOR.Shared.API.FleetManagement;
    using static ZENBENOR.Shared.Functions.Enums;
    using ZENBENOR.Shared.Models;

    [Authorize]
    [Route("/oraadmin/fleetmanagement")]
    public class FleetLanding : ComponentBase {

        [Inject] ZENBENOR ZENBENOR { get; set; }
        /// <summary>
        /// Page size sent with every request and used to derive TotalPages.
        /// </summary>
        int RecordsPerPage { get; set; } = 10;
        int TotalVehicles { get; set; }
        int CurrentIndex { get; set; }
        /// <summary>
        /// Decimal division keeps the fraction so the last partial page counts, e.g. 25 vehicles at
        /// 10 per page gives Ceiling(2.5) = 3 pages.
        /// </summary>
        int TotalPages {
            get {
                if (TotalVehicles == 0)
                    return 0;

                return (int) Math.Ceiling(TotalVehicles / (decimal) RecordsPerPage);
            }
        }

        /// <summary>
        /// Starts empty so the render loop has a list before the first fetch finishes or if it is
        /// skipped.
        /// </summary>
        List<Vehicle> Vehicles { get; set; } = new List<Vehicle>();

        protected override async Task OnInitializedAsync() {
            // These two awaits sit outside the try, so a failure in them is not logged or turned
            // into the error state here.
            await ZENBENOR.Base.Init();
            await ZENBENOR.JS.InvokeVoidAsync("startAOS");

            try {
                // Users without the role get the access-denied state and no fetch, leaving
                // Vehicles empty.
                if (ZENBENOR.HasRole(Role.AutoPlace) == false) {
                    ZENBENOR.Base.SetAccessDenied(true);
                    return;
                }

                // CurrentIndex is still 0 here, so the first page is requested.
                APIRespGetFleetLandingPage vehicleResult = await ZENBENOR.API.FleetManagement.GetFleetLandingPageAsync(CurrentIndex, RecordsPerPage);
                TotalVehicles = vehicleResult.Total;
                Vehicles = vehicleResult.Vehicles;
            } catch (Exception ex) {
                Ext.Log(ex);
                // The first load reports failure through the error flag rather than the message
                // used by the paging handlers.
                ZENBENOR.Base.SetIsError(true);
            }
        }

        async Task NextPage() {
            // Stops at the last page, e.g. with 3 pages and CurrentIndex 2, 3 >= 3 returns; with
            // no vehicles TotalPages is 0 and it always returns.
            if ((CurrentIndex + 1) >= TotalPages)
                return;

            ZENBENOR.DisplayLoadingSpinner();

            try {
                // The pre-increment moves the index before the request, so the next page is
                // fetched.
                APIRespGetFleetLandingPage vehicleResult = await ZENBENOR.API.FleetManagement.GetFleetLandingPageAsync(++CurrentIndex, RecordsPerPage);

                TotalVehicles = vehicleResult.Total;
                Vehicles = vehicleResult.Vehicles;
            } catch (Exception ex) {
                Ext.Log(ex);
                // No other page was shown, so the index goes back to the page still shown.
                CurrentIndex--;
                ZENBENOR.Base.ShowErrorMessage();
            } finally {
                ZENBENOR.CloseLoadingSpinner();
            }
        }

        async Task PreviousPage() {
            // Stops at the first page, where CurrentIndex is 0.
            if ((CurrentIndex - 1) < 0)
                return;

            // Decremented before the request so the fetch targets the earlier page.
            CurrentIndex--;

            ZENBENOR.DisplayLoadingSpinner();

            try {
                APIRespGetFleetLandingPage vehicleResult = await ZENBENOR.API.FleetManagement.GetFleetLandingPageAsync(CurrentIndex, RecordsPerPage);

                TotalVehicles = vehicleResult.Total;
                Vehicles = vehicleResult.Vehicles;
            } catch (Exception ex) {
                Ext.Log(ex);
                // No other page was shown, so the index goes back to the page still shown.
                CurrentIndex++;
                ZENBENOR.Base.ShowErrorMessage();
            } finally {
                ZENBENOR.CloseLoadingSpinner();
            }
        }

        /// <summary>
        /// Sequence numbers are fixed per source position; rows reuse 9 to 33 on each pass of the
        /// loop, and the two rate branches use different numbers so the diff treats them as
        /// different content.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder) {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "fleetLandingWrapper baseGrid");

            builder.OpenElement(2, "div");
            builder.OpenElement(3, "table");
            builder.AddAttribute(4, "class", "table");
            builder.AddAttribute(5, "data-aos", "fade-up");
            builder.AddAttribute(6, "data-aos-ease", "ease-in");
            // Ten header cells; every row below also emits ten cells so the columns line up.
            builder.AddMarkupContent(7,
                "<thead><tr>" +
                "<th>VRN</th>" +
                "<th>Make</th>" +
                "<th>Model</th>" +
                "<th>Spec</th>" +
                "<th>Type</th>" +
                "<th>Holding Deposit</th>" +
                "<th>Daily Rate</th>" +
                "<th>Deposit</th>" +
                "<th>Active</th>" +
                "<th></th>" +
                "</tr></thead>");

            builder.OpenElement(8, "tbody");

            foreach (Vehicle vehicle in Vehicles) {
                builder.OpenElement(9, "tr");
                builder.AddAttribute(10, "class", "table");
                builder.AddAttribute(11, "data-aos", "fade-up");
                builder.AddAttribute(12, "data-aos-ease", "ease-in");
                builder.AddAttribute(13, "style", "cursor: pointer;");

                builder.OpenElement(14, "td");
                builder.AddContent(15, vehicle.Vrn);
                builder.CloseElement();

                builder.OpenElement(16, "td");
                builder.AddContent(17, vehicle.VehicleMake);
                builder.CloseElement();

                builder.OpenElement(18, "td");
                builder.AddContent(19, vehicle.VehicleModel);
                builder.CloseElement();

                builder.OpenElement(20, "td");
                builder.AddContent(21, vehicle.VehicleSpec);
                builder.CloseElement();

                builder.OpenElement(22, "td");
                builder.AddContent(23, vehicle.VehicleType.DisplayValue);
                builder.CloseElement();

                // Only the first rate is shown; a vehicle with none gets three placeholder cells
                // instead so the row still has ten cells.
                if (vehicle.VehicleRates.Any()) {
                    VehicleRate rate = vehicle.VehicleRates.First();

                    builder.OpenElement(24, "td");
                    builder.AddContent(25, $"£{rate.HoldingDeposit}");
                    builder.CloseElement();

                    builder.OpenElement(26, "td");
                    builder.AddContent(27, $"£{rate.DailyRate} (£{rate.DailyRateExcVat} exc. VAT)");
                    builder.CloseElement();

                    builder.OpenElement(28, "td");
                    builder.AddContent(29, $"£{rate.FullDeposit} (£{rate.FullDepositExcVat} exc. VAT)");
                    builder.CloseElement();
                } else {
                    builder.AddMarkupContent(30,
                        "<td><span class=\"fal fa-minus\"></span></td>" +
                        "<td><span class=\"fal fa-minus\"></span></td>" +
                        "<td><span class=\"fal fa-minus\"></span></td>");
                }

                builder.OpenElement(31, "td");
                builder.AddContent(32, vehicle.Active ? "Yes" : "No");
                builder.CloseElement();

                builder.AddMarkupContent(33, "<td></td>");

                builder.CloseElement();
            }

            // Closes tbody, table and the wrapping div, in that order.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "class", "baseGrid fleetLandingPageniation");

            builder.OpenElement(36, "div");
            builder.OpenElement(37, "span");
            builder.AddAttribute(38, "class", "fas fa-chevron-left faLink");
            builder.AddAttribute(39, "title", "Previous Page");
            // Bound to PreviousPage, whose own guard makes clicks on the first page do nothing.
            builder.AddAttribute(40, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, PreviousPage));
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(41, "div");
            builder.OpenElement(42, "span");
            builder.AddAttribute(43, "title", $"{TotalVehicles} vehicles");
            // CurrentIndex is zero-based, so 1 is added for display.
            builder.AddContent(44, $"Page {CurrentIndex + 1} of {TotalPages}");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(45, "div");
            builder.OpenElement(46, "span");
            builder.AddAttribute(47, "class", "fas fa-chevron-right faLink");
            builder.AddAttribute(48, "title", "Next Page");
            builder.AddAttribute(49, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, NextPage));
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();

            builder.CloseElement();
        }
    }
}
