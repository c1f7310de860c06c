/*
 * Entity row holding a session id and its expiry time for one RentalAgreement.
 */
using System;

namespace ZENBENOR.Shared.Models;

public partial class RentalAgreementSession
{
    public int Id { get; set; }

    public string SessionId { get; set; } = null!;

    public int RentalAgreementId { get; set; }

    public DateTime SessionExpiry { get; set; }

    public virtual RentalAgreement RentalAgreement { get; set; } = null!;
}
