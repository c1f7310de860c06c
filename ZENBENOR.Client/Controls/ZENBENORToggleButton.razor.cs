/*
 * Code-behind for a toggle control with two-way bindable Value and LabelText. Each setter stores
 * the new value and raises its change callback only when the value differs. Pressing Enter or
 * NumpadEnter flips Value through that same setter, so keyboard and bound changes notify listeners
 * alike.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

namespace ZENBENOR.Client.Controls
{
    public partial class ZENBENORToggleButton
    {
        private string _uid = Ext.CreateUID(15);
        private string _labelText;
        private bool _value;


        /// <summary>
        /// The text to display next to the toggle
        /// </summary>
        [Parameter]
        public string LabelText
        {
            get => _labelText;
            set
            {
                if (_labelText == value) return;

                _labelText = value;
                LabelTextChanged.InvokeAsync(value);
            }
        }

        [Parameter]
        public EventCallback<string> LabelTextChanged { get; set; }

        /// <summary>
        /// The toggled value
        /// </summary>
        [Parameter]
        public bool Value
        {
            get => _value;
            set
            {
                // The equality guard stops a parent that echoes the value back through
                // ValueChanged from starting another round of callbacks.
                if (_value == value) return;

                _value = value;
                // ValueChanged is raised every time, but ToggleValueChanged only when a handler is
                // attached; neither call is awaited.
                ValueChanged.InvokeAsync(value);
                if (ToggleValueChanged.HasDelegate) ToggleValueChanged.InvokeAsync(value);
            }
        }

        [Parameter]
        public EventCallback<bool> ValueChanged { get; set; }

        [Parameter]
        public EventCallback<bool> ToggleValueChanged { get; set; }

        [Parameter]
        public bool FlagAsInvalid { get; set; }

        /// <summary>
        /// Toggles the value when the Enter key is pressed
        /// </summary>
        /// <param name="e"></param>
        private void HandleKeyDown(KeyboardEventArgs e) 
        {
            // For example, if Value is false, Enter sets it to true and both callbacks receive
            // true.
            if (e.Code == "Enter" || e.Code == "NumpadEnter") Value = !Value;
        }
    }
}
