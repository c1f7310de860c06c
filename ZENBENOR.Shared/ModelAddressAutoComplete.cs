/*
 * Maps an address autocomplete JSON payload: a "suggestions" array whose items carry "address",
 * "url" and "id" strings, bound through the JsonProperty names.
 */
using Newtonsoft.Json;

namespace ZENBENOR.Shared
{
    public class ModelAddressAutoComplete
    {

        public class ModelAddressAutoCompleteSuggestion
        {
            [JsonProperty("address")]
            public string Address { get; set; }
            [JsonProperty("url")]
            public string URL { get; set; }
            [JsonProperty("id")]
            public string ID { get; set; }
        }

        [JsonProperty("suggestions")]
        public List<ModelAddressAutoCompleteSuggestion> Suggestions { get; set; }
    }
}
