/*
 * Defines Entity Framework Core entity classes for the drivers, documents, emails, enquiries,
 * files, hires, history entries and two separate sets of driving-licence data that hang off a
 * Booking. Each class pairs scalar id columns with virtual navigation properties, and EF Core
 * links both ends of each relationship: for example, EmailAttachment.EmailId with its Email
 * reference on one side and Email.EmailAttachments on the other. By EF Core convention, a
 * non-nullable int foreign key marks a required link and an int? key marks an optional one. Coded
 * values come from OptionValue or LicenceDataOptionValue rows. Collection navigations start empty
 * in constructors, so children can be added to a new entity before it is saved.
 */
using System;
using System.Collections.Generic;
using Microsoft.EntityFrameworkCore;

namespace ZENBENOR.Shared.Models;

/// <summary>
/// A driver always belongs to one booking, because BookingId is non-nullable, and may be tied to a
/// Customer. It also records which Login created it and, optionally, which Login last edited it.
/// </summary>
public class Driver
{
    /// <summary>
    /// Both sets start empty so call logs or GDPR log rows can be added to a new driver without a
    /// null check. Gdprlog does not override Equals, so its set only rejects the very same instance
    /// twice, not two rows with equal values.
    /// </summary>
    public Driver()
    {
        CallLogs = new HashSet<CallLog>();
        Gdprlogs = new HashSet<Gdprlog>();
    }

    public int Id { get; set; }

    public int BookingId { get; set; }

    public int? CustomerId { get; set; }

    public string? Title { get; set; }

    public string? Forenames { get; set; }

    public string? MiddleNames { get; set; }

    public string? Surname { get; set; }

    public string? EmailAddress { get; set; }

    public string? LandlineNumber { get; set; }

    public string? MobileNumber { get; set; }

    public string? AddressLine1 { get; set; }

    public string? AddressLine2 { get; set; }

    public string? AddressLine3 { get; set; }

    public string? AddressLine4 { get; set; }

    public string? Postcode { get; set; }

    public DateTime? Dob { get; set; }

    public string? Comments { get; set; }

    public int? OccupationId { get; set; }

    /// <summary>
    /// Two licence ids exist here. By EF Core's naming convention, LicDataId is the one that pairs
    /// with the LicData navigation below, while LicenceDataId has no navigation in this class.
    /// </summary>
    public int? LicenceDataId { get; set; }

    public int CreatedById { get; set; }

    public DateTime CreatedStamp { get; set; }

    public int? EditedById { get; set; }

    public DateTime? EditedStamp { get; set; }

    public string? LicenceNumber { get; set; }

    public int? RelationshipId { get; set; }

    public bool Active { get; set; }

    public string? DriverFileRef { get; set; }

    /// <summary>
    /// Each of these bool? answers can be null, true or false. Code that reads them must handle
    /// null on its own rather than treat it as false.
    /// </summary>
    public bool? InsuranceCriteriaPassed { get; set; }

    public int? LicDataId { get; set; }

    public bool? AnyPointsConvictions { get; set; }

    public bool? DisqualifiedPast3Years { get; set; }

    public bool? MoreThen2FaultClaimsIn3Years { get; set; }

    public bool? MedicalRestrictions { get; set; }

    public bool? AddressMatchLicence { get; set; }

    public string? AddressMatchLicenceNotes { get; set; }

    public bool? ConfirmedTheirLicence { get; set; }

    public bool? AgreedToDvlastatement { get; set; }

    /// <summary>
    /// Unlike the answers above, this flag is a plain bool, so a new driver starts at false rather
    /// than null.
    /// </summary>
    public bool LicenceCheckLinkSent { get; set; }

    public virtual ICollection<CallLog> CallLogs { get; set; }

    /// <summary>
    /// The null! initializer only silences the nullable warning. On a freshly constructed Driver,
    /// Booking and CreatedBy are still null until they are assigned or loaded, so set either the
    /// navigation or its id before saving.
    /// </summary>
    public virtual Booking Booking { get; set; } = null!;

    public virtual Login CreatedBy { get; set; } = null!;

    public virtual Customer? Customer { get; set; }

    public virtual Login? EditedBy { get; set; }

    public virtual ICollection<Gdprlog> Gdprlogs { get; set; }

    public virtual LicDatum? LicData { get; set; }

