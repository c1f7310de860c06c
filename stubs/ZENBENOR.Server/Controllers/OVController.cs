// Stands in for the product's API server: option values and staff names under api/ov/.
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ZENBENOR.Shared.API.OV;
using ZENBENOR.Shared.Models;

namespace ZENBENOR.Server.Controllers;

[Route("api/ov")]
public class OVController(ORADB db) : ApiBase(db)
{
    [HttpPost("GetOptionValues")]
    public APIRespGetOptionValues GetOptionValues([FromBody] APIReqGetOptionValues req)
    {
        var resp = new APIRespGetOptionValues();
        if (!SignedIn(resp)) return resp;
        var names = req.OptionsWanted ?? new();
        resp.OptionValues = Db.OptionValues.AsNoTracking().Where(x => names.Contains(x.OptionName)).OrderBy(x => x.Id).ToList();
        return Done(resp);
    }

    [HttpGet("GetUsernames")]
    public APIRespGetUsernames GetUsernames()
    {
        var resp = new APIRespGetUsernames();
        if (!SignedIn(resp)) return resp;
        resp.logins = Db.Logins.OrderBy(x => x.DisplayName).Select(x => new Login { Id = x.Id, Username = x.Username, DisplayName = x.DisplayName }).ToList();
        return Done(resp);
    }
}
