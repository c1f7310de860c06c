using System;
using System.Linq;

namespace ZENBENOR.Shared.Functions
{
    /// <summary>
    /// Generic class for handling API requests and storing the data in
    /// the LastJSONData property.
    /// After getting the data back subclasses can then deserialize it with
    /// JSON.net.
    /// </summary>
    public abstract class APIBase
    {
        /// <summary>
        /// Last JSON string returned from an API request call
        /// </summary>
        internal string LastJSONData { get; private set; }

        /// <summary>
        /// Handles an API request which should contain some sort of JSON data
        /// The containing JSON in the returned request is stored in the LastJSONData property
        /// This JSON can then be deserialized with JSON.net
        /// </summary>
        /// <param name="requestURL"></param>
        /// <returns></returns>
        internal bool GetJSONData(string requestURL)
        {
            // Stays false on a non-success status or an empty body, so callers can skip parsing.
            bool result = false;

            // Cleared first so a failed call never leaves the previous response readable.
            LastJSONData = null;
            try
            {
                using (System.Net.Http.HttpClient client = new System.Net.Http.HttpClient())
                {
                    client.BaseAddress = new Uri(requestURL);
                    client.DefaultRequestHeaders.Clear();
                    client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));

                    // Blocks on the async call; the request uses the full URL given, not only
                    // BaseAddress.
                    var response = client.GetAsync(requestURL).Result;

                    //If the response is good, then read the data in
                    if (!response.IsSuccessStatusCode)
                    {
                        return result;
                    }

                    LastJSONData = response.Content.ReadAsStringAsync().Result;
                }

                // A successful status with an empty body still counts as failure.
                result = !string.IsNullOrEmpty(LastJSONData);
            }
            catch (Exception ex)
            {
                // Any network or parsing error is rethrown wrapped, so callers get an exception
                // rather than false.
                throw new Exception("Error getting JSON", ex);
            }

            return result;
        }
    }
}
