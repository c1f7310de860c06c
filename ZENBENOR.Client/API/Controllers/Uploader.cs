/*
 * Uploads a byte array to the server in pieces of at most 524,288 bytes. The first piece opens an
 * upload through BeginUpload, which returns an upload ID, and each later piece goes to
 * AppendUpload with that ID. The ID of a finished upload is kept in LastUploadID for the caller to
 * read afterward. GetFileLinkAsync separately asks the server for a link to a stored file by its
 * ID.
 */
using System.Linq;
using Newtonsoft.Json;
using ZENBENOR.Client.Functions;
using ZENBENOR.Shared.API.Uploader;
using static ZENBENOR.Shared.Functions.Enums;

namespace ZENBENOR.Client.API.Controllers
{
    public class Uploader : CBase
    {
        public Uploader(HttpClient client, string authToken, AuthStateProvider auth, Microsoft.AspNetCore.Components.NavigationManager nav) : base(client, authToken, "api/uploader/", auth, nav)
        {
        }
        /// <summary>
        /// Set only after every piece has been accepted, and zero after a failed upload, so read it
        /// only once UploadFile has returned true.
        /// </summary>
        public int LastUploadID { get; private set; }
        public async Task<bool> UploadFile(string fileName, int bookingID, BlobStorageFolder folder, byte[] data)
        {
            bool results = false;
            LastUploadID = 0;
            try
            {
                List<byte[]> chunks = new List<byte[]>();
                // 524,288 bytes. For example, 1,200,000 bytes are split into pieces of 524,288,
                // 524,288 and 151,424.
                int chunkSize = 1 * 1024 * 512; // each chunk is 0.5 MB
                // Smaller data is sent as one piece, and so is an empty array.
                if (data.Length < chunkSize)
                {
                    chunks.Add(data);
                }
                else
                {
                    foreach (byte[] theChunk in data.Chunk(chunkSize))
                        chunks.Add(theChunk);
                }
                int uploadID = 0;
                foreach (byte[] chunk in chunks)
                {
                    // IndexOf matches arrays by reference. The pieces are separate arrays, so
                    // position 0 can only be the first piece.
                    if (chunks.IndexOf(chunk) == 0)
                    {
                        APIReqBeginUpload req = new APIReqBeginUpload { Data = chunk, Filename = fileName, Folder = folder, BookingID = bookingID };
                        APIRespBeginUpload resp = await this.PostAsync<APIRespBeginUpload>(req, "BeginUpload");
                        if (resp.Outcome != APIResponse.OK)
                        {
                            return false;
                        }
                        uploadID = resp.UploadID;
                        // A one-piece upload is complete after BeginUpload and makes no
                        // AppendUpload call.
                        if (chunks.Count == 1)
                        {
                            LastUploadID = uploadID;
                            return true;
                        }
                    }
                    else
                    {
                        APIReqAppendUpload req = new APIReqAppendUpload { Data = chunk, UploadID = uploadID };
                        // This overload returns no response object, so the result is read from the
                        // inherited Outcome property afterward.
                        await PostAsync(req, "AppendUpload");
                        if (Outcome != APIResponse.OK)
                        {
                            return false;
                        }
                        // Success is reported only once the last piece is appended. Any earlier
                        // failure returns false and leaves LastUploadID at zero.
                        if (chunks.IndexOf(chunk) == chunks.Count - 1)
                        {
                            LastUploadID = uploadID;
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from a null data array, ends in false with
                // LastUploadID cleared.
                LogError(ex);
                results = false;
                LastUploadID = 0;
            }
            return results;
        }
		public async Task<APIRespGetFileLink> GetFileLinkAsync(int fileID)
		{
			// Created in advance so the caller still gets a response object when the request
			// throws.
			var results = new APIRespGetFileLink();
			try
			{
                var req = new APIReqGetFileLink() { FileID = fileID };
                results = await this.PostAsync<APIRespGetFileLink>(req, "GetFileLink");
            }
			catch (Exception ex)
			{
                LogError(ex);
			}
			return results;
		}
	}
}
