/*
 * Carries one booking's row for a landing page. It holds client contact details and who created,
 * edited or is using the booking, along with transaction, vehicle and hire stages, closure and
 * review stamps, and the current task. CalcTaskDueLapse is the only logic: it fills TaskDueLapse
 * from TaskDueDate and the current local time. Call it after TaskDueDate is set and before
 * TaskDueLapse is read.
 */
using ZENBENOR.Shared.Functions;
using static ZENBENOR.Shared.Functions.Enums;

namespace ZENBENOR.Shared
{
    public class ModelLandingPage
    {

        public int BookingID { get; set; }
        public string ClientName { get; set; }
        public string ClientPostcode { get; set; }
        public string ClientEmailAddress { get; set; }
        public string ClientPhoneNumber { get; set; }
        /// <summary>
        /// The non-nullable DateTime stamps here hold DateTime.MinValue when never assigned,
        /// whereas the nullable ones such as BookingLastEditedStamp hold null.
        /// </summary>
        public DateTime BookingCreatedStamp { get; set; }
        public string Branch { get; set; }
        public string ReArrangmentDoneBy { get; set; }
        public DateTime ReArrangementStamp { get; set; }
        public string BookingCreatedBy { get; set; }
        public string BookingLastUpdatedBy { get; set; }
        public DateTime? BookingLastEditedStamp { get; set; }
        public string BookingInUseBy { get; set; }
        public DateTime BookingInUseStamp { get; set; }

        public TransactionFor TransactionType { get; set; }
        public string TransactionBy { get; set; }
        public DateTime TransactionTakenOn { get; set; }
        public DateTime? ASD { get; set; }
        public DateTime? AED { get; set; }

        public string VehicleBookedBy { get; set; }
        public DateTime VehicleBookedOn { get; set; }
        public string HireVRN { get; set; }
        public string HireVehicleMake { get; set; }
        public string HireVehicleModel { get; set; }
        public DateTime HireStartDate { get; set; }
        public string HireStartedBy { get; set; }
        public DateTime HireEndDate { get; set; }
        public DateTime HireEndedDate { get; set; }
        public string HireEndedBy { get; set; }

        public string OnHoldReason { get; set; }
        public string Handler { get; set; }
        public DateTime? StatusChangedDate { get; set; }
        public DateTime ClosedDate { get; set; }
        public string ClosedReason { get; set; }
        public string ClosedBy { get; set; }

        public string HandlerReviewReason { get; set; }
        public DateTime HandlerReviewStamp { get; set; }
        public string HandlerReviewBy { get; set; }
        public string ReviewForClosureBy { get; set; }
        public DateTime ReviewForClosureStamp { get; set; }

        public TaskType TaskType { get; set; }
        public DateTime? TaskDueDate { get; set; }
        public DateTime TaskSetOn { get; set; }
        public string TaskSetBy { get; set; }

        public int? HandlerID { get; set; }

        /// <summary>
        /// Non-negative once set by CalcTaskDueLapse, so it tells how far the due date is from now
        /// but not whether the task is overdue; compare TaskDueDate with now for that.
        /// </summary>
        public TimeSpan? TaskDueLapse { get; set; }

        public bool OutstandingHirePayment { get; set; }
        public bool OutstandingDepositPayment { get; set; }

        public int CallCount { get; set; }

        public int? LeadCategoryID { get; set; }


        public bool IsEnquiry { get; set; }
        public int EnquiryID { get; set; }
        public bool MarketingConsent { get; set; }

        public DateTime CollectionIssueStamp { get; set; }
        public string CollectionIssueNotes { get; set; }
       
        public DateTime? CeasedDate { get; set; }

        public bool IsBusiness { get; set; }
        public string? BusinessMainContact { get; set; }
        public string? CompanyName { get; set; }

        // The difference between TaskDueDate and now

        public void CalcTaskDueLapse()
        {

            // With no due date the method returns without touching TaskDueLapse, so any earlier
            // value is kept.
            if (TaskDueDate == null) { return; }

            TaskDueLapse = DateTime.Now - TaskDueDate.Value;

            // A due date in the future makes the difference negative; for a task due in 3 hours,
            // now minus due is -3 h, which this flips to 3 h.
            if (TaskDueLapse.Value.TotalSeconds < 0)
            {
                TaskDueLapse *= -1;
            }

        }

    }
}
