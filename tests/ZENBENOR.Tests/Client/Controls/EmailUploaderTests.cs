/*
 * Builds a .msg compound file in memory with OpenMcdf and drops it on the email uploader inside a
 * cascading booking id, then reads back what the upload stored. The message has a subject, a body,
 * a sender, one recipient storage and one attachment storage. The test waits for the EmailUploaded
 * callback. It then checks that the booking's single history row holds the body as its notes, an
 * email with the subject and sender, one mailing-list entry for the recipient, and one file whose
 * blob path is the booking id followed by the attachment's name.
 */
using System.Text;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.EntityFrameworkCore;
using OpenMcdf;
using Xunit;
using ZENBENOR.Client.Controls;

namespace ZENBENOR.Tests.Client.Controls
{
    public class EmailUploaderTests : ControlTest
    {
        /// <summary>
        /// An Outlook .msg as Outlook writes it: a compound file of property streams, one storage per
        /// recipient and attachment, strings in UTF-16 and fixed-size values in a properties stream.
        /// </summary>
        private static byte[] OutlookMessage()
        {
            // Writes one string property as its own stream of UTF-16 bytes, named from the
            // property id followed by the 001F suffix used for every string here.
            static void Text(Storage s, string property, string value) { using var st = s.CreateStream($"__substg1.0_{property}001F"); st.Write(Encoding.Unicode.GetBytes(value)); }
            // Writes a properties stream of headerSize zero bytes, then a single entry made of the
            // tag, the 6u flags word and an 8-byte value. The root gets a 32-byte header, and the
            // recipient and attachment storages get 8.
            static void Fixed(Storage s, int headerSize, uint tag, long value)
            {
                using var w = new BinaryWriter(s.CreateStream("__properties_version1.0"));
                w.Write(new byte[headerSize]); w.Write(tag); w.Write(6u); w.Write(value);
            }
            var ms = new MemoryStream();
            // LeaveOpen keeps ms usable after the root is disposed. ToArray runs only after the
            // using block ends, so the compound file has been written out in full before its bytes
            // are copied.
            using (var root = RootStorage.Create(ms, OpenMcdf.Version.V3, StorageModeFlags.LeaveOpen))
            {
                Text(root, "001A", "IPM.Note");
                Text(root, "0037", "Van for Monday");
                Text(root, "1000", "Please bring the van to the side door on Monday morning.");
                Text(root, "0C1F", "client@example.com");
                Fixed(root, 32, 0x00170003, 1);
                var to = root.CreateStorage("__recip_version1.0_#00000000");
                Text(to, "3001", "Bookings");
                Text(to, "39FE", "bookings@example.com");
                Fixed(to, 8, 0x0C150003, 1);
                var attachment = root.CreateStorage("__attach_version1.0_#00000000");
                Text(attachment, "3707", "directions.txt");
                // The attachment's content is a binary stream, so it is written as raw UTF-8 bytes
                // rather than through Text.
                using (var data = attachment.CreateStream("__substg1.0_37010102")) data.Write(Encoding.UTF8.GetBytes("Left at the church."));
                Fixed(attachment, 8, 0x37050003, 1);
            }
            return ms.ToArray();
        }

        [Fact]
        public async Task ADroppedOutlookMessageShowsInTheBookingsHistory()
        {
            var uploaded = false;
            var cut = RenderInLayout(b =>
            {
                // The booking id reaches the uploader as a cascading int, so the uploader is
                // rendered as the child content of a CascadingValue.
                b.OpenComponent<CascadingValue<int>>(0);
                b.AddAttribute(1, "Value", Server.BookingID);
                b.AddAttribute(2, "ChildContent", (RenderFragment)(c =>
                {
                    c.OpenComponent<ZENBENOREmailUploader>(3);
                    c.AddAttribute(4, "EmailUploaded", EventCallback.Factory.Create(this, () => uploaded = true));
                    c.CloseComponent();
                }));
                b.CloseComponent();
            });
            // UploadFiles feeds the bytes to the uploader's InputFile as if a user had picked
            // them. The test then waits for EmailUploaded before it reads the database.
            cut.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromBinary(OutlookMessage(), "van.msg"));
            cut.WaitForState(() => uploaded);

            // Single fails the test if the upload wrote no history row for the booking, or more
            // than one.
            var history = Server.Db(db => db.Histories.Include(x => x.Email.EmailMailingLists).Include(x => x.HistoryFiles).ThenInclude(x => x.File).Single(x => x.BookingId == Server.BookingID));
            Assert.Equal(1163, history.HistoryTypeId);
            Assert.Equal("Please bring the van to the side door on Monday morning.", history.Notes);
            Assert.Equal(("Van for Monday", "client@example.com"), (history.Email.EmailSubject, history.Email.FromAddress));
            Assert.Equal((1158, "bookings@example.com"), history.Email.EmailMailingLists.Select(x => (x.CopyTypeId, x.EmailAddress)).Single());
            Assert.Equal($"{Server.BookingID}/directions.txt", history.HistoryFiles.Single().File.BlobPath);
        }
    }
}
