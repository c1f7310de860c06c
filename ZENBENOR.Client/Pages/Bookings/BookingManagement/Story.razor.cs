using System.Linq;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using ZENBENOR.Shared.Models;

namespace ZENBENOR.Client.Pages.Bookings.BookingManagement;

[Authorize]
public class Story : Base
{
    /// <summary>
    /// Starts as CreatedAsc, the enum's default value, so the first header click sorts newest
    /// first.
    /// </summary>
    private SortColumn SortedColumn { get; set; }

    /// <summary>
    /// Each call flips the order: after CreatedAsc it sorts by CreatedStamp descending, otherwise
    /// ascending, and replaces Model.StoryData with the new sorted list that the next render shows.
    /// </summary>
    private void Sort()
    {
        if (SortedColumn == SortColumn.CreatedAsc)
        {
            SortedColumn = SortColumn.CreatedDesc;
            Model.StoryData = Model.StoryData.OrderByDescending(x => x.CreatedStamp).ToList();
            // Returning here stops the ascending sort below from undoing the descending sort just
            // applied.
            return;
        }
        SortedColumn = SortColumn.CreatedAsc;
        Model.StoryData = Model.StoryData.OrderBy(x => x.CreatedStamp).ToList();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // With no model or no story rows, nothing is rendered at all, not even the heading.
        if (Model == null || Model.StoryData == null)
        {
            return;
        }

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "storyWrapper baseGrid");
        // Hiding is done only through CSS, so the table is still built when Display is false.
        builder.AddAttribute(2, "style", "display: " + (Display ? "grid" : "none"));
        builder.AddMarkupContent(3, "<h1>Story</h1>\n<hr>\n");

        builder.OpenElement(4, "table");
        builder.AddAttribute(5, "class", "table");

        builder.OpenElement(6, "thead");
        builder.OpenElement(7, "tr");
        builder.OpenElement(8, "th");
        builder.AddAttribute(9, "style", "cursor: pointer;");
        // Binding Sort to the header click makes the component re-render after the handler runs,
        // which shows the reordered list.
        builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Sort));
        builder.AddContent(11, "Opened");
        builder.CloseElement();
        builder.AddMarkupContent(12, "<th>Duration & Veh.Details</th>\n");
        builder.AddMarkupContent(13, "<th>Reason for Hire</th>\n");
        builder.AddMarkupContent(14, "<th>Previous cases</th>");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(15, "tbody");
        // Sequence numbers inside the loop are fixed and reused for every row, one per source
        // position.
        foreach (Booking booking in Model.StoryData)
        {
            builder.OpenElement(16, "tr");

            builder.OpenElement(17, "td");
            builder.AddContent(18, booking.CreatedStamp.ToShortDateString());
            builder.CloseElement();

            builder.OpenElement(19, "td");
            // A booking with no hires shows the text "No hires" instead.
            if (booking.Hires.Any())
            {
                foreach (Hire hire in booking.Hires)
                {
                    // Each hire becomes one line with its date range and the vehicle reached
                    // through VehicleBooking, followed by a line break.
                    builder.AddContent(20, $"From {hire.StartDate.ToShortDateString()} to {hire.EndDate.ToShortDateString()} - {hire.VehicleBooking.Vehicle.Vrn} {hire.VehicleBooking.Vehicle.VehicleMake} {hire.VehicleBooking.Vehicle.VehicleModel}");
                    builder.AddMarkupContent(21, "<br>");
                }
            }
            else
            {
                builder.AddMarkupContent(22, "No hires\n");
            }
            builder.CloseElement();

            builder.OpenElement(23, "td");
            // Whether a reason exists is decided by the id, but the text comes from ReasonForHire;
            // with no id a minus icon is shown.
            if (booking.ReasonForHireId.HasValue)
            {
                builder.AddContent(24, booking.ReasonForHire.DisplayValue);
            }
            else
            {
                builder.AddMarkupContent(25, "<span class=\"fal fa-minus\"></span>");
            }
            builder.CloseElement();

            builder.OpenElement(26, "td");
            // When ProclaimRef is non-empty it follows the Id after a dash, e.g. Id 42 and ref
            // "R1" give "42 - R1"; otherwise only the Id is shown.
            if (!string.IsNullOrEmpty(booking.ProclaimRef))
            {
                builder.AddContent(27, $"{booking.Id} - {booking.ProclaimRef}");
            }
            else
            {
                builder.AddContent(28, booking.Id);
            }
            builder.CloseElement();

            builder.CloseElement();
        }
        // Closes tbody, then the table and the wrapper div.
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }

    private enum SortColumn
    {
        CreatedAsc,
        CreatedDesc
    }
}
