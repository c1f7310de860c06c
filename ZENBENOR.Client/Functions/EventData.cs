using static ZENBENOR.Shared.Functions.Enums;

namespace ZENBENOR.Client.Functions
{
    /// <summary>
    /// Raised by the task manager after a task is completed.
    /// </summary>
    public class TaskCompletedEventData
    {
        public int BookingID { get; set; }
        public TaskType TaskType { get; set; }
    }

    /// <summary>
    /// Asks the bookings page to switch to a booking's tab (null: the landing tab).
    /// </summary>
    public class ChangeTabEventArgs : System.EventArgs
    {
        public int? BookingID { get; set; }
        public bool ShowTaskManager { get; set; }
    }
}
