// Stands in for the product's API server: the one call of api/enquiry/ that the firm's public
// enquiry form makes. The form itself is on the public site, not here.
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.SignalR;
using ZENBENOR.Shared.API;
using ZENBENOR.Shared.API.Enquiry;
using ZENBENOR.Shared.Models;

namespace ZENBENOR.Server.Controllers;

[Route("api/enquiry")]
public class EnquiryController(ORADB db, IHubContext<BookingHub> hub) : ApiBase(db)
{
    /// <summary>Sent by the public, so no session: the enquiry waits under Initial Contact until it is closed or booked.</summary>
    [HttpPost("SubmitEnquiry")]
    public async Task<ResponseBase> SubmitEnquiry([FromBody] APIReqSubmitEnquiry req)
    {
        req.Enquiry.Stamp = DateTime.Now;
        Db.Enquiries.Add(req.Enquiry);
        Db.SaveChanges();
        await hub.Clients.All.SendAsync("NewEnquiry");
        return Done(new ResponseBase());
    }
}
