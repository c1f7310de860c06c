using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;

namespace ZENBENOR.Client.Controls
{
    public partial class ZENBENORCheckbox
    {
        [Parameter]
        public bool Value { get; set; }

        [Parameter]
        public EventCallback<bool> ValueChanged { get; set; }

        /// <summary>
        /// Null shows unticked, and the first tick makes it true.
        /// </summary>
        [Parameter]
        public bool? NullableValue { get; set; }

        [Parameter]
        public EventCallback<bool?> NullableValueChanged { get; set; }

        /// <summary>
        /// Raises both changed callbacks; a caller binds one pair.
        /// </summary>
        private async Task Pick(ChangeEventArgs e)
        {
            bool value = (bool)e.Value;
            await ValueChanged.InvokeAsync(value);
            await NullableValueChanged.InvokeAsync(value);
        }
    }
}
