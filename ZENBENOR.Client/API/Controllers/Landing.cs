/*
 * Client for api/landing/ that fetches one page of landing-page data from a start index and a
 * count to take.
 */
using Microsoft.AspNetCore.Components;
using ZENBENOR.Client.Functions;
using ZENBENOR.Shared;
using ZENBENOR.Shared.API.Landing;
using ZENBENOR.Shared.Functions;

namespace ZENBENOR.Client.API.Controllers;

public class Landing : CBase
{
    public Landing(HttpClient client, string authToken, AuthStateProvider auth, NavigationManager nav) : base(client, authToken, "api/landing/", auth, nav)
	{

	}

	public async Task<APIRespGetLandingPage> GetLandingPageAsync(int index, int take)
	{
		var results = new APIRespGetLandingPage();
		try
		{
			var bodyData = new APIReqGetLandingPage { Index = index, Take = take };
			// PostAsync returns null on failure and replaces the pre-built response, so callers
			// get null in that case.
			results = await PostAsync<APIRespGetLandingPage>(bodyData, "GetLandingPage");
		}
		catch (Exception ex)
		{
			LogError(ex);
		}
		return results;
	}
}
