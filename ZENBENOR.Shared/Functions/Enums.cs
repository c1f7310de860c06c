/*
 * Numeric codes shared across the solution. Explicit values must stay as they are wherever they
 * are cast to or from stored ids. Enums without explicit values take 0, 1, 2… in declared order,
 * so their first member is also what an unset field of that type reads as. Several enums add alias
 * names that share a value with an earlier member, so values compare equal whichever name wrote
 * them.
 */
namespace ZENBENOR.Shared.Functions
{
    /// <summary>
    /// Enums shared by the client, the server and the shared jobs. A value that is cast to or from
    /// an OptionValue id carries that id, so the option rows must exist under the same ids.
    /// </summary>
    public static class Enums
    {
        /// <summary>
        /// Only two values exist, 0 and 1. Err is Error, and Ok, OK and Good are all Success.
        /// Enum.Parse of "Good" therefore gives Success, and ToString of Success may print any of
        /// its four names, since .NET does not promise which one.
        /// </summary>
        public enum APIResponse
        {
            Error,
            Success,
            Err = Error,
            Ok = Success,
            OK = Success,
            Good = Success
        }

        public enum SessionState
        {
            /// <summary>
            /// Denied is 0, so an unset SessionState reads as Denied.
            /// </summary>
            Denied,
            Kicked,
            Ok
        }

        public enum LoginOutcome
        {
            /// <summary>
            /// Ok is 0 here, unlike LockBookingOutcome, so an APIRespLogin whose outcome was never
            /// set reads as Ok.
            /// </summary>
            Ok,
            Fail,
            NotFound,
            Unconfirmed,
            Locked,
            RequestCode,
            Exception
        }

        public enum LockBookingOutcome
        {
            Error,
            Locked,
            AlreadyLocked
        }

        public enum EmailUses
        {
            ActionBar_TaskManager = 1170
        }

        public enum BlobStorageFolder
        {
        }

        public enum LeadCategory
        {
            Hot = 1285,
            Warm = 1286,
            Cold = 1287,
            Dead = 1288,
            Disqualified = 1289
        }

        /// <summary>
        /// The vehicle-type rows' ids.
        /// </summary>
        public enum VehicleSize
        {
            SmallWAV = 2,
            MediumWAV = 3,
            LargeWAV = 4
        }

        public enum VehicleSuitableForHire
        {
            Yes,
            Maybe
        }

        public enum CallLogDirection
        {
            Inbound,
            Outbound
        }

        /// <summary>
        /// Values run from 1 to 11 with no 0, so default(Role) is a value that has no name.
        /// </summary>
        public enum Role
        {
            AccessControl = 1,
            AutoPlace = 2,
            BookingManagement = 3,
            CloseBookings = 4,
            ConsentReport = 5,
            CreateBooking = 6,
            HandlerReviewFeedback = 7,
            ManageFleet = 8,
            Manager = 9,
            UserManagement = 10,
            Vehicles = 11
        }

        /// <summary>
        /// Ids of AccessGroup rows.
        /// </summary>
        public enum AccessGroups
        {
            Handler = 3
        }

        /// <summary>
        /// The same tab goes under two names in the landing page's files, so the second name of
        /// each pair stands for the first.
        /// </summary>
        public enum BookingOverviewTab
        {
            All,
            InitialContact,
            ReArrangement,
            ClientPortal,
            Admin,
            InUse,
            OutstandingPayments,
            Arranged,
            InHire,
            HireEnded,
            OnHold,
            ClosedCases,
            HandlerRequests,
            HandlerRequestReview,
            ReviewForClosure,
            AdHocTasks,
            PreDeliveryTasks,
            CollectionTasks,
            HandlerTasks,
            SearchResults,
            InsuranceCheck,
            HotCategory,
            WarmCategory,
            ColdCategory,
            DeadCategory,
            DisqualifiedCategory,
            LicenceDataReceived,
            PGLead,
            ReadyToStart,
            InitalContact = InitialContact,
            Rearrangement = ReArrangement,
            Portal = ClientPortal,
            Closed = ClosedCases,
            HandlerRequest = HandlerRequests,
            AdHoc = AdHocTasks,
            PreDelivery = PreDeliveryTasks,
            Collection = CollectionTasks,
            Search = SearchResults
        }

