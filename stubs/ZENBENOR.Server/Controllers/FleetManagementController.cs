// Stands in for the product's API server: the fleet list under api/fleetmanagement/.
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ZENBENOR.Shared.API.FleetManagement;
using ZENBENOR.Shared.Models;

namespace ZENBENOR.Server.Controllers;

[Route("api/fleetmanagement")]
public class FleetManagementController(ORADB db) : ApiBase(db)
{
    /// <summary>The vehicles with their branch, leaving out vehicles 2, 3 and 4, which stand for the vehicle types.</summary>
    internal static IQueryable<Vehicle> Fleet(ORADB db) => db.Vehicles.AsNoTracking().Include(x => x.CurrentBranch).Where(x => x.Id != 2 && x.Id != 3 && x.Id != 4).OrderBy(x => x.Id);

    /// <summary>One page (Index counts pages) of the fleet, each vehicle with its type and its rates, newest first.</summary>
    [HttpPost("GetFleetLandingPage")]
    public APIRespGetFleetLandingPage GetFleetLandingPage([FromBody] APIReqGetFleetLandingPage req)
    {
        var resp = new APIRespGetFleetLandingPage();
        if (!SignedIn(resp)) return resp;
        resp.Total = Fleet(Db).Count();
        resp.Vehicles = Fleet(Db).Include(x => x.VehicleType).Include(x => x.VehicleRates.OrderByDescending(r => r.InceptionDate)).Skip(req.Index * req.Take).Take(req.Take).ToList();
        return Done(resp);
    }
}
