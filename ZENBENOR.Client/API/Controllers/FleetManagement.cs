/*
 * Client for api/fleetmanagement/ that fetches a paged landing page and the fleet bookings from a
 * start date.
 */
using Microsoft.AspNetCore.Components;
using ZENBENOR.Client.Functions;
using ZENBENOR.Shared;
using ZENBENOR.Shared.API.FleetManagement;
using ZENBENOR.Shared.Functions;
using ZENBENOR.Shared.Models;

namespace ZENBENOR.Client.API.Controllers;

public class FleetManagement : CBase
{
	public FleetManagement(HttpClient client, string authToken, AuthStateProvider auth, NavigationManager nav) : base(client, authToken, "api/fleetmanagement/", auth, nav)
	{

	}

	public async Task<APIRespGetFleetLandingPage> GetFleetLandingPageAsync(int index, int take)
	{
		var results = new APIRespGetFleetLandingPage();
		try
		{
			var bodyData = new APIReqGetFleetLandingPage { Index = index, Take = take };
			// On failure PostAsync returns null, which replaces the pre-built response, so callers
			// receive null rather than an empty object.
			results = await PostAsync<APIRespGetFleetLandingPage>(bodyData, "GetFleetLandingPage");
		}
		catch (Exception ex)
		{
			LogError(ex);
		}
		return results;
	}

	public async Task<List<ModelVehicleManager>> GetFleetBookingsAsync(DateOnly? startDate = null)
	{
		var results = new List<ModelVehicleManager>();
		try
		{
			// A null startDate means today, taken from the local clock through ToDateOnly.
			var bodyData = new APIReqGetFleetBookings() { StartDate = startDate != null ? startDate.Value : DateTime.Now.ToDateOnly() };
			var response = await PostAsync<APIRespGetFleetBookings>(bodyData, "GetFleetBookings");
			// A null reply throws here and the catch leaves the empty list in place.
			results = response.Fleet;
		}
		catch (Exception ex)
		{
			LogError(ex);
		}
		return results;
	}
}
