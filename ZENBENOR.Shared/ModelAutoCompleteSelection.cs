using Newtonsoft.Json;

namespace ZENBENOR.Shared
{
    /// <summary>
    /// Address picked from the autocomplete lookup. Lines 1 to 4 and Postcode return their stored
    /// value if set; otherwise they return the matching part from the API reply.
    /// </summary>
    public class ModelAutoCompleteSelection
    {
        /// <summary>
        /// Override values written by callers or by deserialisation; null or empty means "not set",
        /// and the getter then falls back to the API reply.
        /// </summary>
        private string _addressLine1;
        private string _addressLine2;
        private string _addressLine3;
        private string _addressLine4;
        private string _postcode;

        /// <summary>
        /// The stored postcode is serialised as "internalPostcode" so it stays apart from the API's
        /// own "postcode" field held in APIPostcode.
        /// </summary>
        [JsonProperty("internalPostcode")]
        public string Postcode 
        { 
            get
            {
                // An empty string counts as not set, so setting "" makes the API value show again.
                if (string.IsNullOrEmpty(_postcode))
                {
                    return GetAddressPart(AddressPart.Postcode);
                }
                else
                {
                    return _postcode;
                }
            }
            set
            {
                // Skipping an equal value only avoids a redundant write; the stored result is the
                // same either way.
                if (_postcode == value)
                    return;

                _postcode = value;
            }
        }

        /// <summary>
        /// Has no JsonProperty, so Newtonsoft.Json uses the name AddressLine1; on write it emits
        /// the fallback value when no override is stored.
        /// </summary>
        public string AddressLine1
        {
            get
            {
                if (string.IsNullOrEmpty(_addressLine1))
                {
                    return GetAddressPart(AddressPart.Line1);
                }
                else
                {
                    return _addressLine1;
                }
            }
            set
            {
                if (_addressLine1 == value)
                    return;

                _addressLine1 = value;
            }
        }

        public string AddressLine2
        {
            get
            {
                if (string.IsNullOrEmpty(_addressLine2))
                {
                    return GetAddressPart(AddressPart.Line2);
                }
                else
                {
                    return _addressLine2;
                }
            }
            set
            {
                if (_addressLine2 == value)
                    return;

                _addressLine2 = value;
            }
        }

        public string AddressLine3
        {
            get
            {
                if (string.IsNullOrEmpty(_addressLine3))
                {
                    return GetAddressPart(AddressPart.Line3);
                }
                else
                {
                    return _addressLine3;
                }
            }
            set
            {
                if (_addressLine3 == value)
                    return;

                _addressLine3 = value;
            }
        }

        public string AddressLine4
        {
            get
            {
                if (string.IsNullOrEmpty(_addressLine4))
                {
                    return GetAddressPart(AddressPart.Line4);
                }
                else
                {
                    return _addressLine4;
                }
            }
            set
            {
                if (_addressLine4 == value)
                    return;

                _addressLine4 = value;
            }
        }

        /// <summary>
        /// Holds the reply's own postcode; Postcode returns it whenever no override is stored.
        /// </summary>
        [JsonProperty("postcode")]
        public string APIPostcode { get; set; }


        
        /// <summary>
        /// Latitude and Longitude stay 0 when the reply leaves them out.
        /// </summary>
        [JsonProperty("latitude")]
        public decimal Latitude { get; set; }
        [JsonProperty("longitude")]
        public decimal Longitude { get; set; }
        [JsonProperty("formatted_address")]
        public List<string> FormattedAddress { get; set; }
        
        [JsonProperty("thoroughfare")]
        public string Thoroughfare { get; set; }
        
        [JsonProperty("building_name")]
        public string BuildingName { get; set; }
        
        /// <summary>
        /// The JSON key comes from the attribute, so this property is filled from
        /// "sub_building_name".
        /// </summary>
        [JsonProperty("sub_building_name")]
        public string SubBuildingNumber { get; set; }
        
        [JsonProperty("building_number")]
        public string BuildingNumber { get; set; }
        
        /// <summary>
        /// Line1 to Line4 are separate from AddressLine1 to AddressLine4; the fallback reads
        /// FormattedAddress, not these.
        /// </summary>
        [JsonProperty("line_1")]
        public string Line1 { get; set; }
        
        [JsonProperty("line_2")]
        public string Line2 { get; set; }
        
        [JsonProperty("line_3")]
        public string Line3 { get; set; }
        
        [JsonProperty("line_4")]
        public string Line4 { get; set; }
        
        [JsonProperty("locality")]
        public string Locality { get; set; }
        
        [JsonProperty("town_or_city")]
        public string TownOrCity { get; set; }
        
        [JsonProperty("county")]
        public string County { get; set; }
        
        [JsonProperty("district")]
        public string District { get; set; }
        
        [JsonProperty("country")]
        public string Country { get; set; }
        [JsonProperty("residential")]
        public bool Residential { get; set; }

        
        public enum AddressPart
        {
            Line1,
            Line2,
            Line3,
            Line4,
            Postcode
        }

        /// <summary>
        /// Maps formatted_address positions 0 to 2 to lines 1 to 3, and positions 3 and 4 to line
        /// 4. The list must have at least five entries or the lookup throws; a null list also
        /// throws.
        /// </summary>
        public string GetAddressPart(AddressPart part)
        {
            // The default case returns "" only for a value outside the five named members, such as
            // a cast int.
            switch (part)
            {
                case AddressPart.Line1:
                    return FormattedAddress[0];
                case AddressPart.Line2:
                    return FormattedAddress[1];
                case AddressPart.Line3:
                    return FormattedAddress[2];
                case AddressPart.Line4:
                    
                    // Line 4 joins positions 3 and 4 with ", " when both are filled; otherwise it
                    // uses whichever is filled, or position 4 when both are empty.
                    if (!String.IsNullOrEmpty(FormattedAddress[3]) && !String.IsNullOrEmpty(FormattedAddress[4]))
                    {
                        return FormattedAddress[3] + ", " + FormattedAddress[4];
                    }
                    
                    else if (!String.IsNullOrEmpty(FormattedAddress[3]))
                    {
                        return FormattedAddress[3];
                    }
                    else
                    {
                        // When both are empty, position 4 is returned as it is, so an empty string
                        // or null passes straight through.
                        return FormattedAddress[4];
                    } 
                case AddressPart.Postcode:
                    
                    // This case does not touch FormattedAddress, so it works even when that list
                    // is null.
                    return APIPostcode;
                default:
                    return "";
            }
        }
    }
}
