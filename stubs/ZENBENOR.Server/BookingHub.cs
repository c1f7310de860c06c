// The hub at /bookingHub: the server sends NewBooking(int) and NewEnquiry() through it, with
// IHubContext<BookingHub>, to every connected client.
using Microsoft.AspNetCore.SignalR;

namespace ZENBENOR.Server;

public class BookingHub : Hub
{
}
