/*
 * Holds one vehicle's calendar row: the vehicle's identity, branch and references, plus a list of
 * per-day booking entries. Each entry carries the customer, delivery and collection details for
 * that day. Every Get method first calls GetBookedInfoForDay to pick the entry for a calendar day.
 * It then joins the non-empty parts of one group of fields into a single comma-separated display
 * string. Only the date part of the requested day is compared, so callers can pass any time of
 * day.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static ZENBENOR.Shared.Functions.Enums;

namespace ZENBENOR.Shared
{
    public class ModelCalanderData
    {

        public int VehicleID { get; set; }
        public string VRN { get; set; }
        public string VehicleMake { get; set; }
        public string VehicleModel { get; set; }
        public int? BranchID { get; set; }
        public string Branch { get; set; }
        public int ZENBENORRef { get; set; }
        public string ProclaimRef { get; set; }
        public DateTime? CeaseDate { get; set; }

        /// <summary>
        /// Starts as an empty list, so lookups on a vehicle with no bookings find nothing instead
        /// of throwing.
        /// </summary>
        public List<ModelBookedDateInfo> BookedDateInfos { get; set; } = new();

        /// <summary>
        /// One entry per booked day; its address and contact fields fall into customer, delivery
        /// and collection groups, each read by its own Get method.
        /// </summary>
        public class ModelBookedDateInfo
        {
            public DateTime BookedDate { get; set; }
            public VehicleBookingReason Reason { get; set; }
            public bool InHire { get; set; }
            public int ZENBENORRef { get; set; }
            public string ProclaimRef { get; set; }
            public string CreatedBy { get; set; }
            public DateTime CreatedOn { get; set; }

            public string CustomerName { get; set; }
            public string CustomerLandline { get; set; }
            public string CustomerMobile { get; set; }
            public string CustomerEmail { get; set; }
            public string CustomerAddressLine1 { get; set; }
            public string CustomerAddressLine2 { get; set; }
            public string CustomerAddressLine3 { get; set; }
            public string CustomerAddressLine4 { get; set; }
            public string CustomerPostcode { get; set; }

            public string DeliveryName { get; set; }
            public string DeliveryAddressLine1 { get; set; }
            public string DeliveryAddressLine2 { get; set; }
            public string DeliveryAddressLine3 { get; set; }
            public string DeliveryAddressLine4 { get; set; }
            public string DeliveryPostcode { get; set; }
            public string DeliveryLandline { get; set; }
            public string DeliveryMobile { get; set; }
            public string DeliveryEmailAddress { get; set; }

            public string CollectionName { get; set; }
            public string CollectionAddressLine1 { get; set; }
            public string CollectionAddressLine2 { get; set; }
            public string CollectionAddressLine3 { get; set; }
            public string CollectionAddressLine4 { get; set; }
            public string CollectionPostcode { get; set; }
            public string CollectionLandline { get; set; }
            public string CollectionMobile { get; set; }
            public string CollectionEmailAddress { get; set; }


            public string VehicleBookingGroupID { get; set; }
        }


        /// <summary>
        /// Returns the first entry in list order whose BookedDate falls on the same calendar day as
        /// day, ignoring time; an entry stamped at 14:30 matches a day passed at 00:00. When
        /// nothing matches it returns a new blank entry, not null, so every string field read from
        /// the result is null.
        /// </summary>
        public ModelBookedDateInfo GetBookedInfoForDay(DateTime day)
        {
            ModelBookedDateInfo info = new ModelBookedDateInfo();
            if (BookedDateInfos.Any(x => x.BookedDate.Date == day.Date))
            {
                info = BookedDateInfos.First(x => x.BookedDate.Date == day.Date);
            }
            return info;
        }

        public string GetDeliveryAddress(DateTime day)
        {
            ModelBookedDateInfo? info = GetBookedInfoForDay(day);

            if (info == null) { return ""; }

            List<string> addressList = new List<string>();
            if (!string.IsNullOrEmpty(info.DeliveryAddressLine1)) { addressList.Add(info.DeliveryAddressLine1); }
            if (!string.IsNullOrEmpty(info.DeliveryAddressLine2)) { addressList.Add(info.DeliveryAddressLine2); }
            if (!string.IsNullOrEmpty(info.DeliveryAddressLine3)) { addressList.Add(info.DeliveryAddressLine3); }
            if (!string.IsNullOrEmpty(info.DeliveryAddressLine4)) { addressList.Add(info.DeliveryAddressLine4); }
            if (!string.IsNullOrEmpty(info.DeliveryPostcode)) { addressList.Add(info.DeliveryPostcode); }

            return string.Join(", ", addressList);

        }

        /// <summary>
        /// Builds the collection address the same way as the delivery address, and likewise gives
        /// an empty string when no line is filled.
        /// </summary>
        public string GetCollectionAddress(DateTime day)
        {
            ModelBookedDateInfo? info = GetBookedInfoForDay(day);

            if (info == null) { return ""; }

            List<string> addressList = new List<string>();
            if (!string.IsNullOrEmpty(info.CollectionAddressLine1)) { addressList.Add(info.CollectionAddressLine1); }
            if (!string.IsNullOrEmpty(info.CollectionAddressLine2)) { addressList.Add(info.CollectionAddressLine2); }
            if (!string.IsNullOrEmpty(info.CollectionAddressLine3)) { addressList.Add(info.CollectionAddressLine3); }
            if (!string.IsNullOrEmpty(info.CollectionAddressLine4)) { addressList.Add(info.CollectionAddressLine4); }
            if (!string.IsNullOrEmpty(info.CollectionPostcode)) { addressList.Add(info.CollectionPostcode); }

            return string.Join(", ", addressList);
        }

        /// <summary>
        /// Lists the delivery name as is, then labelled landline, mobile and email. The phone and
        /// email fields are skipped when blank or whitespace-only, while the name is skipped only
        /// when null or empty. With no name, mobile "M" and email "E" it returns "Mobile: M, Email:
        /// E".
        /// </summary>
        public string GetDeliveryContact(DateTime day)
        {
            ModelBookedDateInfo? info = GetBookedInfoForDay(day);

            if (info == null) { return ""; }

            List<string> contactList = new List<string>();
            if (!string.IsNullOrEmpty(info.DeliveryName)) { contactList.Add(info.DeliveryName); }
            if (!string.IsNullOrWhiteSpace(info.DeliveryLandline)) { contactList.Add("Landline: " + info.DeliveryLandline); }
            if (!string.IsNullOrWhiteSpace(info.DeliveryMobile)) { contactList.Add("Mobile: " + info.DeliveryMobile); }
            if (!string.IsNullOrWhiteSpace(info.DeliveryEmailAddress)) { contactList.Add("Email: " + info.DeliveryEmailAddress); }

            // Unlike the delivery and collection address methods, an empty result becomes "Not
            // provided", which is also what a day with no booking produces.
            if (!contactList.Any()) { return "Not provided"; }

            return string.Join(", ", contactList);
        }

        /// <summary>
        /// Same rules as GetDeliveryContact, applied to the collection fields.
        /// </summary>
        public string GetCollectionContact(DateTime day)
        {
            ModelBookedDateInfo? info = GetBookedInfoForDay(day);

            if (info == null) { return ""; }

            List<string> contactList = new List<string>();
            if (!string.IsNullOrEmpty(info.CollectionName)) { contactList.Add(info.CollectionName); }
            if (!string.IsNullOrWhiteSpace(info.CollectionLandline)) { contactList.Add("Landline: " + info.CollectionLandline); }
            if (!string.IsNullOrWhiteSpace(info.CollectionMobile)) { contactList.Add("Mobile: " + info.CollectionMobile); }
            if (!string.IsNullOrWhiteSpace(info.CollectionEmailAddress)) { contactList.Add("Email: " + info.CollectionEmailAddress); }

            if (!contactList.Any()) { return "Not provided"; }

            return string.Join(", ", contactList);
        }

        public string GetCustomerAddress(DateTime day)
        {
            ModelBookedDateInfo? info = GetBookedInfoForDay(day);

            if (info == null) { return ""; }

            List<string> addressList = new List<string>();
            if (!string.IsNullOrEmpty(info.CustomerAddressLine1)) { addressList.Add(info.CustomerAddressLine1); }
            if (!string.IsNullOrEmpty(info.CustomerAddressLine2)) { addressList.Add(info.CustomerAddressLine2); }
            if (!string.IsNullOrEmpty(info.CustomerAddressLine3)) { addressList.Add(info.CustomerAddressLine3); }
            if (!string.IsNullOrEmpty(info.CustomerAddressLine4)) { addressList.Add(info.CustomerAddressLine4); }
            if (!string.IsNullOrEmpty(info.CustomerPostcode)) { addressList.Add(info.CustomerPostcode); }

            // Returns "Not provided" when no customer address part is set, including for a day
            // with no booking, where the delivery and collection address methods return an empty
            // string.
            if (!addressList.Any()) { return "Not provided"; }

            return string.Join(", ", addressList);

        }


    }
}
