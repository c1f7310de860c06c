/*
 * Renders a modal dialog with a backdrop while ShowModal is true. The dialog element is always
 * rendered and only hidden by display none. The header shows custom content or a title, plus
 * optional minimise and close buttons; the body and an optional footer follow. Close hides the
 * dialog and reports false through ShowModalChanged. Dragging has three steps: mousedown on the
 * header records the start point, mousemove on the modal layer updates the offsets, and mouseup
 * ends the drag. The offsets are applied as a CSS translate on every render and are kept between
 * openings.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace ZENBENOR.Client.Controls;

/// <summary>
/// A Bootstrap modal dialog. Its content stays rendered while it is hidden, as the layouts' modals do.
/// </summary>
public class ZENBENORModal : ComponentBase
{
    #region Public props

    [Parameter]
    public bool ShowModal { get; set; }

    [Parameter]
    public EventCallback<bool> ShowModalChanged { get; set; }

    [Parameter]
    public string HeaderText { get; set; }

    [Parameter]
    public EventCallback<string> HeaderTextChanged { get; set; }

    /// <summary>
    /// Shown in the header instead of HeaderText.
    /// </summary>
    [Parameter]
    public RenderFragment HeaderContent { get; set; }

    [Parameter]
    public RenderFragment ModalContent { get; set; }

    [Parameter]
    public RenderFragment FooterContent { get; set; }

    /// <summary>
    /// Defaults to true, so a caller must pass false to hide the close button.
    /// </summary>
    [Parameter]
    public bool ShowCloseButton { get; set; } = true;

    /// <summary>
    /// Puts the modal above every other modal and the layout's spinner, as the message boxes
    /// need: a question asked while the spinner shows must still take its answer.
    /// </summary>
    [Parameter]
    public bool AlwaysDisplayOnTop { get; set; }

    /// <summary>
    /// The dialog can be moved by its header.
    /// </summary>
    [Parameter]
    public bool Draggable { get; set; }

    [Parameter]
    public bool ShowMinimizeButton { get; set; }

    [Parameter]
    public EventCallback MinimizeEvent { get; set; }

    /// <summary>
    /// Extra CSS classes for the modal-content element.
    /// </summary>
    [Parameter]
    public string ModalContentCSS { get; set; }

    #endregion // End Public props

    /// <summary>
    /// Pixel offsets of the dialog from its centred place, plus the pointer origin they are
    /// measured from.
    /// </summary>
    private double _offsetX, _offsetY, _startX, _startY;
    private bool _dragging;

    private async Task Close()
    {
        // Set locally so the modal hides on this render even when the caller does not bind
        // ShowModalChanged.
        ShowModal = false;
        await ShowModalChanged.InvokeAsync(false);
    }

    private void StartDrag(MouseEventArgs e)
    {
        // The start point is always recorded, but moves are followed only when Draggable is set.
        _dragging = Draggable;
        // The start is stored relative to the current offset so that a second drag continues from
        // where the first ended. For example, offset 20 and a press at 300 give a start of 280,
        // and a move to 350 gives an offset of 70.
        _startX = e.ClientX - _offsetX;
        _startY = e.ClientY - _offsetY;
    }

    private void Drag(MouseEventArgs e)
    {
        if (!_dragging) return;
        _offsetX = e.ClientX - _startX;
        _offsetY = e.ClientY - _startY;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The dialog uses 1050 normally or a far larger value when on top, and the backdrop sits
        // one below its own dialog.
        long zIndex = AlwaysDisplayOnTop ? 1000000000000 : 1050;
        if (ShowModal)
        {
            builder.AddMarkupContent(0, $"<div class=\"modal-backdrop fade show\" style=\"z-index: {zIndex - 1};\"></div>");
        }

        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", "modal fade " + (ShowModal ? "show" : ""));
        builder.AddAttribute(3, "tabindex", "-1");
        builder.AddAttribute(4, "role", "dialog");
        builder.AddAttribute(5, "style", $"display: {(ShowModal ? "block" : "none")}; z-index: {zIndex};");
        // Move and release are caught on the whole modal layer, not just the header, so a drag
        // keeps going when the pointer leaves the header.
        builder.AddAttribute(6, "onmousemove", EventCallback.Factory.Create<MouseEventArgs>(this, Drag));
        builder.AddAttribute(7, "onmouseup", EventCallback.Factory.Create<MouseEventArgs>(this, () => _dragging = false));

        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "modal-dialog modal-dialog-centered modal-dialog-scrollable");
        builder.AddAttribute(10, "role", "document");
        builder.AddAttribute(11, "style", $"transform: translate({_offsetX}px, {_offsetY}px);");

        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "modal-content " + ModalContentCSS);

        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "modal-header");
        // A null style is left off the element, so a non-draggable header has no style attribute.
        builder.AddAttribute(16, "style", Draggable ? "cursor: move;" : null);
        builder.AddAttribute(17, "onmousedown", EventCallback.Factory.Create<MouseEventArgs>(this, StartDrag));
        if (HeaderContent != null)
        {
            builder.AddContent(18, HeaderContent);
        }
        else
        {
            builder.OpenElement(19, "h5");
            builder.AddAttribute(20, "class", "modal-title");
            builder.AddContent(21, HeaderText);
            builder.CloseElement();
        }
        if (ShowMinimizeButton)
        {
            // Only raises MinimizeEvent and leaves ShowModal unchanged; hiding is left to the
            // caller.
            AddHeaderButton(builder, 22, "Minimise", "&minus;", EventCallback.Factory.Create(this, () => MinimizeEvent.InvokeAsync()));
        }
        if (ShowCloseButton)
        {
            AddHeaderButton(builder, 23, "Close", "&times;", EventCallback.Factory.Create(this, Close));
        }
        builder.CloseElement();

        builder.OpenElement(24, "div");
        builder.AddAttribute(25, "class", "modal-body");
        builder.AddContent(26, ModalContent);
        builder.CloseElement();

        if (FooterContent != null)
        {
            builder.OpenElement(27, "div");
            builder.AddAttribute(28, "class", "modal-footer");
            builder.AddContent(29, FooterContent);
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    private static void AddHeaderButton(RenderTreeBuilder builder, int sequence, string label, string symbol, EventCallback onClick)
    {
        // A region keeps the button's inner sequence numbers apart from the two call sites at 22
        // and 23.
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "button");
        builder.AddAttribute(1, "type", "button");
        builder.AddAttribute(2, "class", "close");
        builder.AddAttribute(3, "aria-label", label);
        builder.AddAttribute(4, "onclick", onClick);
        builder.AddMarkupContent(5, $"<span aria-hidden=\"true\">{symbol}</span>");
        builder.CloseElement();
        builder.CloseRegion();
    }
}
