using System.Linq;
using Newtonsoft.Json;
using ZENBENOR.Client.Functions;
using static ZENBENOR.Shared.Functions.Enums;

namespace ZENBENOR.Client.API.Controllers
{
    /// <summary>
    /// Sends a booking's file as 0.5 MB parts, one at a time. The first part opens the upload and
    /// each later part is appended to it.
    /// </summary>
    public class Uploader : ZENBENOR.Client.API.Controllers.CBase
    {
        public Uploader(System.Net.Http.HttpClient client, string authToken, ZENBENOR.Client.Functions.AuthStateProvider auth, Microsoft.AspNetCore.Components.NavigationManager nav) : base(client, authToken, "api/uploader/", auth, nav)
        {
        }
        public int LastUploadID { get; private set; }
        public async System.Threading.Tasks.Task<bool> UploadFile(string fileName, int bookingID, ZENBENOR.Shared.Functions.Enums.BlobStorageFolder folder, byte[] data)
        {
            bool results = default(bool);
            // Cleared at the start so that a failed or partial upload leaves 0, never an ID from
            // an earlier call.
            LastUploadID = default(int);
            try
            {
                System.Collections.Generic.List<byte[]> chunks = new System.Collections.Generic.List<byte[]>();
                int chunkSize = 1 * 1024 * 512; // each chunk is 0.5 MB
                // Smaller files, including an empty array, go up as one part. Example: 1,200,000
                // bytes splits into parts of 524,288, 524,288 and 151,424.
                if (data.Length < chunkSize)
                {
                    chunks.Add(data);
                }
                else
                {
                    foreach (byte[] theChunk in data.Chunk(chunkSize))
                        chunks.Add(theChunk);
                }
                System.Int32 lastUploadID = default(int);
                foreach (byte[] chunk in chunks)
                {
                    // IndexOf matches arrays by reference, and each part is its own array, so this
                    // finds the part's real position.
                    if (chunks.IndexOf(chunk) == 0)
                    {
                        ZENBENOR.Shared.API.Uploader.APIReqBeginUpload req = new ZENBENOR.Shared.API.Uploader.APIReqBeginUpload { Data = chunk, Filename = fileName, Folder = folder, BookingID = bookingID };
                        ZENBENOR.Shared.API.Uploader.APIRespBeginUpload resp = await this.PostAsync<ZENBENOR.Shared.API.Uploader.APIRespBeginUpload>(req, "BeginUpload");
                        if (resp.Outcome != APIResponse.OK)
                        {
                            results = false;
                            return results;
                        }
                        // Every later part must carry this ID. Parts are awaited in turn, so they
                        // are sent in order.
                        lastUploadID = resp.UploadID;
                        if (chunks.Count == 1)
                        {
                            LastUploadID = lastUploadID;
                            results = true;
                            return results;
                        }
                    }
                    else
                    {
                        ZENBENOR.Shared.API.Uploader.APIReqAppendUpload req = new ZENBENOR.Shared.API.Uploader.APIReqAppendUpload { Data = chunk, UploadID = lastUploadID };
                        await PostAsync(req, "AppendUpload");
                        // Stops at the first rejected part and reports false, and LastUploadID
                        // stays 0.
                        if (Outcome != APIResponse.OK)
                        {
                            results = false;
                            return results;
                        }
                        if (chunks.IndexOf(chunk) == chunks.Count - 1)
                        {
                            LastUploadID = lastUploadID;
                            results = true;
                            return results;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // A null data array also ends up here, through data.Length.
                LogError(ex);
                results = false;
                LastUploadID = 0;
            }
            return results;
        }
		public async System.Threading.Tasks.Task<ZENBENOR.Shared.API.Uploader.APIRespGetFileLink> GetFileLinkAsync(int fileID)
		{
			// If an exception is thrown, the caller gets this empty response instead of null.
			var results = new ZENBENOR.Shared.API.Uploader.APIRespGetFileLink();
			try
			{
                var req = new ZENBENOR.Shared.API.Uploader.APIReqGetFileLink() { FileID = fileID };
                results = await this.PostAsync<ZENBENOR.Shared.API.Uploader.APIRespGetFileLink>(req, "GetFileLink");
            }
			catch (System.Exception ex)
			{
                LogError(ex);
			}
			return results;
		}
	}
}
