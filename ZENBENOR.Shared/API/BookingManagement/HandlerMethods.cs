/*
 * Request and response shapes for handling bookings. Each APIReq class is the body a caller sends
 * for one operation, and where an operation returns data, an APIResp class carries it back. The
 * request classes are plain property bags with no behaviour. Most are keyed by an int BookingID,
 * and larger payloads use the shared model types such as Driver, Booking, VehicleBooking and
 * MoneyTransaction. Every response class here derives from ResponseBase, so each also carries
 * Outcome, ErrorMessage and SessionState, and it reads as an error until code sets Outcome
 * otherwise.
 */
using ZENBENOR.Shared.Models;

namespace ZENBENOR.Shared.API.BookingManagement
{
    public class APIReqAcceptedTermsAndConditions
    {
        public int BookingID { get; set; }
    }

    /// <summary>
    /// Same shape as APIReqEditDriver: a whole Driver model plus two consent flags. The flags are
    /// plain bools, so they are false on a new instance unless set.
    /// </summary>
    public class APIReqAddDriver
    {
        public Driver Driver { get; set; }
        public bool EmailAgreement { get; set; }
        public bool SMSAgreement { get; set; }
    }

    /// <summary>
    /// Approve chooses between the two outcomes within one request. ClosureReason is a bare int
    /// code with no enum behind it, matching the field of the same name on APIReqClosureRequest.
    /// </summary>
    public class APIReqApporveDenyClosureRequest
    {
        public int BookingID { get; set; }
        public bool Approve { get; set; }
        public int ClosureReason { get; set; }
        public string ClosureNotes { get; set; }
    }  

    public class APIReqBookVehicle
    {
        public int BookingID { get; set; }
        public int VehicleID { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
    }

    /// <summary>
    /// Targets a string BookingGroupID rather than the int BookingID that most requests here use.
    /// </summary>
    public class APIReqCancelBooking
    {
        public string BookingGroupID { get; set; }
        public string CancelledNotes { get; set; }
    }

    public class APIReqCancelReservation
    {
        public int BookingID { get; set; }
    }   

    public class APIReqCeaseHire
    {
        public int BookingID { get; set; }
        public DateTime CeaseDate { get; set; }
    }

    /// <summary>
    /// Carries no booking ID; the check is keyed only on a vehicle and the ExtendFrom to ExtendTo
    /// window. APIRespCheckExtendHire answers with a list of CheckHireExtend entries, each naming
    /// its own BookingID.
    /// </summary>
    public class APIReqCheckExtendHire
    {
        public DateTime ExtendFrom { get; set; }
        public DateTime ExtendTo { get; set; }
        public int VehicleID { get; set; }
    }

    public class APIReqCloseBooking
    {
        public int BookingID { get; set; }
    }

    public class APIReqCloseEnquiry
    {
        public int EnquiryID { get; set; }
        public string ClosureNotes { get; set; }
    }

    public class APIReqClosureRequest
    {
        public int BookingID { get; set; }
        public int ClosureReason { get; set; }
        public string ClosureNotes { get; set; }
    }  

    public class APIReqCreateBooking
    {
        public Customer Customer { get; set; }
        public Booking Booking { get; set; }
    }

    public class APIReqCreateProclaimCase
    {
        public int BookingID { get; set; }
    }

    public class APIReqDriveLicenceCheck
    {
        public int DriverID { get; set; }
        public int BookingID { get; set; }
    }

    public class APIReqEditDriver
    {
        public Driver Driver { get; set; }
        public bool EmailAgreement { get; set; }
        public bool SMSAgreement { get; set; }
    }

    public class APIReqEditSubscriptionPaymentAmount
    {
        public int ID { get; set; }
        public double Amount { get; set; }
    }

    public class APIReqEndHire
    {
        public int BookingID { get; set; }
        public DateTime HireEndDate { get; set; }
    }

    public class APIReqExtendHire
    {
        public int BookingID { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
    }

    public class APIReqGetAddtionalInfo
    {
        public int BookingID { get; set; }
    }

    public class APIReqGetAllLicenceChecksForBooking
    {
        public int BookingID { get; set; }
    }

    public class APIReqGetBooking
    {
        public int ID { get; set; }
    }

    /// <summary>
    /// Has no properties, so the operation takes no input beyond the call itself.
    /// </summary>
    public class APIReqGetBookingLanding
    {
    }

    public class APIReqGetBookingLockInformation
    {
        public int BookingID { get; set; }
    }

    public class APIReqGetBookingsByFilter
    {
        /// <summary>
        /// The filter is chosen by a BookingOverviewTab enum value rather than by free text.
        /// </summary>
        public Functions.Enums.BookingOverviewTab SelectedTab { get; set; }
    }

    public class APIReqGetBookingUpdates
    {
        public int BookingID { get; set; }
        public bool CheckForRef { get; set; }
        /// <summary>
        /// Nullable, so a caller that leaves it out sends null, which stays distinct from an ID of
        /// 0.
        /// </summary>
        public int? VehicleBookingHireStartID { get; set; }
    }

