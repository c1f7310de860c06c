/*
 * Entity row for one monitor run, holding start and end times, a success flag, and its per-booking
 * ProclaimMonitorLogInfo rows.
 */
using System;
using System.Collections.Generic;

namespace ZENBENOR.Shared.Models;

public partial class ProclaimMonitorLog
{
    public int Id { get; set; }

    public DateTime StartStamp { get; set; }

    public DateTime EndStamp { get; set; }

    public bool Succesfull { get; set; }

    public virtual ICollection<ProclaimMonitorLogInfo> ProclaimMonitorLogInfos { get; set; } = new HashSet<ProclaimMonitorLogInfo>();
}
