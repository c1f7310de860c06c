/*
 * Client for api/enquiry/: it sends an enquiry request, fetches enquiry data by GET and submits an
 * Enquiry model, reporting success as a bool.
 */
using Microsoft.AspNetCore.Components;
using ZENBENOR.Client.Functions;
using ZENBENOR.Shared;
using ZENBENOR.Shared.API.Enquiry;
using ZENBENOR.Shared.Functions;

namespace ZENBENOR.Client.API.Controllers;

public class Enquiry : CBase
{
	/// <summary>
	/// Takes auth before authToken, unlike most sibling clients, so positional arguments follow
	/// this order.
	/// </summary>
	public Enquiry(HttpClient client, AuthStateProvider auth, string authToken, NavigationManager nav) : base(client, authToken, "api/enquiry/", auth, nav)
	{
	}

	public async Task<APIRespMakeEnquiry> MakeEnquiryAsync(APIReqMakeEnquiry model)
	{
		var results = new APIRespMakeEnquiry();
		try
		{
			// PostAsync's return overwrites the pre-built response and is null when the call
			// fails; GetEnquiryDataAsync behaves the same way.
			results = await PostAsync<APIRespMakeEnquiry>(model, "MakeEnquiry");
		}
		catch (Exception ex)
		{
			LogError(ex);
		}
		return results;
	}

	public async Task<APIRespGetEnquiryData> GetEnquiryDataAsync()
	{
		var results = new APIRespGetEnquiryData();
		try
		{
			results = await GetAsync<APIRespGetEnquiryData>("GetEnquiryData");
		}
		catch (Exception ex)
		{
			LogError(ex);
		}
		return results;
	}
    public async Task<bool> SubmitEnquiryAsync(ZENBENOR.Shared.Models.Enquiry enquiry)
	{
		var results = false;
		try
		{
			var bodyData = new APIReqSubmitEnquiry() { Enquiry = enquiry };
			await PostAsync(bodyData, "SubmitEnquiry");
			results = Outcome == Enums.APIResponse.Ok;
		}
		catch (Exception ex)
		{
			LogError(ex);
			results = false;
		}
		return results;
	}
}
