/*
 * Stores one option as an OptionName, a DisplayValue string and an Active flag, together with
 * forty collections of records that refer to it. One value can serve many roles, so Booking
 * appears in twelve collections, one per role such as status, closure reason or lead category.
 * Vehicle appears in four, Hire in three, and Login, Customer and Driver in two each. The
 * constructor gives all forty collections empty sets and is the only code that runs. Setters on
 * either side of a reference do not touch the other side.
 */
using System.Collections.Generic;

namespace ZENBENOR.Shared.Models
{
    public class OptionValue
    {
        /// <summary>
        /// All forty collections are assigned here, so a new OptionValue never exposes a null
        /// collection. Later code can still replace any of them through the public setters.
        /// </summary>
        public OptionValue()
        {
            AuthorisedContacts = new HashSet<AuthorisedContact>();
            BookingBusOrIndNavigations = new HashSet<Booking>();
            BookingBusinessReferralSectors = new HashSet<Booking>();
            BookingClosureReasons = new HashSet<Booking>();
            BookingClosureRequestReasons = new HashSet<Booking>();
            BookingFileTypes = new HashSet<Booking>();
            BookingInquiryPaths = new HashSet<Booking>();
            BookingLeadCategories = new HashSet<Booking>();
            BookingOnHoldReasons = new HashSet<Booking>();
            BookingReasonForHires = new HashSet<Booking>();
            BookingReferralFroms = new HashSet<Booking>();
            BookingSectorNavigations = new HashSet<Booking>();
            BookingStatuses = new HashSet<Booking>();
            BookingVehicleRequirements = new HashSet<BookingVehicleRequirement>();
            CallLogs = new HashSet<CallLog>();
            CustomerOccupations = new HashSet<Customer>();
            CustomerRelationshipToWheelchairUserNavigations = new HashSet<Customer>();
            DriverOccupations = new HashSet<Driver>();
            DriverRelationships = new HashSet<Driver>();
            EditableDocs = new HashSet<EditableDoc>();
            EmailAddressBooks = new HashSet<EmailAddressBook>();
            EmailMailingLists = new HashSet<EmailMailingList>();
            Emails = new HashSet<Email>();
            HireCancelledReasons = new HashSet<Hire>();
            HireHireTypes = new HashSet<Hire>();
            HireStatuses = new HashSet<Hire>();
            Histories = new HashSet<History>();
            LoginCodeFors = new HashSet<Login>();
            LoginStatuses = new HashSet<Login>();
            MoneyTransactions = new HashSet<MoneyTransaction>();
            ProclaimMoinitorJobs = new HashSet<ProclaimMoinitorJob>();
            ProclaimOvlinks = new HashSet<ProclaimOvlink>();
            ScheduledJobs = new HashSet<ScheduledJob>();
            TaskLists = new HashSet<TaskList>();
            VehicleBookings = new HashSet<VehicleBooking>();
            VehicleCurrentBranches = new HashSet<Vehicle>();
            VehicleFuelTypes = new HashSet<Vehicle>();
            VehicleTransmissions = new HashSet<Vehicle>();
            VehicleVehicleTypes = new HashSet<Vehicle>();
            Wqs = new HashSet<Wq>();
        }

        public int Id { get; set; }
        /// <summary>
        /// OptionName and DisplayValue use null! only to silence nullable warnings; on a new
        /// instance both are null until assigned.
        /// </summary>
        public string OptionName { get; set; } = null!;
        public string DisplayValue { get; set; } = null!;
        /// <summary>
        /// Active is a plain bool, so a new OptionValue starts with Active false until it is set;
        /// nothing in this class reads the flag.
        /// </summary>
        public bool Active { get; set; }