    /// <summary>
    /// Occupation and Relationship are both OptionValue rows. The separate OccupationId and
    /// RelationshipId columns are what keep the two roles apart.
    /// </summary>
    public virtual OptionValue? Occupation { get; set; }

    public virtual OptionValue? Relationship { get; set; }
}

/// <summary>
/// Tracks a document requested for a booking: who asked for it and when, a type from OptionValue,
/// an attempt counter, and optional completion, error, local path and stored File details.
/// </summary>
public class EditableDoc
{
    public EditableDoc()
    {
        RentalAgreements = new HashSet<RentalAgreement>();
        VehicleBookingCollectionEditableDocs = new HashSet<VehicleBooking>();
        VehicleBookingPreDeliveryEditableDocs = new HashSet<VehicleBooking>();
    }

    public int Id { get; set; }

    public int DocTypeId { get; set; }

    public int RequestedById { get; set; }

    public DateTime RequestedOn { get; set; }

    /// <summary>
    /// RelationId has no navigation property here, so it cannot be loaded through EF Include from
    /// this class.
    /// </summary>
    public int RelationId { get; set; }

    public int Attempts { get; set; }

    /// <summary>
    /// CompletedStamp, ErrorInfo, LocalPath and FileId are all nullable, so a request row can exist
    /// before any outcome or output is recorded on it.
    /// </summary>
    public DateTime? CompletedStamp { get; set; }

    public string? ErrorInfo { get; set; }

    public string? LocalPath { get; set; }

    public int? FileId { get; set; }

    public int BookingId { get; set; }

    public virtual Booking Booking { get; set; } = null!;

    public virtual OptionValue DocType { get; set; } = null!;

    public virtual File? File { get; set; }

    public virtual Login RequestedBy { get; set; } = null!;

    public virtual ICollection<RentalAgreement> RentalAgreements { get; set; }

    /// <summary>
    /// VehicleBooking points at EditableDoc through two different relationships, and EF Core needs
    /// a separate inverse collection for each one. The two collection names show which role a row
    /// was linked through.
    /// </summary>
    public virtual ICollection<VehicleBooking> VehicleBookingCollectionEditableDocs { get; set; }

    public virtual ICollection<VehicleBooking> VehicleBookingPreDeliveryEditableDocs { get; set; }
}

/// <summary>
/// An email recorded against a booking. Its direction comes from an OptionValue, and it can have
/// attachments, a mailing list of recipients and related History entries.
/// </summary>
public class Email
{
    public Email()
    {
        EmailAttachments = new HashSet<EmailAttachment>();
        EmailMailingLists = new HashSet<EmailMailingList>();
        Histories = new HashSet<History>();
    }

    public int Id { get; set; }

    public int BookingId { get; set; }

    public int DirectionId { get; set; }

    public string FromAddress { get; set; } = null!;

    /// <summary>
    /// FromId is optional while FromAddress is required, so a sender is always known by address
    /// even when no Login row matches it.
    /// </summary>
    public int? FromId { get; set; }

    public string? EmailSubject { get; set; }

    public string? EmailBody { get; set; }

    public DateTime Stamp { get; set; }

    public bool EmailSent { get; set; }

    public bool IsHighPriority { get; set; }

    public string? GraphId { get; set; }

    public virtual Booking Booking { get; set; } = null!;

    public virtual ICollection<EmailAttachment> EmailAttachments { get; set; }

    public virtual ICollection<EmailMailingList> EmailMailingLists { get; set; }

    public virtual OptionValue Direction { get; set; } = null!;

    public virtual Login? From { get; set; }

    /// <summary>
    /// History rows link back here through their nullable EmailId, so an email can appear in
    /// several history entries or in none.
    /// </summary>
    public virtual ICollection<History> Histories { get; set; }
}

/// <summary>
/// A stored address tagged with a purpose through the EmailUse OptionValue. Nothing in this class
/// prevents the same address from appearing under several uses.
/// </summary>
public class EmailAddressBook
{
    public int Id { get; set; }

    public string EmailAddress { get; set; } = null!;

    public int EmailUseId { get; set; }

    public virtual OptionValue EmailUse { get; set; } = null!;
}

public class EmailAttachment
{
    public int Id { get; set; }

    public int EmailId { get; set; }

    public int FileId { get; set; }

    public virtual Email Email { get; set; } = null!;

