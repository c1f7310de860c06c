/*
 * Entity row for one subscription run with a start stamp and an end date, owning the
 * SubscriptionRunLog rows it produced.
 */
using System;
using System.Collections.Generic;

namespace ZENBENOR.Shared.Models;

public partial class SubscriptionRun
{
    public int Id { get; set; }

    public DateTime StartStamp { get; set; }

    public DateTime EndDate { get; set; }

    public virtual ICollection<SubscriptionRunLog> SubscriptionRunLogs { get; set; } = new HashSet<SubscriptionRunLog>();
}
