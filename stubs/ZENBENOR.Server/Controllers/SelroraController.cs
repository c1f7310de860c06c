// Stands in for the product's API server: the customer side panel's calls under api/selrora/.
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ZENBENOR.Shared.API.Selrora;
using ZENBENOR.Shared.Models;

namespace ZENBENOR.Server.Controllers;

[Route("api/selrora")]
public class SelroraController(ORADB db) : ApiBase(db)
{
    [HttpPost("saveGDPRlog")]
    public APIRespSaveGDPRLog SaveGDPRLog([FromBody] APIReqSaveGDPRLog req)
    {
        var resp = new APIRespSaveGDPRLog();
        if (!SignedIn(resp)) return resp;
        var log = req.GDPRLog;
        log.CreatedById = Me.Id;
        log.CreatedStamp = DateTime.Now;
        Db.Gdprlogs.Add(log);
        Db.SaveChanges();
        log.CreatedBy = Named(Me);
        resp.Gdprlog = log;
        return Done(resp);
    }

    [HttpPost("GetGDPRLogsForBooking")]
    public APIRespGetGDPRLogsForBooking GetGDPRLogsForBooking([FromBody] APIReqGetGDPRLogsForBooking req)
    {
        var resp = new APIRespGetGDPRLogsForBooking();
        if (!SignedIn(resp)) return resp;
        resp.Logs = Db.Gdprlogs.AsNoTracking().Include(x => x.CreatedBy).Where(x => x.BookingId == req.BookingID).ToList();
        resp.Logs.ForEach(x => x.CreatedBy = Named(x.CreatedBy));
        return Done(resp);
    }

    [HttpPost("GetCustomerDetails")]
    public APIRespGetCustomerDetails GetCustomerDetails([FromBody] APIReqGetCustomerDetails req)
    {
        var resp = new APIRespGetCustomerDetails();
        if (!SignedIn(resp)) return resp;
        resp.Customer = Db.Customers.AsNoTracking().Include(x => x.Occupation).FirstOrDefault(x => x.Bookings.Any(b => b.Id == req.BookingID));
        return Done(resp);
    }

    /// <summary>Saves over the booking's customer, with the audit trail of the booking.</summary>
    [HttpPost("SaveCustomer")]
    public APIRespSaveCustomer SaveCustomer([FromBody] APIReqSaveCustomer req)
    {
        var resp = new APIRespSaveCustomer();
        if (!SignedIn(resp)) return resp;
        var customer = Db.Bookings.Where(x => x.Id == req.BookingID).Select(x => x.Customer).First();
        Db.Entry(customer).CurrentValues.SetValues(req.Customer);
        (customer.EditedById, customer.EditedStamp) = (Me.Id, DateTime.Now);
        Db.Save(Me.Id, req.BookingID);
        return Done(resp);
    }

    List<AuthorisedContact> Contacts(int bookingID)
    {
        var list = Db.AuthorisedContacts.AsNoTracking().Include(x => x.AddedBy).Include(x => x.EditedBy).Include(x => x.Relationship).Where(x => x.BookingId == bookingID).ToList();
        list.ForEach(x => (x.AddedBy, x.EditedBy) = (Named(x.AddedBy), Named(x.EditedBy)));
        return list;
    }

    [HttpPost("GetAuthContacts")]
    public APIRespGetAuthContacts GetAuthContacts([FromBody] APIReqGetAuthContacts req)
    {
        var resp = new APIRespGetAuthContacts();
        if (!SignedIn(resp)) return resp;
        resp.Contacts = Contacts(req.BookingID);
        return Done(resp);
    }

    /// <summary>Id 0 adds the contact; any other saves over it, with the audit trail of its booking.</summary>
    [HttpPost("AddEditAuthContact")]
    public APIRespAddEditAuthContact AddEditAuthContact([FromBody] APIReqAddEditAuthContact req)
    {
        var resp = new APIRespAddEditAuthContact();
        if (!SignedIn(resp)) return resp;
        var c = req.Contact;
        if (c.Id == 0)
        {
            (c.AddedById, c.AddedStamp, c.AddedBy, c.EditedBy) = (Me.Id, DateTime.Now, null, null);
            Db.AuthorisedContacts.Add(c);
        }
        else
        {
            var stored = Db.AuthorisedContacts.Find(c.Id);
            Db.Entry(stored).CurrentValues.SetValues(c);
            (stored.EditedById, stored.EditedStamp) = (Me.Id, DateTime.Now);
        }
        Db.Save(Me.Id, c.BookingId);
        resp.Contact = Contacts(c.BookingId).First(x => x.Id == c.Id);
        return Done(resp);
    }
}
