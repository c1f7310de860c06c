/*
 * Base for booking-management panels: exposes Model and Display as two-way bindable parameters and
 * initialises the injected ZENBENOR service when a panel first initialises.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;

namespace ZENBENOR.Client.Pages.Bookings.BookingManagement
{
    public abstract class Base : PanelBase
    {
        private ModelBooking _model;
        private bool _display;

        [Inject] public Functions.ZENBENOR ZENBENOR { get; set; }

        [Parameter]
        public ModelBooking Model
        {
            get => _model;
            set
            {
                // ModelChanged is raised only when the new value differs by ==, so assigning the
                // same model does not echo back to the parent.
                if (_model == value) return;
                _model = value;
                ModelChanged.InvokeAsync(value);
            }
        }

        [Parameter] public EventCallback<ModelBooking> ModelChanged { get; set; }

        [Parameter]
        public bool Display
        {
            get => _display;
            set
            {
                // Same guard as Model: DisplayChanged fires only on an actual change.
                if (_display == value) return;
                _display = value;
                DisplayChanged.InvokeAsync(value);
            }
        }

        [Parameter] public EventCallback<bool> DisplayChanged { get; set; }

        protected override async Task OnInitializedAsync() { await ZENBENOR.Base.Init(); }
    }
}
