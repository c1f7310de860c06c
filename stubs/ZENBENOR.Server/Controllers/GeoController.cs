// Stands in for the product's API server: address lookup under api/geo/, through the shared
// GetAddress, which the GetAddress settings point at the lookup service (here its stand-in).
using Microsoft.AspNetCore.Mvc;
using ZENBENOR.Shared.API.Geo;
using ZENBENOR.Shared.Functions;
using ZENBENOR.Shared.Models;

namespace ZENBENOR.Server.Controllers;

[Route("api/geo")]
public class GeoController(ORADB db, IConfiguration config) : ApiBase(db)
{
    GetAddress Lookup()
    {
        var s = config.GetSection("GetAddress");
        return new GetAddress(OnThisServer(s["FindURL"]), s["Key"], OnThisServer(s["AutoCompleteURL"]), OnThisServer(s["GetURL"]));
    }

    [HttpPost("PerformSearch")]
    public APIRespPerformSearch PerformSearch([FromBody] APIReqPerformSearch req)
    {
        var resp = new APIRespPerformSearch();
        if (!SignedIn(resp)) return resp;
        var lookup = Lookup();
        lookup.PerformSearch(req.SearchTerm);
        resp.Data = lookup.SearchResults;
        return Done(resp);
    }

    [HttpPost("BeginAutoComplete")]
    public APIRespBeginAutoComplete BeginAutoComplete([FromBody] APIReqBeginAutoComplete req)
    {
        var resp = new APIRespBeginAutoComplete();
        if (!SignedIn(resp)) return resp;
        resp.Data = Lookup().AutoCompleteSearch(req.SearchTerm);
        return Done(resp);
    }

    /// <summary>An address that is not found has no lines to send, so the answer carries none.</summary>
    [HttpPost("GetAddress")]
    public APIRespGetAddress GetAddress([FromBody] APIReqGetAddress req)
    {
        var resp = new APIRespGetAddress();
        if (!SignedIn(resp)) return resp;
        resp.Address = Lookup().GetAddressData(req.ID);
        if (resp.Address.FormattedAddress == null)
        {
            resp.Address = null;
            resp.SetError("Address not found");
            return resp;
        }
        return Done(resp);
    }
}
