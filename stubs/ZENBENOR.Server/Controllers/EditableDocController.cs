// Stands in for the product's API server: editable documents under api/editabledoc/. A document
// is made from its booking's data by its type when first asked for, kept as an html file in the
// EditableDocs folder while it is edited (through the document editor's stand-in), and saved as a
// file of the booking.
using System.Net;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ZENBENOR.Shared;
using ZENBENOR.Shared.API;
using ZENBENOR.Shared.API.EditableDocs;
using ZENBENOR.Shared.Models;
using static ZENBENOR.Shared.Functions.Enums;

namespace ZENBENOR.Server.Controllers;

[Route("api/editabledoc")]
public class EditableDocController(ORADB db, Files files, IConfiguration config, IWebHostEnvironment env) : ApiBase(db)
{
    /// <summary>The opening line of each type of document, from its booking and its vehicle booking.</summary>
    static string Opening(EditableDocType type, Booking b, string vehicle, VehicleBooking vb) => type switch
    {
        EditableDocType.Pre_Start_Delivery => $"{vehicle} will be delivered to {vb.ToDeliveryAddressLine()} on {vb.StartDate:dd/MM/yyyy}.",
        EditableDocType.Pre_Collection or EditableDocType.Pre_Swap_Collection or EditableDocType.Collection or EditableDocType.SwapCollection
            => $"{vehicle} will be collected from {vb.ToCollectionAddressLine()} on {vb.EndDate:dd/MM/yyyy}.",
        EditableDocType.RentalAgreement or EditableDocType.SubscriptionRentalAgreement
            => $"{b.Customer.ToCustomersName()} of {b.Customer.ToAddressLine()} hires {vehicle} from {vb.StartDate:dd/MM/yyyy} on the terms below.",
        _ => $"Please invoice the hire of {vehicle} from {b.StartDate:dd/MM/yyyy} to {b.EndDate:dd/MM/yyyy}."
    };

    /// <summary>
    /// Writes the document's html from its booking and its active vehicle booking (the vehicle reserved or on hire,
    /// its addresses and dates; a booking without one gives its own) and notes where it is kept.
    /// </summary>
    void Make(EditableDoc doc)
    {
        var b = Db.Bookings.Include(x => x.Customer).First(x => x.Id == doc.BookingId);
        var vb = Db.GetActiveVehicleBooking(b.Id) ?? new VehicleBooking { VehicleId = b.VehicleId, StartDate = b.StartDate, EndDate = b.EndDate,
            DeliveryAddressLine1 = b.Customer.ToAddressLine(), CollecttionAddressLine1 = b.Customer.ToAddressLine() };
        var v = Db.Vehicles.Find(vb.VehicleId);
        string E(string s) => WebUtility.HtmlEncode(s);
        var vehicle = $"{v.VehicleMake} {v.VehicleModel} ({v.Vrn})";
        var folder = Path.Combine(env.ContentRootPath, config["EditableDocs"]);
        Directory.CreateDirectory(folder);
        doc.LocalPath = Path.Combine(folder, $"{doc.Id}.html");
        doc.Attempts++;
        System.IO.File.WriteAllText(doc.LocalPath, $"<h1>{E(doc.DocType.DisplayValue)}</h1><p>Booking {b.Id}, {E(b.Customer.ToCustomersName())}</p>"
            + $"<p>{E(Opening((EditableDocType)doc.DocTypeId, b, vehicle, vb))}</p><p></p>");
        Db.SaveChanges();
    }

    [HttpPost("GetDoc")]
    public APIRespGetDoc GetDoc([FromBody] APIReqGetDoc req)
    {
        var resp = new APIRespGetDoc();
        if (!SignedIn(resp)) return resp;
        var doc = Db.EditableDocs.Include(x => x.DocType).FirstOrDefault(x => x.Id == req.ID);
        if (doc == null)
        {
            resp.SetError("Document not found");
            return resp;
        }
        if (doc.LocalPath == null) Make(doc);
        // Read apart from the tracked rows, so the answer carries the document and its type only.
        resp.Doc = Db.EditableDocs.AsNoTracking().Include(x => x.DocType).First(x => x.Id == doc.Id);
        return Done(resp);
    }

    /// <summary>Stores the document as it now reads as a file of its booking, named by its type.</summary>
    [HttpPost("SaveEditableDoc")]
    public async Task<ResponseBase> SaveEditableDoc([FromBody] APIReqSaveEditableDoc req)
    {
        var resp = new ResponseBase();
        if (!SignedIn(resp)) return resp;
        var doc = Db.EditableDocs.Include(x => x.DocType).FirstOrDefault(x => x.Id == req.DocID);
        if (doc?.LocalPath == null)
        {
            resp.SetError("Document not found");
            return resp;
        }
        var blob = files.Blob();
        await blob.UploadAsync(doc.BookingId, await System.IO.File.ReadAllBytesAsync(doc.LocalPath), doc.DocType.DisplayValue + ".html");
        doc.FileId = files.Add(doc.BookingId, blob.LastUploadFileName, Me.Id).Id;
        doc.CompletedStamp = DateTime.Now;
        // The vehicle booking a pre-delivery document was asked for takes it now that it has its file.
        if (doc.DocTypeId == (int)EditableDocType.Pre_Start_Delivery && Db.VehicleBookings.FirstOrDefault(x => x.Id == doc.RelationId && x.BookingId == doc.BookingId) is VehicleBooking vb) vb.PreDeliveryEditableDocId = doc.Id;
        Db.SaveChanges();
        return Done(resp);
    }

    [HttpPost("GetEditableDocFileID")]
    public APIRespGetEditableDocFileID GetEditableDocFileID([FromBody] APIReqGetEditableDocFileID req)
    {
        var resp = new APIRespGetEditableDocFileID();
        if (!SignedIn(resp)) return resp;
        resp.FileID = Db.EditableDocs.Where(x => x.Id == req.DocID).Select(x => x.FileId).FirstOrDefault();
        return Done(resp);
    }
}