    public virtual File File { get; set; } = null!;
}

/// <summary>
/// One recipient line of an email. CopyTypeId picks its copy type from OptionValue. LoginId has no
/// navigation here, so the address string is the only recipient detail this class carries.
/// </summary>
public class EmailMailingList
{
    public int Id { get; set; }

    public int EmailId { get; set; }

    public int CopyTypeId { get; set; }

    public string EmailAddress { get; set; } = null!;

    public int? LoginId { get; set; }

    public virtual OptionValue CopyType { get; set; } = null!;

    public virtual Email Email { get; set; } = null!;
}

/// <summary>
/// An incoming enquiry with required name, email and phone fields. One enquiry can lead to several
/// Bookings and collect several contact attempts.
/// </summary>
public class Enquiry
{
    public Enquiry()
    {
        Bookings = new HashSet<Booking>();
        EnquiryContactAttempts = new HashSet<EnquiryContactAttempt>();
    }

    public int Id { get; set; }

    public string FullName { get; set; } = null!;

    public string EmailAddress { get; set; } = null!;

    public string PhoneNumber { get; set; } = null!;

    public string? Postcode { get; set; }

    public string? PromoCode { get; set; }

    public string? Notes { get; set; }

    public DateTime Stamp { get; set; }

    /// <summary>
    /// ClosedStamp, ClosedById and ClosedNotes are separate nullable columns; nothing in the class
    /// keeps them set or cleared together.
    /// </summary>
    public DateTime? ClosedStamp { get; set; }

    public int? ClosedById { get; set; }

    public string? ClosedNotes { get; set; }

    public virtual ICollection<Booking> Bookings { get; set; }

    public virtual Login? ClosedBy { get; set; }

    public virtual ICollection<EnquiryContactAttempt> EnquiryContactAttempts { get; set; }
}

/// <summary>
/// One attempt to reach an enquirer, recording which channels were used, who made the attempt and
/// when, plus required notes.
/// </summary>
public class EnquiryContactAttempt
{
    public int Id { get; set; }

    public int EnquiryId { get; set; }

    public bool EmailSent { get; set; }

    public bool Smssent { get; set; }

    public bool CallAttempted { get; set; }

    /// <summary>
    /// CallSuccessful is nullable and is not tied to CallAttempted in code, so a reader should
    /// check CallAttempted before relying on it.
    /// </summary>
    public bool? CallSuccessful { get; set; }

    public string Notes { get; set; } = null!;

    public int AttemptById { get; set; }

    public DateTime AttemptStamp { get; set; }

    public virtual Login AttemptBy { get; set; } = null!;

    public virtual Enquiry Enquiry { get; set; } = null!;
}

/// <summary>
/// Holds only an id and a timestamp, with no foreign keys or navigations.
/// </summary>
public class EnquiryStat
{
    public int Id { get; set; }

    public DateTime Stamp { get; set; }
}

/// <summary>
/// A stored file belonging to a booking, addressed by its required BlobPath. Editable documents,
/// email attachments, history entries and money transactions can all refer to the same row.
/// </summary>
public class File
{
    public File()
    {
        EditableDocs = new HashSet<EditableDoc>();
        EmailAttachments = new HashSet<EmailAttachment>();
        HistoryFiles = new HashSet<HistoryFile>();
        MoneyTransactions = new HashSet<MoneyTransaction>();
    }

    public int Id { get; set; }

    public int BookingId { get; set; }

    /// <summary>
    /// AddedById is optional, so a file can exist without a recorded Login as its uploader.
    /// </summary>
    public int? AddedById { get; set; }

    public DateTime AddedStamp { get; set; }

    public string BlobPath { get; set; } = null!;

    public virtual Login? AddedBy { get; set; }

    public virtual Booking Booking { get; set; } = null!;

    public virtual ICollection<EditableDoc> EditableDocs { get; set; }

    public virtual ICollection<EmailAttachment> EmailAttachments { get; set; }

    public virtual ICollection<HistoryFile> HistoryFiles { get; set; }

    public virtual ICollection<MoneyTransaction> MoneyTransactions { get; set; }
}

/// <summary>
/// Records the outcome of an identity check on a booking, with one bool? per item checked and an
/// overall SuccessfulCheck result.
/// </summary>
public class Gdprlog
{
    public int Id { get; set; }

