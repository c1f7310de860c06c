using System.Collections.Generic;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

namespace ZENBENOR.Client.Controls
{
    public partial class ZENBENORYesNoRadio
    {
        private string _uid = Ext.CreateUID(15);
        /// <summary>
        /// Set while one of Value and NonNullableValue updates the other. The second setter still
        /// stores its own field and raises its callbacks, but does not write back.
        /// </summary>
        private bool _pause;
        private bool? _value;
        private bool _nonNullableValue;


        /// <summary>
        /// Optional parameter: The value to display (in case of a binding in a component that pushes the value up)
        /// </summary>
        [Parameter]
        public bool? Value
        {
            get => _value;
            set
            {
                //Leave if the value hasn't changed
                if (_value == value) return;

                //Else update the value and notify of a change
                //Only update the local values if the pause wasn't called
                //by the change of the non-nullable value
                if (!_pause)
                {
                    _pause = true;
                    _value = value;
                    // A null Value leaves NonNullableValue at its last value; both radios then
                    // render unchecked.
                    if (value.HasValue) NonNullableValue = value.Value;
                    _pause = false;
                }
                ValueChanged.InvokeAsync(value);
                // One pick can raise HandleInput twice. For example, null to Yes raises it once
                // here and once from the NonNullableValue setter.
                if (HandleInput.HasDelegate) HandleInput.InvokeAsync();
            }
        }

        /// <summary>
        /// Optional event parameter: EventCallback of the value to display
        /// </summary>
        [Parameter]
        public EventCallback<bool?> ValueChanged { get; set; }

        /// <summary>
        /// A bool parameter representing the selected value when the nullable bool parameter is to the Yes option (if applicable)
        /// </summary>
        [Parameter]
        public bool NonNullableValue
        {
            get => _nonNullableValue;
            set
            {
                //Leave if the value hasn't changed, showing it if nothing was shown yet
                if (_nonNullableValue == value) { _value = value; return; }

                //Else update the value and notify of a change
                _nonNullableValue = value;
                //Only update the local nullable values if the pause wasn't called
                //by the change of the nullable value
                if (!_pause)
                {
                    _pause = true;
                    // Writes the field directly, so ValueChanged is not raised for this change.
                    _value = value;
                    _pause = false;
                }
                NonNullableValueChanged.InvokeAsync(value);
                if (HandleInput.HasDelegate) HandleInput.InvokeAsync();
            }
        }

        /// <summary>
        /// Change event for the <see cref="NonNullableValue"/> parameter
        /// </summary>
        [Parameter]
        public EventCallback<bool> NonNullableValueChanged { get; set; }

        [Parameter]
        public EventCallback SelectionChanged { get; set; }

        private Dictionary<string, object> YesAttributes
        {
            get
            {
                Dictionary<string, object> attrs = new Dictionary<string, object>();

                if (Value.HasValue)
                {
                    // Null adds nothing, so neither radio is checked.
                    if (Value.Value) attrs.Add("checked", "checked");
                }

                return attrs;
            }
        }

        private Dictionary<string, object> NoAttributes
        {
            get
            {
                Dictionary<string, object> attrs = new Dictionary<string, object>();

                if (Value.HasValue)
                {
                    if (!Value.Value) attrs.Add("checked", "checked");
                }

                return attrs;
            }
        }

        private void PickYes()
        {
            Value = true;
            // Usually a no-op after the line above, but keeps NonNullableValue matching when Value
            // was already true.
            NonNullableValue = true;
            // Fires on every click, even when re-picking the current answer, unlike the change
            // callbacks.
            if (SelectionChanged.HasDelegate) SelectionChanged.InvokeAsync();
        }

        private void PickNo()
        {
            Value = false;
            NonNullableValue = false;
            if (SelectionChanged.HasDelegate) SelectionChanged.InvokeAsync();
        }

        /// <summary>
        /// Toggles the selection when the Enter or Space key is pressed
        /// </summary>
        /// <param name="e"></param>
        private void ToggleSelectionKeyboardInput(KeyboardEventArgs e)
        {
            if (e.Code == "Enter" || e.Code == "Space")
            {
                // Null becomes Yes, and later presses alternate: null, true, false, true.
                Value = Value.HasValue ? !Value.Value : true;
                // Value is never null after the line above.
                NonNullableValue = Value.Value;
                if (SelectionChanged.HasDelegate) SelectionChanged.InvokeAsync();
            }
        }
    }
}
