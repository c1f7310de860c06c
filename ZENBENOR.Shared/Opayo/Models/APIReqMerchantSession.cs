/*
 * Request body that names the vendor when a merchant session key is requested.
 */
using Newtonsoft.Json;

namespace ZENBENOR.Shared.Opayo.Models
{
    public class APIReqMerchantSession
    {
        [JsonProperty("vendorName")]
        public string? VendorName { get; set; }
    }
}