    public int? CustomerId { get; set; }

    public int BookingId { get; set; }

    public bool? SuccessfulCheck { get; set; }

    public bool? FirstLineOfAddressCheck { get; set; }

    public bool? PostcodeCheck { get; set; }

    public bool? Dobcheck { get; set; }

    public bool? EmailAddressCheck { get; set; }

    public bool? ContactNumberCheck { get; set; }

    public int CreatedById { get; set; }

    public DateTime CreatedStamp { get; set; }

    public string? Notes { get; set; }

    /// <summary>
    /// DriverId, CustomerId and AuthorisedContactId are all nullable. The class itself does not
    /// require that exactly one of them is set.
    /// </summary>
    public int? DriverId { get; set; }

    public int? AuthorisedContactId { get; set; }

    public virtual AuthorisedContact? AuthorisedContact { get; set; }

    public virtual Booking Booking { get; set; } = null!;

    public virtual Login CreatedBy { get; set; } = null!;

    public virtual Customer? Customer { get; set; }

    public virtual Driver? Driver { get; set; }
}

/// <summary>
/// A hire period for one VehicleBooking within a booking. It carries a status and hire type from
/// OptionValue, cancellation and edit audit fields, and mileage and fuel readings taken at delivery
/// and at collection.
/// </summary>
public class Hire
{
    public int Id { get; set; }

    public int BookingId { get; set; }

    public int VehicleBookingId { get; set; }

    public int CreatedById { get; set; }

    public DateTime CreatedStamp { get; set; }

    public DateTime StartDate { get; set; }

    /// <summary>
    /// StartDate and EndDate are both required, but nothing here checks that EndDate falls after
    /// StartDate.
    /// </summary>
    public DateTime EndDate { get; set; }

    /// <summary>
    /// Cancelled is a plain flag. The cancelled-by, stamp, reason and notes fields are separate
    /// nullable columns that are not kept in step with it here.
    /// </summary>
    public bool Cancelled { get; set; }

    public int? CancelledById { get; set; }

    public DateTime? CancelledStamp { get; set; }

    public int? CancelledReasonId { get; set; }

    public string? CancelledNotes { get; set; }

    public int StatusId { get; set; }

    public int HireTypeId { get; set; }

    public int? EditedById { get; set; }

    public DateTime? EditedStamp { get; set; }

    public string? EditedNotes { get; set; }

    /// <summary>
    /// The readings are nullable, so a hire can be saved before the vehicle is delivered or
    /// collected. Any code comparing delivery with collection must handle null on either side.
    /// </summary>
    public int? MileageOnDelivery { get; set; }

    public decimal? FuelOnDelivery { get; set; }

    public int? MileageOnCollection { get; set; }

    public decimal? FuelOnCollection { get; set; }

    public virtual Booking Booking { get; set; } = null!;

    public virtual Login? CancelledBy { get; set; }

    public virtual OptionValue? CancelledReason { get; set; }

    public virtual Login CreatedBy { get; set; } = null!;

    public virtual Login? EditedBy { get; set; }

    public virtual OptionValue HireType { get; set; } = null!;

    public virtual OptionValue Status { get; set; } = null!;

    public virtual VehicleBooking VehicleBooking { get; set; } = null!;
}

/// <summary>
/// A timeline entry on a booking, typed by HistoryType. It can optionally point at a call log, an
/// SMS or an email, and it can carry any number of files through HistoryFile.
/// </summary>
public class History
{
    public History()
    {
        HistoryFiles = new HashSet<HistoryFile>();
    }

    public int Id { get; set; }

    public int? CreatedById { get; set; }

    public DateTime Stamp { get; set; }

    public string? Notes { get; set; }

    public int HistoryTypeId { get; set; }

    public int BookingId { get; set; }

    public int? CallLogId { get; set; }

    public int? Smsid { get; set; }

    public int? EmailId { get; set; }

    public virtual Booking Booking { get; set; } = null!;

    public virtual CallLog? CallLog { get; set; }

    public virtual Login CreatedBy { get; set; } = null!;

    public virtual Email? Email { get; set; }

    public virtual ICollection<HistoryFile> HistoryFiles { get; set; }

    public virtual OptionValue HistoryType { get; set; } = null!;

    public virtual Sm? Sms { get; set; }
}

