/*
 * Client for the api/selrora/ endpoints covering GDPR log entries, customer details and authorised
 * contacts linked to a booking. Each method builds a request object, posts it through CBase and
 * takes one property from the reply.
 */
using Microsoft.AspNetCore.Components;
using Newtonsoft.Json;
using ZENBENOR.Client.Functions;
using ZENBENOR.Shared;
using ZENBENOR.Shared.API.Selrora;
using ZENBENOR.Shared.Functions;
using ZENBENOR.Shared.Models;

namespace ZENBENOR.Client.API.Controllers;

/// <summary>
/// Client for the api/selrora/ endpoints. Each method turns a failed call into an empty or default
/// result instead of throwing.
/// </summary>
public class Selrora : CBase
{
	public Selrora(HttpClient client, string authToken, AuthStateProvider auth, NavigationManager nav) : base(client, authToken, "api/selrora/", auth, nav)
	{

	}

	public async Task<Gdprlog> SaveGDPRLog(Gdprlog Log)
	{
		var results = new Gdprlog();
		try {
			var bodyData = new APIReqSaveGDPRLog { GDPRLog = Log };
			var response = await PostAsync<APIRespSaveGDPRLog>(bodyData, "saveGDPRlog");
			// Returns the log as the server sent it back; a null reply throws here and the catch
			// substitutes a new Gdprlog.
			results = response.Gdprlog;
		}
		catch (Exception ex) {
			LogError(ex);
			results = new Gdprlog();
		}

		return results;
	}

	public async Task<List<Gdprlog>> GetGDPRLogsForBooking(int BookingID)
	{
		var results = new List<Gdprlog>();
		try {
			var bodyData = new APIReqGetGDPRLogsForBooking() { BookingID = BookingID };
			var response = await PostAsync<APIRespGetGDPRLogsForBooking>(bodyData, "GetGDPRLogsForBooking");
			// Non-Ok outcomes leave the empty list in place.
			if (response.Outcome == Enums.APIResponse.Ok) {
				results = response.Logs;
			}
		}
		catch (Exception ex) {
			LogError(ex);
		}

		return results;
	}

	public async Task<Customer> GetCustomerDetails(int bookingID)
	{
		var results = new Customer();
		try {
			var bodyData = new APIReqGetCustomerDetails() { BookingID = bookingID };
			var response = await PostAsync<APIRespGetCustomerDetails>(bodyData, "GetCustomerDetails");
			results = response.Customer;
		}
		catch (Exception ex) {
			// Only logged, not passed to LogError, so Outcome and Error still hold what PostAsync
			// set, and results stays the new Customer.
			ex.Log();
		}

		return results;
	}

	public async Task<bool> SaveCustomer(Customer customer, int bookingID)
	{
		var results = false;
		try {
			var bodyData = new APIReqSaveCustomer() { Customer = customer, BookingID = bookingID };
			var response = await PostAsync<APIRespSaveCustomer>(bodyData, "SaveCustomer");
			// False on any non-Ok outcome, and also when the reply is null, since that access
			// throws and is only logged.
			results = response.Outcome == Enums.APIResponse.Ok;
		}
		catch (Exception ex) {
			ex.Log();
		}

		return results;
	}

	public async Task<List<AuthorisedContact>> GetAuthContactsAsync(int bookingID)
	{
		var results = new List<AuthorisedContact>();
		try {
			var bodyData = new APIReqGetAuthContacts() { BookingID = bookingID };
			var response = await PostAsync<APIRespGetAuthContacts>(bodyData, "GetAuthContacts");
			// A reply with null Contacts returns null instead of the empty list.
			results = response.Contacts;
		}
		catch (Exception ex) {
			LogError(ex);
		}

		return results;
	}

	public async Task<AuthorisedContact> AddEditAuthContactAsync(AuthorisedContact contact)
	{
		var results = new AuthorisedContact();
		try {
			var bodyData = new APIReqAddEditAuthContact { Contact = contact };
			var response = await PostAsync<APIRespAddEditAuthContact>(bodyData, "AddEditAuthContact");
			// Returns the reply's contact rather than the one passed in; a null reply throws and
			// the catch returns a fresh AuthorisedContact.
			results = response.Contact;
		}
		catch (Exception ex) {
			LogError(ex);
			results = new AuthorisedContact();
		}
		return results;
	}
}
