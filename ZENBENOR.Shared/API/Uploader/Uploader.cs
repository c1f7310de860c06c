/*
 * Uploads arrive in pieces. APIReqBeginUpload sends the first bytes with a filename, a target
 * folder and a booking, and it gets back an UploadID. Each APIReqAppendUpload then quotes that
 * UploadID with its next bytes. A stored file is fetched later by FileID as a link plus its file
 * extension.
 */
using static ZENBENOR.Shared.Functions.Enums;

namespace ZENBENOR.Shared.API.Uploader
{
    public class APIReqAppendUpload
    {
        public int UploadID { get; set; }
        public byte[] Data { get; set; }
    }

    public class APIReqBeginUpload
    {
        public byte[] Data { get; set; }
        public string Filename { get; set; }
        public BlobStorageFolder Folder { get; set; }
        public int BookingID { get; set; }
    }

    public class APIReqGetFileLink
    {
        public int FileID { get; set; }
    }

    public class APIRespBeginUpload:ResponseBase
    {
        public int UploadID { get; set; }
    }

    public class APIRespGetFileLink : ResponseBase
    {
        public string Link { get; set; }
        public string FileExt { get; set; }
    }
}
