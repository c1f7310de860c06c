/*
 * Holds a contact person for one booking: name, four address lines, phone numbers, email, an
 * optional relationship option value and a power-of-attorney flag, plus who added it and who last
 * edited it.
 */
using System;
using System.Collections.Generic;

#nullable disable

namespace ZENBENOR.Shared.Models
{
    public class AuthorisedContact
    {
        /// <summary>
        /// Collections start empty, so callers can add log entries without a null check.
        /// </summary>
        public AuthorisedContact()
        {
            CallLogs = new HashSet<CallLog>();
            Gdprlogs = new HashSet<Gdprlog>();
        }

        public int Id { get; set; }
        public int BookingId { get; set; }
        public string Title { get; set; }
        public string Forename { get; set; }
        public string MiddleNames { get; set; }
        public string Surname { get; set; }
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string AddressLine3 { get; set; }
        public string AddressLine4 { get; set; }
        public string Postcode { get; set; }
        public string Landline { get; set; }
        public string Mobile { get; set; }
        /// <summary>
        /// Null when no relationship is recorded; nothing in this class keeps this key and the
        /// Relationship reference in step.
        /// </summary>
        public int? RelationshipId { get; set; }
        public string Notes { get; set; }
        public bool IsPowerOfAttorney { get; set; }
        /// <summary>
        /// AddedById is required while AddedStamp is nullable, so a record can name who added it
        /// without saying when.
        /// </summary>
        public int AddedById { get; set; }
        public DateTime? AddedStamp { get; set; }
        public int? EditedById { get; set; }
        public DateTime? EditedStamp { get; set; }
        public string EmailAddress { get; set; }

        public virtual Login AddedBy { get; set; }
        public virtual Booking Booking { get; set; }
        public virtual Login EditedBy { get; set; }
        public virtual OptionValue Relationship { get; set; }
        public virtual ICollection<CallLog> CallLogs { get; set; }
        public virtual ICollection<Gdprlog> Gdprlogs { get; set; }
    }
}
