// Stands in for the product's API server: the old landing page's bookings under api/landing/.
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ZENBENOR.Shared.API.Landing;
using ZENBENOR.Shared.Models;

namespace ZENBENOR.Server.Controllers;

[Route("api/landing")]
public class LandingController(ORADB db) : ApiBase(db)
{
    /// <summary>One page (Index counts pages) of the bookings, newest first, with customer, vehicle and status.</summary>
    [HttpPost("GetLandingPage")]
    public APIRespGetLandingPage GetLandingPage([FromBody] APIReqGetLandingPage req)
    {
        var resp = new APIRespGetLandingPage();
        if (!SignedIn(resp)) return resp;
        resp.TotalRecords = Db.Bookings.Count();
        resp.Bookings = Db.Bookings.AsNoTracking().Include(x => x.Customer).Include(x => x.Vehicle).Include(x => x.Status)
            .OrderByDescending(x => x.CreatedStamp).ThenByDescending(x => x.Id).Skip(req.Index * req.Take).Take(req.Take).ToList();
        return Done(resp);
    }
}
