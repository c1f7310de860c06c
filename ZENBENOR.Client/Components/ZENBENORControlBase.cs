using Microsoft.AspNetCore.Components;

namespace ZENBENOR.Client.Components
{
    /// <summary>
    /// The parameters every input control takes.
    /// </summary>
    public abstract class ZENBENORControlBase : ComponentBase
    {
        [Parameter] public string Placeholder { get; set; }

        [Parameter] public string AriaLabel { get; set; }

        [Parameter] public bool IsRequired { get; set; }

        [Parameter] public int TabIndex { get; set; }

        [Parameter] public bool IsReadOnly { get; set; }

        [Parameter] public EventCallback<bool> IsReadOnlyChanged { get; set; }

        [Parameter] public string ID { get; set; }

        /// <summary>
        /// Raised after the control's value changed.
        /// </summary>
        [Parameter] public EventCallback HandleInput { get; set; }
    }
}
