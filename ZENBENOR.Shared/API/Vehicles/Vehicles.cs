/*
 * Adding or editing a vehicle sends the vehicle together with its rate; the list response starts
 * with an empty Vehicles list.
 */
using ZENBENOR.Shared.Models;

namespace ZENBENOR.Shared.API.Vehicles
{
    public class APIReqAddEditVehicle
    {
        public Vehicle Vehicle { get; set; }
        public VehicleRate Rate { get; set; }
    }

    public class APIRespGetVehicles:ResponseBase
    {
        public List<Vehicle> Vehicles { get; set; } = new List<Vehicle>();
    }
}
