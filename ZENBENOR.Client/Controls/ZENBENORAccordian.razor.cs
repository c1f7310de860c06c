using Microsoft.AspNetCore.Components;

namespace ZENBENOR.Client.Controls
{
    public partial class ZENBENORAccordian
    {
        /// <summary>
        /// Always shown; clicking it opens and closes the content.
        /// </summary>
        [Parameter]
        public RenderFragment Header { get; set; }

        [Parameter]
        public RenderFragment AccordianContent { get; set; }
    }
}
