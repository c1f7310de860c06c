using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;

namespace ZENBENOR.Client.Controls
{
    public partial class ZENBENORIconToggle
    {
        [Parameter]
        public bool Value { get; set; }

        [Parameter]
        public EventCallback<bool> ValueChanged { get; set; }

        /// <summary>
        /// The icon's classes, set by callers as "class".
        /// </summary>
        [Parameter]
        public string Class { get; set; }

        /// <summary>
        /// HandleInput follows ValueChanged, so its handler reads the new value.
        /// </summary>
        private async Task Toggle()
        {
            Value = !Value;
            await ValueChanged.InvokeAsync(Value);
            await HandleInput.InvokeAsync();
        }
    }
}
