/*
 * Base for the typed API clients: it sends JSON POSTs or plain GETs through a shared HttpClient to
 * BaseURL plus a method name, and deserializes the reply with Newtonsoft.Json into the caller's
 * type. After each call it copies the reply's Outcome, SessionState and ErrorMessage into its own
 * properties, or sets a generic error when the status, body or reply type does not fit, so callers
 * await a call and then read Outcome. Exceptions are caught here, and the call returns whatever
 * results held by then. A Kicked session state clears the stored token and reloads the app at the
 * root.
 */
using Microsoft.JSInterop;
using Newtonsoft.Json;
using ZENBENOR.Shared.API;
using ZENBENOR.Shared.Functions;
using ZENBENOR.Client.Functions;
using Microsoft.AspNetCore.Components;

namespace ZENBENOR.Client.API.Controllers;

public class CBase
{
    /// <summary>
    /// Relative prefix; "api/calview/" plus "GetCalViewData" gives "api/calview/GetCalViewData",
    /// which HttpClient resolves against its BaseAddress.
    /// </summary>
    public readonly string BaseURL;
    private readonly HttpClient _client;
    /// <summary>
    /// Not readonly because SetAuthToken replaces it, and later requests send the new value.
    /// </summary>
    private string _authToken;
    private readonly NavigationManager _nav;
    private readonly AuthStateProvider _auth;

    /// <summary>
    /// Error, Outcome and SessionOutcome describe only the latest call on this instance, since each
    /// call overwrites them.
    /// </summary>
    public string Error { get; private set; }
    public Enums.APIResponse Outcome { get; private set; }
    public Enums.SessionState SessionOutcome { get; private set; }

    public CBase(HttpClient client, string authToken, string baseURL, AuthStateProvider auth, NavigationManager nav)
    {
        _client = client;
        _authToken = authToken;
        BaseURL = baseURL;
        _auth = auth;
        _nav = nav;
	}

	/// <summary>
	/// Overwrites Error with the generic message even if the server had sent one on this call;
	/// SessionOutcome keeps its previous value.
	/// </summary>
	public void LogError(Exception ex)
	{
		ex.Log();
		Error = "Oops, something went wrong";
		Outcome = Enums.APIResponse.Err;
	}

	/// <summary>
	/// A null or empty argument falls back to the generic message; either way Outcome becomes Err.
	/// </summary>
	public void SetError(string err = null)
	{
		this.Error = (string.IsNullOrEmpty(err) ? "Oops, something went wrong" : err);
		this.Outcome = Enums.APIResponse.Err;
	}

	/// <summary>
	/// Deserializes the reply as ResponseBase only to update Outcome, Error and SessionOutcome; the
	/// body is then discarded.
	/// </summary>
	public async Task PostAsync(object data, string url)
    {
        await this.PostAsync<ResponseBase>(data, url);
    }


    public async Task<T> PostAsync<T>(object data, string url)
    {
        // Stays default(T), which is null for reference types, when the status fails, the body is
        // empty or an exception comes before deserializing.
        T results = default(T);
        try
        {
            if (!string.IsNullOrEmpty(_authToken))
            {
                // Written to the client's default headers, so it also applies to other requests
                // sent through the same HttpClient.
                _client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _authToken);
            }
            var stringContent = new StringContent(JsonConvert.SerializeObject(data), System.Text.Encoding.UTF8, "application/json");
            var response = await _client.PostAsync(BaseURL + url, stringContent);
            // Any non-2xx status leads to the generic error; the status code and body are not
            // read.
            if (response != null && response.IsSuccessStatusCode)
            {
                var resultsString = await response.Content.ReadAsStringAsync();
                if (!string.IsNullOrEmpty(resultsString))
                {
                    results = JsonConvert.DeserializeObject<T>(resultsString);
                    if (results != null)
                    {
                        // Only reply types derived from ResponseBase carry Outcome and session
                        // data; any other T is still returned, but Outcome is set to Err.
                        ResponseBase responseBase = results as ResponseBase;
                        if (responseBase != null)
                        {
                            Outcome = responseBase.Outcome;
                            SessionOutcome = responseBase.SessionState;
                            Error = responseBase.ErrorMessage;
                            // Kicked clears the stored token and forces a full reload at the root;
                            // the results are still returned to the caller afterwards.
                            if (responseBase.SessionState == Enums.SessionState.Kicked)
                            {
                                await _auth.SetTokenAsync(null, default(DateTime));
                                _nav.NavigateTo("/", true);
                            }
                        }
                        else
                        {
                            SetError(null);
                        }
                    }
                    else
                    {
                        SetError(null);
                    }
                }
                else
                {
                    SetError(null);
                }
            }
            else
            {
                SetError(null);
            }
        }
        catch (Exception ex)
        {
            // Network, JSON and token-store exceptions are caught here rather than passed to the
            // caller.
            LogError(ex);
        }
        return results;
    }

    public async Task GetAsync(string url)
    {
        await this.GetAsync<ResponseBase>(url);
    }

    /// <summary>
    /// Same flow as PostAsync&lt;T&gt; without a body: header, status check, deserialize, copy the
    /// ResponseBase state and handle Kicked.
    /// </summary>
    public async Task<T> GetAsync<T>(string url)
    {
        T results = default(T);
        try
        {
            if (!string.IsNullOrEmpty(_authToken))
            {
                _client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _authToken);
            }

            var response = await _client.GetAsync(BaseURL + url);
            if (response != null && response.IsSuccessStatusCode)
            {
                var resultsString = await response.Content.ReadAsStringAsync();
                if (!string.IsNullOrEmpty(resultsString))
                {
                    results = JsonConvert.DeserializeObject<T>(resultsString);
                    if (results != null)
                    {
                        ResponseBase responseBase = results as ResponseBase;
                        if (responseBase != null)
                        {
                            Outcome = responseBase.Outcome;
                            SessionOutcome = responseBase.SessionState;
                            Error = responseBase.ErrorMessage;
                            if (responseBase.SessionState == Enums.SessionState.Kicked)
                            {
                                await _auth.SetTokenAsync(null, default(DateTime));
                                _nav.NavigateTo("/", true);
                            }
                        }
                        else
                        {
                            SetError();
                        }
                    }
                    else
                    {
                        SetError();
                    }
                }
                else
                {
                    SetError();
                }
            }
            else
            {
                SetError();
            }
        }
        catch (Exception ex)
        {
            LogError(ex);
        }
        return results;
    }
	/// <summary>
	/// Updates the token used by later requests and the stored token; a null or empty token also
	/// sends the user to the root without forcing a reload.
	/// </summary>
	public async Task SetAuthToken(string token)
	{
		_authToken = token;
		await _auth.SetTokenAsync(token, default(DateTime));
		if (string.IsNullOrEmpty(_authToken))
		{
			_nav.NavigateTo("/", false, false);
		}
    }
}
