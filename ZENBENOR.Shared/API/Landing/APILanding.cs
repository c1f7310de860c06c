/*
 * Pages through bookings with Take and Index; TotalRecords gives the full count beside the
 * returned page, whose list starts empty.
 */
using ZENBENOR.Shared.Models;

namespace ZENBENOR.Shared.API.Landing
{
    public class APIReqGetLandingPage
    {
        public int Take { get; set; }
        public int Index { get; set; }
    }

    public class APIRespGetLandingPage:ResponseBase
    {
        public int TotalRecords { get; set; }
        public List<Booking> Bookings { get; set; } = new List<Booking>();
    }
}
