using System;
using Newtonsoft.Json;

namespace ZENBENOR.Shared.Opayo.Models
{
    internal class AdditionalDeclineDetail
    {
        [JsonProperty("additionalDeclineCode")]
        public string AdditionalDeclineCode { get; set; }
        [JsonProperty("additionalDeclineCodeDescription")]
        public string AdditionalDeclineCodeDescription { get; set; }
        [JsonProperty("additionalDeclineCodeCategory")]
        public string AdditionalDeclineCodeCategory { get; set; }
    }

    /// <summary>
    /// Address, postcode and security code results; payment methods compare each with "Matched" to
    /// build messages.
    /// </summary>
    internal class AvsCvcCheck
    {
        [JsonProperty("status")]
        public string Status { get; set; }
        /// <summary>
        /// Maps the JSON "address" field despite the property name.
        /// </summary>
        [JsonProperty("address")]
        public string? Aaddress { get; set; }
        [JsonProperty("postalCode")]
        public string? PostalCode { get; set; }
        [JsonProperty("securityCode")]
        public string SecurityCode { get; set; }
    }

    /// <summary>
    /// Card details echoed back; the last four digits are kept after a successful payment.
    /// </summary>
    internal class CardResponse
    {
        [JsonProperty("cardType")]
        public string CardType { get; set; }
        [JsonProperty("lastFourDigits")]
        public string LastFourDigits { get; set; }
        [JsonProperty("expiry")]
        public DateTime? Expiry { get; set; }
        [JsonProperty("cardIdentifier")]
        public string? CardIdentifier { get; set; }
        [JsonProperty("reusable")]
        public bool Reusable { get; set; }
    }

    internal class PaymentMethodResponse
    {
        [JsonProperty("card")]
        public CardResponse? Card { get; set; }
    }

    /// <summary>
    /// Amounts in pence, matching the request's Amount.
    /// </summary>
    internal class Amount
    {
        [JsonProperty("totalAmount")]
        public int TotalAmount { get; set; }
        [JsonProperty("saleAmount")]
        public int SaleAmount { get; set; }
        [JsonProperty("surchargeAmount")]
        public int SurchargeAmount { get; set; }
    }

    internal class ThreeDSecure
    {
        [JsonProperty("status")]
        public string Status { get; set; }
    }

    internal class FIRecipient
    {
        [JsonProperty("accountNumber")]
        public string AccountNumber { get; set; }
        [JsonProperty("surname")]
        public string Surname { get; set; }
        [JsonProperty("postcode")]
        public string Postcode { get; set; }
        [JsonProperty("dateOfBirth")]
        public string DateOfBirth { get; set; }
    }
}
