/*
 * Checks the editable-document flow from end to end. A booking with a vehicle booking and a
 * requested document is seeded, and the editor component loads that document by id. The page its
 * iframe points at is then fetched and written to over the test server's HTTP client. Clicking the
 * footer button raises DocEditingCompletedEvent with a file id. After that the iframe is gone, and
 * the file's link serves exactly the body that was PUT.
 */
using System.Text;
using Bunit;
using Microsoft.AspNetCore.Components;
using Xunit;
using ZENBENOR.Client.Controls;
using ZENBENOR.Shared.Models;
using static ZENBENOR.Shared.Functions.Enums;

namespace ZENBENOR.Tests.Client.Controls
{
    public class EditableDocTests : ControlTest
    {
        [Fact]
        public async Task ADocumentMadeFromTheBookingIsEditedAndSavedToAFile()
        {
            // Server.Db runs the lambda on the test server's database and returns its result.
            // doc.Id is read only after SaveChanges, so the key assigned on save is what comes
            // back.
            var docID = Server.Db(db =>
            {
                db.VehicleBookings.Add(new VehicleBooking { BookingId = Server.BookingID, VehicleId = 6, ReasonId = 111, StartDate = DateTime.Today, EndDate = DateTime.Today.AddDays(7), DeliveryAddressLine1 = "2 Side Road", DeliveryAddressLinePostcode = "ZZ2 3BB", CreateById = 1, CreatedStamp = DateTime.Now });
                var doc = db.EditableDocs.Add(new EditableDoc { BookingId = Server.BookingID, DocTypeId = (int)EditableDocType.Pre_Start_Delivery, RequestedById = 1, RequestedOn = DateTime.Now }).Entity;
                db.SaveChanges();
                return doc.Id;
            });
            // Stays null until the callback fires. WaitForState below polls it, so the test goes
            // on only after the component has reported the saved file.
            int? fileID = null;
            var cut = RenderInLayout(b =>
            {
                b.OpenComponent<ZENBENOREditableDoc>(0);
                b.AddAttribute(1, "DocEditingCompletedEvent", EventCallback.Factory.Create<int>(this, id => fileID = id));
                b.CloseComponent();
            });
            var editor = cut.FindComponent<ZENBENOREditableDoc>();
            // LoadDoc goes through InvokeAsync so the component's state changes and re-render run
            // on the renderer's dispatcher.
            await editor.InvokeAsync(() => editor.Instance.LoadDoc(docID));
            Assert.Equal("Pre Start Delivery", editor.Find(".modal-title").TextContent);

            // The editor page in the frame shows the document and writes back what is typed.
            var page = await Server.Http.GetStringAsync(editor.Find("iframe").GetAttribute("src"));
            Assert.Contains("Ms Alex Sample", page);
            // The vehicle booked, to the booking's delivery address.
            Assert.Contains("(LE23 WAV) will be delivered to 2 Side Road, ZZ2 3BB", page);
            // The PUT goes to the same src the page was read from, so the text saved on completion
            // is this body and not the seeded template.
            await Server.Http.PutAsync(editor.Find("iframe").GetAttribute("src"), new StringContent("<p>Deliver to the side door.</p>"));
            await editor.Find(".modal-footer button").ClickAsync(new());

            cut.WaitForState(() => fileID != null);
            Assert.Empty(editor.FindAll("iframe"));
            var link = (await Services.GetService<ZENBENOR.Client.Functions.ZENBENOR>().API.Uploader.GetFileLinkAsync(fileID.Value)).Link;
            Assert.Equal("<p>Deliver to the side door.</p>", await new HttpClient().GetStringAsync(link));
        }
    }
}
