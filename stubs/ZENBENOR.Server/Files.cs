// Stands in for the product's API server: the booking files, kept in Azure Blob Storage (Azurite
// here, as the Blob settings say) through the shared Blobage, each recorded as a File row.
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Models;
using Microsoft.AspNetCore.StaticFiles;
using ZENBENOR.Shared.Functions;
using ZENBENOR.Shared.Models;
using FileRow = ZENBENOR.Shared.Models.File;

namespace ZENBENOR.Server;

public class Files(ORADB db, IConfiguration config)
{
    string Cs => config["Blob:ConnectionString"];
    BlobContainerClient Container => new(Cs, config["Blob:Container"]);

    /// <summary>Blobage wants an existing container, so a new storage gets one first.</summary>
    public Blobage Blob()
    {
        Container.CreateIfNotExists();
        return new Blobage(Cs, config["Blob:Container"]);
    }

    /// <summary>
    /// Records a stored blob as a file of the booking. The blob is given the content type of its
    /// extension, so its link opens in the browser rather than downloading.
    /// </summary>
    public FileRow Add(int bookingID, string blobPath, int? addedByID)
    {
        new FileExtensionContentTypeProvider().TryGetContentType(blobPath, out var type);
        Container.GetBlobClient(blobPath).SetHttpHeaders(new BlobHttpHeaders { ContentType = type ?? "application/octet-stream" });
        var file = new FileRow { BookingId = bookingID, BlobPath = blobPath, AddedById = addedByID, AddedStamp = DateTime.Now };
        db.Files.Add(file);
        db.SaveChanges();
        return file;
    }
}
