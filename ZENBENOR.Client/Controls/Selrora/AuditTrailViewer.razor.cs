/*
 * Blazor component that, when LoadAndShow is called, fetches the audit trail for the cascaded
 * BookingID, then sets ShowModal and re-renders.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using ZENBENOR.Shared.Models;

namespace ZENBENOR.Client.Controls.Selrora;

[Authorize]
public partial class AuditTrailViewer : ComponentBase
{
    #region Injects

    [Inject]
    private Functions.ZENBENOR ZENBENOR { get; set; }

    #endregion

    #region Parameters

    [CascadingParameter]
    public int BookingID { get; set; }

    #endregion

    #region Private Parameters

    private bool ShowModal { get; set; }

    private List<AuditTrail> AuditTrails { get; set; } = new();

    #endregion

    protected async override Task OnInitializedAsync()
    {
        await ZENBENOR.Base.Init();
    }

    public async Task LoadAndShow()
    {
        ZENBENOR.Base.DisplayLoadingSpinner();
        try
        {
            AuditTrails = await ZENBENOR.API.ActionBar.GetAuditTrailAsync(BookingID);
        }
        catch (Exception)
        {
            ZENBENOR.Base.ShowErrorMessage();
        }
        finally
        {
            ZENBENOR.Base.CloseLoadingSpinner();
            // Set in finally, so the modal opens even when the fetch fails; AuditTrails then keeps
            // its earlier list, which is empty on first use.
            ShowModal = true;
        }
        // Forces a render, since a caller outside the component's own event handlers would not
        // trigger one.
        StateHasChanged();
    }
}
