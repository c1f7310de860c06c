/*
 * Renders one browser date input that shows and sets either DT or NullableDateTime.
 * BuildRenderTree picks which parameter to display by whether DTChanged has a handler. Pick parses
 * the browser's text back, raising NullableDateTimeChanged on every change and DTChanged only when
 * a date was read.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using ZENBENOR.Client.Components;
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace ZENBENOR.Client.Controls;

/// <summary>
/// Date-only input over the browser's date input.
/// </summary>
[Authorize]
public class ZENBENORDateInput : ZENBENORControlBase
{
    #region Public props

    [Parameter]
    public DateTime? NullableDateTime { get; set; }

    [Parameter]
    public EventCallback<DateTime?> NullableDateTimeChanged { get; set; }

    [Parameter]
    public DateTime DT { get; set; }

    [Parameter]
    public EventCallback<DateTime> DTChanged { get; set; }

    #endregion // End Public props

    #region Private Methods

    /// <summary>
    /// A cleared field gives null, which only NullableDateTime takes; DT keeps its value.
    /// </summary>
    private async Task Pick(ChangeEventArgs e)
    {
        // The browser sends yyyy-MM-dd, which parses invariantly to midnight of that day. A
        // cleared field sends an empty string, so TryParse fails and value is null.
        DateTime? value = DateTime.TryParse((string)e.Value, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime picked) ? picked : null;
        await NullableDateTimeChanged.InvokeAsync(value);
        if (value.HasValue) await DTChanged.InvokeAsync(value.Value);
    }

    #endregion // End Private Methods

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "input");
        builder.AddAttribute(1, "type", "date");
        builder.AddAttribute(2, "class", "form-control");
        builder.AddAttribute(3, "aria-label", AriaLabel);
        // A caller binds DT or NullableDateTime; an unbound DT is not shown.
        builder.AddAttribute(4, "value", BindConverter.FormatValue(DTChanged.HasDelegate ? DT : NullableDateTime, "yyyy-MM-dd", CultureInfo.InvariantCulture));
        builder.AddAttribute(5, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, Pick));
        // Tells the renderer that onchange updates value, so the user's edit is kept as the
        // current attribute when the next render is diffed.
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
    }
}
