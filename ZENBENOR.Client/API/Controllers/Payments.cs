/*
 * Client for api/payments/: it fetches a key string by GET, then takes a payment, authorises a
 * card or repeats a payment by POST. Each call returns a transaction ID, or an empty string when
 * the reply is missing. The three payment calls clear PaymentErrors before sending and collect
 * their messages there.
 */
using Microsoft.AspNetCore.Components;
using ZENBENOR.Client.Functions;
using ZENBENOR.Shared.API.Payments;
using ZENBENOR.Shared.Functions;
using ZENBENOR.Shared.Models;
using ZENBENOR.Shared.Opayo.Models;

namespace ZENBENOR.Client.API.Controllers;


public class Payments : CBase
{
	/// <summary>
	/// Holds messages from the latest payment call; it may be replaced by a new list rather than
	/// changed in place.
	/// </summary>
	public List<string> PaymentErrors { get; private set; } = new List<string>();
	public Payments(HttpClient client, string authToken, AuthStateProvider auth, NavigationManager nav) : base(client, authToken, "api/payments/", auth, nav)
	{

	}

	public async Task<string> GetMSKAsync()
	{
		string results = "";
		try {
            var response = await GetAsync<APIRespGetMSK>("GetMSK");
            // A null reply throws here and the catch leaves the empty string.
            results = response.MSK;
        }
		catch (Exception ex) {
			LogError(ex);
		}
		return results;
	}

	public async Task<string> TakePaymentAsync(string cardID, string msk, double amount, string description, OPayoCustomerInfo customer)
	{
		string results = "";
		PaymentErrors.Clear();
		try {
			var bodyData = new APIReqTakePayment() { CardID = cardID, MSK = msk, Amount = amount, Description = description, CustomerInfo = customer };
			var response = await PostAsync<APIRespTakePayment>(bodyData, "TakePayment");
			// A null reply throws here and skips the error handling below, so PaymentErrors stays
			// empty and an empty string is returned.
			results = response.TransactionID;
			if (Outcome != Enums.APIResponse.Ok) {
				// On a non-Ok Outcome the list is replaced by the server's errors, or by a new
				// empty list when those are null, so a reference a caller held to the old list no
				// longer follows it.
				PaymentErrors = response.Errors ?? new List<string>();
			} 
			if (PaymentErrors == null || !PaymentErrors.Any()) {
				PaymentErrors.Add("Unable to take payment");
			}
        }
		catch (Exception ex) {
			LogError(ex);
        }
        return results;
    }

	public async Task<string> AuthCardAsync(string cardID, string msk, double amount, OPayoCustomerInfo customer)
	{
        string results = "";
        PaymentErrors.Clear();
        try {
            var bodyData = new APIReqAuthCard() { CardID = cardID, MSK = msk, Amount = amount, Customer = customer };
            var response = await PostAsync<APIRespAuthCard>(bodyData, "AuthCard");
            // Same handling as TakePaymentAsync, with its own generic message.
            results = response.TransactionID;
            if (Outcome != Enums.APIResponse.Ok)
            {
                PaymentErrors = response.Errors ?? new List<string>();
            }
            if (PaymentErrors == null || !PaymentErrors.Any())
            {
                PaymentErrors.Add("Unable to authorise card");
            }
        }
        catch (Exception ex)
        {
            LogError(ex);
        }
        return results;
    }


	public async Task<string> RepeatPaymentAsync(string transactionID, string paymentDescription, double amount)
	{
        string results = "";
        PaymentErrors.Clear();
        try {
            var bodyData = new APIReqRepeatPayment() {  TransactionID = transactionID, PaymentDescription = paymentDescription, Amount = amount };
            var response = await PostAsync<APIRespRepeatPayment>(bodyData, "RepeatPayment");
            results = response.TransactionID;
            if (Outcome != Enums.APIResponse.Ok)
            {
                PaymentErrors = response.Errors ?? new List<string>();
            }
            if (PaymentErrors == null || !PaymentErrors.Any())
            {
                PaymentErrors.Add("Unable to repeat payment");
            }
        }
        catch (Exception ex) {
			LogError(ex);
        }
		return results;
	}
}
