/*
 * Shows one file inline. LoadFile asks the server for the file's link and extension; on success it
 * stores them and re-renders, and on failure Reset clears the link and an error message is shown.
 * Rendering shows nothing while there is no link, otherwise an image or a frame chosen by
 * extension.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using static ZENBENOR.Shared.Functions.Enums;

namespace ZENBENOR.Client.Controls;

/// <summary>
/// Shows a booking's file inline through its storage link (api/uploader/GetFileLink): an image as
/// an image, anything else (pdf, html) in a frame. Shows nothing until a file is loaded.
/// </summary>
[Authorize]
public class ZENBENORFileViewer : ComponentBase
{
    /// <summary>
    /// Matched against the lower-cased extension with its dot, and any other extension, or none,
    /// gets the frame.
    /// </summary>
    private static readonly string[] ImageExts = { ".png", ".jpg", ".jpeg", ".gif", ".bmp", ".webp", ".svg" };

    [Inject]
    private ZENBENOR.Client.Functions.ZENBENOR ZENBENOR { get; set; }

    private string _link;
    private string _ext;

    protected override async Task OnInitializedAsync() => await ZENBENOR.Base.Init();

    public async Task LoadFile(int fileID)
    {
        var file = await ZENBENOR.API.Uploader.GetFileLinkAsync(fileID);
        // A null response also fails this check and is handled the same way.
        if (file?.Outcome != APIResponse.OK)
        {
            Reset();
            ZENBENOR.Base.ShowErrorMessage();
            return;
        }
        _link = file.Link;
        // Lower-casing lets ".PNG" match the image list; a null extension gets the frame.
        _ext = file.FileExt?.ToLower();
        StateHasChanged();
    }

    public void Reset()
    {
        // Only the link is cleared, which alone stops rendering, because the render checks the
        // link first.
        _link = null;
        StateHasChanged();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (string.IsNullOrEmpty(_link)) return;
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "fileViewer");
        if (ImageExts.Contains(_ext))
        {
            builder.OpenElement(2, "img");
            builder.AddAttribute(3, "src", _link);
            builder.AddAttribute(4, "style", "max-width: 100%;");
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(5, "iframe");
            builder.AddAttribute(6, "src", _link);
            builder.AddAttribute(7, "style", "width: 100%; height: 75vh; border: none;");
            builder.CloseElement();
        }
        builder.CloseElement();
    }
}
