/*
 * Reports the result of a card payment attempt: outcome code, transaction ID, failure reasons, and
 * address, postcode and CVV match flags. The outcome starts as Error, so a result never set reads
 * as a failure.
 */
using System.Collections.Generic;

namespace ZENBENOR.Shared
{
    public class ModelPaymentOutcome
    {
        public enum Outcome
        {
            OK,
            Failed,
            Error,
            NotAuthed,
            Rejected,
            Malformed,
            Invalid,
            MissingData
        }

        public Outcome TransactionOutcome { get; set; } = Outcome.Error;
        public string? TransactionID { get; set; }

        public List<string> FailureReasons { get; set; } = new List<string>();

        public bool AddressMatch { get; set; }
        public bool PostalCodeMatch { get; set; }
        public bool CVVMatch { get; set; }
        public string Last4Digits { get; set; }
    }
}