/// <summary>
/// A link row that joins History and File many-to-many. Nothing here stops the same pair from being
/// stored twice.
/// </summary>
public class HistoryFile
{
    public int Id { get; set; }

    public int HistoryId { get; set; }

    public int FileId { get; set; }

    public virtual File File { get; set; } = null!;

    public virtual History History { get; set; } = null!;
}

/// <summary>
/// One licence category on a LicDatum, joined through LicId. Its restrictions hang off it through
/// their CatId.
/// </summary>
public class LicDataCategory
{
    public LicDataCategory()
    {
        LicDataCategoryRestrictions = new HashSet<LicDataCategoryRestriction>();
    }

    public int Id { get; set; }

    public int LicId { get; set; }

    public string Category { get; set; } = null!;

    public DateTime? CommenceDate { get; set; }

    public string? CategoryDescription { get; set; }

    public DateTime? ExpiryDate { get; set; }

    public string? CategoryStatus { get; set; }

    public virtual LicDatum Lic { get; set; } = null!;

    public virtual ICollection<LicDataCategoryRestriction> LicDataCategoryRestrictions { get; set; }
}

/// <summary>
/// Despite its name, this endorsement row links straight to LicDatum through LicId and not to a
/// LicDataCategory.
/// </summary>
public class LicDataCategoryEndorsment
{
    public int Id { get; set; }

    public int LicId { get; set; }

    public DateTime? ConvictionDate { get; set; }

    public string? Endorsment { get; set; }

    public int? NoOfPoints { get; set; }

    public string? OffenceCode { get; set; }

    public DateTime? OffenceDate { get; set; }

    public virtual LicDatum Lic { get; set; } = null!;
}

public class LicDataCategoryRestriction
{
    public int Id { get; set; }

    public int CatId { get; set; }

    public string? Code { get; set; }

    public string? Restriction { get; set; }

    public virtual LicDataCategory Cat { get; set; } = null!;
}

/// <summary>
/// A flat copy of licence details stored for a booking, including name, address, points and
/// disqualification. Drivers point to it through their LicDataId, and it owns category and
/// endorsement rows.
/// </summary>
public class LicDatum
{
    public LicDatum()
    {
        Drivers = new HashSet<Driver>();
        LicDataCategories = new HashSet<LicDataCategory>();
        LicDataCategoryEndorsments = new HashSet<LicDataCategoryEndorsment>();
    }

    public int Id { get; set; }

    public int BookingId { get; set; }

    public string Forenames { get; set; } = null!;

    public string Surname { get; set; } = null!;

    public string? Address1 { get; set; }

    public string? Address2 { get; set; }

    public string? Address3 { get; set; }

    public string? Address4 { get; set; }

    public string? Address5 { get; set; }

    public string? Town { get; set; }

    public string? Postcode { get; set; }

    public DateTime? DateOfBirth { get; set; }

    public int? NoOfPoints { get; set; }

    /// <summary>
    /// Disqualified is required, while DisqualifiedUntil is nullable and is not kept in step with
    /// the flag by this class.
    /// </summary>
    public bool Disqualified { get; set; }

    public DateTime? DisqualifiedUntil { get; set; }

    public DateTime? ExpiryDate { get; set; }

    public string? LicenceType { get; set; }

    public string? Licencestatus { get; set; }

    public DateTime Stamp { get; set; }

    public string? LicenceNumber { get; set; }

    public bool EmailAgreement { get; set; }

    public bool Smsagreement { get; set; }

    public virtual Booking Booking { get; set; } = null!;

    public virtual ICollection<Driver> Drivers { get; set; }

    public virtual ICollection<LicDataCategory> LicDataCategories { get; set; }

    public virtual ICollection<LicDataCategoryEndorsment> LicDataCategoryEndorsments { get; set; }
}

/// <summary>
/// An address row on a LicenceDatum, joined through LicenceDataId. A licence record can hold
/// several of them.
/// </summary>
public class LicenceDataAddress
{
    public int Id { get; set; }

    public int LicenceDataId { get; set; }

    public string AddressLine1 { get; set; }

    public string AddressLine2 { get; set; }

    public string AddressLine3 { get; set; }

    public string AddressLine4 { get; set; }

    public string AddressLine5 { get; set; }

    public string Postcode { get; set; }

    public virtual LicenceDatum LicenceData { get; set; } = null!;
}

