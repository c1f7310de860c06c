/*
 * Holds an address found by a search and, on each read of SingleLineAddress, joins its lines, town
 * and county into one comma-separated string; ID and Postcode are kept but never enter that
 * string.
 */
namespace ZENBENOR.Shared
{
    public class ModelAddressSearch
    {
        public int ID { get; set; }
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string AddressLine3 { get; set; }
        public string AddressLine4 { get; set; }
        public string AddressLine5 { get; set; }
        public string Postcode { get; set; }
        public string Town { get; set; }
        public string County { get; set; }
        /// <summary>
        /// Joins the parts with ", ". A trailing ", " is left when County is empty. Lines 2 to 5
        /// are tested after trimming but added untrimmed.
        /// </summary>
        public string SingleLineAddress
        {
            get
            {
                // Starts empty, so an address with no parts set returns "" rather than null.
                string address = "";
                if (!String.IsNullOrEmpty(AddressLine1))
                {
                    address += AddressLine1 + ", ";
                }
                
                // The ?. turns a null line into null, which is skipped; a line of only spaces
                // trims to "" and is skipped too, so "   " adds nothing.
                if (!String.IsNullOrEmpty(AddressLine2?.Trim()))
                {
                    address += AddressLine2 + ", ";
                }
                
                if (!String.IsNullOrEmpty(AddressLine3?.Trim()))
                {
                    address += AddressLine3 + ", ";
                }
                
                if (!String.IsNullOrEmpty(AddressLine4?.Trim()))
                {
                    address += AddressLine4 + ", ";
                }
                
                if (!String.IsNullOrEmpty(AddressLine5?.Trim()))
                {
                    address += AddressLine5 + ", ";
                }
                
                if (!String.IsNullOrEmpty(Town))
                {
                    address += Town + ", ";
                }
                if (!String.IsNullOrEmpty(County))
                {
                    address += County;
                }

                // The string is rebuilt on every read rather than cached, so it always follows
                // later changes to the parts.
                return address;
            }
        }
    }
}
