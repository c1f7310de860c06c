/*
 * Captures what vehicle a booking needs: nullable size limits, wheelchair details, passenger
 * counts, access equipment such as winch, lift and ramp, and a long list of yes/no adaptations,
 * plus creator, editor and a transmission option. BookingId is a plain int, so nothing here limits
 * a booking to one such row.
 */
using System;

#nullable disable

namespace ZENBENOR.Shared.Models
{
    public class BookingVehicleRequirement
    {
        public int Id { get; set; }
        public int BookingId { get; set; }
        /// <summary>
        /// Dimensions are nullable decimals, so null means not given and differs from zero; the
        /// class states no unit.
        /// </summary>
        public decimal? MinEntryHeight { get; set; }
        public decimal? InternalHeight { get; set; }
        public decimal? MinEntryWidth { get; set; }
        public decimal? MinEntryLength { get; set; }
        public decimal? FloorWidth { get; set; }
        public decimal? FloorLength { get; set; }
        public string WheelchairMake { get; set; }
        public string WheelchairModel { get; set; }
        /// <summary>
        /// Counts are nullable too, which keeps not given apart from zero.
        /// </summary>
        public int? NoOfWheelchairs { get; set; }
        public decimal? WidthBetweenSeats { get; set; }
        public int? NoOfPassengers { get; set; }
        /// <summary>
        /// Plain bools default to false, so an unset flag reads the same as not required; this
        /// holds for every bool below.
        /// </summary>
        public bool Winch { get; set; }
        public bool Lift { get; set; }
        public bool Ramp { get; set; }
        /// <summary>
        /// RampWidth stands apart from Ramp; nothing here clears it when Ramp is false.
        /// </summary>
        public decimal? RampWidth { get; set; }
        public string Notes { get; set; }

        public bool AutoClosingBoot { get; set; }
        public bool BootClosingStrap { get; set; }
        public bool EasyDoorCloseStrap { get; set; }
        public bool EasyGearRelease { get; set; }
        public bool EasyReleaseHandbrake { get; set; }
        public bool Elap { get; set; }
        public bool ElectricHandbrake { get; set; }
        public bool ExtendedSeatBelt { get; set; }
        public bool HeavyDutyRestraint { get; set; }
        public bool IndicatorCrossoverBar { get; set; }
        public bool IndicatorToggle { get; set; }
        public bool InfraRedSteeringBall { get; set; }
        public bool Isofix { get; set; }
        public bool KeylessIgnition { get; set; }
        public bool LeftFootAccelerator { get; set; }
        public bool LeftFootPlateAccelerator { get; set; }
        public bool LightenedSteering { get; set; }
        public bool LollipopGrip { get; set; }
        public bool OverRing { get; set; }
        public bool PanoramicMirrors { get; set; }
        public bool ParkingCamera { get; set; }
        public bool ParkingSensors { get; set; }
        public bool PedalGuard { get; set; }
        public bool PinsteeringAid { get; set; }
        public bool PushPullHandControlsLh { get; set; }
        public bool PushPullHandControlsRh { get; set; }
        public bool RearAircon { get; set; }
        public bool RearHeater { get; set; }
        public bool RearSeatNexttoWheelchair { get; set; }
        public bool SideStrap { get; set; }
        public bool SteeringWheelAidBall { get; set; }
        public bool SwiveSeat { get; set; }
        public bool UnderRing { get; set; }
        public bool WedgeCushion { get; set; }
        /// <summary>
        /// Held as text, unlike the decimal dimensions, so any numeric comparison needs parsing
        /// first.
        /// </summary>
        public string WheelchairWeight { get; set; }
        /// <summary>
        /// Creator id and stamp are required; editor id and stamp stay null until they are set.
        /// </summary>
        public int CreatedById { get; set; }
        public DateTime CreatedStamp { get; set; }
        public int? EditedById { get; set; }
        public DateTime? EditedStamp { get; set; }
        /// <summary>
        /// Null when no transmission is chosen; Transmission is the matching option reference, and
        /// this class does not keep the two in step.
        /// </summary>
        public int? TransmissionId { get; set; }
        public decimal? LengthBehindRearSeats { get; set; }
        public decimal? WidthBehindRearSeats { get; set; }
        public bool RearAccess { get; set; }
        public bool SideAccess { get; set; }
        public bool SideStep { get; set; }
        public bool TieDowns { get; set; }

        public virtual Booking Booking { get; set; }
        public virtual Login CreatedBy { get; set; }
        public virtual Login EditedBy { get; set; }
        public virtual OptionValue Transmission { get; set; }
    }
}
