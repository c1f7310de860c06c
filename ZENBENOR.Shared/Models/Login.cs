/*
 * Holds one user account as a plain data object. It has scalar fields for identity, credentials,
 * session and audit stamps. It has single references to an access group, a status option, an
 * optional code-for option and the accounts that added and last edited it. It also has fifty-four
 * collections of records that point back to it by role; Booking alone appears in thirteen of them,
 * split by who created, closed, ceased or reviewed a booking. The only behaviour is the
 * constructor, which gives every collection an empty set. Integer id fields such as AccessGroupId
 * and object references such as AccessGroup are separate properties with no code linking them, so
 * code that changes one must keep the other consistent itself.
 */
using System;
using System.Collections.Generic;

namespace ZENBENOR.Shared.Models
{
    public class Login
    {
        /// <summary>
        /// Every collection property gets a new empty HashSet here, so a freshly built Login never
        /// exposes a null collection and callers can Add straight away. The properties stay
        /// publicly settable, so later code can still replace any set with another ICollection or
        /// with null.
        /// </summary>
        public Login()
        {
            AuditTrails = new HashSet<AuditTrail>();
            AuthorisedContactAddedBies = new HashSet<AuthorisedContact>();
            AuthorisedContactEditedBies = new HashSet<AuthorisedContact>();
            BookingClosedBies = new HashSet<Booking>();
            BookingClosureRequestedBies = new HashSet<Booking>();
            BookingCreatedBies = new HashSet<Booking>();
            BookingEditedBies = new HashSet<Booking>();
            BookingHandlerReviewRequestedBies = new HashSet<Booking>();
            BookingHandlerReviewReviewedBies = new HashSet<Booking>();
            BookingHandlers = new HashSet<Booking>();
            BookingHireCeasedBies = new HashSet<Booking>();
            BookingHireEndedBies = new HashSet<Booking>();
            BookingInsurnaceCheckCompletedBies = new HashSet<Booking>();
            BookingLocks = new HashSet<BookingLock>();
            BookingReverseCeaseBies = new HashSet<Booking>();
            BookingReverseClosureBies = new HashSet<Booking>();
            BookingSpecialRatesAppliedBies = new HashSet<Booking>();
            BookingVehicleRequirementCreatedBies = new HashSet<BookingVehicleRequirement>();
            BookingVehicleRequirementEditedBies = new HashSet<BookingVehicleRequirement>();
            CallLogs = new HashSet<CallLog>();
            CustomerCreatedBies = new HashSet<Customer>();
            CustomerEditedBies = new HashSet<Customer>();
            CustomerFlaggedBies = new HashSet<Customer>();
            DriverCreatedBies = new HashSet<Driver>();
            DriverEditedBies = new HashSet<Driver>();
            EditableDocs = new HashSet<EditableDoc>();
            Emails = new HashSet<Email>();
            Enquiries = new HashSet<Enquiry>();
            EnquiryContactAttempts = new HashSet<EnquiryContactAttempt>();
            Files = new HashSet<File>();
            Gdprlogs = new HashSet<Gdprlog>();
            HireCancelledBies = new HashSet<Hire>();
            HireCreatedBies = new HashSet<Hire>();
            HireEditedBies = new HashSet<Hire>();
            Histories = new HashSet<History>();
            // Login does not override Equals or GetHashCode, so these two HashSet<Login> sets
            // compare by reference: adding the same instance twice leaves one entry, while two
            // separate objects that both have Id 5 are kept as two entries. Creating the sets
            // builds no Login objects, so constructing this self-referencing type does not
            // recurse.
            InverseAddedBy = new HashSet<Login>();
            InverseEditedBy = new HashSet<Login>();
            LoginAudits = new HashSet<LoginAudit>();
            MoneyTransactionInvoiceRequestBies = new HashSet<MoneyTransaction>();
            MoneyTransactionRemovedBies = new HashSet<MoneyTransaction>();
            MoneyTransactionTakenBies = new HashSet<MoneyTransaction>();
            Sms = new HashSet<Sm>();
            SubscriptionPayments = new HashSet<SubscriptionPayment>();
            TaskListCompletedBies = new HashSet<TaskList>();
            TaskListEditedBies = new HashSet<TaskList>();
            TaskListRemovedBies = new HashSet<TaskList>();
            TaskListSetBies = new HashSet<TaskList>();
            VehicleAddedBies = new HashSet<Vehicle>();
            VehicleBookingCancelledBies = new HashSet<VehicleBooking>();
            VehicleBookingCreateBies = new HashSet<VehicleBooking>();
            VehicleBookingEditedBies = new HashSet<VehicleBooking>();
            VehicleEditedBies = new HashSet<Vehicle>();
            VehicleRates = new HashSet<VehicleRate>();
            Wqs = new HashSet<Wq>();
        }

