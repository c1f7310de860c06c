/*
 * Holds a client record as an integer Id and optional strings, all null on a new instance, with no
 * links to other classes.
 */
namespace ZENBENOR.Shared.Models
{
    public class MotabilityCustomer
    {
        public int Id { get; set; }
        public string? Casekey { get; set; }
        public string? ClientTitle { get; set; }
        public string? ClientForename { get; set; }
        public string? ClientName { get; set; }
        public string? ClientAddressLine1 { get; set; }
        public string? ClientPostcode { get; set; }
        public string? ClientEmail { get; set; }
    }
}
