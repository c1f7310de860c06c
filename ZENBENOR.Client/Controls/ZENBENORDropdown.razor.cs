using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using ZENBENOR.Shared.Models;

namespace ZENBENOR.Client.Controls
{
    public partial class ZENBENORDropdown
    {
        [Parameter]
        public List<OptionValue> Options { get; set; } = new();

        [Parameter]
        public int? Value { get; set; }

        [Parameter]
        public EventCallback<int?> ValueChanged { get; set; }

        [Parameter]
        public int NonNullableValue { get; set; }

        [Parameter]
        public EventCallback<int> NonNullableValueChanged { get; set; }

        /// <summary>
        /// Raised after the changed callbacks, so a handler that reads the bound field sees the pick.
        /// </summary>
        [Parameter]
        public EventCallback SelectionChanged { get; set; }

        /// <summary>
        /// Offers an empty choice, which sets Value to null. Without it a Placeholder shows as a
        /// choice that cannot be picked.
        /// </summary>
        [Parameter]
        public bool AddBlankOption { get; set; }

        /// <summary>
        /// A caller binds Value or NonNullableValue; an unbound NonNullableValue of 0 is not shown,
        /// nor is a null Value or one that no option holds: it shows the empty option, else the
        /// browser would show the first option without it being picked.
        /// </summary>
        private int? Selected => (NonNullableValueChanged.HasDelegate ? NonNullableValue : Value) is int id && Options.Exists(o => o.Id == id) ? id : null;

        private async Task Pick(ChangeEventArgs e)
        {
            int? value = int.TryParse((string)e.Value, out int id) ? id : null;
            await ValueChanged.InvokeAsync(value);
            if (value.HasValue) await NonNullableValueChanged.InvokeAsync(value.Value);
            await HandleInput.InvokeAsync();
            await SelectionChanged.InvokeAsync();
        }
    }
}