        public int Id { get; set; }
        public string? Username { get; set; }
        public string? DisplayName { get; set; }
        /// <summary>
        /// EmailAddress, Code, Pwd and Salt are declared non-nullable but initialised with null!,
        /// which only silences the compiler's nullable warning. On a new Login they are still null
        /// at run time until assigned, so reading them early yields null despite the declared type.
        /// </summary>
        public string EmailAddress { get; set; } = null!;
        public int StatusId { get; set; }
        public string Code { get; set; } = null!;
        /// <summary>
        /// CodeForId is nullable while Code is declared non-nullable; nothing in this class
        /// requires one to be set when the other is.
        /// </summary>
        public int? CodeForId { get; set; }
        public string Pwd { get; set; } = null!;
        public string Salt { get; set; } = null!;
        public string? SessionId { get; set; }
        public DateTime? SessionExpiry { get; set; }
        /// <summary>
        /// LoginAttempts starts at 0 on a new instance; no code in this class increments, resets or
        /// bounds it.
        /// </summary>
        public int LoginAttempts { get; set; }
        /// <summary>
        /// AddedById and AddedStamp are non-nullable, so on a new instance they start at 0 and
        /// DateTime.MinValue rather than null. EditedById and EditedStamp are nullable and start as
        /// null.
        /// </summary>
        public int AddedById { get; set; }
        public DateTime AddedStamp { get; set; }
        public int? EditedById { get; set; }
        public DateTime? EditedStamp { get; set; }
        public int AccessGroupId { get; set; }
        public DateTime? SessionLastActive { get; set; }
        public DateTime? MfalastChallenged { get; set; }
        public DateTime? PasswordLastReset { get; set; }
        public bool ForcePasswordReset { get; set; }
        public string? ProclaimHireAdvisorCode { get; set; }

