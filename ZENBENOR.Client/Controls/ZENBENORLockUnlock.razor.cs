using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;

namespace ZENBENOR.Client.Controls
{
    public partial class ZENBENORLockUnlock
    {
        /// <summary>
        /// Callers bind it to the IsReadOnly of the input beside the padlock.
        /// </summary>
        [Parameter]
        public bool Locked { get; set; }

        [Parameter]
        public EventCallback<bool> LockedChanged { get; set; }

        private async Task Toggle()
        {
            Locked = !Locked;
            await LockedChanged.InvokeAsync(Locked);
        }
    }
}
