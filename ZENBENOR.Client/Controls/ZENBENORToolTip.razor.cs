/*
 * Tooltip that shows ToolTipText in the injected service's message box, after the service's Base
 * part is initialised when the component starts.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;

namespace ZENBENOR.Client.Controls
{
    public partial class ZENBENORToolTip
    {
        /// <summary>
        /// Functions
        /// </summary>
        [Inject]
        private ZENBENOR.Client.Functions.ZENBENOR ZENBENOR { get; set; }

        [Parameter]
        public string ToolTipText { get; set; }

        /// <summary>
        /// Templated parameter for the TooltipContent
        /// </summary>
        [Parameter]
        public RenderFragment TooltipContent { get; set; }

        private bool ShowToolTipModal { get; set; }

        protected override async Task OnInitializedAsync() => await ZENBENOR.Base.Init();

        /// <summary>
        /// ToolTipText is passed unchanged, so a null text reaches ShowMessageBox as null.
        /// </summary>
        private void DisplayToolTip() => ZENBENOR.Base.ShowMessageBox(ToolTipText);
    }
}
