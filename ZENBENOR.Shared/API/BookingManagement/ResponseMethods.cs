/*
 * Reply bodies for the booking-management API calls, one class per call, each adding its payload
 * to ResponseBase. Collection members start as empty lists, so a reply whose handler fills nothing
 * still carries empty lists. Single objects such as Booking, Hire or Login start null. Some
 * replies are keyed or typed by shared enums: APIRespGetTabCounts by BookingOverviewTab,
 * APIRespLockBooking by LockBookingOutcome.
 */
using System.Collections.Generic;
using ZENBENOR.Shared.Models;
using static ZENBENOR.Shared.Functions.Enums;

namespace ZENBENOR.Shared.API.BookingManagement
{
    public class APIRespGetAllLicenceChecksForBooking : ResponseBase
    {
        /// <summary>
        /// Declared as IEnumerable but starts as a List, so code holding only this property cannot
        /// Add to it without a cast; assign a new sequence instead.
        /// </summary>
        public IEnumerable<LicDatum> LicenceHistory { get; set; } = new List<LicDatum>();
    }

    public class APIRespGetBooking : ResponseBase
    {
        public Booking Booking { get; set; }
    }

    public class APIRespGetBookingLanding : ResponseBase
    {
        public List<Booking> Bookings { get; set; } = new List<Booking>();
    }

    public class APIRespGetBookingLockInformation : ResponseBase
    {
        /// <summary>
        /// Only the handler's name comes back here. APIRespLockBooking is the reply that carries
        /// the full Login that holds a lock.
        /// </summary>
        public string HandlerName { get; set; }
    }

    public class APIRespGetBookingUpdates : ResponseBase
    {
        public string ProclaimRef { get; set; }
        public Hire Hire { get; set; }
    }

    public class APIRespGetBookingsByFilter : ResponseBase
    {
        public List<ModelLandingPage> Bookings { get; set; } = new List<ModelLandingPage>();
    }

    public class APIRespGetCustomersForMailChimp : ResponseBase
    {
        public IEnumerable<Customer> Customers { get; set; } = new List<Customer>();
    }

    public class APIRespGetCustomersFromName : ResponseBase
    {
        public List<Customer> Customers { get; set; } = new List<Customer>();
        /// <summary>
        /// Three lists that are filled or left empty independently; nothing in this class ties an
        /// entry in one list to an entry in another.
        /// </summary>
        public List<ModelCustomerBookingCount> ModelCustomers { get; set; } = new List<ModelCustomerBookingCount>();
        public List<MotabilityCustomer> MotabilityCustomers { get; set; } = new List<MotabilityCustomer>();
    }

    public class APIRespGetDrivers : ResponseBase
    {
        public List<Driver> Drivers { get; set; } = new List<Driver>();
    }

    public class APIRespGetDriversFromSearchTerm : ResponseBase
    {
        public List<Driver> Drivers { get; set; } = new List<Driver>();
    }

    public class APIRespGetEnquiry : ResponseBase
    {
        public ZENBENOR.Shared.Models.Enquiry Enquiry { get; set; }
    }

    public class APIRespGetFullLicenceData : ResponseBase
    {
        public LicDatum LicenceData { get; set; }
    }

    public class APIRespGetHireData : ResponseBase
    {
        public List<VehicleBooking> VehicleBookings { get; set; } = new List<VehicleBooking>();
        public List<Hire> Hires { get; set; } = new List<Hire>();
        public List<int> PreDeliveriesDone { get; set; } = new List<int>();
    }

    /// <summary>
    /// Each flag is false unless the handler sets it, so a reply built without checking anything
    /// shows no alerts.
    /// </summary>
    public class APIRespGetLandingAlerts : ResponseBase
    {
        public bool CollectionIssues { get; set; }
        public bool LicenceDataReceived { get; set; }
        public bool OutstandingHandlerReviewFeedbacks { get; set; }
        public bool OutstandingInitialContacts { get; set; }
        public bool OutstandingReArrangements { get; set; }
    }

