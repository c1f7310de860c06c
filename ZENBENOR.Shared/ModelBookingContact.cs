/*
 * Wraps one of three contact kinds (customer, authorised contact or driver) in a single shape with
 * a name, email and two phone numbers. Each typed constructor copies those fields from its source,
 * stores the source object and its id in the matching pair of properties, and sets ContactType. ID
 * then reads back whichever stored id matches ContactType.
 */
using ZENBENOR.Shared.Functions;
using ZENBENOR.Shared.Models;

namespace ZENBENOR.Shared
{
    public class ModelBookingContact
    {
        /// <summary>
        /// Derived and read-only: it picks the id field that matches the current ContactType.
        /// Setting CustomerID on a Driver-typed contact leaves ID equal to DriverID, and any other
        /// ContactType value gives 0.
        /// </summary>
        public int ID
        {
            get
            {
                switch (ContactType)
                {
                    case Enums.BookingContactType.Customer:
                        return CustomerID;
                    case Enums.BookingContactType.AuthorisedContact:
                        return AuthContactID;
                    case Enums.BookingContactType.Driver:
                        return DriverID;
                    default:
                        return 0;
                }
            }
        }

        public int CustomerID { get; set; }

        public Customer Customer { get; set; }

        public int AuthContactID { get; set; }
        public AuthorisedContact AuthorisedContact { get; set; }
        public int DriverID { get; set; }
        public Driver Driver { get; set; }
        public Enums.BookingContactType ContactType { get; set; }


        /// <summary>
        /// Leaves every id at 0 and ContactType at the enum's zero value, so all properties must be
        /// set by hand.
        /// </summary>
        public ModelBookingContact()
        {

        }

        /// <summary>
        /// The customer's Id is read first, so a null customer throws. Because the name comes from
        /// ToCustomersName, a customer with Id 0 gets an empty Name.
        /// </summary>
        public ModelBookingContact(Customer customer)
        {
            
            this.CustomerID = customer.Id;
            this.Customer = customer;
            this.Name = customer.ToCustomersName();
            this.EmailAddress = customer.EmailAddress;
            this.LandlineNo = customer.LandlineNumber;
            this.MobileNo = customer.MobileNumber;
            this.ContactType = Enums.BookingContactType.Customer;
        }

        /// <summary>
        /// Name comes from ToDisplayName, and the phone numbers come from the contact's Landline
        /// and Mobile fields.
        /// </summary>
        public ModelBookingContact(AuthorisedContact contact)
        {
            this.AuthContactID = contact.Id;
            this.AuthorisedContact = contact;
            this.Name = contact.ToDisplayName();
            this.EmailAddress = contact.EmailAddress;
            this.LandlineNo = contact.Landline;
            this.MobileNo = contact.Mobile;
            this.ContactType = Enums.BookingContactType.AuthorisedContact;
        }
        /// <summary>
        /// Fills the same shared fields from the driver, with Name from the Driver overload of
        /// ToDisplayName.
        /// </summary>
        public ModelBookingContact(Driver driver)
        {
            this.DriverID = driver.Id;
            this.Driver = driver;
            this.Name = driver.ToDisplayName();
            this.EmailAddress = driver.EmailAddress;
            this.LandlineNo = driver.LandlineNumber;
            this.MobileNo = driver.MobileNumber;
            this.ContactType = Enums.BookingContactType.Driver;
        }
        public string Name { get; set; }
        public string EmailAddress { get; set; }
        public string LandlineNo { get; set; }
        public string MobileNo { get; set; }

    }
}
