/*
 * Error body shapes read by MakeAPICall: either an object holding an errors array, or a single
 * error object, which MakeAPICall wraps into a one-element array.
 */
using Newtonsoft.Json;

namespace ZENBENOR.Shared.Opayo.Models
{
    public class Error
    {
        /// <summary>
        /// MakeAPICall keeps a single top-level error only when this is above zero.
        /// </summary>
        [JsonProperty("code")]
        public int Code { get; set; }
        [JsonProperty("property")]
        public string? Property { get; set; }
        [JsonProperty("description")]
        public string Description { get; set; }
        [JsonProperty("clientMessage")]
        public string? ClientMessage { get; set; }                
    }

    public class APIRespError
    {
        [JsonProperty("errors")]
        internal Error[]? Errors { get; set; }
    }
}
