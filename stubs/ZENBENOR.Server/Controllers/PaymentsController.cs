// Stands in for the product's API server: card payments under api/payments/, through the shared
// OPayo, which the Opayo settings point at the payment gateway (here its stand-in).
using Microsoft.AspNetCore.Mvc;
using ZENBENOR.Shared.API.Payments;
using ZENBENOR.Shared.Models;
using ZENBENOR.Shared.Opayo;

namespace ZENBENOR.Server.Controllers;

[Route("api/payments")]
public class PaymentsController(ORADB db, IConfiguration config) : ApiBase(db)
{
    OPayo Gateway()
    {
        var s = config.GetSection("Opayo");
        var opayo = new OPayo(true);
        opayo.Init(s["IntegrationKey"], s["IntegrationPassword"], s["VendorName"], OnThisServer(s["Endpoint"]));
        return opayo;
    }

    [HttpGet("GetMSK")]
    public APIRespGetMSK GetMSK()
    {
        var resp = new APIRespGetMSK();
        if (!SignedIn(resp)) return resp;
        var opayo = Gateway();
        if (!opayo.GenerateMerchantSession())
        {
            resp.SetError("Unable to create session key");
            return resp;
        }
        resp.MSK = opayo.MerchantKey;
        return Done(resp);
    }

    [HttpPost("TakePayment")]
    public APIRespTakePayment TakePayment([FromBody] APIReqTakePayment req)
    {
        var resp = new APIRespTakePayment();
        if (!SignedIn(resp)) return resp;
        var opayo = Gateway();
        if (!opayo.TakePayment(req.CardID, req.MSK, req.Amount, req.Description, req.CustomerInfo, out var errors))
        {
            resp.Errors = errors;
            resp.SetError(errors.FirstOrDefault());
            return resp;
        }
        resp.TransactionID = opayo.LastTransactionID;
        return Done(resp);
    }

    [HttpPost("AuthCard")]
    public APIRespAuthCard AuthCard([FromBody] APIReqAuthCard req)
    {
        var resp = new APIRespAuthCard();
        if (!SignedIn(resp)) return resp;
        var opayo = Gateway();
        if (!opayo.AuthoriseCard(req.CardID, req.MSK, req.Amount, req.Customer, out var errors))
        {
            resp.Errors = errors;
            resp.SetError(errors.FirstOrDefault());
            return resp;
        }
        resp.TransactionID = opayo.LastTransactionID;
        return Done(resp);
    }

    /// <summary>Charges again the card of an earlier transaction.</summary>
    [HttpPost("RepeatPayment")]
    public APIRespRepeatPayment RepeatPayment([FromBody] APIReqRepeatPayment req)
    {
        var resp = new APIRespRepeatPayment();
        if (!SignedIn(resp)) return resp;
        var opayo = Gateway();
        if (!opayo.RepeatPayment(req.TransactionID, req.PaymentDescription, req.Amount, false, out var errors))
        {
            resp.Errors = errors;
            resp.SetError(errors.FirstOrDefault());
            return resp;
        }
        resp.TransactionID = opayo.LastTransactionID;
        return Done(resp);
    }
}
