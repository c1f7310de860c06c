/*
 * Entity for a vehicle's booking over a period. Nullable foreign-key IDs are paired with virtual
 * navigation properties for the booking, logins, editable documents, reason option and vehicle.
 * Each booking keeps its own delivery and collection contact and address fields, and it can point
 * to another VehicleBooking through CancelledForVehicleBookingId.
 */
using System;
using System.Collections.Generic;

#nullable disable

namespace ZENBENOR.Shared.Models
{
    public class VehicleBooking
    {
        /// <summary>
        /// Collection navigations start as empty sets, so items can be added to a new instance
        /// without null checks.
        /// </summary>
        public VehicleBooking()
        {
            Hires = new HashSet<Hire>();
            InverseCancelledForVehicleBooking = new HashSet<VehicleBooking>();
            MoneyTransactions = new HashSet<MoneyTransaction>();
        }

        public int Id { get; set; }
        public int VehicleId { get; set; }
        public int? BookingId { get; set; }
        /// <summary>
        /// CreateById is nullable while CreatedStamp is not, so a booking can carry a creation time
        /// with no creator.
        /// </summary>
        public int? CreateById { get; set; }
        public DateTime CreatedStamp { get; set; }
        public int? EditedById { get; set; }
        public DateTime? EditedStamp { get; set; }
        public DateTime StartDate { get; set; }
        /// <summary>
        /// EndDate may be null while StartDate may not. ChargesCalculator.GetHireDays takes two
        /// non-null DateTime values, so a null EndDate needs a value before it can be passed there.
        /// </summary>
        public DateTime? EndDate { get; set; }
        public int ReasonId { get; set; }
        public string Notes { get; set; }
        public bool Cancelled { get; set; }
        public int? CancelledById { get; set; }
        public DateTime? CancelledStamp { get; set; }
        public string CancelledNotes { get; set; }
        public string DeliveryAddressLine1 { get; set; }
        public string DeliveryAddressLine2 { get; set; }
        public string DeliveryAddressLine3 { get; set; }
        public string DeliveryAddressLine4 { get; set; }
        public string DeliveryAddressLinePostcode { get; set; }
        public string CollecttionAddressLine1 { get; set; }
        public string CollecttionAddressLine2 { get; set; }
        public string CollecttionAddressLine3 { get; set; }
        public string CollecttionAddressLine4 { get; set; }
        public string CollecttionAddressLinePostcode { get; set; }
        public string BookingGroupId { get; set; }
        public string ProclaimVehicleBookingRef { get; set; }
        public int? ProclaimHirePeriod { get; set; }
        /// <summary>
        /// Refers by ID to another VehicleBooking, matched by the CancelledForVehicleBooking
        /// navigation. InverseCancelledForVehicleBooking is a collection of the same type.
        /// </summary>
        public int? CancelledForVehicleBookingId { get; set; }
        public int? PreDeliveryEditableDocId { get; set; }
        public int? CollectionEditableDocId { get; set; }
        public string DeliveryName { get; set; }
        public string DeliveryEmailAddress { get; set; }
        public string DeliveryLandline { get; set; }
        public string DeliverMobile { get; set; }
        public string CollectionName { get; set; }
        public string CollectionEmailAddress { get; set; }
        public string CollectionLandline { get; set; }
        public string CollectionMobile { get; set; }

        public virtual Booking Booking { get; set; }
        public virtual Login CancelledBy { get; set; }
        public virtual VehicleBooking CancelledForVehicleBooking { get; set; }
        public virtual EditableDoc CollectionEditableDoc { get; set; }
        public virtual Login CreateBy { get; set; }
        public virtual Login EditedBy { get; set; }
        public virtual EditableDoc PreDeliveryEditableDoc { get; set; }
        public virtual OptionValue Reason { get; set; }
        public virtual Vehicle Vehicle { get; set; }
        public virtual ICollection<Hire> Hires { get; set; }
        public virtual ICollection<VehicleBooking> InverseCancelledForVehicleBooking { get; set; }
        public virtual ICollection<MoneyTransaction> MoneyTransactions { get; set; }
    }
}
