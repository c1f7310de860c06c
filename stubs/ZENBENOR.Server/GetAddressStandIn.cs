// Stands in for the address lookup service (getAddress.io) that the shared GetAddress calls: find
// by postcode, autocomplete and get by id, answered in that service's JSON shapes from the
// made-up UK addresses in addresses.json beside it. The id of an address is its place in the list.
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ZENBENOR.Server;

[Route("standins/getaddress")]
public class GetAddressStandIn(IWebHostEnvironment env) : ControllerBase
{
    static List<JObject> _addresses;
    List<JObject> Addresses => _addresses ??= JsonConvert.DeserializeObject<List<JObject>>(System.IO.File.ReadAllText(Path.Combine(env.ContentRootPath, "addresses.json")));

    static string Squash(string s) => (s ?? "").Replace(" ", "").ToUpper();
    static IEnumerable<string> Parts(JObject a, params string[] names) => names.Select(n => (string)a[n]);

    /// <summary>Each address is the seven parts line_1 to county, joined by ", " even when empty.</summary>
    [HttpGet("find/{postcode}")]
    public IActionResult Find(string postcode)
    {
        var found = Addresses.Where(a => Squash((string)a["postcode"]) == Squash(postcode)).ToList();
        if (found.Count == 0) return NotFound(new { Message = "Postcode not found" });
        return Ok(new { latitude = found[0]["latitude"], longitude = found[0]["longitude"],
            addresses = found.Select(a => string.Join(", ", Parts(a, "line_1", "line_2", "line_3", "line_4", "locality", "town_or_city", "county"))) });
    }

    /// <summary>Matches the term against the postcode's start or anywhere in the address.</summary>
    [HttpGet("autocomplete/{term}")]
    public IActionResult AutoComplete(string term) => Ok(new
    {
        suggestions = Addresses.Select((a, i) => (a, id: i.ToString()))
            .Where(x => Squash((string)x.a["postcode"]).StartsWith(Squash(term)) || string.Join(" ", Parts(x.a, "line_1", "line_2", "line_3", "locality", "town_or_city")).Contains(term, StringComparison.OrdinalIgnoreCase))
            .Select(x => new { address = string.Join(", ", Parts(x.a, "line_1", "line_2", "town_or_city", "postcode").Where(s => s != "")), url = "/get/" + x.id, x.id })
    });

    /// <summary>formatted_address holds line_1, line_2, line_3 (or the locality), town and county.</summary>
    [HttpGet("get/{id:int}")]
    public IActionResult Get(int id)
    {
        if (id < 0 || id >= Addresses.Count) return NotFound(new { Message = "Address not found" });
        var a = (JObject)Addresses[id].DeepClone();
        var line3 = (string)a["line_3"];
        a["formatted_address"] = new JArray(a["line_1"], a["line_2"], line3 == "" ? a["locality"] : line3, a["town_or_city"], a["county"]);
        return Ok(a);
    }
}
