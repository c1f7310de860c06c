// Stands in for the product's API server: chunked uploads and file links under api/uploader/.
// The upload's id is the id of the File row it makes.
using Microsoft.AspNetCore.Mvc;
using ZENBENOR.Shared.API;
using ZENBENOR.Shared.API.Uploader;
using ZENBENOR.Shared.Models;
using static ZENBENOR.Shared.Functions.Enums;

namespace ZENBENOR.Server.Controllers;

[Route("api/uploader")]
public class UploaderController(ORADB db, Files files) : ApiBase(db)
{
    /// <summary>The blob is named by booking and file name, as Blobage renames it when taken.</summary>
    [HttpPost("BeginUpload")]
    public APIRespBeginUpload BeginUpload([FromBody] APIReqBeginUpload req)
    {
        var resp = new APIRespBeginUpload();
        if (!SignedIn(resp)) return resp;
        var blob = files.Blob();
        if (!blob.BeginUpload(req.Data, $"{req.BookingID}/{req.Filename}"))
        {
            resp.SetError("The upload could not be started");
            return resp;
        }
        resp.UploadID = files.Add(req.BookingID, blob.LastUploadFileName, Me.Id).Id;
        return Done(resp);
    }

    [HttpPost("AppendUpload")]
    public ResponseBase AppendUpload([FromBody] APIReqAppendUpload req)
    {
        var resp = new ResponseBase();
        if (!SignedIn(resp)) return resp;
        var file = Db.Files.Find(req.UploadID);
        if (file == null || !files.Blob().AppendUpload(file.BlobPath, req.Data))
        {
            resp.SetError("The upload could not be continued");
            return resp;
        }
        return Done(resp);
    }

    /// <summary>
    /// The link is Blobage's read-only SAS link; FileExt is the name's extension with its dot. A
    /// customer signed in to a rental agreement may open that agreement's file.
    /// </summary>
    [HttpPost("GetFileLink")]
    public async Task<APIRespGetFileLink> GetFileLink([FromBody] APIReqGetFileLink req)
    {
        var resp = new APIRespGetFileLink();
        if (CustomerSession()?.RentalAgreement.EditableDoc.FileId == req.FileID)
            resp.SessionState = SessionState.Ok;
        else if (!SignedIn(resp)) return resp;
        var file = Db.Files.Find(req.FileID);
        if (file == null)
        {
            resp.SetError("File not found");
            return resp;
        }
        var blob = files.Blob();
        await blob.GetSASLinkAsync(file.BlobPath);
        resp.Link = blob.LastSASLink;
        resp.FileExt = Path.GetExtension(file.BlobPath);
        return Done(resp);
    }
}
