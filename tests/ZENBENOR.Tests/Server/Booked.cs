using ZENBENOR.Tests.Client.Controls;

namespace ZENBENOR.Tests.Server
{
    /// <summary>The booking of ServerApp, with its customer's contact details, and calls to the server.</summary>
    public static class Booked
    {
        public const string Mobile = "07700900123", Email = "alex@example.com";
        public static readonly DateTime Dob = new(1980, 5, 1);

        /// <summary>Gives the booking's customer (at ZZ1 1AA) a mobile, an e-mail and a birthday; returns the customer's id.</summary>
        public static int WithContactDetails(this ServerApp app) => app.Db(db =>
        {
            var c = db.Customers.Single();
            (c.MobileNumber, c.EmailAddress, c.Dob) = (Mobile, Email, Dob);
            db.SaveChanges();
            return c.Id;
        });

        /// <summary>Posts the body as the client does, or gets without one, as staff unless another session is given.</summary>
        public static Task<T> Post<T>(this ServerApp app, string url, object body, string token = null) => app.Http.Post<T>(url, body, token);
    }
}
