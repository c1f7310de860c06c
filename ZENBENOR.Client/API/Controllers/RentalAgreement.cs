/*
 * Client for api/rentalagreement/: it checks a booking by reference, date of birth and postcode,
 * submits consent with first name and surname, and gets the rental agreement file ID.
 */
using Microsoft.AspNetCore.Components;
using ZENBENOR.Client.Functions;
using ZENBENOR.Shared;
using ZENBENOR.Shared.API;
using ZENBENOR.Shared.API.RentalAgreement;
using ZENBENOR.Shared.Functions;

namespace ZENBENOR.Client.API.Controllers;

public class RentalAgreement : CBase
{
    public RentalAgreement(HttpClient client, string authToken, AuthStateProvider auth, NavigationManager nav) : base(client, authToken, "api/rentalagreement/", auth, nav)
	{

	}

	public async Task<APIRespRentalAgreementLogin> CheckBooking(ModelRentalAgreementLogin model)
	{
		var result = new APIRespRentalAgreementLogin();
		try {
			// A null DOB throws at .Value before any request is sent; the catch only logs it, so
			// Outcome and Error keep their earlier values and an empty response is returned.
			var bodyData = new APIReqRentalAgreementLogin() { Reference = model.Reference, DOB = model.DOB!.Value, Postcode = model.Postcode };
			result = await PostAsync<APIRespRentalAgreementLogin>(bodyData, "RentalAgreementLogin");
		}
		catch (Exception ex)
		{
			ex.Log();
		}
		return result;
	}

	public async Task<ResponseBase> SubmitConsent(ModelRentalAgreement model)
	{
		var result = new ResponseBase();
		try {
			var bodyData = new APIReqSubmitConsent() { Consent = model.GivenConsent, FirstName = model.FirstName, Surname = model.Surname };
			result = await PostAsync<ResponseBase>(bodyData, "SubmitConsent");
		}
		catch (Exception ex) {
			ex.Log();
		}
		return result;
	}

	public async Task<int> GetRentalAgreementFileID()
	{
		int result = 0;
		try {
			var response = await GetAsync<APIRespGetRentalAgreementFileID>("GetRentalAgreementFileID");
			// 0 when the reply is null, because the access throws and is only logged.
			result = response.FileID;
		}
		catch (Exception ex) { 
			ex.Log();
		}
		return result;
	}
}
