using Newtonsoft.Json;

namespace ZENBENOR.Shared.Opayo.Models
{
    /// <summary>
    /// Transaction response from Opayo, mapped with Newtonsoft.Json attribute names.
    /// </summary>
    public class APIRespTransaction
    {
        [JsonProperty("transactionId")]
        public string TransactionId { get; set; }
        [JsonProperty("acsTransId")]
        public string AcsTransId { get; set; }
        [JsonProperty("dsTransId")]
        public string DsTransId { get; set; }
        [JsonProperty("transactionType")]
        public string TransactionType { get; set; }
        [JsonProperty("status")]
        public string Status { get; set; }
        [JsonProperty("statusCode")]
        public int StatusCode { get; set; }
        [JsonProperty("statusDetail")]
        public string StatusDetail { get; set; }
        /// <summary>
        /// Newtonsoft.Json skips non-public properties unless they carry [JsonProperty], so these
        /// internal members are still populated from the response.
        /// </summary>
        [JsonProperty("additionalDeclineDetail")]
        internal AdditionalDeclineDetail AdditionalDeclineDetail { get; set; }
        /// <summary>
        /// These fields are ints, so a value that is not numeric or is out of Int32 range makes
        /// deserialization fail.
        /// </summary>
        [JsonProperty("retrievalReference")]
        public int RetrievalReference { get; set; }
        [JsonProperty("settlementReferenceText")]
        public string SettlementReferenceText { get; set; }
        [JsonProperty("bankResponseCode")]
        public int BankResponseCode { get; set; }
        [JsonProperty("bankAuthorisationCode")]
        public int BankAuthorisationCode { get; set; }
        [JsonProperty("avsCvcCheck")]
        internal AvsCvcCheck AvsCvcCheck { get; set; }
        [JsonProperty("paymentMethod")]
        internal PaymentMethodResponse PaymentMethod { get; set; }
        [JsonProperty("amount")]
        internal Amount Amount { get; set; }
        [JsonProperty("currency")]
        public string Currency { get; set; }
        /// <summary>
        /// The JSON name starts with a digit, so the C# name is set separately.
        /// </summary>
        [JsonProperty("3DSecure")]
        internal ThreeDSecure ThreeDSecure { get; set; }
        [JsonProperty("fiRecipient")]
        internal FIRecipient FIRecipient { get; set; }
    }
}
