/*
 * Card payment shapes: authorising a card, taking a payment, and repeating a payment against an
 * earlier TransactionID. Amounts are held as double throughout. Each result comes back as a string
 * TransactionID with an Errors list. In APIRespRepeatPayment that list starts empty, while in the
 * auth and take responses it is nullable and starts as null.
 */
using ZENBENOR.Shared.Opayo.Models;

namespace ZENBENOR.Shared.API.Payments
{
    public class APIReqAuthCard
    {
        public string CardID { get; set; }
        public string MSK { get; set; }
        public double Amount { get; set; }
        public OPayoCustomerInfo Customer { get; set; }
    }
    
    public class APIReqRepeatPayment
    {
        /// <summary>
        /// A string, the same type that the auth and take responses return, so a value from either
        /// can be passed back here as it is.
        /// </summary>
        public string TransactionID { get; set; }
        public string PaymentDescription { get; set; }
        public double Amount { get; set; }
    }
    
    public class APIReqTakePayment
    {
        public string CardID { get; set; }
        public string MSK { get; set; }
        public double Amount { get; set; }
        public string Description { get; set; }
        public OPayoCustomerInfo CustomerInfo { get; set; }
    }
    
    public class APIRespAuthCard:ResponseBase
    {
        public string TransactionID { get; set; }
        public List<string>? Errors { get; set; }
    }
    
    public class APIRespGetMSK : ResponseBase
    {
        public string MSK { get; set; }
    }
    
    public class APIRespRepeatPayment:ResponseBase
    {
        public string TransactionID { get; set; }
        public List<string> Errors { get; set; } = new List<string>();
    }
    
    public class APIRespTakePayment:ResponseBase
    {
        public string TransactionID { get; set; }
        public List<string>? Errors { get; set; }
    }
}
