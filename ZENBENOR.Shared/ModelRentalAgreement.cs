/*
 * Holds a signer's first name, surname and whether consent was given.
 */
namespace ZENBENOR.Shared
{
    public class ModelRentalAgreement
    {
        public string FirstName { get; set; }
        public string Surname { get; set; }
        public bool GivenConsent { get; set; }
    }
}
