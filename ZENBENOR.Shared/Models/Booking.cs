/*
 * Holds one booking as a plain data class: scalar columns, int keys named to match virtual
 * navigation properties, and virtual collections of the rows that point back to it. Nothing here
 * keeps a key and its navigation in step, so setting CustomerId leaves Customer as it was, and the
 * reverse. The constructor fills only the collections, so single navigations stay null until they
 * are assigned or loaded. With nullable annotations disabled, the string and navigation properties
 * carry no null contract for the compiler to check.
 */
using System;
using System.Collections.Generic;

#nullable disable

namespace ZENBENOR.Shared.Models
{
    /// <summary>
    /// Central hire case. Most other entities hang off it, and its foreign keys point to logins,
    /// option values, the vehicle, the rate and the customer.
    /// </summary>
    public class Booking
    {
        /// <summary>
        /// Every child collection starts as an empty set, so new bookings can be built up in memory
        /// without null checks.
        /// </summary>
        public Booking()
        {
            // HashSet compares these entities by reference unless their types override Equals.
            // Adding the same object twice keeps one entry, while two separate objects for the
            // same row both stay.
            AuditTrails = new HashSet<AuditTrail>();
            AuthorisedContacts = new HashSet<AuthorisedContact>();
            BookingLocks = new HashSet<BookingLock>();
            BookingVehicleRequirements = new HashSet<BookingVehicleRequirement>();
            CallLogs = new HashSet<CallLog>();
            CollectionIssues = new HashSet<CollectionIssue>();
            Drivers = new HashSet<Driver>();
            EditableDocs = new HashSet<EditableDoc>();
            Emails = new HashSet<Email>();
            // File here is the type found through this namespace, not System.IO.File: System.IO is
            // not imported, and that class is static, so it could not be a type argument anyway.
            Files = new HashSet< File>();
            Gdprlogs = new HashSet<Gdprlog>();
            Hires = new HashSet<Hire>();
            Histories = new HashSet<History>();
            LicData = new HashSet<LicDatum>();
            LicenceData = new HashSet<LicenceDatum>();
            MoneyTransactions = new HashSet<MoneyTransaction>();
            ProclaimMoinitorJobs = new HashSet<ProclaimMoinitorJob>();
            ProclaimMonitorLogInfos = new HashSet<ProclaimMonitorLogInfo>();
            ProclaimSyncLogs = new HashSet<ProclaimSyncLog>();
            RentalAgreements = new HashSet<RentalAgreement>();
            Sms = new HashSet<Sm>();
            SubscriptionPayments = new HashSet<SubscriptionPayment>();
            SubscriptionRunLogs = new HashSet<SubscriptionRunLog>();
            Subscriptions = new HashSet<Subscription>();
            TaskLists = new HashSet<TaskList>();
            VehicleBookings = new HashSet<VehicleBooking>();
        }

