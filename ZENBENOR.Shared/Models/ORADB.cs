/*
 * The EF Core context for the shared models: one DbSet per table, plus a model step that wires the
 * relationships conventions leave ambiguous. Many entities point at Login or OptionValue through
 * several keys each. OnModelCreating lists those navigations by name, and a local helper derives
 * each inverse collection's name and foreign-key property from the navigation's name. Provider and
 * connection come only from the options the constructor receives.
 */
using Microsoft.EntityFrameworkCore;

namespace ZENBENOR.Shared.Models
{
    /// <summary>
    /// The database context: one set per entity.
    /// </summary>
    public class ORADB : DbContext
    {
        /// <summary>
        /// OnConfiguring is not overridden, so a context built with empty options has no database
        /// provider to query through.
        /// </summary>
        public ORADB(DbContextOptions<ORADB> options) : base(options)
        {
        }

        public virtual DbSet<AccessAssignment> AccessAssignments { get; set; }
        public virtual DbSet<AccessGroup> AccessGroups { get; set; }
        public virtual DbSet<AccessRole> AccessRoles { get; set; }
        public virtual DbSet<AuditTrail> AuditTrails { get; set; }
        public virtual DbSet<AuthorisedContact> AuthorisedContacts { get; set; }
        public virtual DbSet<Booking> Bookings { get; set; }
        public virtual DbSet<BookingLock> BookingLocks { get; set; }
        public virtual DbSet<BookingVehicleRequirement> BookingVehicleRequirements { get; set; }
        public virtual DbSet<CallLog> CallLogs { get; set; }
        public virtual DbSet<CollectionIssue> CollectionIssues { get; set; }
        public virtual DbSet<Customer> Customers { get; set; }
        public virtual DbSet<Driver> Drivers { get; set; }
        public virtual DbSet<EditableDoc> EditableDocs { get; set; }
        public virtual DbSet<Email> Emails { get; set; }
        public virtual DbSet<EmailAddressBook> EmailAddressBooks { get; set; }
        public virtual DbSet<EmailAttachment> EmailAttachments { get; set; }
        public virtual DbSet<EmailMailingList> EmailMailingLists { get; set; }
        public virtual DbSet<Enquiry> Enquiries { get; set; }
        public virtual DbSet<EnquiryContactAttempt> EnquiryContactAttempts { get; set; }
        public virtual DbSet<EnquiryStat> EnquiryStats { get; set; }
        public virtual DbSet<File> Files { get; set; }
        public virtual DbSet<Gdprlog> Gdprlogs { get; set; }
        public virtual DbSet<Hire> Hires { get; set; }
        public virtual DbSet<History> Histories { get; set; }
        public virtual DbSet<HistoryFile> HistoryFiles { get; set; }
        public virtual DbSet<LicDataCategory> LicDataCategories { get; set; }
        public virtual DbSet<LicDataCategoryEndorsment> LicDataCategoryEndorsments { get; set; }
        public virtual DbSet<LicDataCategoryRestriction> LicDataCategoryRestrictions { get; set; }
        /// <summary>
        /// LicData holds LicDatum rows and LicenceData holds LicenceDatum rows; these are two
        /// different entity types, not one set under two names.
        /// </summary>
        public virtual DbSet<LicDatum> LicData { get; set; }
        public virtual DbSet<LicenceDataAddress> LicenceDataAddresses { get; set; }
        public virtual DbSet<LicenceDataCpc> LicenceDataCpcs { get; set; }
        public virtual DbSet<LicenceDataDriver> LicenceDataDrivers { get; set; }
        public virtual DbSet<LicenceDataEndorsment> LicenceDataEndorsments { get; set; }
        public virtual DbSet<LicenceDataEntitlement> LicenceDataEntitlements { get; set; }
        public virtual DbSet<LicenceDataEntitlementRestriction> LicenceDataEntitlementRestrictions { get; set; }
        public virtual DbSet<LicenceDataOptionValue> LicenceDataOptionValues { get; set; }
        public virtual DbSet<LicenceDataTacho> LicenceDataTachos { get; set; }
        public virtual DbSet<LicenceDatum> LicenceData { get; set; }
        public virtual DbSet<Login> Logins { get; set; }
        public virtual DbSet<LoginAudit> LoginAudits { get; set; }
        public virtual DbSet<MoneyTransaction> MoneyTransactions { get; set; }
        public virtual DbSet<MotabilityCustomer> MotabilityCustomers { get; set; }
        public virtual DbSet<OptionValue> OptionValues { get; set; }
        public virtual DbSet<ProclaimMoinitorJob> ProclaimMoinitorJobs { get; set; }
        public virtual DbSet<ProclaimMonitorLog> ProclaimMonitorLogs { get; set; }
        public virtual DbSet<ProclaimMonitorLogInfo> ProclaimMonitorLogInfos { get; set; }
        public virtual DbSet<ProclaimOvlink> ProclaimOvlinks { get; set; }
        public virtual DbSet<ProclaimSyncLog> ProclaimSyncLogs { get; set; }
        public virtual DbSet<RentalAgreement> RentalAgreements { get; set; }
        public virtual DbSet<RentalAgreementSession> RentalAgreementSessions { get; set; }
        public virtual DbSet<ScheduledJob> ScheduledJobs { get; set; }
        public virtual DbSet<Sm> Sms { get; set; }
        public virtual DbSet<Subscription> Subscriptions { get; set; }
        public virtual DbSet<SubscriptionPayment> SubscriptionPayments { get; set; }
        public virtual DbSet<SubscriptionRun> SubscriptionRuns { get; set; }
        public virtual DbSet<SubscriptionRunLog> SubscriptionRunLogs { get; set; }
        public virtual DbSet<TaskList> TaskLists { get; set; }
        public virtual DbSet<Vehicle> Vehicles { get; set; }
        public virtual DbSet<VehicleBooking> VehicleBookings { get; set; }
        public virtual DbSet<VehicleRate> VehicleRates { get; set; }
        public virtual DbSet<Wq> Wqs { get; set; }

