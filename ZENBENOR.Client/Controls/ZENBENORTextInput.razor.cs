/*
 * Renders a Blazor form field as either a single-line input or a textarea, bound to one of several
 * typed values chosen by InputType. Each typed property stores its value and raises its matching
 * Changed callback only when the new value differs, so a parent's two-way binding does not echo
 * the same value back. BuildRenderTree can wrap the field in an icon group, RenderInput picks the
 * binding, and RenderBoundInput or RenderTextarea emit the element with a binder that writes user
 * edits back through the property setters. The Enter key and icon clicks both pass the string
 * Value to EnterIconClickedEvent.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using ZENBENOR.Client.Components;
using System;
using System.Globalization;

namespace ZENBENOR.Client.Controls;

/// <summary>
/// Custom Text input control.
/// Defaults to 500 char limit.
/// </summary>
[Authorize]

public class ZENBENORTextInput : ZENBENORControlBase
{
    #region Public props

    /// <summary>
    /// Selects which property the rendered element reads and writes; the other typed properties are
    /// left untouched while this style is active.
    /// </summary>
    [Parameter]
    public InputStyle InputType { get; set; } = InputStyle.Text;

    private string _value;
    /// <summary>
    /// The equality check stops a parent that pushes back the value it just received from raising
    /// ValueChanged again. Neither callback is awaited, so the setter returns before an async
    /// handler finishes.
    /// </summary>
    [Parameter]
    public string Value
    {
        get
        {
            return _value;
        }
        set
        {
            if (_value == value)
            {
                return;
            }
            else
            {
                _value = value;
                ValueChanged.InvokeAsync(value);
                // HandleInput is started only after ValueChanged, and only on a real change.
                if(HandleInput.HasDelegate)
                {
                    HandleInput.InvokeAsync(Value);
                }
            }
        }
    }


    [Parameter]
    public EventCallback<string> ValueChanged { get; set; }

    /// <summary>
    /// Emitted as maxlength on both the input and the textarea.
    /// </summary>
    [Parameter]
    public int CharLimit { get; set; } = 500;

    /// <summary>
    /// Read only by the textarea, as its rows attribute.
    /// </summary>
    [Parameter]
    public int Lines { get; set; } = 2;

    private int _intValue;
    /// <summary>
    /// Same pattern as Value, but it raises no HandleInput; used by the Numeric style.
    /// </summary>
    [Parameter]
    public int IntValue
    {
        get
        {
            return _intValue;
        }
        set
        {
            if (_intValue == value)
            {
                return;
            }
            else
            {
                _intValue = value;
                IntValueChanged.InvokeAsync(value);
            }
        }
    }

    [Parameter]
    public EventCallback<int> IntValueChanged { get; set; }

    private decimal _decimalValue;
    [Parameter]
    public decimal DecimalValue
    {
        get
        {
            return _decimalValue;
        }
        set
        {
            if (_decimalValue == value)
            {
                return;
            }
            else
            {
                _decimalValue = value;
                DecimalValueChanged.InvokeAsync(value);
            }
        }
    }

    [Parameter]
    public EventCallback<decimal> DecimalValueChanged { get; set; }

    private int? _nullableInt = null;
    /// <summary>
    /// Nullable comparison treats null as equal to null, so setting null twice raises
    /// NullableIntChanged once.
    /// </summary>
    [Parameter]
    public int? NullableInt
    {
        get
        {
            return _nullableInt;
        }
        set
        {
            if (_nullableInt == value)
            {
                return;
            }
            else
            {
                _nullableInt = value;
                NullableIntChanged.InvokeAsync(value);
            }
        }
    }

    [Parameter]
    public EventCallback<int?> NullableIntChanged { get; set; }

    private decimal? _nullableDecimal = null;
    [Parameter]
    public decimal? NullableDecimal
    {
        get
        {
            return _nullableDecimal;
        }
        set
        {
            if (_nullableDecimal == value)
            {
                return;
            }
            else
            {
                _nullableDecimal = value;
                NullableDecimalChanged.InvokeAsync(value);
            }
        }
    }

    [Parameter]
    public EventCallback<decimal?> NullableDecimalChanged { get; set; }

    [Parameter]
    public string IconClass { get; set; }

    private double _doubleValue = 0;

    /// <summary>
    /// Because NaN never equals itself, assigning NaN passes the check and raises
    /// DoubleValueChanged on every assignment.
    /// </summary>
    [Parameter]
    public double DoubleValue
    {
        get
        {
            return _doubleValue;
        }
        set
        {
            if (_doubleValue == value)
            {
                return;
            }
            else
            {
                _doubleValue = value;
                DoubleValueChanged.InvokeAsync(value);
            }
        }
    }

    [Parameter]
    public EventCallback<double> DoubleValueChanged { get; set; }

    private double? _nullableDoubleValue = null;

    [Parameter]
    public double? NullableDoubleValue
    {
        get
        {
            return _nullableDoubleValue;
        }
        set
        {
            if (_nullableDoubleValue == value)
            {
                return;
            }
            else
            {
                _nullableDoubleValue = value;
                NullableDoubleValueChanged.InvokeAsync(value);
            }
        }
    }

    [Parameter]
    public EventCallback<double?> NullableDoubleValueChanged { get; set; }


    /// <summary>
    /// True for any non-empty IconClass, including whitespace, which switches rendering to the
    /// input-group layout.
    /// </summary>
    private bool ShowIcon
    {
        get
        {
            return !string.IsNullOrEmpty(IconClass);
        }
    }

    [Parameter]
    public EventCallback<string> EnterIconClickedEvent { get; set; }

    #endregion // End Public props


    #region Private Methods

    /// <summary>
    /// Always forwards the string Value, even when a numeric style is bound.
    /// </summary>
    private void SearchIconClicked()
    {
        if (EnterIconClickedEvent.HasDelegate)
        {
            EnterIconClickedEvent.InvokeAsync(Value);
        }
    }

    private void HandleKeyDown(KeyboardEventArgs e)
    {
        // Compares physical key codes, so both the main Enter key and the keypad Enter trigger the
        // event.
        if (e.Code == "Enter" || e.Code == "NumpadEnter")
        {
            if (EnterIconClickedEvent.HasDelegate)
            {
                EnterIconClickedEvent.InvokeAsync(Value);
            }
        }
    }

    /// <summary>
    /// textareaHasRole only affects the textarea; bound inputs always get role textbox.
    /// </summary>
    private void RenderInput(RenderTreeBuilder builder, bool textareaHasRole)
    {
        switch (InputType)
        {
            case InputStyle.Text:
                RenderBoundInput(builder, "text", Value, v => Value = v, null);
                break;
            case InputStyle.Email:
                RenderBoundInput(builder, "email", Value, v => Value = v, null);
                break;
            case InputStyle.Textarea:
                RenderTextarea(builder, textareaHasRole);
                break;
            case InputStyle.Password:
                RenderBoundInput(builder, "password", Value, v => Value = v, null);
                break;
            case InputStyle.Numeric:
                // Invariant culture formats and parses numbers with a period as the decimal point,
                // whatever the user's culture; for example, 1.5 is written as "1.5" rather than
                // "1,5".
                RenderBoundInput(builder, "number", IntValue, v => IntValue = v, CultureInfo.InvariantCulture);
                break;
            case InputStyle.NullableNumeric:
                RenderBoundInput(builder, "number", NullableInt, v => NullableInt = v, CultureInfo.InvariantCulture);
                break;
            case InputStyle.Decimal:
                RenderBoundInput(builder, "number", DecimalValue, v => DecimalValue = v, CultureInfo.InvariantCulture);
                break;
            case InputStyle.NullableDecimal:
                RenderBoundInput(builder, "number", NullableDecimal, v => NullableDecimal = v, CultureInfo.InvariantCulture);
                break;
            case InputStyle.Double:
                RenderBoundInput(builder, "number", DoubleValue, v => DoubleValue = v, CultureInfo.InvariantCulture);
                break;
            case InputStyle.NullableDouble:
                RenderBoundInput(builder, "number", NullableDoubleValue, v => NullableDoubleValue = v, CultureInfo.InvariantCulture);
                break;
        }
    }

    /// <summary>
    /// FormatValue turns value into the attribute string, and CreateBinder parses the typed text
    /// back to T with the same culture before calling setter. SetUpdatesAttributeName tells the
    /// renderer that the input event changes value, so diffing does not overwrite what the user is
    /// typing.
    /// </summary>
    private void RenderBoundInput<T>(RenderTreeBuilder builder, string type, T value, Action<T> setter, CultureInfo culture)
    {
        builder.OpenElement(0, "input");
        builder.AddAttribute(1, "type", type);
        builder.AddAttribute(2, "class", "form-control");
        builder.AddAttribute(3, "placeholder", Placeholder);
        builder.AddAttribute(4, "maxlength", CharLimit);
        builder.AddAttribute(5, "disabled", IsReadOnly);
        builder.AddAttribute(6, "aria-label", AriaLabel);
        builder.AddAttribute(7, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, HandleKeyDown));
        // bool.ToString gives "True" or "False"; lowering the case yields the "true"/"false"
        // values that ARIA expects.
        builder.AddAttribute(8, "aria-required", IsRequired.ToString().ToLower());
        builder.AddAttribute(9, "role", "textbox");
        builder.AddAttribute(10, "tabindex", TabIndex);
        builder.AddAttribute(11, "id", ID);
        builder.AddAttribute(12, "value", BindConverter.FormatValue(value, culture));
        // oninput fires on every keystroke, so the property setter and its callbacks run once per
        // edit.
        builder.AddAttribute(13, "oninput", EventCallback.Factory.CreateBinder(this, setter, value, culture));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
    }

    private void RenderTextarea(RenderTreeBuilder builder, bool hasRole)
    {
        // Sequence numbers 20–32 differ from the input's 0–13, so switching InputType between
        // Textarea and another style lets the renderer tell the two elements apart.
        builder.OpenElement(20, "textarea");
        builder.AddAttribute(21, "class", "form-control");
        builder.AddAttribute(22, "placeholder", Placeholder);
        builder.AddAttribute(23, "maxlength", CharLimit);
        builder.AddAttribute(24, "disabled", IsReadOnly);
        builder.AddAttribute(25, "aria-label", AriaLabel);
        builder.AddAttribute(26, "aria-required", IsRequired.ToString().ToLower());
        builder.AddAttribute(27, "rows", Lines);
        // Skipping sequence 28 is allowed; each attribute only needs a fixed sequence number.
        if (hasRole)
        {
            builder.AddAttribute(28, "role", "textbox");
        }
        builder.AddAttribute(29, "tabindex", TabIndex);
        builder.AddAttribute(30, "id", ID);
        builder.AddAttribute(31, "value", BindConverter.FormatValue(Value, null));
        // Unlike the inputs, the textarea binds on change, so Value updates when the field loses
        // focus rather than per keystroke.
        builder.AddAttribute(32, "onchange", EventCallback.Factory.CreateBinder(this, (string v) => Value = v, Value, null));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
    }

    #endregion // End Private Methods

    /// <summary>
    /// The icon path wraps the field as div &gt; prepend div &gt; span &gt; icon span. It passes
    /// false, so a textarea there gets no role attribute.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (ShowIcon)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "input-group mb-3");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "input-group-prepend");
            builder.OpenElement(4, "span");
            builder.AddAttribute(5, "class", "input-group-text");
            builder.OpenElement(6, "span");
            builder.AddAttribute(7, "class", IconClass);
            // Sequence 10 is reused here out of order; it is still stable on every render.
            builder.AddAttribute(10, "onclick", EventCallback.Factory.Create(this, SearchIconClicked));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            // The regions isolate RenderInput's own sequence numbers, which restart at 0 and 20,
            // from the wrapper's numbers.
            builder.OpenRegion(8);
            RenderInput(builder, false);
            builder.CloseRegion();
            builder.CloseElement();
            return;
        }

        builder.OpenRegion(9);
        RenderInput(builder, true);
        builder.CloseRegion();
    }

    public void OnInputChanged(ChangeEventArgs e)
    {
        // e.Value must be a string; any other payload type throws on this cast.
        // A changed value raises HandleInput in the setter, so only an unchanged one raises it here.
        bool unchanged = Value == (string)e.Value;
        Value = (string)e.Value;

        if (unchanged && HandleInput.HasDelegate)
        {
            HandleInput.InvokeAsync(Value);
        }
    }

    /// <summary>
    /// Text, Password and Email bind the string Value; Numeric and NullableNumeric bind ints,
    /// Decimal and NullableDecimal bind decimals, and Double and NullableDouble bind doubles.
    /// </summary>
    public enum InputStyle
    {
        Text,
        Textarea,
        Password,
        Email,
        Numeric,
        NullableNumeric,
        Decimal,
        NullableDecimal,
        Double,
        NullableDouble
    }


}
