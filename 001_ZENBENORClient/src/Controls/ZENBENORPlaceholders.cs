using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using ZENBENOR.Shared;
using ZENBENOR.Shared.Models;

// Placeholders for controls not written yet, which the layouts' action bar and side panel need in
// order to build. Each renders nothing, takes any parameter, and is deleted from this file when
// its control is written.
namespace ZENBENOR.Client.Controls
{
    public abstract class ZENBENORPlaceholder : ComponentBase
    {
        [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object> Unwritten { get; set; }
    }

    public class ZENBENORDropdown : ZENBENORPlaceholder
    {
        [Parameter] public List<OptionValue> Options { get; set; }
        [Parameter] public int? Value { get; set; }
        [Parameter] public EventCallback<int?> ValueChanged { get; set; }
    }

    public class ZENBENORDateInput : ZENBENORPlaceholder
    {
        [Parameter] public DateTime? NullableDateTime { get; set; }
        [Parameter] public EventCallback<DateTime?> NullableDateTimeChanged { get; set; }
    }

    public class ZENBENORInitialCircle : ZENBENORPlaceholder
    {
        [Parameter] public string FulLText { get; set; }
    }

    public class ZENBENORCheckbox : ZENBENORPlaceholder { }

    public class ZENBENORMailingListInput : ZENBENORPlaceholder { }
}
