/*
 * Drives the file uploader through bUnit's InputFile stub and checks what the server stored. One
 * test sends a body larger than one upload chunk and takes the ModelZENBENORUpload that
 * UploadComplete hands back. It loads that UploadID into the file viewer and fetches the viewer's
 * iframe link, which must serve the same bytes as text/html. The other test picks eleven files at
 * once and waits until UploadComplete has fired for each one.
 */
using System.Text;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Xunit;
using ZENBENOR.Client.Controls;

namespace ZENBENOR.Tests.Client.Controls
{
    public class FileTests : ControlTest
    {
        [Fact]
        public async Task AFileUploadedInTwoChunksIsShownByTheViewer()
        {
            ZENBENORUploader.ModelZENBENORUpload upload = null;
            var cut = RenderInLayout(b =>
            {
                b.OpenComponent<ZENBENORUploader>(0);
                b.AddAttribute(1, "BookingID", Server.BookingID);
                b.AddAttribute(2, "UploadComplete", EventCallback.Factory.Create<ZENBENORUploader.ModelZENBENORUpload>(this, u => upload = u));
                b.CloseComponent();
                b.OpenComponent<ZENBENORFileViewer>(3);
                b.CloseComponent();
            });
            // Past one 512 KiB chunk, so the second goes through AppendUpload.
            var html = Encoding.UTF8.GetBytes("<html><body><p>" + new string('x', 600_000) + "</p></body></html>");
            cut.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromBinary(html, "letter.html"));
            cut.WaitForState(() => upload != null);

            var viewer = cut.FindComponent<ZENBENORFileViewer>();
            await viewer.InvokeAsync(() => viewer.Instance.LoadFile(upload.UploadID));
            var link = viewer.Find("iframe").GetAttribute("src");
            var shown = await new HttpClient().GetAsync(link);
            Assert.Equal("text/html", shown.Content.Headers.ContentType.MediaType);
            // Byte-for-byte equality shows the two chunks were joined in order, with nothing lost
            // or repeated at the boundary.
            Assert.Equal(html, await shown.Content.ReadAsByteArrayAsync());
        }

        [Fact]
        public void ElevenFilesPickedAtOnceAreAllUploaded()
        {
            var uploads = new List<ZENBENORUploader.ModelZENBENORUpload>();
            var cut = RenderInLayout(b =>
            {
                b.OpenComponent<ZENBENORUploader>(0);
                b.AddAttribute(1, "BookingID", Server.BookingID);
                b.AddAttribute(2, "UploadComplete", EventCallback.Factory.Create<ZENBENORUploader.ModelZENBENORUpload>(this, uploads.Add));
                b.CloseComponent();
            });
            // Each file is the 4-byte text "note" under a distinct name, so a file dropped or
            // merged would leave the count short.
            cut.FindComponent<InputFile>().UploadFiles(Enumerable.Range(1, 11).Select(i => InputFileContent.CreateFromText("note", $"note{i}.txt")).ToArray());
            // WaitForState throws once its timeout passes, so fewer than eleven UploadComplete
            // calls fail the test.
            cut.WaitForState(() => uploads.Count == 11);
        }
    }
}
