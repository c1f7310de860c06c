using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using ZENBENOR.Client.Shared;

namespace ZENBENOR.Client.Pages.Bookings.BookingManagement
{
    /// <summary>
    /// Shortcuts the booking panels use: the layout as Base, the API, and the spinner and message
    /// helpers. (Base itself cannot hold a member named Base.)
    /// </summary>
    public abstract class PanelBase : ComponentBase
    {
        [Inject] private Functions.ZENBENOR Service { get; set; }

        protected ILayout Base => Service.Base;

        protected global::ZENBENOR.Client.API.API API => Service.API;

        protected void DisplayLoadingSpinner() => Base.DisplayLoadingSpinner();

        protected void CloseLoadingSpinner() => Base.CloseLoadingSpinner();

        protected void ShowErrorMessage() => Base.ShowErrorMessage();

        protected void ShowErrorMessage(string message) => Base.ShowErrorMessage(message);

        protected void ShowMessageBox(string message) => Base.ShowMessageBox(message);

        protected Task DisplaySaved() => Base.DisplaySaved();
    }
}
