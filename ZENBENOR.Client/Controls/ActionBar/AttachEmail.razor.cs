/*
 * Shows an Attach Email modal holding an email uploader for the booking supplied by the cascading
 * BookingID. Visibility is bound both ways: the parent sets ShowAttachEmail, and closing the modal
 * or a finished upload sets it back to false, which reaches the parent through
 * ShowAttachEmailChanged.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Authorization;

namespace ZENBENOR.Client.Controls.ActionBar
{
    [Authorize]
    public class AttachEmail : ComponentBase
    {
        private const string CssScope = "b-3a80d3tk9a";

        [Inject]
        private Functions.ZENBENOR ZENBENOR { get; set; }
        /// <summary>
        /// Supplied by ActionBar's CascadingValue&lt;int&gt;; 0 when no booking is set.
        /// </summary>
        [CascadingParameter]
        public int BookingID { get; set; }

        [Parameter]
        public bool ShowAttachEmail
        {
            get { return _showAttachEmail; }
            set
            {
                // Equal values are ignored so the parent hears only real changes.
                if (_showAttachEmail == value)
                    return;
                _showAttachEmail = value;
                ShowAttachEmailChanged.InvokeAsync(value);
            }
        }
        [Parameter]
        public EventCallback<bool> ShowAttachEmailChanged { get; set; }
        private bool _showAttachEmail;

        protected override async Task OnInitializedAsync()
        {
            await ZENBENOR.Base.Init();
        }

        /// <summary>
        /// Assigns the property rather than the field so ShowAttachEmailChanged fires and the
        /// parent's flag also becomes false.
        /// </summary>
        private void CloseModal()
        {
            ShowAttachEmail = false;
        }

        #region Layout
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ZENBENORModal>(0);
            builder.AddAttribute(1, "HeaderText", "Attach Email");
            builder.AddAttribute(2, "ShowCloseButton", true);
            builder.AddAttribute(3, "ShowModal", ShowAttachEmail);
            // Closing from the modal's own button goes through the same setter, so the parent is
            // updated too.
            builder.AddAttribute(4, "ShowModalChanged", EventCallback.Factory.Create<bool>(this, value => ShowAttachEmail = value));
            builder.AddAttribute(5, "ModalContent", (RenderFragment)BuildModalContent);
            builder.CloseComponent();
        }

        private void BuildModalContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "baseGrid");
            builder.AddAttribute(2, CssScope);

            // Cascades the booking ID once more so the uploader inside the modal content receives
            // it.
            builder.OpenComponent<CascadingValue<int>>(3);
            builder.AddAttribute(4, "Value", BookingID);
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<ZENBENOREmailUploader>(6);
                content.AddAttribute(7, "EmailUploaded", EventCallback.Factory.Create(this, CloseModal));
                content.CloseComponent();
            }));
            builder.CloseComponent();

            builder.CloseElement();
        }
        #endregion Layout
    }
}
