/*
 * Customer-side shapes. They cover reading customer details, authorised contacts and GDPR logs for
 * a BookingID, and saving a customer, an authorised contact or a GDPR log. The add/edit contact
 * request and response both carry a whole AuthorisedContact, so one type serves both adding and
 * editing. APIRespSaveCustomer adds nothing to ResponseBase, so its only result is the inherited
 * Outcome, ErrorMessage and SessionState.
 */
using ZENBENOR.Shared.Models;

namespace ZENBENOR.Shared.API.Selrora
{
    public class APIReqAddEditAuthContact
    {
        public AuthorisedContact Contact { get; set; }
    }

    public class APIReqGetAuthContacts
    {
        public int BookingID { get; set; }
    }

    public class APIReqGetCustomerDetails
    {
        public int BookingID { get; set; }
    }

    public class APIReqGetGDPRLogsForBooking
    {
        public int BookingID { get; set; }
    }

    public class APIReqSaveCustomer
    {
        public Customer Customer { get; set; }
        public int BookingID { get; set; }
    }

    public class APIReqSaveGDPRLog
    {
        public Gdprlog GDPRLog { get; set; }
    }

    public class APIRespAddEditAuthContact:ResponseBase
    {
        public AuthorisedContact Contact { get; set; }
    }

    public class APIRespGetAuthContacts : ResponseBase
    {
        public List<AuthorisedContact> Contacts { get; set; }
    }

    public class APIRespGetCustomerDetails : ResponseBase
    {
        public Customer Customer { get; set; }
    }

    public class APIRespGetGDPRLogsForBooking:ResponseBase
    {
        public List<Gdprlog> Logs { get; set; }
    }

    public class APIRespSaveCustomer:ResponseBase
    {
    }

    public class APIRespSaveGDPRLog : ResponseBase
    {
        public Gdprlog Gdprlog { get; set; }
    }
}
