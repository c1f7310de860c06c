/*
 * Stores files in one Azure blob container and hands back read-only links and byte downloads. The
 * constructor checks the connection string and container name and confirms the container exists,
 * so later calls start from a container that was there at construction. Whole files go under a
 * booking-number folder through UploadAsync. Chunked files are started by BeginUpload and extended
 * by AppendUpload, which takes the name BeginUpload chose. Results come back through
 * LastUploadFileName, LastSASLink and LastDownloadedData, so a caller reads the property straight
 * after the call that set it; the blocking overloads wait on Result.
 */
using Azure;
using Azure.Storage;
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Specialized;
using Azure.Storage.Blobs.Models;
using Azure.Storage.Sas;
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace ZENBENOR.Shared.Functions
{
    public class Blobage
    {
        private readonly string _cs;
        private readonly string _containerName;
        private readonly BlobServiceClient _client;
        private readonly BlobContainerClient _container;

        /// <summary>
        /// Holds the blob name actually used, which may carry a _N suffix, and is set by
        /// UploadAsync and by a successful BeginUpload. UploadAsync clears it first, while a failed
        /// BeginUpload leaves the earlier value in place.
        /// </summary>
        public string LastUploadFileName { get; private set; }
        public string LastSASLink { get; private set; }
        public byte[] LastDownloadedData { get; private set; }

        /// <summary>
        /// Both arguments must be non-empty, or it throws before any client is built. The Exists
        /// call then queries the service, so construction fails when the container is missing or
        /// the account cannot be reached.
        /// </summary>
        public Blobage(string cs, string containerName)
        {
            _cs = cs;
            _containerName = containerName;

            if (string.IsNullOrEmpty(_containerName))
                throw new Exception("Container name cannot be blank");

            if (string.IsNullOrEmpty(_cs))
                throw new Exception("CS cannot be blank");

            _client = new BlobServiceClient(_cs);
            _container = _client.GetBlobContainerClient(_containerName);

            if (!_container.Exists())
                throw new Exception("Container does not exist");
        }

        /// <summary>
        /// Blocks on the async call, so an exception thrown inside arrives wrapped in an
        /// AggregateException.
        /// </summary>
        public bool Upload(int bookingID, string filePath)
        {
            return UploadAsync(bookingID, filePath).Result;
        }

        public async Task<bool> UploadAsync(int bookingID, string filePath)
        {
            // The file is read outside any try block, so a missing file throws its own IO
            // exception rather than the wrapped upload error.
            byte[] data = File.ReadAllBytes(filePath);
            if (data == null || data.Length == 0)
            {
                throw new Exception("No file data found");
            }

            // Get the filename from the path
            string fileName = Path.GetFileName(filePath);

            return await UploadAsync(bookingID, data, fileName);
        }

        public bool Upload(int bookingID, byte[] fileData, string fileName)
        {
            return UploadAsync(bookingID, fileData, fileName).Result;
        }

        public async Task<bool> UploadAsync(int bookingID, byte[] fileData, string fileName)
        {
            bool result = false;

            LastUploadFileName = null;
            try
            {
                // These checks sit inside the try, so their messages reach the caller as the inner
                // exception of the generic upload error.
                if (fileData == null || fileData.Length == 0)
                {
                    throw new Exception("No file data");
                }

                fileName = fileName.NullTrim();
                if (string.IsNullOrEmpty(fileName))
                {
                    throw new Exception("Filename is missing");
                }

                // Blobs are keyed with the booking number as a folder: booking 42 and report.pdf
                // give 42/report.pdf, joined with the platform's directory separator.
                string uploadPath = Path.Combine(bookingID.ToString(), fileName);
                BlockBlobClient blobClient = _container.GetBlockBlobClient(uploadPath);
                if (blobClient.Exists())
                {
                    int duplicateCtr = 1;
                    do
                    {
                        // Strips the file name from the combined path to leave the folder part,
                        // then adds name_counter.ext. The base name is kept on each pass, so
                        // 42/report.pdf is followed by 42/report_1.pdf, then 42/report_2.pdf,
                        // until a free name is found.
                        uploadPath = Path.Combine(bookingID.ToString(), fileName).Replace(Path.GetFileName(Path.Combine(bookingID.ToString(), fileName)), "");
                        uploadPath = Path.Combine(uploadPath, Path.GetFileNameWithoutExtension(fileName) + "_" + duplicateCtr.ToString() + Path.GetExtension(fileName));
                        blobClient = _container.GetBlockBlobClient(uploadPath);
                        duplicateCtr++;
                    } while (blobClient.Exists());
                }

                using (MemoryStream ms = new MemoryStream(fileData))
                {
                    // UploadBlobAsync on the container does not overwrite an existing blob, which
                    // is why a free name is settled first.
                    await _container.UploadBlobAsync(uploadPath, ms);
                }

                LastUploadFileName = uploadPath;
                result = true;
            }
            catch (Exception ex)
            {
                throw new Exception("An error has happened when uploading the file", ex);
            }

            return result;
        }

        /// <summary>
        /// Returns false without throwing on empty data or an empty name. Otherwise it picks a free
        /// name at the container root, with no booking folder, creates an append blob there and
        /// writes the first block.
        /// </summary>
        public bool BeginUpload(byte[] data, string fileName)
        {
            bool result = false;

            try
            {
                // No file data?
                if (data == null || data.Length == 0)
                    return result;

                // No file name?
                if (string.IsNullOrEmpty(fileName))
                    return result;

                // Get the container
                BlobContainerClient container = new BlobServiceClient(_cs).GetBlobContainerClient(_containerName);

                BlockBlobClient blobClient = _container.GetBlockBlobClient(fileName);
                if (blobClient.Exists())
                {   // Yes
                    int duplicateCtr = 1;
                    do
                    {
                        // Each pass adds a suffix to the name from the previous pass, so a.txt
                        // becomes a_1.txt, then a_1_2.txt.
                        fileName = Path.GetFileNameWithoutExtension(fileName) + "_" + duplicateCtr.ToString() + Path.GetExtension(fileName);
                        blobClient = _container.GetBlockBlobClient(fileName);
                        duplicateCtr++;
                    }
                    while (blobClient.Exists());
                }


                // Get the appended blob
                AppendBlobClient appendBlob = container.GetAppendBlobClient(fileName);

                // If not create it...
                appendBlob.CreateIfNotExists();

                // Append the upload
                int HTTPRespStatus;
                using (Stream ms = new MemoryStream(data))
                {
                    HTTPRespStatus = appendBlob.AppendBlock(ms).GetRawResponse().Status;
                }

                // Counts as success only on HTTP 200 or 201 from the append call, and only then is
                // the chosen name stored for later AppendUpload calls.
                result = (HTTPRespStatus == (int)HttpStatusCode.OK || HTTPRespStatus == (int)HttpStatusCode.Created);
                if (result)
                {
                    // Track the file name uploaded from the last call
                    LastUploadFileName = fileName;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Error in Begin Upload", ex);
            }

            return result;
        }

        /// <summary>
        /// Continues an upload started by BeginUpload, so fileName should be the LastUploadFileName
        /// it produced. It returns false when data is empty or the blob is absent, and true once
        /// the block is appended, without reading the response status.
        /// </summary>
        public bool AppendUpload(string fileName, byte[] data)
        {
            bool result = false;

            try
            {
                // No file data?
                if (data == null || data.Length == 0)
                    return result;

                // Get the container
                BlobContainerClient container = new BlobServiceClient(_cs).GetBlobContainerClient(_containerName);

                // Get the appended blob
                AppendBlobClient appendBlob = container.GetAppendBlobClient(fileName);
                if (appendBlob == null)
                    return result;

                // Make sure it exists
                if (!appendBlob.Exists())
                    return result;

                // Append 
                using (Stream ms = new MemoryStream(data))
                {
                    appendBlob.AppendBlock(ms);
                }

                result = true;
            }
            catch (Exception ex)
            {
                throw new Exception("Error in Append Upload", ex);
            }

            return result;
        }

        public bool GetSASLink(string blobPath)
        {
            return GetSASLinkAsync(blobPath).Result;
        }

        public bool GetSASLink(string blobPath, int expiresInMinutes)
        {
            return GetSASLinkAsync(blobPath, expiresInMinutes).Result;
        }

        public async Task<bool> GetSASLinkAsync(string blobPath)
        {
            // The default link lifetime is 30 minutes.
            return await GetSASLinkAsync(blobPath, 30);
        }

        public async Task<bool> GetSASLinkAsync(string blobPath, int expiresInMinutes)
        {
            bool result = false;

            LastSASLink = null;
            try
            {
                blobPath = blobPath.NullTrim();
                if (string.IsNullOrEmpty(blobPath))
                {
                    throw new Exception("No blob path given");
                }

                // A zero or negative lifetime throws, wrapped like every other failure in this
                // method.
                if(expiresInMinutes <= 0)
                {
                    throw new Exception("Expiry time must be greater than zero");
                }

                BlockBlobClient blobClient = _container.GetBlockBlobClient(blobPath);
                if(!blobClient.Exists())
                {
                    throw new Exception("Blob does not exist " + blobPath);
                }

                // The start is back-dated ten minutes while the expiry is counted from now, so the
                // default request gives a window of about 40 minutes.
                var sasBuilder = new BlobSasBuilder()
                {
                    Resource = "b", //b=blob, c=container
                    StartsOn = DateTimeOffset.UtcNow.AddMinutes(-10),
                    ExpiresOn = DateTimeOffset.UtcNow.AddMinutes(expiresInMinutes),
                    BlobContainerName = _container.Name
                };

                // Read is the only permission granted.
                sasBuilder.SetPermissions(BlobAccountSasPermissions.Read);

                // GenerateSasUri needs a client holding the account key, which here comes from the
                // connection string; without one it throws and the error is wrapped below.
                LastSASLink = blobClient.GenerateSasUri(sasBuilder).AbsoluteUri;
                LastSASLink = LastSASLink.NullTrim();

                result = !string.IsNullOrEmpty(LastSASLink);
            }
            catch (Exception ex)
            {
                throw new Exception("An error has happened when getting the SAS link", ex);
            }

            return result;
        }

        /// <summary>
        /// Has no blocking overload. It downloads the whole blob into memory and returns false for
        /// a zero-length blob, while a missing blob throws and leaves LastDownloadedData null.
        /// </summary>
        public async Task<bool> GetByteData(string blobPath)
        {
            bool result = false;

            LastDownloadedData = null;
            try
            {
                BlockBlobClient blobClient = new BlobServiceClient(_cs).GetBlobContainerClient(_containerName).GetBlockBlobClient(blobPath);
                using (MemoryStream ms = new MemoryStream())
                {
                    await blobClient.DownloadToAsync(ms);
                    ms.Position = 0;
                    LastDownloadedData = ms.ToArray();
                }

                result = (LastDownloadedData != null && LastDownloadedData.Length > 0);
            }
            catch(Exception ex)
            {
                LastDownloadedData = null;
                throw new Exception("Unable to downlaod data", ex);
            }

            return result;
        }
    }
}
