/*
 * Holds a customer or company account with contact details, address, date of birth, licence,
 * scheme and consent flags, an optional flag with who set it and why, and audit ids for creation
 * and edits. Collections link the customer to bookings, call logs, drivers and two further log
 * sets.
 */
using System;
using System.Collections.Generic;

#nullable disable

namespace ZENBENOR.Shared.Models
{
    public class Customer
    {
        public Customer()
        {
            // All collections start empty, so a new customer can be filled before saving without
            // null checks.
            Bookings = new HashSet<Booking>();
            CallLogs = new HashSet<CallLog>();
            Drivers = new HashSet<Driver>();
            Gdprlogs = new HashSet<Gdprlog>();
            Sms = new HashSet<Sm>();
        }

        public int Id { get; set; }
        public string Title { get; set; }
        public string Forenames { get; set; }
        public string MiddleNames { get; set; }
        public string Surname { get; set; }
        public string EmailAddress { get; set; }
        public string LandlineNumber { get; set; }
        public string MobileNumber { get; set; }
        /// <summary>
        /// A single string; this class sets no format for listing several methods.
        /// </summary>
        public string PreferredCommunicationMethods { get; set; }
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string AddressLine3 { get; set; }
        public string AddressLine4 { get; set; }
        public string Postcode { get; set; }
        /// <summary>
        /// Dob, Age and OverEighteen are stored separately; nothing in this class derives one from
        /// another, so they can disagree.
        /// </summary>
        public DateTime? Dob { get; set; }

        public int? Age { get; set; }

        public bool Vatexempt { get; set; }
        public string LicenceNumber { get; set; }
        public bool OverEighteen { get; set; }
        public int? CreatedById { get; set; }
        public DateTime? CreatedStamp { get; set; }
        public int? EditedById { get; set; }
        public DateTime? EditedStamp { get; set; }
        /// <summary>
        /// Flagged does not require FlaggedById, FlaggedStamp or FlaggedNotes; those fields are
        /// nullable and unchecked here.
        /// </summary>
        public bool Flagged { get; set; }
        public int? FlaggedById { get; set; }
        public DateTime? FlaggedStamp { get; set; }
        public string FlaggedNotes { get; set; }
        public int? OccupationId { get; set; }
        public bool MarketingConsent { get; set; }
        public bool ProofOfAddress { get; set; }
        public string CompanyName { get; set; }
        public bool IsCompany { get; set; }
        /// <summary>
        /// Nullable, unlike IsWaitingForMotabilityScheme, so not answered is kept apart from no.
        /// </summary>
        public bool? IsOnMotabilityScheme { get; set; }
        public bool IsWaitingForMotabilityScheme { get; set; }
        /// <summary>
        /// Nullable key whose referenced OptionValue is RelationshipToWheelchairUserNavigation; the
        /// notes field beside it is free text.
        /// </summary>
        public int? RelationshipToWheelchairUser { get; set; }
        public string RelationshipToWheelchairUserNots { get; set; }
        public bool HasAccessToWav { get; set; }
        public bool IsOraclubMemeber { get; set; }
        public bool? HasHadAccidentInLast6Months { get; set; }

        public virtual Login CreatedBy { get; set; }
        public virtual Login EditedBy { get; set; }
        public virtual Login FlaggedBy { get; set; }
        public virtual OptionValue Occupation { get; set; }
        public virtual OptionValue RelationshipToWheelchairUserNavigation { get; set; }
        public virtual ICollection<Booking> Bookings { get; set; }
        public virtual ICollection<CallLog> CallLogs { get; set; }
        public virtual ICollection<Driver> Drivers { get; set; }
        public virtual ICollection<Gdprlog> Gdprlogs { get; set; }
        public virtual ICollection<Sm> Sms { get; set; }
    }
}
