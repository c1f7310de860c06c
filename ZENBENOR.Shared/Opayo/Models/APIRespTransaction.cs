/*
 * Response body of a transaction post. OPayo's payment methods deserialize it with Json.NET and
 * read the status, the transaction id, the card's last four digits and the address, postcode and
 * security-code check results. The nested types mirror the nested JSON objects. Their internal
 * properties are still filled because each carries a JsonProperty attribute.
 */
using System;
using Newtonsoft.Json;

namespace ZENBENOR.Shared.Opayo.Models
{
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
        /// <summary>
        /// OPayo compares this as an exact, case-sensitive string. "Ok" or "Registered" means
        /// success, depending on the method, and any value it does not list is treated as failure.
        /// </summary>
        [JsonProperty("status")]
        public string Status { get; set; }
        /// <summary>
        /// A JSON null or non-numeric value here fails deserialization of the whole response,
        /// because the property is a plain int.
        /// </summary>
        [JsonProperty("statusCode")]
        public int StatusCode { get; set; }
        [JsonProperty("statusDetail")]
        public string StatusDetail { get; set; }
        [JsonProperty("additionalDeclineDetail")]
        internal AdditionalDeclineDetail AdditionalDeclineDetail { get; set; }
        /// <summary>
        /// An int, so a value that is not numeric or is out of Int32 range makes deserialization
        /// fail. The bank's codes are strings: they can hold letters and leading zeros.
        /// </summary>
        [JsonProperty("retrievalReference")]
        public int RetrievalReference { get; set; }
        [JsonProperty("settlementReferenceText")]
        public string SettlementReferenceText { get; set; }
        [JsonProperty("bankResponseCode")]
        public string BankResponseCode { get; set; }
        [JsonProperty("bankAuthorisationCode")]
        public string BankAuthorisationCode { get; set; }
        /// <summary>
        /// On failure, TakePayment and AuthoriseCard compare each field to "Matched". A null field
        /// therefore counts as not matched, and the object itself must be present.
        /// </summary>
        [JsonProperty("avsCvcCheck")]
        internal AvsCvcCheck AvsCvcCheck { get; set; }
        /// <summary>
        /// On success OPayo reads PaymentMethod.Card.LastFourDigits, so a success response must
        /// contain the card object.
        /// </summary>
        [JsonProperty("paymentMethod")]
        internal PaymentMethodResponse PaymentMethod { get; set; }
        /// <summary>
        /// Unlike the request's single int amount, the response nests total, sale and surcharge
        /// amounts.
        /// </summary>
        [JsonProperty("amount")]
        internal Amount Amount { get; set; }
        [JsonProperty("currency")]
        public string Currency { get; set; }
        /// <summary>
        /// The JSON key starts with a digit and cannot be a C# identifier, so the attribute maps it
        /// to ThreeDSecure.
        /// </summary>
        [JsonProperty("3DSecure")]
        internal ThreeDSecure ThreeDSecure { get; set; }
        [JsonProperty("fiRecipient")]
        internal FIRecipient FIRecipient { get; set; }
    }

    internal class AdditionalDeclineDetail
    {
        [JsonProperty("additionalDeclineCode")]
        public string AdditionalDeclineCode { get; set; }
        [JsonProperty("additionalDeclineCodeDescription")]
        public string AdditionalDeclineCodeDescription { get; set; }
        [JsonProperty("additionalDeclineCodeCategory")]
        public string AdditionalDeclineCodeCategory { get; set; }
    }

    internal class AvsCvcCheck
    {
        [JsonProperty("status")]
        public string Status { get; set; }
        /// <summary>
        /// Maps the JSON key "address". OPayo reads the property under this spelling, so a rename
        /// must update those reads too.
        /// </summary>
        [JsonProperty("address")]
        public string? Aaddress { get; set; }
        [JsonProperty("postalCode")]
        public string? PostalCode { get; set; }
        [JsonProperty("securityCode")]
        public string SecurityCode { get; set; }
    }

    internal class CardResponse
    {
        [JsonProperty("cardType")]
        public string CardType { get; set; }
        [JsonProperty("lastFourDigits")]
        public string LastFourDigits { get; set; }
        /// <summary>
        /// Kept as a string, so whatever format the server sends passes through unchanged.
        /// </summary>
        [JsonProperty("expiry")]
        public string Expiry { get; set; }
        [JsonProperty("cardIdentifier")]
        public string? CardIdentifier { get; set; }
        /// <summary>
        /// A JSON null here fails deserialization, because bool is not nullable; an absent key
        /// leaves it false.
        /// </summary>
        [JsonProperty("reusable")]
        public bool Reusable { get; set; }
    }

    internal class PaymentMethodResponse
    {
        [JsonProperty("card")]
        public CardResponse? Card { get; set; }
    }

    internal class Amount
    {
        /// <summary>
        /// Absent keys leave these at 0 rather than failing.
        /// </summary>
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
