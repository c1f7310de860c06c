using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using ZENBENOR.Shared;

namespace ZENBENOR.Client.Controls;

/// <summary>
/// UK address lookup. Typing suggests addresses (api/geo/BeginAutoComplete) and Enter finds every
/// address of a postcode (api/geo/PerformSearch); the picked address is raised through
/// AddressPicked, a suggestion after api/geo/GetAddress has fetched it in full.
/// </summary>
[Authorize]
public class ZENBENORAddressAutoComplete : ComponentBase
{
    [Inject]
    private ZENBENOR.Client.Functions.ZENBENOR ZENBENOR { get; set; }

    [Parameter]
    public EventCallback<ModelAutoCompleteSelection> AddressPicked { get; set; }

    /// <summary>
    /// The staff portal's look (a bordered list under a form-control input); off, the list is
    /// left to the page's own styles.
    /// </summary>
    [Parameter]
    public bool UseAdminPortalStyling { get; set; }

    [Parameter]
    public string AriaLabel { get; set; } = "Address lookup";

    private string _term;
    private List<ModelAddressAutoComplete.ModelAddressAutoCompleteSuggestion> _suggestions = new();
    private List<ModelAddressSearch> _found = new();

    protected override async Task OnInitializedAsync() => await ZENBENOR.Base.Init();

    /// <summary>
    /// Suggestions start from the third character. They are dropped when the user has typed on or
    /// searched the postcode by the time they come back.
    /// </summary>
    private async Task Suggest(string term)
    {
        _term = term;
        _found = new();
        var suggestions = term?.Trim().Length >= 3 ? (await ZENBENOR.API.Geo.BeginAutoCompleteAsync(term)).Suggestions ?? new() : new();
        if (term == _term && !_found.Any()) _suggestions = suggestions;
    }

    private async Task FindPostcode(string postcode)
    {
        var found = await ZENBENOR.API.Geo.PerformSearchAsync(postcode) ?? new();
        _suggestions = new();
        _found = found;
        if (!_found.Any()) ZENBENOR.Base.ShowErrorMessage("No addresses were found for that postcode");
    }

    private async Task PickSuggestion(string id)
    {
        var address = await ZENBENOR.API.Geo.GetAddressAsync(id);
        if (address?.FormattedAddress == null)
        {
            ZENBENOR.Base.ShowErrorMessage();
            return;
        }
        await Picked(address);
    }

    /// <summary>
    /// A found address is given the lookup's five-line shape: lines 1 to 3, town and county.
    /// </summary>
    private async Task PickFound(ModelAddressSearch a) => await Picked(new ModelAutoCompleteSelection
    {
        FormattedAddress = new[] { a.AddressLine1, a.AddressLine2, a.AddressLine3, a.Town, a.County }.Select(x => x?.Trim()).ToList(),
        APIPostcode = a.Postcode
    });

    private async Task Picked(ModelAutoCompleteSelection address)
    {
        _suggestions = new();
        _found = new();
        _term = "";
        await AddressPicked.InvokeAsync(address);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", UseAdminPortalStyling ? "addressLookup adminPortal" : "addressLookup");
        builder.OpenComponent<ZENBENORTextInput>(2);
        builder.AddAttribute(3, "Value", _term);
        builder.AddAttribute(4, "ValueChanged", EventCallback.Factory.Create<string>(this, Suggest));
        builder.AddAttribute(5, "EnterIconClickedEvent", EventCallback.Factory.Create<string>(this, FindPostcode));
        builder.AddAttribute(6, "IconClass", "fas fa-search");
        builder.AddAttribute(7, "Placeholder", "Start typing an address, or a postcode and Enter");
        builder.AddAttribute(8, "AriaLabel", AriaLabel);
        builder.CloseComponent();

        builder.OpenElement(9, "ul");
        builder.AddAttribute(10, "class", UseAdminPortalStyling ? "list-group addressResults" : "addressResults");
        foreach (var s in _suggestions)
        {
            builder.OpenElement(11, "li");
            builder.AddAttribute(12, "class", "list-group-item list-group-item-action");
            builder.AddAttribute(13, "role", "button");
            builder.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => PickSuggestion(s.ID)));
            builder.AddContent(15, s.Address);
            builder.CloseElement();
        }
        foreach (var a in _found)
        {
            builder.OpenElement(16, "li");
            builder.AddAttribute(17, "class", "list-group-item list-group-item-action");
            builder.AddAttribute(18, "role", "button");
            builder.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => PickFound(a)));
            builder.AddContent(20, a.SingleLineAddress + " " + a.Postcode);
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
    }
}
