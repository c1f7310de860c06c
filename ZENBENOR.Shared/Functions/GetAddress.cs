/*
 * Looks up addresses through an HTTP service, using the JSON fetch in APIBase. Each request puts
 * the search value into the {0} slot of a URL template, appends the key, and deserializes
 * LastJSONData with Json.NET. PerformSearch splits each comma-joined address into seven parts and
 * stores them in SearchResults, while the two autocomplete calls return the deserialized model
 * directly. A blank input or an unsuccessful response yields an empty result, and any exception is
 * rethrown wrapped with a method-specific message.
 */
using ZENBENOR.Shared.Models;

using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.Linq;

namespace ZENBENOR.Shared.Functions
{
    /// <summary>
    /// Raw data as obtained from the 'get address' look up service
    /// During initial search the address line collapses 5 lines into 1
    /// </summary>
    class RawGetAddressData
    {
        /// <summary>
        /// The postcode search response is deserialized into this shape, and PerformSearch reads
        /// only addresses.
        /// </summary>
        public decimal latitude { get; set; }
        public decimal longitude { get; set; }
        public List<string> addresses { get; set; }
    }

    /// <summary>
    /// Obtains address data in a vaguely 'standard' structure from the
    /// address look up service
    /// </summary>
    public class GetAddress: APIBase
    {
        /// <summary>
        /// Replaced with a new list at the start of every PerformSearch, so it is empty after a
        /// blank query or a failed request. A list taken earlier keeps its old contents.
        /// </summary>
        public List<ModelAddressSearch> SearchResults { get; private set; } = new List<ModelAddressSearch>();
        private readonly string _getAddressURL;
        private readonly string _getAddressKey;
        private readonly string _autoCompleteSearchURL;
        private readonly string _autoCompleteGetURL;

        /// <summary>
        /// Constructor to create an instance of the object
        /// with the following parameters
        /// </summary>
        /// <param name="getAddressURL"></param>
        /// <param name="getAddressKey"></param>
        /// <param name="autoCompleteSearchURL"></param>
        /// <param name="autoCompleteGetURL"></param>
        public GetAddress(string getAddressURL, string getAddressKey, string autoCompleteSearchURL, string autoCompleteGetURL)
        {
            _getAddressURL = getAddressURL;
            _getAddressKey = getAddressKey;
            _autoCompleteSearchURL = autoCompleteSearchURL;
            _autoCompleteGetURL = autoCompleteGetURL;
        }

        public bool PerformSearch(string query)
        {
            bool result = false;

            SearchResults = new List<ModelAddressSearch>();
            try
            {
                query = query.NullTrim();
                if (string.IsNullOrEmpty(query)) { return result; }

                //Build the full URL from the base url and the key
                string requestURL = string.Format(_getAddressURL, query) + _getAddressKey;

                // GetJSONData returns false for a non-success status or an empty body, which ends
                // the search with an empty list.
                if (!GetJSONData(requestURL))
                {
                    return result;
                }

                RawGetAddressData returnData = JsonConvert.DeserializeObject<RawGetAddressData>(LastJSONData);
                if (returnData == null || returnData.addresses == null || !returnData.addresses.Any()) { return result; }

                int ctr = 0;
                foreach (string address in returnData.addresses)
                {
                    // Splitting on the comma alone keeps the space after each comma. The sample
                    // gives "1", then " EXAMPLE HOUSE", and its blank fourth field becomes " ".
                    List<string> addressParts = address.Split(",").ToList();
                    ModelAddressSearch formattedAddress = new ModelAddressSearch();

                    // Sample line
                    // "1, EXAMPLE HOUSE, HIGH STREET, , OLD TOWN, EXAMPLETON, EXAMPLESHIRE"
                    //
                    formattedAddress.AddressLine1 = addressParts.ElementAt(0);
                    // An address with fewer than seven parts makes ElementAt throw, which aborts
                    // the whole search through the wrapped exception.
                    formattedAddress.AddressLine2 = addressParts.ElementAt(1);
                    formattedAddress.AddressLine3 = addressParts.ElementAt(2);
                    formattedAddress.AddressLine4 = addressParts.ElementAt(3);
                    formattedAddress.AddressLine5 = addressParts.ElementAt(4);
                    formattedAddress.Town = addressParts.ElementAt(5);
                    formattedAddress.County = addressParts.ElementAt(6);
                    // IDs run 0, 1, 2 in response order and are unique only within one search.
                    formattedAddress.ID = ctr++;
                    // The postcode comes from the query, upper-cased, not from the address text.
                    formattedAddress.Postcode = query.ToUpper().Trim();
                    SearchResults.Add(formattedAddress);
                }

                result = true;
            }
            catch (Exception ex)
            {
                result = false;
                throw new Exception("Perform Search failed", ex);
            }

            return result;
        }

        /// <summary>
        /// Returns an empty model, not null, for a blank term or a failed request; otherwise it
        /// returns whatever Json.NET builds from the body.
        /// </summary>
        public ModelAddressAutoComplete AutoCompleteSearch(string searchTerm)
        {
            ModelAddressAutoComplete result = new ModelAddressAutoComplete();
            try
            {
                searchTerm = searchTerm.NullTrim();
                if (string.IsNullOrEmpty(searchTerm)) { return result; }

                //Build the full URL from the base url and the key
                string requestURL = string.Format(_autoCompleteSearchURL, searchTerm) + _getAddressKey;

                if (!GetJSONData(requestURL))
                {
                    return result;
                }

                result = JsonConvert.DeserializeObject<ModelAddressAutoComplete>(LastJSONData);
            }
            catch (Exception ex)
            {
                result = new ModelAddressAutoComplete();
                throw new Exception("Autocomplete search failed", ex);
            }

            return result;
        }

        /// <summary>
        /// Fetches one autocomplete entry by id through the second template, and falls back to an
        /// empty model in the same way as AutoCompleteSearch.
        /// </summary>
        public ModelAutoCompleteSelection GetAddressData(string id)
        {
            ModelAutoCompleteSelection result = new ModelAutoCompleteSelection();
            try
            {
                id = id.NullTrim();
                if (string.IsNullOrEmpty(id)) { return result; }

                //Build the full URL from the base url and the key
                string requestURL = string.Format(_autoCompleteGetURL, id) + _getAddressKey;

                if (!GetJSONData(requestURL))
                {
                    return result;
                }

                result = JsonConvert.DeserializeObject<ModelAutoCompleteSelection>(LastJSONData);
            }
            catch (Exception ex)
            {
                result = new ModelAutoCompleteSelection();
                throw new Exception("Get Auto Compelte data failed", ex);
            }

            return result;
        }
    }
}
