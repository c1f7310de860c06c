/*
 * Entity row for one vehicle: registration, make and model, nullable measurements and seat counts,
 * many yes-or-no equipment flags, and links to its type, branch, fuel, transmission and the logins
 * that added and edited it. ORADBExt filters vehicles on Active and Id, queries VehicleRates for
 * the rate in effect and VehicleBookings for the next booking, and can eager-load CurrentBranch.
 * Rows whose Id matches one of the three VehicleSize WAV values are returned by GetVehicleTypes
 * and kept out of GetActiveVehicles.
 */
using System;
using System.Collections.Generic;

namespace ZENBENOR.Shared.Models;

public partial class Vehicle
{
    /// <summary>
    /// ORADBExt compares this directly with VehicleSize enum values, so the rows with those ids are
    /// split off from the other vehicles.
    /// </summary>
    public int Id { get; set; }

    public string Vrn { get; set; } = null!;

    public string VehicleMake { get; set; } = null!;

    public string VehicleModel { get; set; } = null!;

    public string? VehicleSpec { get; set; }

    /// <summary>
    /// GetActiveVehicles returns only rows with this set.
    /// </summary>
    public bool Active { get; set; }

    public int VehicleTypeId { get; set; }

    public int? AddedById { get; set; }

    public DateTime AddedStamp { get; set; }

    public int? EditedById { get; set; }

    public DateTime? EditedStamp { get; set; }

    /// <summary>
    /// Measurements are nullable decimals, so a missing value stays null rather than zero.
    /// </summary>
    public decimal? EntryHeight { get; set; }

    public decimal? InternalHeight { get; set; }

    public decimal? EntryWidth { get; set; }

    public decimal? EntryLength { get; set; }

    public decimal? FloorWidth { get; set; }

    public decimal? FloorLength { get; set; }

    public int? NoOfWheelchairs { get; set; }

    public decimal? WidthBetweenSeats { get; set; }

    public int? NoOfPassengers { get; set; }

    /// <summary>
    /// Winch, Lift, Ramp and the later equipment flags are plain bools, so an unset flag reads as
    /// false.
    /// </summary>
    public bool Winch { get; set; }

    public bool Lift { get; set; }

    public bool Ramp { get; set; }

    public decimal? RampWidth { get; set; }

    public string? Notes { get; set; }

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
    /// WheelchairWeight is held as text, unlike the decimal measurements.
    /// </summary>
    public string? WheelchairWeight { get; set; }

    public int? TransmissionId { get; set; }

    public string? Colour { get; set; }

    public int? FuelTypeId { get; set; }

    public string? SeatingLayput { get; set; }

    public bool SyncWithProclaim { get; set; }

    /// <summary>
    /// Nullable, so a vehicle may have no branch. GetActiveVehicles loads the CurrentBranch
    /// navigation when includeBranch is true.
    /// </summary>
    public int? CurrentBranchId { get; set; }

    public decimal? LengthBehindRearSeats { get; set; }

    public decimal? WidthBehindRearSeats { get; set; }

    public bool RearAccess { get; set; }

    public bool SideAccess { get; set; }

    public bool SideStep { get; set; }

    public bool TieDowns { get; set; }

    public virtual Login? AddedBy { get; set; }

    public virtual ICollection<Booking> Bookings { get; set; } = new HashSet<Booking>();

    public virtual OptionValue? CurrentBranch { get; set; }

    public virtual ICollection<CollectionIssue> CollectionIssues { get; set; } = new HashSet<CollectionIssue>();

    public virtual Login? EditedBy { get; set; }

    public virtual OptionValue? FuelType { get; set; }

    public virtual OptionValue? Transmission { get; set; }

    public virtual OptionValue VehicleType { get; set; } = null!;

    /// <summary>
    /// Collection navigations start as empty HashSets, so a newly constructed Vehicle has empty
    /// collections, not null ones.
    /// </summary>
    public virtual ICollection<VehicleBooking> VehicleBookings { get; set; } = new HashSet<VehicleBooking>();

    public virtual ICollection<VehicleRate> VehicleRates { get; set; } = new HashSet<VehicleRate>();
}