    public class APIReqGetCustomersFromName
    {
        public string SearchTerm { get; set; }
    }  

    public class APIReqGetDrivers
    {
        public int BookingID { get; set; }
    }

    public class APIReqGetDriversFromSearchTerm
    {
        public string SearchTerm { get; set; }
    }

    public class APIReqGetEnquiry
    {
        public int EnquiryID { get; set; }
    }

    public class APIReqGetFullLicenceData
    {
        public int LicenceDataID { get; set; }
    }

    public class APIReqGetGeneralData
    {
        public int BookingID { get; set; }
    }

    public class APIReqGetHireData
    {
        public int BookingID { get; set; }
    }

    public class APIReqGetMoneyTransactions
    {
        public int BookingID { get; set; }
    }

    public class APIReqGetOutstandingCharges
    {
        public int BookingID { get; set; }
    }

    public class APIReqGetOverviewData
    {
        public int BookingID { get; set; }
    }

    public class APIReqGetRequirements
    {
        public int BookingID { get; set; }
    }

    public class APIReqGetStory
    {
        public int BookingID { get; set; }
    }

    public class APIReqGetSubscriptionData
    {
        public int BookingID { get; set; }
    }

    public class APIReqGetTransactionFileID
    {
        public int TransactionID { get; set; }
    }

    public class APIReqLockBooking
    {
        public int BookingID { get; set; }
    }

    public class APIReqLogEnquiryContactAttempt
    {
        public EnquiryContactAttempt Attempt { get; set; }
    }

    public class APIReqLogMoneyTransaction
    {
        public MoneyTransaction Transaction { get; set; }
    }

    public class APIReqLogPayment
    {
        public MoneyTransaction Transaction { get; set; }
    }

    /// <summary>
    /// Takes a vehicle and a date range but no booking ID, the same inputs as APIReqCheckExtendHire
    /// in a different order.
    /// </summary>
    public class APIReqReCalcCharges
    {
        public int VehicleID { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
    }

    public class APIReqRemoveLockOnBooking
    {
        public int BookingID { get; set; }
    }

    public class APIReqRemovePayment
    {
        public int TransactionID { get; set; }
        public string Reason { get; set; }
    }

    /// <summary>
    /// Takes a VehicleBookingID rather than a BookingID, as do APIReqReservationToHire and
    /// APIReqStartHire.
    /// </summary>
    public class APIReqRequestPreDelivery
    {
        public int VehicleBookingID { get; set; }
    }

    public class APIReqRequestRentalAgreement
    {
        public int BookingID { get; set; }
    }

    public class APIReqReservationToHire
    {
        public int VehicleBookingID { get; set; }
    }

    /// <summary>
    /// Same fields as APIReqBookVehicle: a booking, a vehicle and a DateTime start and end.
    /// </summary>
    public class APIReqReserveVehicle
    {
        public int BookingID { get; set; }
        public int VehicleID { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
    }

    public class APIReqReverseCease
    {
        public int BookingID { get; set; }
        public string Notes { get; set; }
    }

    public class APIReqReverseClosure
    {
        public int BookingID { get; set; }
        public string Notes { get; set; }
    }

    /// <summary>
    /// Carries both the BookingID and a separate CustomerID, so the customer is not looked up from
    /// the booking by this request.
    /// </summary>
    public class APIReqSaveAditionalInfo
    {
        public int BookingID { get; set; }
        public int CustomerID { get; set; }
        public bool CustomerMarketingConsent { get; set; }
    }

    public class APIReqSaveDrivers
    {
        public int BookingID { get; set; }
        public bool IsClientMainDriver { get; set; }
        /// <summary>
        /// Nullable bools, so each answer has three states: true, false, or not given (null).
        /// </summary>
        public bool? ClientConfirmLicence { get; set; }
        public bool? ClientAgreeDVLA { get; set; }
    }

    public class APIReqSaveOverview
    {
        public Booking Booking { get; set; }
    }

    public class APIReqSaveRequirements
    {
        public BookingVehicleRequirement Requirement { get; set; }
    }

    public class APIReqSearchBooking
    {
        public string SearchTerm { get; set; }
        /// <summary>
        /// Nullable, so a missing value stays distinct from any real user ID such as 0.
        /// </summary>
        public int? CreatedBy { get; set; }
    }

    public class APIReqSendClientInvoice
    {
        public int TransactionID { get; set; }
    }

    public class APIReqSendLicenceCheckLink
    {
        public int DriverID { get; set; }
    }

    public class APIReqStartHire
    {
        public int VehicleBookingID { get; set; }
    }

    public class APIReqSubAuthCard
    {
        public int BookingID { get; set; }
        /// <summary>
        /// Here TransactionID is a string, the same type that APIRespAuthCard returns, whereas
        /// APIReqRemovePayment and APIReqSendClientInvoice use an int TransactionID.
        /// </summary>
        public string TransactionID { get; set; }
        public string Last4Digits { get; set; }
    }

