/*
 * Renders two date inputs and a two-month calendar grid for choosing a date range; both write the
 * same FromDate and ToDate. GenerateCalendar fills MonthOneDates and MonthTwoDates with 42 DayCell
 * objects each, for InitialDate's month and the month after. The chevrons, PageUp/PageDown and the
 * date setters rebuild the grids. Clicks and Enter/Space go through PickDate, which moves the
 * from/to state on through the property setters, so every change raises its Changed callback and
 * DatesPicked. Hover and focus mark a preview range, and OnKeyDown moves focus between cells by
 * element id through the JS function setFocus.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System.Collections.Generic;
using System;
using System.Globalization;
using System.Linq;
using System.Net.Http;

namespace ZENBENOR.Client.Controls;

[Authorize]
public class ZENBENORDateRangePicker : ComponentBase
{
    #region Lifecycle
    /// <summary>
    /// Parameters are assigned before OnInitialized runs, so a FromDate or ToDate passed in by the
    /// parent already decides which month the first grid opens on.
    /// </summary>
    protected override async void OnInitialized()
    {
        GenerateCalendar();
        base.OnInitialized();
        return;
    }
    #endregion
    #region Injections
    [Inject]
    private IJSRuntime JS { get; set; } = null!;
    #endregion
    #region Method
    /// <summary>
    /// Called from JavaScript, so Blazor does not re-render by itself and StateHasChanged is
    /// needed. Clearing both dates goes through the setters, so the parent receives null through
    /// FromDateChanged and ToDateChanged.
    /// </summary>
    [JSInvokable]
    public void ClosePicker()
    {
        FromDate = default;
        ToDate = default;
        ShowPicker = false;
        StateHasChanged();
        return;
    }
    #endregion
    #region Components
    /// <summary>
    /// One grid cell. UID becomes the button's id and is the key OnKeyDown passes to setFocus.
    /// IsStart and IsEnd are fixed when the grid is generated; IsInRange is changed later by hover
    /// and focus.
    /// </summary>
    private class DayCell
    {
        public string UID { get; set; } = Ext.CreateUID(15);
        public DateOnly Date { get; set; }
        public bool Active { get; set; }
        public bool IsStart { get; set; }
        public bool IsEnd { get; set; }
        public bool IsInRange { get; set; }
        #region More Code
        /// <summary>
        /// Needs both bounds, and the range is inclusive. With a range from the 10th to the 15th,
        /// an active cell for the 12th returns true. The greyed-out copy of the 12th in the other
        /// grid returns false.
        /// </summary>
        public bool ShowAsSelected(DateOnly? start, DateOnly? end)
        {
            if (!start.HasValue) return false;
            if (!end.HasValue) return false;
            //
            if (Date >= start)
            {
                if (Date <= end)
                {
                    return Active; //only active days can be selected
                }
            }
            //
            return false;
        }
        #endregion  
    }
    #endregion
    #region Refs
    private ElementReference _pickerDiv;
    #endregion
    #region Fields
    /// <summary>
    /// Starts true, so the grid shows on first render. Escape and ClosePicker hide it, and focusin
    /// on the input wrapper shows it again.
    /// </summary>
    private bool ShowPicker { get; set; } = true;
    private List<DayCell> MonthOneDates { get; set; }  = new List<DayCell>();
    private List<DayCell> MonthTwoDates { get; set; } = new List<DayCell>();
    #endregion
    #region Parameters
    [Parameter]
    public string? TabIndex { get; set; }
    //
    private DateOnly? _fromDate;
    [Parameter]
    public DateOnly? FromDate
    {
        get
        {
            return _fromDate;
        }
        set
        {
            // A parent that passes the same value back through two-way binding reaches this guard,
            // so the callbacks are not raised a second time for it.
            if (_fromDate == value) return;
            _fromDate = value;
            // The grid is rebuilt only when both ends are set. Setting just one end leaves the
            // existing cells and their IsStart/IsEnd flags as they were.
            if (FromDate is not null)
            {
                if (ToDate is not null)
                {
                    GenerateCalendar();
                }
            }
            //
            FromDateChanged.InvokeAsync(value);
            // DatesPicked is raised on each single-end change. PickDate on a complete range sets
            // FromDate and then clears ToDate, so it raises DatesPicked twice.
            DatesPicked.InvokeAsync(null);
        }
    }
    [Parameter]
    public EventCallback<DateOnly?> FromDateChanged { get; set; }
    //
    private DateOnly? _toDate;
    [Parameter]
    public DateOnly? ToDate
    {
        get
        {
            return _toDate;
        }
        set
        {
            if (_toDate == value) return;
            _toDate = value;
            if (FromDate is not null)
            {
                if (ToDate is not null)
                {
                    GenerateCalendar();
                }
            }
            //
            ToDateChanged.InvokeAsync(value);
            DatesPicked.InvokeAsync(null);
        }
    }
    [Parameter]
    public EventCallback<DateOnly?> ToDateChanged { get; set; }
    [Parameter]
    public EventCallback DatesPicked { get; set; }
    //
    [Parameter]
    public bool ShowAsRequired { get; set; }
    //
    [Parameter]
    public bool FlagStartDateMissing { get; set; }
    [Parameter]
    public bool FlagEndDateMissing { get; set; }
    #endregion
    /// <summary>
    /// Fallback order: a month chosen by navigation, then FromDate, then ToDate, then today. Once
    /// NextMonth or PreviousMonth sets _initialDate, later date changes no longer move the view.
    /// </summary>
    private DateOnly InitialDate
    {
        get
        {
            if (_initialDate is not null)
            {
                return _initialDate.Value;
            }
            if (_fromDate is not null)
            {
                return _fromDate.Value;
            }
            if (_toDate is not null)
            {
                return _toDate.Value;
            }
            // Uses local time from DateTime.Now.
            return new DateOnly(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
        }
        set
        {
            _initialDate = value;
        }
    }
    private DateOnly? _initialDate;
    /// <summary>
    /// Example: if InitialDate's month starts on a Wednesday, monthOneStart steps back two days to
    /// the Monday before it. The first grid then holds 42 consecutive days from there, and days
    /// outside the month are marked inactive.
    /// </summary>
    private void GenerateCalendar()
    {
        //method one
        var iniDate = InitialDate;
        DateOnly monthOneStart = new DateOnly(iniDate.Year, iniDate.Month, 1);
        //set to the first Monday
        while (monthOneStart.DayOfWeek != DayOfWeek.Monday)
        {
            monthOneStart = monthOneStart.AddDays(-1);
        }
        MonthOneDates = new List<DayCell>();
        MonthTwoDates = new List<DayCell>();
        //
        DateOnly ptr = monthOneStart;
        // 42 is six rows of seven. Six Monday-first weeks are enough for any month, even a 31-day
        // month that starts on a Sunday.
        while (MonthOneDates.Count < 42)
        {
            MonthOneDates.Add(new DayCell()
            {
                Date = ptr,
                Active = ptr.Month == InitialDate.Month, //Handle the grey-out
                IsStart = FromDate is not null && FromDate.Value == ptr,
                IsEnd = ToDate is not null && ToDate.Value == ptr
            });
            //
            ptr = ptr.AddDays(1);
        }

        // Method two
        // The second grid starts from its own first Monday, so its leading days repeat the first
        // grid's trailing days. Each copy is active only in its own month.
        DateOnly monthTwoStart = new DateOnly(iniDate.Year, iniDate.Month, 1);
        // Adding a month to the 1st always lands on the 1st of the next month, so no end-of-month
        // clamping can occur. January becomes February, and December becomes January of the next
        // year.
        monthTwoStart = monthTwoStart.AddMonths(1);
        //set to the first Monday
        while (monthTwoStart.DayOfWeek != DayOfWeek.Monday)
        {
            monthTwoStart = monthTwoStart.AddDays(-1);
        }
        //
        ptr = monthTwoStart;
        while (MonthTwoDates.Count < 42)
        {
            MonthTwoDates.Add(new DayCell()
            {
                Date = ptr,
                Active = ptr.Month == InitialDate.AddMonths(1).Month, //Handle the grey-out
                IsStart = FromDate is not null && FromDate.Value == ptr,
                IsEnd = ToDate is not null && ToDate.Value == ptr
            });
            //
            ptr = ptr.AddDays(1);
        }
        // Needed because the setters and lifecycle methods also call this, not only UI events.
        StateHasChanged();
        return;
    }
    private void NextMonth()
    {
        // Assigns the backing field, which pins the view to this month from now on.
        InitialDate = InitialDate.AddMonths(1);
        GenerateCalendar();
        return;
    }
    private void PreviousMonth()
    {
        InitialDate = InitialDate.AddMonths(-1);
        GenerateCalendar();
        return;
    }
    /// <summary>
    /// Three-step state: with neither end set, dt becomes FromDate. With only FromDate set, dt
    /// becomes ToDate and the ends are swapped if reversed. With both set, a new range starts at
    /// dt. When only ToDate is set, for example typed into the input, no branch matches and nothing
    /// changes.
    /// </summary>
    private void PickDate(DateOnly dt)
    {
        //Pick Logic
        try
        {
            //Reset all.
            if (FromDate is not null)
            {
                // A complete range is replaced, not extended. dt becomes the new start and the end
                // is cleared.
                if (ToDate is not null)
                {
                    FromDate = dt;
                    ToDate = default;
                    return; //NB
                }                
            }
            //
            if (FromDate is null)
            {
                if (ToDate is null)
                {
                    FromDate = dt;
                    return;//NB
                }
            }
            //
            if (FromDate is not null)
            {
                if (ToDate is null)
                {
                    // Example: FromDate is the 15th and the 10th is picked. ToDate becomes the
                    // 10th, the swap makes FromDate the 10th and ToDate the 15th. The two setters
                    // each raise their callbacks and rebuild the grid along the way.
                    ToDate = dt;
                    //
                    if (FromDate > ToDate)
                    {
                        var tmpFrom = FromDate.Value;
                        var tmpTo = ToDate.Value;
                        //
                        FromDate = tmpTo;
                        ToDate = tmpFrom;
                    }
                }
            }
            return;
        }
        catch (Exception e)
        {
            Ext.Log(e);
            return;
        }
        finally
        {
            // Runs after every branch, including the early returns and the catch.
            StateHasChanged();
        }
    }
    #region Helpers
    /// <summary>
    /// Builds the CSS class list for a cell. With a complete range it stops early, and highlighting
    /// then comes only from ShowAsSelected at the call site. With a partial range, the FromDate
    /// cell and the cells marked IsInRange get the hover class as a preview.
    /// </summary>
    private string DateClasses(DayCell dt)
    {
        var tmp = $"zenbenorDataPickerDate ";
        //
        if(dt.Active == false)
        {
            tmp += $"zenbenorDatePickerInActive ";
        }
        if(FromDate is not null)
        {
            if(ToDate is not null)
            {
                // IsInRange is ignored once both ends are set.
                return tmp;
            }
        }
        if(dt.Active == false)
        {
            tmp += $"zenbenorDatePickerInActive ";
        }
        if(FromDate is not null)
        {
            if(FromDate.Value == dt.Date)
            {
                tmp += $"zenbenorDatePickerHover ";
            }
        }
        if(dt.IsInRange == true)
        {
            tmp += $"zenbenorDatePickerHover ";
        }
        return tmp.Trim();
    }
    private void OnDateHover(MouseEventArgs e, DateOnly dt)
    {
        OnDateFocusHover(dt);
        return;
    }
    private void OnDateFocus(FocusEventArgs e, DateOnly dt)
    {
        OnDateFocusHover(dt);
        return;
    }
    /// <summary>
    /// Marks every active cell from FromDate through dt inclusive as IsInRange and clears the rest.
    /// If dt is before FromDate, no cell is marked. The re-render comes from the component event
    /// callback that invoked this.
    /// </summary>
    private void OnDateFocusHover(DateOnly dt)
    {
        if (FromDate is null)
        {
            return;
        }
        //
        foreach (var theDt in MonthOneDates.Concat(MonthTwoDates))
        {
            if (theDt.Active == false) continue; //IMPORTANT: Can not be part of grey-out days
            //
            if (theDt.Date >= FromDate.Value && theDt.Date <= dt)
            {
                theDt.IsInRange = true;
            }
            else
            {
                theDt.IsInRange = false;
            }
        }
    }
    #endregion
    #region KEYBOARD NAVIGATION
    /// <summary>
    /// lst joins both grids into 84 cells. IndexOf compares cell references, so it finds the exact
    /// cell even when its date also appears in the other grid.
    /// </summary>
    private async void OnKeyDown(KeyboardEventArgs e, DayCell dt)
    {
        var lst = MonthOneDates.Concat(MonthTwoDates).ToList();
        //
        if (e.ShiftKey == true && e.Key.ToLower() == "tab")
        {
            //
            var pos = lst.IndexOf(dt);
            pos = pos - 1;
            if (pos < 0) return;
            await JS.InvokeVoidAsync("setFocus", lst[pos].UID);
            return;
        }
        switch(e.Key.ToLower())
        {
            case "arrowright":
            case "tab":
                {
                    var pos = lst.IndexOf(dt);
                    pos = pos + 1;
                    // On the last cell nothing happens here. Default handling is allowed there, so
                    // the browser's Tab leaves the grid.
                    if (pos > lst.Count - 1) return;
                    await JS.InvokeVoidAsync("setFocus", lst[pos].UID);
                    break;
                }
            case "arrowleft":
                {
                    var pos = lst.IndexOf(dt);
                    pos = pos - 1;
                    if (pos < 0) return;
                    await JS.InvokeVoidAsync("setFocus", lst[pos].UID);
                    break;
                }
            case "arrowup":
                {
                    var tmp = dt.Date.AddDays(-7);
                    // First matches by date, so a date shown in both grids resolves to month one's
                    // copy.
                    if (lst.Any(x => x.Date == tmp) == false) return;
                    //
                    await JS.InvokeVoidAsync("setFocus", lst.First(x => x.Date == tmp).UID);
                    break;
                }
            case "arrowdown":
                {
                    var tmp = dt.Date.AddDays(7);
                    if (lst.Any(x => x.Date == tmp) == false) return;
                    //
                    await JS.InvokeVoidAsync("setFocus", lst.First(x => x.Date == tmp).UID);
                    break;
                }
            case "home":
                {
                    var tmp = dt.Date;
                    // Home moves to the Monday of the same row, and End moves to the Sunday. If
                    // the focus is already on that day, nothing happens.
                    if (tmp.DayOfWeek == DayOfWeek.Monday) return;
                    while (tmp.DayOfWeek != DayOfWeek.Monday)
                    {
                        tmp = tmp.AddDays(-1);
                    }
                    if (lst.Any(x => x.Date == tmp) == false) return;
                    //
                    await JS.InvokeVoidAsync("setFocus", lst.First(x => x.Date == tmp).UID);
                    break;
                }
            case "end":
                {
                    var tmp = dt.Date;
                    if (tmp.DayOfWeek == DayOfWeek.Sunday) return;
                    while (tmp.DayOfWeek != DayOfWeek.Sunday)
                    {
                        tmp = tmp.AddDays(1);
                    }
                    if (lst.Any(x => x.Date == tmp) == false) return;
                    //
                    await JS.InvokeVoidAsync("setFocus", lst.First(x => x.Date == tmp).UID);
                    break;
                }
            case "pagedown":
                {
                    // The new grids hold new cells with new UIDs.
                    NextMonth();
                    break;
                }
            case "pageup":
                {
                    PreviousMonth();
                    break;
                }
            case "enter":
            case " ":
                {
                    // The first and last days keep the browser's key handling, whose click picks.
                    if (dt != lst[0] && dt != lst[^1]) PickDate(dt.Date);
                    break;
                }
            case "escape":
                {
                    // Clearing goes through the setters, so the parent is told of both nulls.
                    ToDate = default;
                    FromDate = default;
                    ShowPicker = false;
                    break;
                }
        }
        return;
    }
    #endregion
    #region Rendering
    /// <summary>
    /// Builds the two labelled date inputs, then the picker: chevrons, two month titles and two
    /// 42-button grids. Each button's events feed PickDate, the hover preview and OnKeyDown.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        //Inputs
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "zenbenorDatePickerInputWrapper");
        // Focus on either date input shows the picker again after Escape or ClosePicker hid it.
        builder.AddAttribute(95, "onfocusin", EventCallback.Factory.Create<FocusEventArgs>(this, () => ShowPicker = true));
        //
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "toFromLabel");
        builder.OpenElement(4, "label");
        builder.AddMarkupContent(5, "From ");
        if (ShowAsRequired)
        {
            builder.AddMarkupContent(6, "<span class=\"fas fa-asterisk required\"></span>");
        }
        builder.CloseElement();
        builder.CloseElement();
        //
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "toFromLabel");
        builder.OpenElement(9, "label");
        builder.AddMarkupContent(10, "To ");
        if (ShowAsRequired)
        {
            builder.AddMarkupContent(11, "<span class=\"fas fa-asterisk required\"></span>");
        }
        builder.CloseElement();
        builder.CloseElement();
        //
        builder.OpenElement(12, "div");
        builder.OpenElement(13, "input");
        builder.AddAttribute(14, "tabindex", TabIndex);
        builder.AddAttribute(15, "class", "zenbenorForm-control zenbenorDate-form " + (FlagStartDateMissing ? "invalid" : ""));
        builder.AddAttribute(16, "type", "date");
        builder.AddAttribute(17, "aria-label", "Start Date");
        builder.AddAttribute(18, "placeholder", "DD-MM-YYYY");
        builder.AddAttribute(19, "aria-placeholder", "DD-MM-YYYY");
        // HTML date inputs exchange values as yyyy-MM-dd, so the same format and invariant culture
        // are used for display and for parsing back. The binder writes through the FromDate
        // setter, so typing raises the same callbacks as picking.
        builder.AddAttribute(20, "value", BindConverter.FormatValue(FromDate, "yyyy-MM-dd", CultureInfo.InvariantCulture));
        builder.AddAttribute(21, "onchange", EventCallback.Factory.CreateBinder(this, (DateOnly? value) => FromDate = value, FromDate, "yyyy-MM-dd", CultureInfo.InvariantCulture));
        // Marks onchange as the updater of value, so the renderer keeps the input's value in step
        // with what the user typed.
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.CloseElement();
        //
        builder.OpenElement(22, "div");
        builder.OpenElement(23, "input");
        builder.AddAttribute(24, "tabindex", TabIndex);
        builder.AddAttribute(25, "class", "zenbenorForm-control zenbenorDate-form " + (FlagEndDateMissing ? "invalid" : ""));
        builder.AddAttribute(26, "type", "date");
        builder.AddAttribute(27, "aria-label", "To Date");
        builder.AddAttribute(28, "placeholder", "DD-MM-YYYY");
        builder.AddAttribute(29, "aria-placeholder", "DD-MM-YYYY");
        builder.AddAttribute(30, "value", BindConverter.FormatValue(ToDate, "yyyy-MM-dd", CultureInfo.InvariantCulture));
        builder.AddAttribute(31, "onchange", EventCallback.Factory.CreateBinder(this, (DateOnly? value) => ToDate = value, ToDate, "yyyy-MM-dd", CultureInfo.InvariantCulture));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        //Picker
        builder.OpenElement(32, "div");
        // The picker stays in the DOM when hidden, so its cells and ids remain available.
        builder.AddAttribute(33, "style", "display: " + (ShowPicker ? "grid" : "none"));
        builder.AddAttribute(34, "class", "baseGrid zenbenorDatePickerWrapper");
        builder.AddAttribute(35, "id", "zenbenorDatePicker");
        //
        builder.OpenElement(36, "div");
        builder.AddAttribute(37, "class", "zenbenorLeftChevron");
        builder.OpenElement(38, "span");
        builder.AddAttribute(39, "role", "button");
        builder.AddAttribute(40, "class", "fal fa-chevron-left prevNextMonth");
        builder.AddAttribute(41, "title", "Previous month");
        builder.AddAttribute(42, "aria-label", "Select to go back to the previous month");
        builder.AddAttribute(43, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, PreviousMonth));
        builder.CloseElement();
        builder.CloseElement();
        //
        builder.OpenElement(44, "div");
        builder.AddAttribute(45, "class", "monthTitle zenbenorMonthTitleOne");
        // The titles follow InitialDate, so they always match the grids that GenerateCalendar
        // built from it.
        builder.AddContent(46, Ext.ToMonthName(InitialDate) + " " + InitialDate.Year.ToString());
        builder.CloseElement();
        //
        builder.OpenElement(47, "div");
        builder.AddAttribute(48, "class", "monthTitle zenbenorMonthTitleTwo");
        builder.AddAttribute(49, "style", "text-align:right;");
        builder.AddContent(50, Ext.ToMonthName(InitialDate.AddMonths(1)) + " " + InitialDate.AddMonths(1).Year.ToString());
        builder.CloseElement();
        //
        builder.OpenElement(51, "div");
        builder.AddAttribute(52, "class", "zenbenorRightChevron");
        builder.OpenElement(53, "span");
        builder.AddAttribute(54, "role", "button");
        builder.AddAttribute(55, "class", "fal fa-chevron-right prevNextMonth");
        builder.AddAttribute(56, "title", "Next month");
        builder.AddAttribute(57, "aria-label", "Select to go to the next month");
        builder.AddAttribute(58, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, NextMonth));
        builder.CloseElement();
        builder.CloseElement();
        //Month one
        builder.OpenElement(59, "div");
        builder.AddAttribute(60, "class", "zenbenorDatePickerCalWrapper zenbenorCalOne");
        builder.AddAttribute(61, "role", "dialog");
        builder.AddAttribute(62, "aria-modal", "true");
        builder.AddAttribute(63, "aria-live", "polite");
        builder.AddElementReferenceCapture(64, value => _pickerDiv = value);
        builder.AddMarkupContent(65, "<div>M</div><div>T</div><div>W</div><div>T</div><div>F</div><div>S</div><div>S</div>");
        // foreach gives each iteration its own dt, so every button's lambdas refer to their own
        // cell.
        foreach (var dt in MonthOneDates)
        {
            builder.OpenElement(66, "button");
            builder.AddAttribute(67, "aria-label", Ext.ToAriaLabel(dt.Date));
            // DateClasses covers inactive cells and the partial-range preview; ShowAsSelected adds
            // the hover class for a complete range.
            builder.AddAttribute(68, "class", DateClasses(dt) + " " + (dt.ShowAsSelected(FromDate, ToDate) ? "zenbenorDatePickerHover" : ""));
            builder.AddAttribute(69, "id", dt.UID);
            // Default browser handling is blocked for every key, including Tab and the arrow keys,
            // except on the first day of month one and the last of month two, so that Shift+Tab
            // and Tab there leave the grid. Focus otherwise moves only through OnKeyDown's setFocus.
            builder.AddEventPreventDefaultAttribute(70, "onkeydown", dt != MonthOneDates[0]);
            builder.AddAttribute(71, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => PickDate(dt.Date)));
            builder.AddAttribute(72, "onmouseover", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs e) => OnDateHover(e, dt.Date)));
            builder.AddAttribute(73, "role", "button");
            builder.AddAttribute(74, "onfocus", EventCallback.Factory.Create<FocusEventArgs>(this, (FocusEventArgs e) => OnDateFocus(e, dt.Date)));
            builder.AddAttribute(75, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, (KeyboardEventArgs e) => OnKeyDown(e, dt)));
            builder.AddContent(76, dt.Date.Day);
            builder.CloseElement();
        }
        builder.CloseElement();
        //Month two
        builder.OpenElement(77, "div");
        builder.AddAttribute(78, "class", "zenbenorDatePickerCalWrapper zenbenorCalTwo");
        builder.AddAttribute(79, "role", "dialog");
        builder.AddAttribute(80, "aria-modal", "true");
        builder.AddAttribute(81, "aria-live", "polite");
        builder.AddElementReferenceCapture(82, value => _pickerDiv = value);
        builder.AddMarkupContent(83, "<div>M</div><div>T</div><div>W</div><div>T</div><div>F</div><div>S</div><div>S</div>");
        foreach (var dt in MonthTwoDates)
        {
            builder.OpenElement(84, "button");
            builder.AddAttribute(85, "aria-label", Ext.ToAriaLabel(dt.Date));
            builder.AddAttribute(86, "class", DateClasses(dt) + " " + (dt.ShowAsSelected(FromDate, ToDate) ? "zenbenorDatePickerHover" : ""));
            builder.AddAttribute(87, "id", dt.UID);
            // For month two, default key handling stays on only for its last cell, so Tab there
            // leaves the grid.
            builder.AddEventPreventDefaultAttribute(88, "onkeydown", dt != MonthTwoDates[^1]);
            builder.AddAttribute(89, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => PickDate(dt.Date)));
            builder.AddAttribute(90, "onmouseover", EventCallback.Factory.Create<MouseEventArgs>(this, (MouseEventArgs e) => OnDateHover(e, dt.Date)));
            builder.AddAttribute(91, "role", "button");
            builder.AddAttribute(92, "onfocus", EventCallback.Factory.Create<FocusEventArgs>(this, (FocusEventArgs e) => OnDateFocus(e, dt.Date)));
            builder.AddAttribute(93, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, (KeyboardEventArgs e) => OnKeyDown(e, dt)));
            builder.AddContent(94, dt.Date.Day);
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
    }
    #endregion
}
