/*
 * Fleet queries: one takes a start date, and the other pages through vehicles with Index and Take.
 * The landing response returns Total beside the page of Vehicles so a client can size its paging;
 * both response lists start empty.
 */
using ZENBENOR.Shared.Models;

namespace ZENBENOR.Shared.API.FleetManagement
{
    public class APIReqGetFleetBookings
    {
        public DateOnly StartDate { get; set; }
    }

    public class APIReqGetFleetLandingPage
    {
        public int Index { get; set; }
        public int Take { get; set; }
    }

    public class APIRespGetFleetBookings:ResponseBase
    {
        public List<ModelVehicleManager> Fleet { get; set; } = new List<ModelVehicleManager>();
    }

    public class APIRespGetFleetLandingPage : ResponseBase
    {
        public int Total { get; set; }
        public List<Vehicle> Vehicles { get; set; } = new List<Vehicle>();
    }
}