        /// <summary>
        /// The navigation members are virtual, so a derived type may override them. AccessGroup,
        /// AddedBy and Status are declared non-nullable with null! and start as null just like the
        /// strings above, while CodeFor and EditedBy are declared nullable.
        /// </summary>
        public virtual AccessGroup AccessGroup { get; set; } = null!;
        /// <summary>
        /// AddedBy and EditedBy point to other Login objects, and InverseAddedBy and
        /// InverseEditedBy below hold Login collections. These are plain auto-properties, so
        /// assigning one side does not update the other.
        /// </summary>
        public virtual Login AddedBy { get; set; } = null!;
        public virtual OptionValue? CodeFor { get; set; }
        public virtual Login? EditedBy { get; set; }
        public virtual OptionValue Status { get; set; } = null!;
        /// <summary>
        /// Each collection is typed as ICollection, so a setter may assign any implementation. The
        /// sets built by the constructor are HashSets, which ignore an Add of an element already
        /// present as judged by that element type's equality.
        /// </summary>
        public virtual ICollection<AuditTrail> AuditTrails { get; set; }
        public virtual ICollection<AuthorisedContact> AuthorisedContactAddedBies { get; set; }
        public virtual ICollection<AuthorisedContact> AuthorisedContactEditedBies { get; set; }
        /// <summary>
        /// Several collections share the element type Booking and differ only by role. One Booking
        /// can therefore sit in BookingCreatedBies of one Login and BookingClosedBies of another,
        /// or in several sets of the same Login.
        /// </summary>
        public virtual ICollection<Booking> BookingClosedBies { get; set; }
        public virtual ICollection<Booking> BookingClosureRequestedBies { get; set; }
        public virtual ICollection<Booking> BookingCreatedBies { get; set; }
        public virtual ICollection<Booking> BookingEditedBies { get; set; }
        public virtual ICollection<Booking> BookingHandlerReviewRequestedBies { get; set; }
        public virtual ICollection<Booking> BookingHandlerReviewReviewedBies { get; set; }
        public virtual ICollection<Booking> BookingHandlers { get; set; }
        public virtual ICollection<Booking> BookingHireCeasedBies { get; set; }
        public virtual ICollection<Booking> BookingHireEndedBies { get; set; }
        public virtual ICollection<Booking> BookingInsurnaceCheckCompletedBies { get; set; }
        public virtual ICollection<BookingLock> BookingLocks { get; set; }
        public virtual ICollection<Booking> BookingReverseCeaseBies { get; set; }
        public virtual ICollection<Booking> BookingReverseClosureBies { get; set; }
        public virtual ICollection<Booking> BookingSpecialRatesAppliedBies { get; set; }
        public virtual ICollection<BookingVehicleRequirement> BookingVehicleRequirementCreatedBies { get; set; }
        public virtual ICollection<BookingVehicleRequirement> BookingVehicleRequirementEditedBies { get; set; }
        public virtual ICollection<CallLog> CallLogs { get; set; }
        public virtual ICollection<Customer> CustomerCreatedBies { get; set; }
        public virtual ICollection<Customer> CustomerEditedBies { get; set; }
        public virtual ICollection<Customer> CustomerFlaggedBies { get; set; }
        public virtual ICollection<Driver> DriverCreatedBies { get; set; }
        public virtual ICollection<Driver> DriverEditedBies { get; set; }
        public virtual ICollection<EditableDoc> EditableDocs { get; set; }
        public virtual ICollection<Email> Emails { get; set; }
        public virtual ICollection<Enquiry> Enquiries { get; set; }
        public virtual ICollection<EnquiryContactAttempt> EnquiryContactAttempts { get; set; }
        public virtual ICollection<File> Files { get; set; }
        public virtual ICollection<Gdprlog> Gdprlogs { get; set; }
        public virtual ICollection<Hire> HireCancelledBies { get; set; }
        public virtual ICollection<Hire> HireCreatedBies { get; set; }
        public virtual ICollection<Hire> HireEditedBies { get; set; }
        public virtual ICollection<History> Histories { get; set; }
        public virtual ICollection<Login> InverseAddedBy { get; set; }
        public virtual ICollection<Login> InverseEditedBy { get; set; }
        public virtual ICollection<LoginAudit> LoginAudits { get; set; }
        public virtual ICollection<MoneyTransaction> MoneyTransactionInvoiceRequestBies { get; set; }
        public virtual ICollection<MoneyTransaction> MoneyTransactionRemovedBies { get; set; }
        public virtual ICollection<MoneyTransaction> MoneyTransactionTakenBies { get; set; }
        public virtual ICollection<Sm> Sms { get; set; }
        public virtual ICollection<SubscriptionPayment> SubscriptionPayments { get; set; }
        public virtual ICollection<TaskList> TaskListCompletedBies { get; set; }
        public virtual ICollection<TaskList> TaskListEditedBies { get; set; }
        public virtual ICollection<TaskList> TaskListRemovedBies { get; set; }
        public virtual ICollection<TaskList> TaskListSetBies { get; set; }
        public virtual ICollection<Vehicle> VehicleAddedBies { get; set; }
        public virtual ICollection<VehicleBooking> VehicleBookingCancelledBies { get; set; }
        public virtual ICollection<VehicleBooking> VehicleBookingCreateBies { get; set; }
        public virtual ICollection<VehicleBooking> VehicleBookingEditedBies { get; set; }
        public virtual ICollection<Vehicle> VehicleEditedBies { get; set; }
        public virtual ICollection<VehicleRate> VehicleRates { get; set; }
        public virtual ICollection<Wq> Wqs { get; set; }
    }
}