        /// <summary>
        /// OptionValue does not override Equals or GetHashCode, but each set here holds other
        /// types. Whether two rows count as duplicates in a HashSet depends on that element type's
        /// own equality, not on their Id values.
        /// </summary>
        public virtual ICollection<AuthorisedContact> AuthorisedContacts { get; set; }
        /// <summary>
        /// These twelve Booking collections differ only by role. The same Booking can sit in
        /// BookingStatuses and BookingClosureReasons of one OptionValue at once, or in different
        /// roles of different values.
        /// </summary>
        public virtual ICollection<Booking> BookingBusOrIndNavigations { get; set; }
        public virtual ICollection<Booking> BookingBusinessReferralSectors { get; set; }
        public virtual ICollection<Booking> BookingClosureReasons { get; set; }
        public virtual ICollection<Booking> BookingClosureRequestReasons { get; set; }
        public virtual ICollection<Booking> BookingFileTypes { get; set; }
        public virtual ICollection<Booking> BookingInquiryPaths { get; set; }
        public virtual ICollection<Booking> BookingLeadCategories { get; set; }
        public virtual ICollection<Booking> BookingOnHoldReasons { get; set; }
        public virtual ICollection<Booking> BookingReasonForHires { get; set; }
        public virtual ICollection<Booking> BookingReferralFroms { get; set; }
        public virtual ICollection<Booking> BookingSectorNavigations { get; set; }
        public virtual ICollection<Booking> BookingStatuses { get; set; }
        public virtual ICollection<BookingVehicleRequirement> BookingVehicleRequirements { get; set; }
        public virtual ICollection<CallLog> CallLogs { get; set; }
        public virtual ICollection<Customer> CustomerOccupations { get; set; }
        public virtual ICollection<Customer> CustomerRelationshipToWheelchairUserNavigations { get; set; }
        public virtual ICollection<Driver> DriverOccupations { get; set; }
        public virtual ICollection<Driver> DriverRelationships { get; set; }
        public virtual ICollection<EditableDoc> EditableDocs { get; set; }
        public virtual ICollection<EmailAddressBook> EmailAddressBooks { get; set; }
        public virtual ICollection<EmailMailingList> EmailMailingLists { get; set; }
        public virtual ICollection<Email> Emails { get; set; }
        public virtual ICollection<Hire> HireCancelledReasons { get; set; }
        public virtual ICollection<Hire> HireHireTypes { get; set; }
        public virtual ICollection<Hire> HireStatuses { get; set; }
        public virtual ICollection<History> Histories { get; set; }
        /// <summary>
        /// Login's Status and CodeFor members are typed OptionValue. Assigning login.Status = v
        /// does not add login to v.LoginStatuses here, because both members are plain
        /// auto-properties.
        /// </summary>
        public virtual ICollection<Login> LoginCodeFors { get; set; }
        public virtual ICollection<Login> LoginStatuses { get; set; }
        public virtual ICollection<MoneyTransaction> MoneyTransactions { get; set; }
        public virtual ICollection<ProclaimMoinitorJob> ProclaimMoinitorJobs { get; set; }
        public virtual ICollection<ProclaimOvlink> ProclaimOvlinks { get; set; }
        public virtual ICollection<ScheduledJob> ScheduledJobs { get; set; }
        public virtual ICollection<TaskList> TaskLists { get; set; }
        public virtual ICollection<VehicleBooking> VehicleBookings { get; set; }
        /// <summary>
        /// The four Vehicle collections split vehicles by branch, fuel type, transmission and
        /// vehicle type. One OptionValue may appear in any of them, so a vehicle reached through
        /// one set may also be reached through another.
        /// </summary>
        public virtual ICollection<Vehicle> VehicleCurrentBranches { get; set; }
        public virtual ICollection<Vehicle> VehicleFuelTypes { get; set; }
        public virtual ICollection<Vehicle> VehicleTransmissions { get; set; }
        public virtual ICollection<Vehicle> VehicleVehicleTypes { get; set; }
        public virtual ICollection<Wq> Wqs { get; set; }
    }
}