        /// <summary>
        /// Customer is 0, AuthorisedContact 1 and Driver 2. ShippingPOC is 0 and AuthConsignee is
        /// 1, so once a value is stored they cannot be told apart from the first two.
        /// </summary>
        public enum BookingContactType
        {
            Customer,
            AuthorisedContact,
            Driver,
            AuthConsignee = AuthorisedContact,
            ShippingPOC = Customer
        }

        public enum BookingStatusType
        {
            Reserved = 1178
        }

        public enum HistoryType
        {
            Notes = 25
        }

        public enum HireStatus
        {
            Hired = 120
        }

        public enum HireType
        {
            InitialHire = 130,
            Swap = 131,
            Extended = 132
        }

        public enum ProclaimMonitorType
        {
            ExtensionSent = 140,
            TransactionApproved = 141,
            VehicleBookingApproved = 142,
            HireEnded = 143
        }

        public enum WQJobType
        {
            ProclaimCreateVehicleBooking = 150,
            ProclaimCancelVehicleBooking = 151,
            BranchNotification_VehicleBookingCancelled = 152,
            ProclaimUpdateCeaseDate = 153,
            ProclaimReverseCeaseDate = 154,
            ProclaimUpdateHireEnd = 155,
            ProclaimCreateCase = 156
        }

        /// <summary>
        /// TaskType runs 160–168 and EditableDocType runs 170–177. For some names adding 10 maps
        /// across: RentalAgreement 163 becomes 173, and PreDelivery 160 becomes Pre_Start_Delivery
        /// 170. But EditableDocType.Collection is 177, not 171, so converting by name and
        /// converting by adding 10 can give different members.
        /// </summary>
        public enum TaskType
        {
            PreDelivery = 160,
            Collection = 161,
            SwapCollection = 162,
            RentalAgreement = 163,
            SubscriptionRentalAgreement = 164,
            ClientInvoiceRequest = 165,
            ReArrangeVehicle = 166,
            AddCar = 167,
            AddAdditionalDrivers = 168
        }

        public enum EditableDocType
        {
            Pre_Start_Delivery = 170,
            Pre_Collection = 171,
            Pre_Swap_Collection = 172,
            RentalAgreement = 173,
            SubscriptionRentalAgreement = 174,
            ClientInvoiceRequest = 175,
            SwapCollection = 176,
            Collection = 177
        }

        /// <summary>
        /// The calendar names a hire and a reservation ZenbenorBooking and ReservedBooking, and
        /// the buffers written before and after a hire DeliveryBuffer and CollectionBuffer.
        /// </summary>
        public enum VehicleBookingReason
        {
            Hire = 111,
            MOT = 112,
            Service = 113,
            OffRoad = 114,
            /// <summary>
            /// Buffer (1182) is a value of its own, separate from DeliveryBuffer (1183) and
            /// CollectionBuffer (1184), so a check for Buffer matches neither of them.
            /// </summary>
            Buffer = 1182,
            DeliveryBuffer = 1183,
            CollectionBuffer = 1184,
            Reservation = 1177,
            ZenbenorBooking = Hire,
            ReservedBooking = Reservation
        }

        public enum TransactionFor
        {
            /// <summary>
            /// Each charge is followed by its refund at the next value: 1211 and 1212, 1213 and
            /// 1214, 1215 and 1216.
            /// </summary>
            HireCharges = 1211,
            RefundHireCharges = 1212,
            FullDeposit = 1213,
            RefundDeposit = 1214,
            HoldingDeposit = 1215,
            RefundHoldingDeposit = 1216
        }

        /// <summary>
        /// Goes into the same MoneyTransaction column as TransactionFor: a subscription's deposit
        /// is the booking's full deposit.
        /// </summary>
        public enum TransactionsFor
        {
            BookingDeposit = TransactionFor.FullDeposit,
            /// <summary>
            /// 1217 has no TransactionFor name, so casting SubscriptionPayment to TransactionFor
            /// gives an unnamed value whose ToString is "1217". BookingDeposit casts to
            /// FullDeposit.
            /// </summary>
            SubscriptionPayment = 1217
        }
    }
}