    public class APIRespGetMoneyTransactions : ResponseBase
    {
        public List<MoneyTransaction> Transactions { get; set; } = new List<MoneyTransaction>();
    }

    public class APIRespGetOutstandingCharges : ResponseBase
    {
        public List<ModelOutstandingPayment> OutstandingPayments { get; set; } = new List<ModelOutstandingPayment>();
    }

    public class APIRespGetOverviewData : ResponseBase
    {
        public Booking Booking { get; set; }
        public List<Vehicle> Vehicles { get; set; } = new List<Vehicle>();
        public List<OptionValue> BookingStatuses { get; set; } = new List<OptionValue>();
        public VehicleRate Rate { get; set; }
        public List<int> PreviousBookings { get; set; } = new List<int>();
        public bool ShowCreateProclaimCase { get; set; }
        public int BookingCountForCustomer { get; set; }
    }

    public class APIRespGetRequirements : ResponseBase
    {
        public BookingVehicleRequirement Requirements { get; set; }
    }

    public class APIRespGetStory : ResponseBase
    {
        public List<Booking> Bookings { get; set; } = new List<Booking>();
    }

    public class APIRespGetSubscriptionData : ResponseBase
    {
        public List<SubscriptionPayment> SubscriptionPayments { get; set; } = new List<SubscriptionPayment>();
        public Subscription Subscription { get; set; }
        public MoneyTransaction DepositPayment { get; set; }
    }

    public class APIRespGetTabCounts : ResponseBase
    {
        /// <summary>
        /// Keyed by BookingOverviewTab, whose aliases share values with their targets:
        /// InitalContact and InitialContact are both 1, so they are the same key. Dictionary.Add
        /// with the second name throws ArgumentException, while the indexer overwrites the first
        /// entry.
        /// </summary>
        public Dictionary<BookingOverviewTab, int> TabCounts { get; set; } = new Dictionary<BookingOverviewTab, int>();
    }

    public class APIRespGetTransactionFileID : ResponseBase
    {
        /// <summary>
        /// Nullable, so a reply can give "no file" as null rather than as 0.
        /// </summary>
        public int? FileID { get; set; }
    }

    public class APIRespLockBooking : ResponseBase
    {
        /// <summary>
        /// Error is LockBookingOutcome's zero value, so a reply that never sets this reads as
        /// Error, not as Locked.
        /// </summary>
        public LockBookingOutcome LockOutcome { get; set; }
        public Login LockedBy { get; set; }
    }

    public class APIRespLogEnquiryContactAttempt : ResponseBase
    {
        public EnquiryContactAttempt Attempt { get; set; }
    }

    public class APIRespLogPayment : ResponseBase
    {
        public MoneyTransaction Transaction { get; set; }
    }

    public class APIRespReCalcCharges : ResponseBase
    {
        /// <summary>
        /// The whole ChargesCalculator object goes out in the reply, so its public state is what
        /// the receiver gets.
        /// </summary>
        public ZENBENOR.Shared.Functions.ChargesCalculator Charges { get; set; }
    }

    public class APIRespRemoveLockOnBooking : ResponseBase
    {
        /// <summary>
        /// This Success flag is a field of its own, separate from whatever status ResponseBase
        /// carries.
        /// </summary>
        public bool Success { get; set; }
    }

    public class APIRespReserveVehicle : ResponseBase
    {
        public VehicleBooking Revervation { get; set; }
    }

    public class APIRespSaveRequirements : ResponseBase
    {
        public BookingVehicleRequirement Requirements { get; set; }
    }

    public class APIRespSearchBooking : ResponseBase
    {
        public List<ModelLandingPage> Bookings { get; set; } = new List<ModelLandingPage>();
    }

    public class APIRespStartHire : ResponseBase
    {
        public Hire Hire { get; set; }
    }

    /// <summary>
    /// Adds nothing to ResponseBase, so only the base fields go back.
    /// </summary>
    public class APIRespTakeSubscriptionPayment : ResponseBase
    {
    }

    public class APIRespVehicleSearch : ResponseBase
    {
        public List<ModelVehicleSearch> Results { get; set; } = new List<ModelVehicleSearch>();
    }
}