        /// <summary>
        /// An int with no initializer, so a booking built in memory holds 0 here until a key is
        /// assigned.
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// CustomerId, VehicleId and RateId are non-nullable, unlike most keys below, so they
        /// cannot express "none"; a new booking holds 0 in each until it is given a customer, a
        /// vehicle and a rate.
        /// </summary>
        public int CustomerId { get; set; }
        public int VehicleId { get; set; }
        public int RateId { get; set; }
        /// <summary>
        /// A new booking starts at DateTime.MinValue here while EndDate starts null, so a null
        /// check cannot tell an unset start.
        /// </summary>
        public DateTime StartDate { get; set; }
        /// <summary>
        /// EndDate, the anticipated dates, HireCeaseDate and HireEndedDate are separate fields with
        /// no link between them enforced here.
        /// </summary>
        public DateTime? EndDate { get; set; }
        /// <summary>
        /// The status is a row of option values reached through Status, not an enum value; like the
        /// other non-nullable keys it holds 0 until set.
        /// </summary>
        public int StatusId { get; set; }
        public int? HandlerId { get; set; }
        /// <summary>
        /// The constructor does not fill this, so the code that creates a booking has to stamp it.
        /// EditedStamp, being nullable, stays null until something sets it.
        /// </summary>
        public DateTime CreatedStamp { get; set; }
        public int? EditedById { get; set; }
        public DateTime? EditedStamp { get; set; }
        /// <summary>
        /// Plain bools such as this one start false on a new booking and cannot record an
        /// unanswered question, unlike the bool? fields further down.
        /// </summary>
        public bool CardInCustomersName { get; set; }
        public int? CreatedById { get; set; }
        public int? ReferralFromId { get; set; }
        /// <summary>
        /// ClosedDate, ClosedById, ClosureReasonId and ClosureNotes are set independently; nothing
        /// here requires the others once ClosedDate has a value.
        /// </summary>
        public DateTime? ClosedDate { get; set; }
        public int? ClosedById { get; set; }
        public int? ClosureReasonId { get; set; }
        public string ClosureNotes { get; set; }
        public DateTime? AnticipatedHireStartDate { get; set; }
        public DateTime? NextContactDate { get; set; }
        public DateTime? AnticipatedHireEndDate { get; set; }
        public int? InquiryPathId { get; set; }
        public string MethodOfReferalOtherValue { get; set; }
        /// <summary>
        /// Each lifecycle action (cease, end, reverse-cease, closure request, reverse closure,
        /// handler review) keeps its own actor and stamp fields, which are all nullable and set one
        /// by one.
        /// </summary>
        public DateTime? HireCeaseDate { get; set; }
        public int? HireCeasedById { get; set; }
        public DateTime? HireCeasedOn { get; set; }
        public DateTime? HireEndedDate { get; set; }
        public int? HireEndedById { get; set; }
        /// <summary>
        /// This property name is kept as spelled and pairs with HireEndedById.
        /// </summary>
        public DateTime? HiredEndedOn { get; set; }
        /// <summary>
        /// ApplySpecialRates is a flag beside its own actor, stamp and notes; setting it to true
        /// fills none of them here.
        /// </summary>
        public bool ApplySpecialRates { get; set; }
        public int? SpecialRatesAppliedById { get; set; }
        public DateTime? SpecialRatesAppliedStamp { get; set; }
        public string SpecialRatesAppliedNotes { get; set; }
        public bool IsClientMainDriver { get; set; }
        public string ProclaimRef { get; set; }
        public DateTime? ReverseCeaseStamp { get; set; }
        public int? ReverseCeaseById { get; set; }
        public string ReverseCeaseNotes { get; set; }
        public int? ClosureRequestedById { get; set; }
        /// <summary>
        /// The property is spelled ClosureRequstedOn and pairs with ClosureRequestedById and
        /// ClosureRequestedBy.
        /// </summary>
        public DateTime? ClosureRequstedOn { get; set; }
        public int? ClosureRequestReasonId { get; set; }
        public string ClosureRequestNotes { get; set; }
        public int? ReverseClosureById { get; set; }
        public string ReverseClosureNotes { get; set; }
        public DateTime? ReverseClosureStamp { get; set; }
        public bool CreateProclaimCase { get; set; }
        public int? OnHoldReasonId { get; set; }
        /// <summary>
        /// This stamp is kept separate from EditedStamp, so a status change has to update it on its
        /// own.
        /// </summary>
        public DateTime? StatusChangedStamp { get; set; }
        public int? HandlerReviewRequestedById { get; set; }
        public DateTime? HandlerReviewRequestedOn { get; set; }
        public string HandlerReviewNotes { get; set; }
        public int? HandlerReviewReviewedById { get; set; }
        public DateTime? HandlerReviewReviewedOn { get; set; }
        public string HandlerReviewReviewedNotes { get; set; }
        /// <summary>
        /// A plain bool, so it reads false both before any review exists and after a review whose
        /// feedback has not been seen.
        /// </summary>
        public bool HandlerReviewFeedbackSeen { get; set; }
        /// <summary>
        /// Non-nullable like StatusId, so a booking always holds some file type id, 0 until set,
        /// whose option value is FileType.
        /// </summary>
        public int FileTypeId { get; set; }
        /// <summary>
        /// Key for the Enqiury navigation. The misspelling is kept on both sides.
        /// </summary>
        public int? EnqiuryId { get; set; }
        /// <summary>
        /// BusOrInd and Sector are ints whose option values are reached through the
        /// BusOrIndNavigation and SectorNavigation properties.
        /// </summary>
        public int BusOrInd { get; set; }
        /// <summary>
        /// Sector is nullable while BusOrInd is not, so a booking can lack a sector but always
        /// holds a BusOrInd value, 0 if never set.
        /// </summary>
        public int? Sector { get; set; }
        public bool AcceptedTermsAndConditions { get; set; }
        public string AdditionalInfo { get; set; }
        public int? BusinessReferralSectorId { get; set; }
        public int? MaxNoResidents { get; set; }
        public int? ReasonForHireId { get; set; }
        public string ReasonForHireNotes { get; set; }
        /// <summary>
        /// Nullable bools here separate unanswered (null) from answered no (false).
        /// </summary>
        public bool? InsuranceChecksCompleted { get; set; }
        /// <summary>
        /// The stamp and its actor id are not tied to InsuranceChecksCompleted, so a false or null
        /// answer can sit beside a stamp.
        /// </summary>
        public DateTime? InsuranceCheckCompletedStamp { get; set; }
        /// <summary>
        /// The misspelled name pairs with the InsurnaceCheckCompletedBy navigation.
        /// </summary>
        public int? InsurnaceCheckCompletedById { get; set; }
        public int? LeadCategoryId { get; set; }
        public bool? ClientConfirmedTheirLicence { get; set; }
        public bool? ClientAgreeToDvlastatement { get; set; }

