/*
 * Session key response; OPayo caches the key with its expiry and treats a missing expiry as
 * already expired.
 */
using System;
using Newtonsoft.Json;

namespace ZENBENOR.Shared.Opayo.Models
{
    public class APIRespMerchantSession
    {
        [JsonProperty("merchantSessionKey")]
        public string? MerchantSessionKey { get; set; }
        [JsonProperty("expiry")]
        public DateTime? Expiry { get; set; }
    }
}