/// <summary>
/// A CPC row, joined to LicenceDatum through LicenceId rather than a column named LicenceDataId.
/// </summary>
public class LicenceDataCpc
{
    public int Id { get; set; }

    public int LicenceId { get; set; }

    public DateTime? LgvvalidTo { get; set; }

    public DateTime? CardValidFrom { get; set; }

    public DateTime? PcvvalidTo { get; set; }

    public virtual LicenceDatum Licence { get; set; } = null!;
}

/// <summary>
/// Name, date of birth and gender coded in a licence record. Gender is the optional foreign key to
/// LicenceDataOptionValue, reached through GenderNavigation because the name Gender is already
/// taken by the id.
/// </summary>
public class LicenceDataDriver
{
    public int Id { get; set; }

    public int LicenceDataId { get; set; }

    public string? GivenName { get; set; }

    public DateTime? Dob { get; set; }

    public string? Surname { get; set; }

    public int? Gender { get; set; }

    public virtual LicenceDataOptionValue? GenderNavigation { get; set; }

    public virtual LicenceDatum LicenceData { get; set; }
}

/// <summary>
/// One endorsement on a LicenceDatum with an optional coded EndorsmentCode. IsDisqual is required,
/// while DisqualEndDate is nullable.
/// </summary>
public class LicenceDataEndorsment
{
    public int Id { get; set; }

    public int LicenceDataId { get; set; }

    public DateTime? OffenceDate { get; set; }

    public int? NoOfPoints { get; set; }

    public int? EndorsmentCodeId { get; set; }

    public bool IsDisqual { get; set; }

    public DateTime? DisqualEndDate { get; set; }

    public virtual LicenceDataOptionValue? EndorsmentCode { get; set; }

    public virtual LicenceDatum LicenceData { get; set; } = null!;
}

/// <summary>
/// A licence entitlement with two independent lookups, Type and Group, both in
/// LicenceDataOptionValue, plus its own list of restrictions.
/// </summary>
public class LicenceDataEntitlement
{
    public LicenceDataEntitlement()
    {
        LicenceDataEntitlementRestrictions = new HashSet<LicenceDataEntitlementRestriction>();
    }

    public int Id { get; set; }

    public int LicenceDataId { get; set; }

    public DateTime? ValidFrom { get; set; }

    public DateTime? ValidTo { get; set; }

    public int? TypeId { get; set; }

    public int? GroupId { get; set; }

    public virtual LicenceDataOptionValue? Group { get; set; }

    public virtual LicenceDatum LicenceData { get; set; } = null!;

    public virtual LicenceDataOptionValue? Type { get; set; }

    public virtual ICollection<LicenceDataEntitlementRestriction> LicenceDataEntitlementRestrictions { get; set; }
}

/// <summary>
/// One restriction on an entitlement, coded by an optional Type lookup with optional free text in
/// Info.
/// </summary>
public class LicenceDataEntitlementRestriction
{
    public int Id { get; set; }

    public int EntitlementId { get; set; }

    public int? TypeId { get; set; }

    public string? Info { get; set; }

    public virtual LicenceDataEntitlement Entitlement { get; set; } = null!;

    public virtual LicenceDataOptionValue? Type { get; set; }
}

/// <summary>
/// A shared lookup table for the LicenceData entities, holding required Apicode, GroupName and
/// DisplayValue strings. GroupName sorts the values into separate lists.
/// </summary>
public class LicenceDataOptionValue
{
    /// <summary>
    /// There is one inverse collection per foreign key that points here. For example, LicenceDatum
    /// refers to this table three times, through Directive, LicenceStatus and Outcome, which is why
    /// there are three LicenceDatum collections.
    /// </summary>
    public LicenceDataOptionValue()
    {
        LicenceDataDrivers = new HashSet<LicenceDataDriver>();
        LicenceDataEndorsments = new HashSet<LicenceDataEndorsment>();
        LicenceDataEntitlementGroups = new HashSet<LicenceDataEntitlement>();
        LicenceDataEntitlementRestrictions = new HashSet<LicenceDataEntitlementRestriction>();
        LicenceDataEntitlementTypes = new HashSet<LicenceDataEntitlement>();
        LicenceDataTachos = new HashSet<LicenceDataTacho>();
        LicenceDatumDirectives = new HashSet<LicenceDatum>();
        LicenceDatumLicenceStatuses = new HashSet<LicenceDatum>();
        LicenceDatumOutcomes = new HashSet<LicenceDatum>();
    }