        /// <summary>
        /// Every single navigation is named after its key, such as ClosedBy with ClosedById and
        /// Rate with RateId. The exceptions are BusOrIndNavigation and SectorNavigation, which pair
        /// with BusOrInd and Sector.
        /// </summary>
        public virtual OptionValue BusOrIndNavigation { get; set; }
        public virtual OptionValue BusinessReferralSector { get; set; }
        public virtual Login ClosedBy { get; set; }
        public virtual OptionValue ClosureReason { get; set; }
        public virtual OptionValue ClosureRequestReason { get; set; }
        public virtual Login ClosureRequestedBy { get; set; }
        public virtual Login CreatedBy { get; set; }
        public virtual Customer Customer { get; set; }
        public virtual Login EditedBy { get; set; }
        public virtual Enquiry Enqiury { get; set; }
        public virtual OptionValue FileType { get; set; }
        public virtual Login Handler { get; set; }
        public virtual Login HandlerReviewRequestedBy { get; set; }
        public virtual Login HandlerReviewReviewedBy { get; set; }
        public virtual Login HireCeasedBy { get; set; }
        public virtual Login HireEndedBy { get; set; }
        public virtual OptionValue InquiryPath { get; set; }
        public virtual Login InsurnaceCheckCompletedBy { get; set; }
        public virtual OptionValue LeadCategory { get; set; }
        public virtual OptionValue OnHoldReason { get; set; }
        /// <summary>
        /// Rate and Vehicle hold the booking's own vehicle and rate directly, apart from the
        /// VehicleBookings collection.
        /// </summary>
        public virtual VehicleRate Rate { get; set; }
        public virtual OptionValue ReasonForHire { get; set; }
        public virtual OptionValue ReferralFrom { get; set; }
        public virtual Login ReverseCeaseBy { get; set; }
        public virtual Login ReverseClosureBy { get; set; }
        public virtual OptionValue SectorNavigation { get; set; }
        public virtual Login SpecialRatesAppliedBy { get; set; }
        public virtual OptionValue Status { get; set; }
        public virtual Vehicle Vehicle { get; set; }
        /// <summary>
        /// The collections have public setters, so assigning null drops the empty set from the
        /// constructor and a later Add on it throws NullReferenceException.
        /// </summary>
        public virtual ICollection<AuditTrail> AuditTrails { get; set; }
        public virtual ICollection<AuthorisedContact> AuthorisedContacts { get; set; }
        public virtual ICollection<BookingLock> BookingLocks { get; set; }
        public virtual ICollection<BookingVehicleRequirement> BookingVehicleRequirements { get; set; }
        public virtual ICollection<CallLog> CallLogs { get; set; }
        public virtual ICollection<CollectionIssue> CollectionIssues { get; set; }
        public virtual ICollection<Driver> Drivers { get; set; }
        public virtual ICollection<EditableDoc> EditableDocs { get; set; }
        public virtual ICollection<Email> Emails { get; set; }
        public virtual ICollection< File> Files { get; set; }
        public virtual ICollection<Gdprlog> Gdprlogs { get; set; }
        /// <summary>
        /// Hires and VehicleBookings are separate collections on this booking; nothing here links a
        /// hire to one of the vehicle bookings.
        /// </summary>
        public virtual ICollection<Hire> Hires { get; set; }
        public virtual ICollection<History> Histories { get; set; }
        public virtual ICollection<LicDatum> LicData { get; set; }
        public virtual ICollection<LicenceDatum> LicenceData { get; set; }
        public virtual ICollection<MoneyTransaction> MoneyTransactions { get; set; }
        /// <summary>
        /// The collection name is spelled as its type.
        /// </summary>
        public virtual ICollection<ProclaimMoinitorJob> ProclaimMoinitorJobs { get; set; }
        public virtual ICollection<ProclaimMonitorLogInfo> ProclaimMonitorLogInfos { get; set; }
        public virtual ICollection<ProclaimSyncLog> ProclaimSyncLogs { get; set; }
        public virtual ICollection<RentalAgreement> RentalAgreements { get; set; }
        public virtual ICollection<Sm> Sms { get; set; }
        public virtual ICollection<SubscriptionPayment> SubscriptionPayments { get; set; }
        public virtual ICollection<SubscriptionRunLog> SubscriptionRunLogs { get; set; }
        public virtual ICollection<Subscription> Subscriptions { get; set; }
        public virtual ICollection<TaskList> TaskLists { get; set; }
        public virtual ICollection<VehicleBooking> VehicleBookings { get; set; }
    }
}
