/*
 * Client for the api/calview/ endpoints that fetches calendar data for one year and month.
 */
using Microsoft.AspNetCore.Components;
using Newtonsoft.Json;
using ZENBENOR.Client.Functions;
using ZENBENOR.Shared;
using ZENBENOR.Shared.API.CalView;
using ZENBENOR.Shared.Functions;
using ZENBENOR.Shared.Models;

namespace ZENBENOR.Client.API.Controllers;

public class CalView : CBase
{
    public CalView(HttpClient client, string authToken, AuthStateProvider auth, NavigationManager nav) : base(client, authToken, "api/calview/", auth, nav)
	{

	}

	public async Task<List<ModelCalanderData>> GetCalViewDataAsync(int year, int month)
	{
		var results = new List<ModelCalanderData>();
		try
		{
			var bodyData = new APIReqGetCalViewData { Year = year, Month = month };
			var response = await PostAsync<APIRespGetCalViewData>(bodyData, "GetCalViewData");
			// If PostAsync returned null, this access throws and the catch logs it, so the method
			// returns the empty list it started with.
			results = response.Data;
		}
		catch (Exception ex)
		{
			LogError(ex);
		}
		return results;
	}

}
