/*
 * Pairs a vehicle with its booked dates and the booking ID for each date; GetBookedDatesInfo
 * summarises those dates as one range.
 */
using ZENBENOR.Shared.Models;

namespace ZENBENOR.Shared
{
    public class ModelVehicleManager
    {
        public Vehicle Vehicle { get; set; }

        public List<BookingInfo> BookDates { get; set; } = new List<BookingInfo>();

        public class BookingInfo
        {
            public DateOnly Date { get; set; }
            public int BookingID { get; set; }
        }

        public string GetBookedDatesInfo()
        {

            if (!BookDates.Any())
            {
                return "";
            }

            // Only the earliest and latest dates appear, so gaps are hidden; the current culture's
            // short date format is used.
            DateOnly start = BookDates.OrderBy(x => x.Date).First().Date;
            DateOnly end = BookDates.OrderBy(x => x.Date).Last().Date;

            return $"({start.ToShortDateString()} to {end.ToShortDateString()})";

        }


    }
}
