// Stands in for the Opayo Pi card-payment gateway that the shared OPayo and the card payment form
// call: merchant session keys, card identifiers and transactions. It is a billing stand-in that
// takes no money: every payment and card authorisation is answered declined and unpaid, unless a
// test's own call sets Accept on the Gateway registered with the server's services.
using System.Collections.Concurrent;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json.Linq;

namespace ZENBENOR.Server;

[Route("standins/opayo/api/v1")]
public class OpayoStandIn(OpayoStandIn.Gateway gateway) : ControllerBase
{
    public class Gateway
    {
        public bool Accept;
        public readonly ConcurrentDictionary<string, DateTime> SessionKeys = new();
        public readonly ConcurrentDictionary<string, (string SessionKey, string LastFourDigits)> Cards = new();
        /// <summary>The last four digits of the card of each transaction answered Ok or Registered.</summary>
        public readonly ConcurrentDictionary<string, string> Transactions = new();
    }

    static object Errors(int code, string description) => new { errors = new[] { new { code, description } } };

    bool LiveKey(string key) => key != null && gateway.SessionKeys.TryGetValue(key, out var expiry) && expiry > DateTime.Now;

    /// <summary>A key lasts 400 seconds.</summary>
    [HttpPost("merchant-session-keys")]
    public IActionResult SessionKey()
    {
        var key = Guid.NewGuid().ToString("N").ToUpper();
        var expiry = gateway.SessionKeys[key] = DateTime.Now.AddSeconds(400);
        return StatusCode(201, new { merchantSessionKey = key, expiry });
    }

    /// <summary>The browser sends the card here with the session key as its bearer token.</summary>
    [HttpPost("card-identifiers")]
    public IActionResult CardIdentifier([FromBody] JObject body)
    {
        var key = Request.Headers.Authorization.ToString().Replace("Bearer ", "");
        if (!LiveKey(key)) return Unauthorized(Errors(1002, "The merchant session key is not valid"));
        var number = new string(((string)body["cardDetails"]?["cardNumber"] ?? "").Where(char.IsDigit).ToArray());
        if (number.Length < 12) return UnprocessableEntity(Errors(1004, "The card number is not valid"));
        var id = Guid.NewGuid().ToString().ToUpper();
        gateway.Cards[id] = (key, number[^4..]);
        return StatusCode(201, new { cardIdentifier = id, expiry = DateTime.Now.AddSeconds(400), cardType = "Visa" });
    }

    /// <summary>
    /// Takes a card identifier with the session key it was made under, or for a repeat the id of
    /// an earlier transaction that went through. The answer is declined (NotAuthed) unless Accept
    /// is set, when a payment is Ok and an authentication Registered, with the bank's authorisation
    /// code, which may hold letters as an issuer's can.
    /// </summary>
    [HttpPost("transactions")]
    public IActionResult Transaction([FromBody] JObject body)
    {
        var card = body["paymentMethod"]?["card"];
        var id = (string)card?["cardIdentifier"];
        var type = (string)body["transactionType"];
        string lastFour;
        if (type == "Repeat")
        {
            if (!gateway.Transactions.TryGetValue((string)body["referenceTransactionId"] ?? "", out lastFour))
                return UnprocessableEntity(Errors(1017, "The referenced transaction is not valid"));
        }
        else if (id == null || !gateway.Cards.TryGetValue(id, out var found) || found.SessionKey != (string)card["merchantSessionKey"] || !LiveKey(found.SessionKey))
            return UnprocessableEntity(Errors(1009, "The card identifier or merchant session key is not valid"));
        else lastFour = found.LastFourDigits;
        var status = !gateway.Accept ? "NotAuthed" : type == "Authenticate" ? "Registered" : "Ok";
        var transactionId = Guid.NewGuid().ToString().ToUpper();
        if (gateway.Accept) gateway.Transactions[transactionId] = lastFour;
        return StatusCode(201, new
        {
            transactionId, transactionType = type, status, statusCode = gateway.Accept ? 0 : 2000,
            statusDetail = gateway.Accept ? "The Authorisation was Successful." : "The Authorisation was Declined by the bank.",
            bankAuthorisationCode = gateway.Accept ? "T0412A" : null,
            avsCvcCheck = new { status = "AllMatched", address = "Matched", postalCode = "Matched", securityCode = "Matched" },
            paymentMethod = new { card = new { lastFourDigits = lastFour, cardIdentifier = id } },
            amount = new { totalAmount = (int)body["amount"], saleAmount = (int)body["amount"], surchargeAmount = 0 }, currency = "GBP"
        });
    }
}
