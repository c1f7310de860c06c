/*
 * Holds the reference, date of birth and postcode entered to log in.
 */
using System;

namespace ZENBENOR.Shared
{
    public class ModelRentalAgreementLogin
    {
        public string Reference { get; set; }
        public DateTime? DOB { get; set; }
        public string Postcode { get; set; }
    }
}
