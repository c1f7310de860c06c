// Stands in for the product's API server: the e-mail address book under api/emailaddressbook/.
using Microsoft.AspNetCore.Mvc;
using ZENBENOR.Shared.API.EmailAddressBookMethods;
using ZENBENOR.Shared.Models;

namespace ZENBENOR.Server.Controllers;

[Route("api/emailaddressbook")]
public class EmailAddressBookController(ORADB db) : ApiBase(db)
{
    /// <summary>The addresses kept for one use.</summary>
    [HttpPost("GetEmailAddresses")]
    public APIRespGetEmailAddresses GetEmailAddresses([FromBody] APIReqGetEmailAddresses req)
    {
        var resp = new APIRespGetEmailAddresses();
        if (!SignedIn(resp)) return resp;
        resp.EmailAddresses = Db.EmailAddressBooks.Where(x => x.EmailUseId == (int)req.emailUses).OrderBy(x => x.EmailAddress).ToList();
        return Done(resp);
    }
}
