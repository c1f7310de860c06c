/*
 * Carries the card holder's name and billing address for Opayo payments, filled directly or copied
 * from a stored Customer.
 */
using ZENBENOR.Shared.Models;

namespace ZENBENOR.Shared.Opayo.Models
{
    public class OPayoCustomerInfo
    {
        public string NameOnCard { get; set; }
        public string CardHoldersFirstName { get; set; }
        public string CardHoldersLastName { get; set; }
        public string BillingAddressLine1 { get; set; }
        public string BillingCity { get; set; }
        public string BillingPostcode { get; set; }

        /// <summary>
        /// Leaves every property null.
        /// </summary>
        public OPayoCustomerInfo()
        {
        }

        /// <summary>
        /// Copies string references at call time, so later edits to the customer are not seen;
        /// billing city comes from AddressLine2, and MiddleNames, AddressLine3 and AddressLine4 are
        /// not carried. A null customer throws NullReferenceException.
        /// </summary>
        public OPayoCustomerInfo(string nameOnCard, Customer customer)
        {
            NameOnCard = nameOnCard;
            CardHoldersFirstName = customer.Forenames;
            CardHoldersLastName = customer.Surname;
            BillingAddressLine1 = customer.AddressLine1;
            BillingCity = customer.AddressLine2;
            BillingPostcode = customer.Postcode;
        }

        /// <summary>
        /// Assigns each argument unchanged, with no checks for null or empty values.
        /// </summary>
        public OPayoCustomerInfo(string nameOnCard, string cardHoldersFirstName, string cardHoldersLastName, string billingAddressLine1, string billingCity, string billingPostcode)
        {
            NameOnCard = nameOnCard;
            CardHoldersFirstName = cardHoldersFirstName;
            CardHoldersLastName = cardHoldersLastName;
            BillingAddressLine1 = billingAddressLine1;
            BillingCity = billingCity;
            BillingPostcode = billingPostcode;
        }
    }
}
