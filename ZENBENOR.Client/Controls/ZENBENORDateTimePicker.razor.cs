/*
 * Renders one browser datetime-local input bound to either DateTime or NullableDateTime, and the
 * one displayed is chosen by whether DateTimeChanged has a handler. Pick parses the browser's text
 * and raises the nullable callback on every change. It raises the plain callback only when a time
 * was read, and raises SelectionChanged last.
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
/// Date and time picker over the browser's datetime-local input.
/// </summary>
[Authorize]
public class ZENBENORDateTimePicker : ZENBENORControlBase
{
    #region Public props

    [Parameter]
    public DateTime DateTime { get; set; }

    [Parameter]
    public EventCallback<DateTime> DateTimeChanged { get; set; }

    [Parameter]
    public DateTime? NullableDateTime { get; set; }

    [Parameter]
    public EventCallback<DateTime?> NullableDateTimeChanged { get; set; }

    [Parameter]
    public EventCallback SelectionChanged { get; set; }

    #endregion // End Public props

    #region Private Methods

    /// <summary>
    /// A cleared field gives null, which only NullableDateTime takes; DateTime keeps its value.
    /// </summary>
    private async Task Pick(ChangeEventArgs e)
    {
        // The browser sends yyyy-MM-ddTHH:mm with no offset, so the parsed value holds that local
        // wall-clock time to the minute with an unspecified Kind. An empty string gives null.
        DateTime? value = DateTime.TryParse((string)e.Value, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime picked) ? picked : null;
        await NullableDateTimeChanged.InvokeAsync(value);
        if (value.HasValue) await DateTimeChanged.InvokeAsync(value.Value);
        // Raised after both value callbacks, even when the field was cleared, so a handler reading
        // the bound field sees the new value.
        await SelectionChanged.InvokeAsync();
    }

    #endregion // End Private Methods

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "input");
        builder.AddAttribute(1, "type", "datetime-local");
        builder.AddAttribute(2, "class", "form-control");
        // Blazor leaves the disabled attribute out when IsReadOnly is false.
        builder.AddAttribute(3, "disabled", IsReadOnly);
        builder.AddAttribute(4, "aria-label", AriaLabel);
        builder.AddAttribute(5, "tabindex", TabIndex);
        // A caller binds DateTime or NullableDateTime; an unbound DateTime is not shown.
        builder.AddAttribute(6, "value", BindConverter.FormatValue(DateTimeChanged.HasDelegate ? DateTime : NullableDateTime, "yyyy-MM-ddTHH:mm", CultureInfo.InvariantCulture));
        builder.AddAttribute(7, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, Pick));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
    }
}
