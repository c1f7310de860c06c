/*
 * Request body for a transaction post. OPayo fills the settable fields, Json.NET serializes the
 * object, and the nested Card, PaymentMethod, BillingAddress and ShippingDetails types become
 * nested JSON objects. Several values come from get-only properties, so every request sends the
 * same currency, entry method, gift aid flag and check settings whatever the caller sets. Internal
 * properties are still written because each carries a JsonProperty attribute.
 */
using Newtonsoft.Json;

namespace ZENBENOR.Shared.Opayo.Models
{
    /// <summary>
    /// Names the card by its identifier together with a merchant session key. TakePayment sends
    /// Save false and AuthoriseCard sends Save true; both send Reusable false.
    /// </summary>
    internal class Card
    {
        [JsonProperty("merchantSessionKey")]
        public string MerchantSessionKey { get; set; }
        [JsonProperty("cardIdentifier")]
        public string CardIdentifier { get; set; }
        [JsonProperty("reusable")]
        public bool Reusable { get; set; } = false;
        [JsonProperty("save")]
        public bool Save { get; set; } = false;
    }

    internal class PaymentMethod
    {
        [JsonProperty("card")]
        public Card Card { get; set; } = new Card();
    }

    internal class BillingAddress
    {
        [JsonProperty("address1")]
        public string Address1 { get; set; }
        [JsonProperty("address2")]
        public string Address2 { get; set; }
        [JsonProperty("address3")]
        public string Address3 { get; set; }
        [JsonProperty("city")]
        public string City { get; set; }
        [JsonProperty("postalCode")]
        public string PostalCode { get; set; }
        [JsonProperty("country")]
        public string Country { get; set; }
        [JsonProperty("state")]
        public string State { get; set; }
    }

    internal class ShippingDetails
    {
        [JsonProperty("recipientFirstName")]
        public string RecipientFirstName { get; set; }
        [JsonProperty("recipientLastName")]
        public string RecipientLastName { get; set; }
        [JsonProperty("shippingAddress1")]
        public string ShippingAddress1 { get; set; }
        [JsonProperty("shippingAddress2")]
        public string ShippingAddress2 { get; set; }
        [JsonProperty("shippingAddress3")]
        public string ShippingAddress3 { get; set; }
        [JsonProperty("shippingCity")]
        public string ShippingCity { get; set; }
        [JsonProperty("shippingPostalCode")]
        public string ShippingPostalCode { get; set; }
        [JsonProperty("shippingCountry")]
        public string ShippingCountry { get; set; }
        [JsonProperty("shippingState")]
        public string ShippingState { get; set; }
    }

    public class APIReqTransaction
    {
        [JsonProperty("transactionType")]
        public string TransactionType { get; set; } = "Payment";
        [JsonProperty("vendorTxCode")]
        public string VendorTxCode { get; set; }
        /// <summary>
        /// Whole pence, not pounds. OPayo converts 19.99 to 1999 before setting it, so this value
        /// must stay in the minor unit of the fixed currency below.
        /// </summary>
        [JsonProperty("amount")]
        public int Amount { get; set; }
        /// <summary>
        /// Get-only, so it is written on serialization but cannot be set by callers. Changing the
        /// currency means changing this getter and the pence conversion that feeds Amount.
        /// </summary>
        [JsonProperty("currency")]
        public string Currency { get { return "GBP"; } }
        [JsonProperty("description")]
        public string Description { get; set; }
        [JsonProperty("settlementReferenceText")]
        public string? SettlementReferenceText { get; set; }
        [JsonProperty("customerFirstName")]
        public string? CustomerFirstName { get; set; }
        [JsonProperty("customerLastName")]
        public string? CustomerLastName { get; set; }
        [JsonProperty("paymentMethod")]
        internal PaymentMethod PaymentMethod { get; set; } = new PaymentMethod();
        [JsonProperty("billingAddress")]
        internal BillingAddress BillingAddress { get; set; } = new BillingAddress();
        /// <summary>
        /// Fixed, like the three getters after it, so no request can choose a different entry
        /// method, gift aid flag or check setting.
        /// </summary>
        [JsonProperty("entryMethod")]
        public string EntryMethod { get { return "TelephoneOrder"; } }
        [JsonProperty("giftAid")]
        public bool GiftAid { get { return false; } }
        [JsonProperty("apply3DSecure")]
        public string Apply3DSecure { get { return "UseMSPSetting"; } }
        [JsonProperty("applyAvsCvcCheck")]
        public string ApplyAvsCvcCheck { get { return "UseMSPSetting"; } }
        [JsonProperty("customerEmail")]
        public string? CustomerEmail { get; set; }
        [JsonProperty("customerPhone")]
        public string? CustomerPhone { get; set; }
        [JsonProperty("shippingDetails")]
        internal ShippingDetails? ShippingDetails { get; set; }
        [JsonProperty("referrerId")]
        public string? ReferrerId { get; set; }
        [JsonProperty("customerMobilePhone")]
        public string? CustomerMobilePhone { get; set; }
        [JsonProperty("customerWorkPhone")]
        public string? CustomerWorkPhone { get; set; }
        /// <summary>
        /// Only RepeatPayment sets this, to the earlier transaction id it charges against. Every
        /// other request sends it as null.
        /// </summary>
        [JsonProperty("referenceTransactionId")]
        public string? ReferenceTransactionId { get; set; }
    }
}
