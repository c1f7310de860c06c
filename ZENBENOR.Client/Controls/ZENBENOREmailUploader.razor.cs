/*
 * Copies the picked file into memory, parses it as an Outlook message, maps it onto an Email, then
 * uploads the attachments one at a time before posting the e-mail itself. Each attachment's file
 * id comes from the uploader's LastUploadID just after its upload, so the e-mail is posted only
 * once every upload has succeeded. Any failure shows an error and stops. The spinner and the input
 * key are reset on every path.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using MsgReader.Outlook;
using ZENBENOR.Shared.Models;

namespace ZENBENOR.Client.Controls;

/// <summary>
/// Takes an Outlook e-mail (.msg) dropped on it or chosen, reads it with MsgReader, uploads its
/// attachments as files of the cascaded booking and sends the e-mail into the booking's history
/// (api/actionbar/AttachEmail). EmailUploaded is raised once it is in.
/// </summary>
[Authorize]
public class ZENBENOREmailUploader : ComponentBase
{
    /// <summary>The recipient kinds (option ids) that the history shows as To, CC and BCC.</summary>
    private const int To = 1158, CC = 1159, BCC = 1160;
    /// <summary>
    /// Size cap in bytes passed to OpenReadStream; a larger file makes the read throw, which lands
    /// in the catch below.
    /// </summary>
    private const long MaxSize = 102400000;

    [Inject]
    private ZENBENOR.Client.Functions.ZENBENOR ZENBENOR { get; set; }

    [CascadingParameter]
    public int BookingID { get; set; }

    [Parameter]
    public EventCallback EmailUploaded { get; set; }

    /// <summary>
    /// Render key of the InputFile; replaced after every attempt.
    /// </summary>
    private string _id = Ext.CreateUID(15);

    protected override async Task OnInitializedAsync() => await ZENBENOR.Base.Init();

    private async Task FileDropped(InputFileChangeEventArgs e)
    {
        ZENBENOR.Base.DisplayLoadingSpinner();
        try
        {
            using var ms = new MemoryStream();
            await e.File.OpenReadStream(MaxSize).CopyToAsync(ms);
            // Rewind after the copy, or the parser would start reading at the end of the stream.
            ms.Position = 0;
            using var msg = new Storage.Message(ms);
            // Trimmed plain text serves both as the body when there is no HTML and as the preview.
            var text = (msg.BodyText ?? "").Trim();
            var email = new Email { BookingId = BookingID, FromAddress = msg.Sender?.Email ?? "", EmailSubject = msg.Subject, EmailBody = msg.BodyHtml ?? text, Stamp = msg.SentOn?.LocalDateTime ?? DateTime.Now, EmailSent = true };
            // Any recipient type other than To or Cc is stored as BCC.
            foreach (var r in msg.Recipients)
                email.EmailMailingLists.Add(new EmailMailingList { CopyTypeId = r.Type == RecipientType.To ? To : r.Type == RecipientType.Cc ? CC : BCC, EmailAddress = r.Email });
            foreach (var a in msg.Attachments.OfType<Storage.Attachment>())
            {
                // Uploads must stay sequential, because LastUploadID is read straight after each
                // one; on failure, files already uploaded are not removed here.
                if (!await ZENBENOR.API.Uploader.UploadFile(a.FileName, BookingID, default, a.Data))
                {
                    ZENBENOR.Base.ShowErrorMessage();
                    return;
                }
                email.EmailAttachments.Add(new EmailAttachment { FileId = ZENBENOR.API.Uploader.LastUploadID });
            }
            // Preview is at most the first 100 characters, e.g. a 250-character body sends
            // characters 0–99.
            if (!await ZENBENOR.API.ActionBar.AttachEmailAsync(email, text.Length > 100 ? text[..100] : text))
            {
                ZENBENOR.Base.ShowErrorMessage();
                return;
            }
            await ZENBENOR.Base.DisplaySaved();
            await EmailUploaded.InvokeAsync();
        }
        catch (Exception ex)
        {
            Ext.Log(ex);
            // Also reached for parse errors and the size cap, not only for bad files.
            ZENBENOR.Base.ShowErrorMessage("That file could not be read as an Outlook e-mail");
        }
        finally
        {
            // Runs after the early returns too, so the spinner never stays open.
            ZENBENOR.Base.CloseLoadingSpinner();
            // A new key rebuilds the input, so the same file can be dropped again.
            _id = Ext.CreateUID(15);
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "label");
        builder.AddAttribute(1, "class", "emailDropZone");
        builder.AddMarkupContent(2, "<span class=\"fas fa-envelope-open-text\"></span> Drop an Outlook e-mail (.msg) here, or click to choose one");
        builder.OpenComponent<InputFile>(3);
        // Changing _id gives the InputFile a new key, so Blazor replaces it instead of reusing it.
        builder.SetKey(_id);
        builder.AddAttribute(4, "accept", ".msg");
        builder.AddAttribute(5, "class", "form-control");
        builder.AddAttribute(6, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, FileDropped));
        builder.CloseComponent();
        builder.CloseElement();
    }
}
