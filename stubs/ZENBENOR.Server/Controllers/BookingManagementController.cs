// Stands in for the product's API server: booking management under api/bookingmanagement/.
// The calls are split by area over the partial files BookingManagementController.*.cs.
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.SignalR;
using ZENBENOR.Shared.Models;

namespace ZENBENOR.Server.Controllers;

[Route("api/bookingmanagement")]
public partial class BookingManagementController(ORADB db, IHubContext<BookingHub> hub) : ApiBase(db)
{
    protected readonly IHubContext<BookingHub> Hub = hub;
}
