/*
 * Entity recording a job, who set it and when, an optional related ID and supporting text, an
 * attempt count, and an optional completion stamp with error text.
 */
using ZENBENOR.Shared.Functions;

using System;

#nullable disable

namespace ZENBENOR.Shared.Models
{
    public class Wq
    {
        public int Id { get; set; }
        public int JobId { get; set; }
        public int SetById { get; set; }
        public DateTime SetStamp { get; set; }
        public int? RelationId { get; set; }
        public string SupportingInfo { get; set; }
        public int Attempts { get; set; }
        public DateTime? CompletedStamp { get; set; }
        public string ErrorInfo { get; set; }

        public virtual OptionValue Job { get; set; }
        public virtual Login SetBy { get; set; }
    }
}
