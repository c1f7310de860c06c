// Stands in for the product's server hub: later calls send NewBooking(int) and NewEnquiry() to
// every connected client through IHubContext<BookingHub>.
using Microsoft.AspNetCore.SignalR;

namespace ZENBENOR.Server;

public class BookingHub : Hub
{
}
