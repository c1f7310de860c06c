/*
 * Pairs a customer ID with that customer's booking count.
 */
namespace ZENBENOR.Shared
{
    public class ModelCustomerBookingCount
    {

        public int CustomerId { get; set; }
        public int BookingCount { get; set; }
    }
}
