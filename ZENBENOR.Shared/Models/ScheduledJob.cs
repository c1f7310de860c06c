/*
 * Entity row for a recurring job of a given type: an Active flag, one flag per weekday, a run
 * time, and the time, success flag and info text of its last run.
 */
using System;

namespace ZENBENOR.Shared.Models;

public partial class ScheduledJob
{
    public int Id { get; set; }

    public int JobTypeId { get; set; }

    public bool Active { get; set; }

    public bool RunMondays { get; set; }

    public bool RunTuesdays { get; set; }

    public bool RunWednesdays { get; set; }

    public bool RunThursdays { get; set; }

    public bool RunFridays { get; set; }

    public bool RunSaturdays { get; set; }

    public bool RunSundays { get; set; }

    /// <summary>
    /// Holds a time of day only, as a TimeSpan with no date part.
    /// </summary>
    public TimeSpan RunTime { get; set; }

    public DateTime? LastRanStamp { get; set; }

    public bool LastRunSuccesful { get; set; }

    public string? LastRunInfo { get; set; }

    public virtual OptionValue JobType { get; set; } = null!;
}
