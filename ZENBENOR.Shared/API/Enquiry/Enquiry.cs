/*
 * Shapes for the enquiry flow. APIReqMakeEnquiry bundles the customer, the wanted vehicle type as
 * an int, the hire dates and the card and billing details into one request. APIRespMakeEnquiry
 * returns an int Ref alongside a PaymentFailed flag and its reasons, so one response can carry a
 * reference and a payment failure together.
 */
using ZENBENOR.Shared.Models;

namespace ZENBENOR.Shared.API.Enquiry
{
    public class APIReqMakeEnquiry
    {
        public int VehilceTpye { get; set; }
        /// <summary>
        /// DateOnly here, whereas the booking requests use DateTime for their hire dates.
        /// </summary>
        public DateOnly StartDate { get; set; }
        public DateOnly EndDate { get; set; }
        public Customer Customer { get; set; }
        public bool IsCardHolder { get; set; }
        public string CardHolderFirstname { get; set; }
        public string CardHolderSurname { get; set; }
        public string NameOnCard { get; set; }
        public string BillingAddressLine1 { get; set; }
        public string BillingAddressLine2 { get; set; }
        public string BillingAddressLine3 { get; set; }
        public string BillingAddressLine4 { get; set; }
        public string BillingAddressPostcode { get; set; }
        public string CardNumber { get; set; }
        public DateOnly CardExpiry { get; set; }
        public string CardCVC { get; set; }
    }

    public class APIReqSubmitEnquiry
    {
        public Models.Enquiry Enquiry { get; set; }
    }

    public class APIRespGetEnquiryData:ResponseBase
    {
        /// <summary>
        /// Starts as an empty list, as does PaymentFailureReasons below, so neither is null on a
        /// new response.
        /// </summary>
        public List<VehicleRate> Rates { get; set; } = new List<VehicleRate>();
    }

    public class APIRespMakeEnquiry:ResponseBase
    {
        public int Ref { get; set; }
        public bool PaymentFailed { get; set; }
        public List<string> PaymentFailureReasons { get; set; } = new List<string>();
    }
}
