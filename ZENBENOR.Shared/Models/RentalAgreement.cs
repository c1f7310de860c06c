/*
 * Entity row for a booking's agreement built on an EditableDoc, recording the typed full name and
 * an optional time when the client agreed. It may point at a TaskList row through the nullable
 * TaskId and owns its RentalAgreementSession rows.
 */
using System;
using System.Collections.Generic;

namespace ZENBENOR.Shared.Models;

public partial class RentalAgreement
{
    public int Id { get; set; }

    public int BookingId { get; set; }

    public int EditableDocId { get; set; }

    public DateTime? ClientAgreedStamp { get; set; }

    public string FullNameTyped { get; set; } = null!;

    public int? TaskId { get; set; }

    public DateTime? CreatedOnStamp { get; set; }

    public virtual Booking Booking { get; set; } = null!;

    public virtual EditableDoc EditableDoc { get; set; } = null!;

    public virtual TaskList? Task { get; set; }

    public virtual ICollection<RentalAgreementSession> RentalAgreementSessions { get; set; } = new HashSet<RentalAgreementSession>();
}