    public int Id { get; set; }

    public string Apicode { get; set; } = null!;

    public string GroupName { get; set; } = null!;

    public string DisplayValue { get; set; } = null!;

    public virtual ICollection<LicenceDataDriver> LicenceDataDrivers { get; set; }

    public virtual ICollection<LicenceDataEndorsment> LicenceDataEndorsments { get; set; }

    public virtual ICollection<LicenceDataEntitlement> LicenceDataEntitlementGroups { get; set; }

    public virtual ICollection<LicenceDataEntitlementRestriction> LicenceDataEntitlementRestrictions { get; set; }

    public virtual ICollection<LicenceDataEntitlement> LicenceDataEntitlementTypes { get; set; }

    public virtual ICollection<LicenceDataTacho> LicenceDataTachos { get; set; }

    public virtual ICollection<LicenceDatum> LicenceDatumDirectives { get; set; }

    public virtual ICollection<LicenceDatum> LicenceDatumLicenceStatuses { get; set; }

    public virtual ICollection<LicenceDatum> LicenceDatumOutcomes { get; set; }
}

/// <summary>
/// A tachograph card entry on a LicenceDatum, joined through LicenceId. It has an optional card
/// status lookup through CardSatusId and a validity window.
/// </summary>
public class LicenceDataTacho
{
    public int Id { get; set; }

    public int LicenceId { get; set; }

    public string? CardNumber { get; set; }

    public int? CardSatusId { get; set; }

    public DateTime? ValidFrom { get; set; }

    public DateTime? ValidTo { get; set; }

    public virtual LicenceDataOptionValue? CardSatus { get; set; }

    public virtual LicenceDatum Licence { get; set; } = null!;
}

/// <summary>
/// Records the result of a licence lookup for a booking. It keeps the Jsondata string, an
/// EnquiryGuid, a Succesful flag and ErrorMessage next to typed header fields, and owns address,
/// CPC, driver, endorsement, entitlement and tacho child rows.
/// </summary>
public class LicenceDatum
{
    public LicenceDatum()
    {
        LicenceDataAddresses = new HashSet<LicenceDataAddress>();
        LicenceDataCpcs = new HashSet<LicenceDataCpc>();
        LicenceDataDrivers = new HashSet<LicenceDataDriver>();
        LicenceDataEndorsments = new HashSet<LicenceDataEndorsment>();
        LicenceDataEntitlements = new HashSet<LicenceDataEntitlement>();
        LicenceDataTachos = new HashSet<LicenceDataTacho>();
    }

    public int Id { get; set; }

    public DateTime Stamp { get; set; }

    public string LicenceNumber { get; set; } = null!;

    public int BookingId { get; set; }

    public string Jsondata { get; set; }

    public string EnquiryGuid { get; set; }

    public bool Succesful { get; set; }

    public string ErrorMessage { get; set; }

    public int? LicenceStatusId { get; set; }

    public int? IssueNumber { get; set; }

    public DateTime? ValidFrom { get; set; }

    public DateTime? ValidTo { get; set; }

    public int? DirectiveId { get; set; }

    /// <summary>
    /// OutcomeId is the only required lookup here, so every row needs an Outcome value before it
    /// can be saved. DirectiveId and LicenceStatusId may be null.
    /// </summary>
    public int OutcomeId { get; set; }

    public virtual Booking Booking { get; set; } = null!;

    public virtual LicenceDataOptionValue Directive { get; set; }

    public virtual LicenceDataOptionValue LicenceStatus { get; set; }

    public virtual LicenceDataOptionValue Outcome { get; set; } = null!;

    public virtual ICollection<LicenceDataAddress> LicenceDataAddresses { get; set; }

    public virtual ICollection<LicenceDataCpc> LicenceDataCpcs { get; set; }

    public virtual ICollection<LicenceDataDriver> LicenceDataDrivers { get; set; }

    public virtual ICollection<LicenceDataEndorsment> LicenceDataEndorsments { get; set; }

    public virtual ICollection<LicenceDataEntitlement> LicenceDataEntitlements { get; set; }

    public virtual ICollection<LicenceDataTacho> LicenceDataTachos { get; set; }
}
