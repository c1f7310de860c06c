/*
 * Stores a timestamped row of given credential, password and code strings, an outcome and an
 * address, with LoginId and Login both allowed to be null.
 */
using System;

namespace ZENBENOR.Shared.Models
{
    public class LoginAudit
    {
        public int Id { get; set; }
        public DateTime Stamp { get; set; }
        public int? LoginId { get; set; }
        public string? Outcome { get; set; }
        public string? GivenCredential { get; set; }
        public string? GivenPwd { get; set; }
        public string? GivenCode { get; set; }
        public string? Ipaddress { get; set; }

        public virtual Login? Login { get; set; }
    }
}
