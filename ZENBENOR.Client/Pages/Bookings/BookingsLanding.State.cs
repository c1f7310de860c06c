/*
 * Holds the state of the bookings landing page component as auto-properties, each built with an
 * empty or new instance so none starts null. The lists of bookings and customers, the selected
 * customer and booking, a set of OptionValue lists, the current overview tab with its counts, an
 * error map, and two private enums for sort order and tab type all share one component instance.
 */
using Microsoft.AspNetCore.Components;
using ZENBENOR.Client.Functions;
using ZENBENOR.Shared;
using ZENBENOR.Shared.Functions;
using static ZENBENOR.Shared.Functions.Enums;
using ZENBENOR.Shared.Models;
using System.Text.Json;
using ZENBENOR.Client.Pages.Admin;

namespace ZENBENOR.Client.Pages.Bookings
{
    public partial class BookingsLanding : ComponentBase, IDisposable
    {
        private List<ModelLandingPage> Bookings { get; set; } = new List<ModelLandingPage>();
        /// <summary>
        /// A separate list instance from Bookings, so changing one list does not change the other.
        /// </summary>
        private List<ModelLandingPage> FilteredBookings { get; set; } = new List<ModelLandingPage>();

        private List<ModelBooking> Models { get; set; } = new List<ModelBooking>();

        private Customer Customer { get; set; } = new Customer();

        private Booking Booking { get; set; } = new Booking();
        private List<OptionValue> InquiryPathAnswers { get; set; } = new List<OptionValue>();

        private List<MotabilityCustomer> MotabilityCustomers { get; set; } = new List<MotabilityCustomer>();
        private List<Customer> Customers { get; set; } = new List<Customer>();
        private List<ModelCustomerBookingCount> ModelCustomerBookingCounts { get; set; } = new List<ModelCustomerBookingCount>();

        /// <summary>
        /// Starts as a fresh Customer rather than null, so its members can be read before any
        /// customer is chosen.
        /// </summary>
        private Customer SelectedCustomer { get; set; } = new Customer();

        private List<OptionValue> MethodOfReferralAnswers { get; set; } = new List<OptionValue>();

        private List<OptionValue> Occupations { get; set; } = new List<OptionValue>();

        /// <summary>
        /// Keys are unique: storing a second message under the same key through the indexer
        /// replaces the first.
        /// </summary>
        private Dictionary<string, string> Errors { get; set; } = new Dictionary<string, string>();

        private List<OptionValue> FileTypes { get; set; } = new List<OptionValue>();

        private List<OptionValue> BusOrInd { get; set; } = new List<OptionValue>();

        private List<OptionValue> Sectors { get; set; } = new List<OptionValue>();

        private List<OptionValue> RelationshipToWheelchairUsers { get; set; } = new List<OptionValue>();

        private List<OptionValue> ReasonsForHire { get; set; } = new List<OptionValue>();

        private List<OptionValue> CreatedByUsers { get; set; } = new List<OptionValue>();

        /// <summary>
        /// Members without explicit values count up from None = 0, so Reset is 13. InitialDateDesc
        /// is also 13, so the two names compare equal, and ToString on 13 may give either name.
        /// </summary>
        private enum SortByEnum
        {
            None,
            CreatedByAsc,
            CreatedByDesc,
            UpdatedByAsc,
            UpdatedByDesc,
            CeaseDateAsc,
            CeaseDateDesc,
            TaskDueOnAsc,
            TaskDueOnDesc,
            TaskSetOnAsc,
            TaskSetOnDesc,
            LeadCatAsc,
            LeadCatDesc,
            Reset,
            // The server's own order (newest first): no column sorted yet.
            InitialDateDesc = Reset,
        }

        private enum TabType
        {
            Landing,
            Booking
        }

        private BookingOverviewTab CurrentBookingOverviewTab { get; set; } = BookingOverviewTab.ReadyToStart;
        /// <summary>
        /// Starts empty, so reading a tab through the indexer before its count is stored throws
        /// KeyNotFoundException.
        /// </summary>
        private Dictionary<BookingOverviewTab, int> TabCounts { get; set; } = new Dictionary<BookingOverviewTab, int>();

        private List<OptionValue> ClosureReasons { get; set; } = new List<OptionValue>();

        private EnquiryContactAttempt EnquiryAttemptLog { get; set; } = new EnquiryContactAttempt();
    }
}
