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

    public class ZENBENORAddressAutoComplete : ZENBENORPlaceholder
    {
        [Parameter] public EventCallback<ModelAutoCompleteSelection> AddressPicked { get; set; }
        [Parameter] public bool UseAdminPortalStyling { get; set; }
    }

    public class ZENBENOREmailUploader : ZENBENORPlaceholder { }

    public class ZENBENORFileViewer : ZENBENORPlaceholder
    {
        public Task LoadFile(int fileID) => Task.CompletedTask;
        public void Reset() { }
    }

    public class ZENBENOREditableDoc : ZENBENORPlaceholder
    {
        public Task LoadDoc(int editableDocID) => Task.CompletedTask;
    }
}