    public class APIReqSubmitHandlerReview
    {
        public int BookingID { get; set; }
        public string Notes { get; set; }
    }

    /// <summary>
    /// Same shape as APIReqSubmitHandlerReview: a booking and free-text notes.
    /// </summary>
    public class APIReqSubmitHandlerReviewReviewed
    {
        public int BookingID { get; set; }
        public string Notes { get; set; }
    }

    public class APIReqSubscriptionRequestRentalAgreement
    {
        public int BookingID { get; set; }
    }

    /// <summary>
    /// Same fields as APIReqBookVehicle, but with VehicleID placed last.
    /// </summary>
    public class APIReqSwapVehicle
    {
        public int BookingID { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public int VehicleID { get; set; }
    }

    public class APIReqTakeSubscriptionPayment
    {
        public MoneyTransaction Transaction { get; set; }
        /// <summary>
        /// Pairs a full MoneyTransaction with the int ID of the subscription payment it relates to.
        /// </summary>
        public int SubscriptionPaymentID { get; set; }
    }

    public class APIReqUpdateCategoryLead
    {
        public int BookingID { get; set; }
        public int LeadCategoryID { get; set; }
    }

    public class APIReqUpdateDriverInsurable
    {
        public int DriverID { get; set; }
        /// <summary>
        /// CanInsure is a plain bool that is always set, while the answers below it are nullable,
        /// so each question can be left unanswered.
        /// </summary>
        public bool CanInsure { get; set; }
        public bool? AnyPointsConvictions { get; set; }
        public bool? DisqualifiedPast3Years { get; set; }
        public bool? MoreThen2FaultClaimsIn3Years { get; set; }
        public bool? MedicalRestrictions { get; set; }
        public bool? AddressMatch { get; set; }
        public string AddressMatchNotes { get; set; }
    }

    public class APIReqUpdateD_C
    {
        public VehicleBooking VehicleBooking { get; set; }
    }

    public class APIReqVehicleSearch
    {
        public DateTime HireStartDate { get; set; }
        public DateTime HireEndDate { get; set; }
        public int VehicleType { get; set; }
        /// <summary>
        /// Uses the same BookingVehicleRequirement model that APIReqSaveRequirements carries.
        /// </summary>
        public BookingVehicleRequirement Requirements { get; set; }
    }
    
    public class APIRespAddDriver:ResponseBase
    {
        public Driver Driver { get; set; }
    }

    public class APIRespBookVehicle:ResponseBase
    {
        public VehicleBooking Booking { get; set; }
    }
    
    public class APIRespCheckExtendHire:ResponseBase
    {
        public enum ExtensionRequestOutcome
        {
            /// <summary>
            /// OK is the first member, so it is the value that a new CheckHireExtend's Outcome
            /// holds until it is set.
            /// </summary>
            OK,
            DueForMOT,
            DueForService,
            OnHire,
            Buffer,
            Reservation,
        }

        public class CheckHireExtend
        {
            public int BookingID { get; set; }
            public ExtensionRequestOutcome Outcome { get; set; }
            public bool CanHire { get; set; }
            public DateTime StartDate { get; set; }
            /// <summary>
            /// Nullable, unlike StartDate, so an entry may carry no end date.
            /// </summary>
            public DateTime? EndDate { get; set; }
        }

        /// <summary>
        /// Starts as an empty list, so a freshly built response can be added to or iterated without
        /// a null check.
        /// </summary>
        public List<CheckHireExtend> Outcomes { get; set; } = new List<CheckHireExtend>();
    }

    public class APIRespCheckForOpenBookings:ResponseBase
    {
        /// <summary>
        /// Nullable and not initialised, so it is null on a new response until it is filled.
        /// </summary>
        public List<int>? OpenBookings { get; set; }
    }

    public class APIRespCreateBooking:ResponseBase
    {
        public Booking Booking { get; set; }
    }

    public class APIRespDriveLicenceCheck: ResponseBase
    {
        /// <summary>
        /// This flag is separate from the inherited Outcome, so a caller has two fields to read.
        /// </summary>
        public bool Success { get; set; }
    }

    public class APIRespExtendHire:ResponseBase
    {
        public Hire Hire { get; set; }
    }

    public class APIRespGetAddtionalInfo:ResponseBase
    {
        /// <summary>
        /// These readings are nullable, so a missing reading stays distinct from a zero.
        /// CollectionIssues has no initialiser, so it starts as null.
        /// </summary>
        public decimal? FuelOnDelivery { get; set; }
        public decimal? FuelOnCollection { get; set; }
        public int? MileageOnDelivery { get; set; }
        public int? MileageOnCollection { get; set; }
        public List<CollectionIssue> CollectionIssues { get; set; }
    }
}
