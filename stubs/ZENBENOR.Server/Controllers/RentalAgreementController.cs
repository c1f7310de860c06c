// Stands in for the product's API server: the customer's rental agreement under
// api/rentalagreement/, on a session of the customer's own (RentalAgreementSession).
using System.Security.Cryptography;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ZENBENOR.Shared.API;
using ZENBENOR.Shared.API.RentalAgreement;
using ZENBENOR.Shared.Models;
using static ZENBENOR.Shared.Functions.Enums;

namespace ZENBENOR.Server.Controllers;

[Route("api/rentalagreement")]
public class RentalAgreementController(ORADB db) : ApiBase(db)
{
    static readonly TimeSpan SessionLength = TimeSpan.FromHours(1);

    static string Plain(string postcode) => (postcode ?? "").Replace(" ", "").ToUpperInvariant();

    /// <summary>The agreement of the bearer's customer session; a missing or expired one is Kicked.</summary>
    RentalAgreement Agreement(ResponseBase resp)
    {
        var agreement = CustomerSession()?.RentalAgreement;
        if (agreement == null) resp.SetSessionError(SessionState.Kicked);
        else resp.SessionState = SessionState.Ok;
        return agreement;
    }

    /// <summary>
    /// The reference is the booking's number; the date of birth and the postcode (in any case or
    /// spacing) must be its customer's. The session opens the booking's latest agreement.
    /// </summary>
    [HttpPost("RentalAgreementLogin")]
    public APIRespRentalAgreementLogin RentalAgreementLogin([FromBody] APIReqRentalAgreementLogin req)
    {
        var resp = new APIRespRentalAgreementLogin();
        var bookingID = int.TryParse(req.Reference?.Trim(), out var id) ? id : 0;
        var customer = Db.Bookings.Where(x => x.Id == bookingID).Select(x => x.Customer).FirstOrDefault();
        var agreementID = Db.RentalAgreements.Where(x => x.BookingId == bookingID).OrderByDescending(x => x.Id).Select(x => x.Id).FirstOrDefault();
        if (customer?.Dob?.Date != req.DOB.Date || Plain(customer.Postcode) != Plain(req.Postcode) || agreementID == 0)
        {
            resp.LoginOutcome = LoginOutcome.Fail;
            resp.SetError("We could not find a rental agreement for these details");
            return resp;
        }
        var session = new RentalAgreementSession { RentalAgreementId = agreementID, SessionId = Convert.ToHexString(RandomNumberGenerator.GetBytes(32)), SessionExpiry = DateTime.Now + SessionLength };
        Db.RentalAgreementSessions.Add(session);
        Db.SaveChanges();
        (resp.SessionID, resp.SessionExpiry, resp.LoginOutcome, resp.SessionState) = (session.SessionId, session.SessionExpiry, LoginOutcome.Ok, SessionState.Ok);
        return Done(resp);
    }

    /// <summary>The file of the agreement's document as it was saved.</summary>
    [HttpGet("GetRentalAgreementFileID")]
    public APIRespGetRentalAgreementFileID GetRentalAgreementFileID()
    {
        var resp = new APIRespGetRentalAgreementFileID();
        if (Agreement(resp) is not { } agreement) return resp;
        resp.FileID = Db.EditableDocs.Where(x => x.Id == agreement.EditableDocId).Select(x => x.FileId).First() ?? 0;
        return Done(resp);
    }

    /// <summary>The names typed stand as the signature, noted on the booking's history.</summary>
    [HttpPost("SubmitConsent")]
    public ResponseBase SubmitConsent([FromBody] APIReqSubmitConsent req)
    {
        var resp = new ResponseBase();
        if (Agreement(resp) is not { } agreement) return resp;
        if (!req.Consent)
        {
            resp.SetError("The agreement has not been accepted");
            return resp;
        }
        (agreement.ClientAgreedStamp, agreement.FullNameTyped) = (DateTime.Now, $"{req.FirstName} {req.Surname}");
        Db.Histories.Add(new History { BookingId = agreement.BookingId, Stamp = agreement.ClientAgreedStamp.Value, HistoryTypeId = (int)HistoryType.Notes, Notes = "Rental agreement agreed by " + System.Net.WebUtility.HtmlEncode(agreement.FullNameTyped) });
        Db.SaveChanges();
        return Done(resp);
    }
}
