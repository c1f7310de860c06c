/*
 * Client for api/geo/: it runs an address search, starts an autocomplete for a search term and
 * fetches one address by string ID. Each method falls back to a fresh default object when the
 * reply is missing.
 */
using Microsoft.AspNetCore.Components;
using ZENBENOR.Client.Functions;
using ZENBENOR.Shared;
using ZENBENOR.Shared.API.Geo;
using ZENBENOR.Shared.Functions;

namespace ZENBENOR.Client.API.Controllers;

public class Geo : CBase
{
    /// <summary>
    /// Like Enquiry, this constructor takes auth before authToken.
    /// </summary>
    public Geo(HttpClient client, AuthStateProvider auth, string authToken, NavigationManager nav) : base(client, authToken, "api/geo/", auth, nav)
	{

	}

	public async Task<List<ModelAddressSearch>> PerformSearchAsync(string searchTerm)
	{
		var results = new List<ModelAddressSearch>();
		try
		{
			var bodyData = new APIReqPerformSearch { SearchTerm = searchTerm };
			var response = await PostAsync<APIRespPerformSearch>(bodyData, "PerformSearch");
			// A null reply throws on this access and the catch keeps the new list, while a reply
			// with null Data returns null; BeginAutoCompleteAsync and GetAddressAsync follow the
			// same pattern.
			results = response.Data;
		}
		catch (Exception ex)
		{
			LogError(ex);
		}
		return results;
	}

	public async Task<ModelAddressAutoComplete> BeginAutoCompleteAsync(string searchTerm)
	{
		var results = new ModelAddressAutoComplete();
		try
		{
			var bodyData = new APIReqBeginAutoComplete { SearchTerm = searchTerm };
			var response = await PostAsync<APIRespBeginAutoComplete>(bodyData, "BeginAutoComplete");
			results = response.Data;
		}
		catch (Exception ex)
		{
			LogError(ex);
		}
		return results;
	}

	public async Task<ModelAutoCompleteSelection> GetAddressAsync(string id)
	{
		var results = new ModelAutoCompleteSelection();
		try
		{
			var bodyData = new APIReqGetAddress { ID = id };
			var response = await PostAsync<APIRespGetAddress>(bodyData, "GetAddress");
			results = response.Address;
		}
		catch (Exception ex)
		{
			LogError(ex);
		}
		return results;
	}

}
