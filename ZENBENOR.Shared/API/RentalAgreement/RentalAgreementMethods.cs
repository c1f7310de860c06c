/*
 * A customer signs in to the rental agreement with a Reference, a date of birth and a postcode.
 * The login response returns a SessionID with its expiry and a LoginOutcome enum value, and
 * consent is submitted with name fields.
 */
using static ZENBENOR.Shared.Functions.Enums;

namespace ZENBENOR.Shared.API.RentalAgreement
{
    public class APIReqRentalAgreementLogin
    {
        public string Reference { get; set; }
        public DateTime DOB { get; set; }
        public string Postcode { get; set; }
    }
    
    public class APIReqSubmitConsent
    {
        public bool Consent { get; set; }
        public string FirstName { get; set; }
        public string Surname { get; set; }
    }
    
    public class APIRespGetRentalAgreementFileID:ResponseBase
    {
        public int FileID { get; set; }
    }

    public class APIRespRentalAgreementLogin:ResponseBase
    {
        public string SessionID { get; set; }
        public DateTime SessionExpiry { get; set; }
        public LoginOutcome LoginOutcome { get; set; }
    }
}
