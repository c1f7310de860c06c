/*
 * Entity row for a task of a given type set against a booking, with an optional due date and
 * notes. Completion, removal and editing each have their own nullable login id and stamp, and
 * completion and removal also carry notes.
 */
using System;
using System.Collections.Generic;

namespace ZENBENOR.Shared.Models;

public partial class TaskList
{
    public int Id { get; set; }

    public int BookingId { get; set; }

    public int? SetById { get; set; }

    public DateTime SetStamp { get; set; }

    public DateTime? DueDate { get; set; }

    public int TaskTypeId { get; set; }

    public string? Notes { get; set; }

    public int? CompletedById { get; set; }

    /// <summary>
    /// The completion time is held under this spelling, CompeltedStamp.
    /// </summary>
    public DateTime? CompeltedStamp { get; set; }

    public int? RemovedById { get; set; }

    public DateTime? RemovedStamp { get; set; }

    public int? EditedById { get; set; }

    public DateTime? EditedStamp { get; set; }

    public string? RemovedNotes { get; set; }

    public string? CompletedNotes { get; set; }

    /// <summary>
    /// RelationId is a bare nullable int with no navigation property on this class.
    /// </summary>
    public int? RelationId { get; set; }

    public virtual Booking Booking { get; set; } = null!;

    public virtual Login? CompletedBy { get; set; }

    public virtual Login? EditedBy { get; set; }

    public virtual ICollection<RentalAgreement> RentalAgreements { get; set; } = new HashSet<RentalAgreement>();

    public virtual Login? RemovedBy { get; set; }

    public virtual Login? SetBy { get; set; }

    public virtual OptionValue TaskType { get; set; } = null!;
}
