/*
 * Wraps the vehicle endpoints under api/vehicles/. One call fetches the vehicle list, and another
 * sends a vehicle with its rate to be added or edited. Both catch and log exceptions instead of
 * throwing, returning an empty list or false.
 */
using System.Collections.Generic;
using ZENBENOR.Shared.API.Vehicles;
using ZENBENOR.Shared.Models;
using ZENBENOR.Client.Functions;
using static ZENBENOR.Shared.Functions.Enums;

namespace ZENBENOR.Client.API.Controllers
{
    public class Vehicles : CBase
    {
        public Vehicles(HttpClient client, string authToken, AuthStateProvider auth, Microsoft.AspNetCore.Components.NavigationManager nav) : base(client, authToken, "api/vehicles/", auth, nav)
        {
        }
        public async Task<List<Vehicle>> GetVehiclesAsync()
        {
            var results = new List<Vehicle>();
            try
            {
                var resp = await this.GetAsync<APIRespGetVehicles>("GetVehicles");
                results = resp.Vehicles;
            }
            catch (Exception ex)
            {
                LogError(ex);
                // Callers get an empty list rather than an exception when the request fails.
                results = new List<Vehicle>();
            }
            return results;
        }
        public async Task<bool> AddEditVehicleAsync(Vehicle vehicle, VehicleRate rate)
        {
            var results = false;
            try
            {
                // A null rate is replaced by a new VehicleRate, so the request always carries a
                // rate object.
                var req = new APIReqAddEditVehicle { Vehicle = vehicle, Rate = rate == null ? new VehicleRate() : rate };
                await PostAsync(req, "AddEditVehicle");
                // True only when the inherited Outcome, read after the post, is OK.
                results = Outcome == APIResponse.OK;
            }
            catch (Exception ex)
            {
                LogError(ex);
                results = false;
            }
            return results;
        }
    }
}
