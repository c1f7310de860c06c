/*
 * Client for api/emailaddressbook/ that fetches the address book entries for one EmailUses value.
 */
using Microsoft.AspNetCore.Components;
using ZENBENOR.Client.Functions;
using ZENBENOR.Shared;
using ZENBENOR.Shared.API.EmailAddressBookMethods;
using ZENBENOR.Shared.Functions;
using ZENBENOR.Shared.Models;

namespace ZENBENOR.Client.API.Controllers;

public class EmailAddressBook : CBase
{
    public EmailAddressBook(HttpClient client, string authToken, AuthStateProvider auth, NavigationManager nav) : base(client, authToken, "api/emailaddressbook/", auth, nav)
	{

	}

	public async Task<List<ZENBENOR.Shared.Models.EmailAddressBook>> GetEmails(Enums.EmailUses emailUses)
	{
		var results = new List<ZENBENOR.Shared.Models.EmailAddressBook>();
		var bodyData = new APIReqGetEmailAddresses() { emailUses = emailUses };
		var response = await PostAsync<APIRespGetEmailAddresses>(bodyData, "GetEmailAddresses");
		// Any outcome other than Ok leaves the empty list; response.Outcome is the same value
		// CBase copied into its own Outcome.
		if (response.Outcome == Enums.APIResponse.Ok) {
			results = response.EmailAddresses;
		}
		return results;
	}
}
