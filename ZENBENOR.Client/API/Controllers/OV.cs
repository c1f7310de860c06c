/*
 * Client for api/ov/ that returns option values by option name and keeps every value it fetches in
 * a per-instance cache. Cached names are served locally and only the rest are requested, in one
 * POST, while usernames come by GET without caching.
 */
using Microsoft.AspNetCore.Components;
using ZENBENOR.Client.Functions;
using ZENBENOR.Shared;
using ZENBENOR.Shared.Functions;
using ZENBENOR.Shared.Models;

namespace ZENBENOR.Client.API.Controllers;

public class OV : CBase
{
	/// <summary>
	/// Cache for this instance only; entries are appended and not removed.
	/// </summary>
	private List<OptionValue> _optionValues = new();
	public OV(HttpClient client, string authToken, AuthStateProvider auth, NavigationManager nav) : base(client, authToken, "api/ov/", auth, nav)
	{

	}

	public async Task<List<OptionValue>> GetOptionValueAsync(string optionName)
	{
        return await GetOptionValuesAsync(optionName);
    }

	public async Task<List<OptionValue>> GetOptionValuesAsync(params string[] optionsWanted)
	{
        var results = new List<OptionValue>();
        try
		{
			var optionsRequired = new List<string>();
            // Example: with "A" cached and "B" not, A's values go straight into results and the
            // request asks only for ["B"], so cached values come first.
            foreach (string optionName in optionsWanted)
            {
                if (_optionValues.Any(x => x.OptionName == optionName))
				{
					results.AddRange(_optionValues.Where(x => x.OptionName == optionName).DistinctBy(x => x.Id).ToList());
				}
				else
				{
					optionsRequired.Add(optionName);
				}
            }
			if (optionsRequired.Any())
			{
				var bodyData = new ZENBENOR.Shared.API.OV.APIReqGetOptionValues { OptionsWanted = optionsRequired };
                var response = await PostAsync<ZENBENOR.Shared.API.OV.APIRespGetOptionValues>(bodyData, "GetOptionValues");
                results.AddRange(response.OptionValues);
                // A name for which the server returns no values stays uncached and is requested
                // again next time.
                _optionValues.AddRange(response.OptionValues);
            }
		}
		catch (Exception ex)
		{
			LogError(ex);
		}
		return results;
	}

	public async Task<List<OptionValue>> GetAllUsernamesAsOptionValues()
	{
		var results = new List<OptionValue>();
		try
		{
			var response = await GetAsync<ZENBENOR.Shared.API.OV.APIRespGetUsernames>("GetUsernames");
			response.logins.ForEach(x =>
			{
				// Only Id and DisplayValue are filled, so OptionName stays unset on these values.
				results.Add(new OptionValue() { Id = x.Id, DisplayValue = x.DisplayName });
            });
				
		}
		catch (Exception ex)
		{
			LogError(ex);
		}
		return results;

	}
}