        /// <summary>
        /// Maps the navigations conventions cannot pair: several keys from one type to the same
        /// principal. Each key is the navigation's name plus Id, or the name without Navigation,
        /// and its collection is the dependent's name plus the navigation's plural, or Inverse plus
        /// the navigation for the self-references of Login.
        /// </summary>
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // Builds the plural used in inverse names. A y ending becomes ies, an s or ch ending
            // takes es, and anything else takes s. Because || binds tighter than ?:, both the s
            // and ch endings go to the es branch. Examples: Status gives Statuses, CurrentBranch
            // gives CurrentBranches, CreatedBy gives CreatedBies.
            static string Plural(string n) => n.EndsWith("y") ? n[..^1] + "ies" : n.EndsWith("s") || n.EndsWith("ch") ? n + "es" : n + "s";
            // For each navigation name, configures one many-to-one from T to P using strings.
            // Every name, its derived inverse and its derived key must therefore be real
            // properties on T and P. Renaming one of those properties without changing the string
            // here breaks model building.
            void Map<T, P>(params string[] navs) where T : class where P : class
            {
                foreach (string nav in navs)
                {
                    // A self-reference gets Inverse plus the navigation name, so Login's AddedBy
                    // gives InverseAddedBy. Every other pair gets T's name plus the plural, so
                    // Hire's Status gives HireStatuses.
                    string inverse = typeof(T) == typeof(P) ? "Inverse" + nav : typeof(T).Name + Plural(nav);
                    // A name ending in Navigation drops those 10 letters to form its key, so
                    // SectorNavigation's key is Sector. Any other name adds Id, so Handler's key
                    // is HandlerId.
                    modelBuilder.Entity<T>().HasOne<P>(nav).WithMany(inverse).HasForeignKey(nav.EndsWith("Navigation") ? nav[..^10] : nav + "Id");
                }
            }

            Map<AuthorisedContact, Login>("AddedBy", "EditedBy");
            // Booking has 13 keys to Login. CreatedBy, for one, maps to CreatedById, with
            // Login.BookingCreatedBies as the inverse.
            Map<Booking, Login>("ClosedBy", "ClosureRequestedBy", "CreatedBy", "EditedBy", "Handler", "HandlerReviewRequestedBy", "HandlerReviewReviewedBy", "HireCeasedBy", "HireEndedBy", "InsurnaceCheckCompletedBy", "ReverseCeaseBy", "ReverseClosureBy", "SpecialRatesAppliedBy");
            // Two of these names end in Navigation, so their keys are BusOrInd and Sector, with no
            // Id suffix. Status gives key StatusId and inverse OptionValue.BookingStatuses.
            Map<Booking, OptionValue>("BusOrIndNavigation", "BusinessReferralSector", "ClosureReason", "ClosureRequestReason", "FileType", "InquiryPath", "LeadCategory", "OnHoldReason", "ReasonForHire", "ReferralFrom", "SectorNavigation", "Status");
            Map<BookingVehicleRequirement, Login>("CreatedBy", "EditedBy");
            Map<Customer, Login>("CreatedBy", "EditedBy", "FlaggedBy");
            // RelationshipToWheelchairUserNavigation keys on RelationshipToWheelchairUser, and its
            // inverse on OptionValue is CustomerRelationshipToWheelchairUserNavigations.
            Map<Customer, OptionValue>("Occupation", "RelationshipToWheelchairUserNavigation");
            Map<Driver, Login>("CreatedBy", "EditedBy");
            Map<Driver, OptionValue>("Occupation", "Relationship");
            Map<Hire, Login>("CancelledBy", "CreatedBy", "EditedBy");
            Map<Hire, OptionValue>("CancelledReason", "HireType", "Status");
            // The principal here is LicenceDataOptionValue, not OptionValue. Group keys on
            // GroupId, with LicenceDataEntitlementGroups as the inverse.
            Map<LicenceDataEntitlement, LicenceDataOptionValue>("Group", "Type");
            // The inverse prefix is the class name LicenceDatum, so LicenceStatus gives the
            // inverse LicenceDatumLicenceStatuses and the key LicenceStatusId.
            Map<LicenceDatum, LicenceDataOptionValue>("Directive", "LicenceStatus", "Outcome");
            Map<Login, Login>("AddedBy", "EditedBy");
            Map<Login, OptionValue>("CodeFor", "Status");
            Map<MoneyTransaction, Login>("InvoiceRequestBy", "RemovedBy", "TakenBy");
            Map<TaskList, Login>("CompletedBy", "EditedBy", "RemovedBy", "SetBy");
            Map<Vehicle, Login>("AddedBy", "EditedBy");
            Map<Vehicle, OptionValue>("CurrentBranch", "FuelType", "Transmission", "VehicleType");
            Map<VehicleBooking, EditableDoc>("CollectionEditableDoc", "PreDeliveryEditableDoc");
            Map<VehicleBooking, Login>("CancelledBy", "CreateBy", "EditedBy");
            // Set up with lambdas rather than Map, because Map would name the inverse
            // LicenceDataDriverGenderNavigations while this collection is LicenceDataDrivers. The
            // key is Gender itself.
            modelBuilder.Entity<LicenceDataDriver>().HasOne(x => x.GenderNavigation).WithMany(x => x.LicenceDataDrivers).HasForeignKey(x => x.Gender);
        }
    }
}
